/*
 * Extends the UI Toggle so that the Image on the same object shows SelectedSprite while the toggle
 * is on and NotSelectedSprite while it is off, refreshed on every value change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Common.SpriteSwapToggle
{
    /**
     * SpriteSwapToggle
     * toggle切り替えでtexture切り替えるのに使います
     */
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public class SpriteSwapToggle : Toggle
    {
        [Header("For SpriteSwap")] public Sprite SelectedSprite; // trueSprite
        public Sprite NotSelectedSprite; // FalseSprite
        private Image _image;

        public Image Image => _image ? _image : _image = GetComponent<Image>();

        protected override void Awake()
        {
            base.Awake();
            onValueChanged.AddListener(ChangeToggle);
            // Sets the sprite once at wake to match the starting isOn; the argument is ignored
            // because isOn is read directly.
            ChangeToggle(true);
        }

        private void ChangeToggle(bool _)
        {
            Image.sprite = isOn
                ? SelectedSprite
                : NotSelectedSprite;
        }
    }
}
