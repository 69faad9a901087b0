/*
 * Draws touch effects through a separate camera into a screen-sized RenderTexture, which a
 * RawImage shows. While the RawImage object is active, Update turns each touch into a world point
 * in front of that camera. A touch that begins fires one burst from every tap system and, 0.1
 * seconds later, turns on drag mode. From then on, moving or resting touches carry the drag
 * systems along and emit from them, either every frame or on a frame-count rhythm. The isDrag flag
 * and the frame counter are shared by all touches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.TapEffect
{
    /// <summary>
    /// Holds one gesture's screen position, movement, phase flags, time step and drag distance.
    /// </summary>
    public class GestureInfo
    {
        public Vector3 ScreenPosition { get; set; } //タップ位置【デバイスによって変わる】
        public Vector3 DeltaPosition { get; set; } //変化位置
        public bool IsDown { get; set; } //タッチしたらture
        public bool IsUp { get; set; } //離したらture
        public bool IsDrag { get; set; } //ドラッグしたらture
        public double DeltaTime { get; set; } //deltaTime
        public Vector3 DragDistance { get; set; } //ドラッグ距離
    }

    /// <summary>
    /// Passes Input's touch count and touches array through unchanged.
    /// </summary>
    public static class InputEx
    {
        public static int touchCount => Input.touchCount;

        public static Touch[] touches => Input.touches;
    }

    public class TapEffector : MonoBehaviour
    {
        public enum touchColors
        {
            White,
            Blue,
            Yellow,
            Orange,
            Red
        }

        [SerializeField] private Camera _targetCamera = null;
        /// <summary>
        /// Matched to TapEffectEmits by index; when TapEffectEmits is null each system emits 1, and
        /// when it is set it needs an entry for every system.
        /// </summary>
        [SerializeField] private ParticleSystem[] TapEffectItems = null;
        [SerializeField] private int[] TapEffectEmits = null;
        /// <summary>
        /// DragEffectEmits and DragEffectEmitFlags are read by the same index as these systems; a
        /// null flag array counts as false for each system.
        /// </summary>
        [SerializeField] private ParticleSystem[] DragEffectItems = null;
        [SerializeField] private int[] DragEffectEmits = null;
        [SerializeField] private bool[] DragEffectEmitFlags = null;
        /// <summary>
        /// Rises once per moving or resting touch, even before drag mode is on, so two fingers add
        /// 2 per frame.
        /// </summary>
        private int _frameCount = 0;
        [SerializeField] private RawImage _rawImage;
        private RenderTexture _renderTexture;

        public Camera TargetCamera
        {
            get => _targetCamera;
            set => _targetCamera = value;
        }

        public RawImage TargetRawImage
        {
            get => _rawImage;
            set => _rawImage = value;
        }

        private void DelayDrag()
        {
            // Runs through Invoke 0.1 seconds after a touch begins.
            isDrag = true;
        }

        void Awake()
        {
            isDrag = false;
            InitRenderTexture();
        }

        void InitRenderTexture()
        {
            // The image is transparent while its texture is replaced, and becomes opaque again
            // once the new texture is assigned.
            _rawImage.color = new Color(1f, 1f, 1f, 0f);
            // Sized to the screen; Update rebuilds it when the screen size changes, and the old one
            // is released.
            if (_renderTexture != null)
            {
                _renderTexture.Release();
                Destroy(_renderTexture);
            }
            // Screen-sized, with a 24-bit depth buffer and ARGB32 color.
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
            // The camera renders into the texture instead of the screen, and the RawImage displays
            // that texture.
            TargetCamera.targetTexture = _renderTexture;
            
            TargetRawImage.texture = _renderTexture;
            _rawImage.color = new Color(1f, 1f, 1f, 1f);
        }

        public void ShowTapEffect(bool isShow = true)
        {
            // Hiding the RawImage also makes Update skip all touch handling.
            TargetRawImage.gameObject.SetActive(isShow);
        }

        private Vector2 oldPosition;
        private bool isDrag;

        void Update()
        {
            if (!TargetRawImage.gameObject.activeSelf)
                return;

            //マルチタッチできるようにした
            foreach (var touch in InputEx.touches)
            {
                // The size is checked per touch, so a screen resize is picked up only once a touch
                // arrives.
                if (Screen.width != _renderTexture.width || Screen.height != _renderTexture.height)
                {
                    InitRenderTexture();
                }

                //スクリーンのかなり奥に設定した
                Vector3 position = TargetCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0) +
                                                                   new Vector3(TargetCamera.transform.forward.x,
                                                                       TargetCamera.transform.forward.y,
                                                                       TargetCamera.transform.forward.z *
                                                                       (_renderTexture.height / (float) _renderTexture.width >=
                                                                        1
                                                                           ? (float) _renderTexture.height /
                                                                             (float) _renderTexture.width * 2
                                                                           : 1)));

                //一個タップしただけ。
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // A new touch switches drag mode off for every touch until its DelayDrag
                        // runs.
                        isDrag = false;
                        for (int idx = 0; idx < TapEffectItems.Length; idx++)
                        {
                            var item = TapEffectItems[idx];
                            item.transform.position = position; //タップ位置
                            item.Emit(TapEffectEmits?[idx] ?? 1); //ここでタップ時の数
                        }

                        // Each begun touch queues its own DelayDrag, and Ended does not cancel it,
                        // so the flag turns on 0.1 seconds later even if that touch has already
                        // lifted.
                        Invoke(nameof(DelayDrag), 0.1f);
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        if (isDrag)
                        {
                            for (int idx = 0; idx < DragEffectItems.Length; idx++)
                            {
                                var item = DragEffectItems[idx];
                                item.transform.position = position; //繋がったやつ

                                // A true flag emits the system's count every frame; otherwise
                                // emission follows the frame counter.
                                if (DragEffectEmitFlags?[idx] ?? false) //デフォルトfalse
                                {
                                    item.Emit(DragEffectEmits?[idx] ?? 1);
                                }
                                else
                                {
                                    
                                    var emitCount = DragEffectEmits?[idx] ?? 1;
                                    // Counts above 1 emit when the counter is a multiple of 5, and
                                    // counts of 1 or less when it is a multiple of 4; for example,
                                    // a count of 3 emits at counter values 0, 5 and 10.
                                    if (emitCount > 1)
                                    {
                                        if (_frameCount % 5 == 0)
                                        {

                                            item.Emit(emitCount);

                                        }

                                    }
                                    else
                                    {
                                        if (_frameCount % 4 == 0)
                                        {

                                            item.Emit(emitCount);

                                        }
                                    }

                                }
                                
                            }

                        }

                        _frameCount++; //ドラッグ中のフレーム数を増やす
                        break;
                    // Only Ended clears the flag; TouchPhase.Canceled matches no case and leaves
                    // it as it was.
                    case TouchPhase.Ended:
                        isDrag = false;
                        break;
                }
            }
        }
    }
}
