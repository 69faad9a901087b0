/*
 * Renders the attached camera into a RenderTexture that the assigned RawImage displays. Setting
 * rebuilds that texture on Awake and again whenever the screen size differs from the texture's
 * size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Common
{
    public class RawImageCameraRenderer : MonoBehaviour
    {
        RenderTexture _renderTexture=null;
        public RawImage RawImage;
        Camera _camera;
        /// <summary>
        /// Looks up the Camera on this GameObject on first use and caches it.
        /// </summary>
        public Camera Camera { get { return _camera != null ? _camera : (_camera = GetComponent<Camera>()); } }

        private void Awake()
        {
            Setting();
        }
        private void FixedUpdate()
        {
            // Depends on Awake having already created _renderTexture.
            if (Screen.width != _renderTexture.width ||
                Screen.height != _renderTexture.height)
            {
                Setting();
            }
        }

        public void Setting()
        {
            if (_renderTexture != null)
            {
                // Release frees the GPU side, then Destroy removes the object, so each rebuild
                // drops the old texture.
                _renderTexture.Release();
                Destroy(_renderTexture);
            }
            _renderTexture = new RenderTexture(1366, 768, 24)
            {
                name = RawImage.name,
            };
            Camera.targetTexture = _renderTexture;
            RawImage.texture = _renderTexture;
        }
    }
}
