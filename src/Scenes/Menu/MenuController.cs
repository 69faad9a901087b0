/*
 * Controls the slide-out menu shared across scenes. The CanvasGroup alpha shows or hides it. A
 * private flag records whether the open animation was triggered. The background takes raycasts
 * only while the menu is open. Navigation handlers play a sound, close the menu and load a scene.
 * ShowGauss ramps a blur over 0.3 seconds while holding time at zero.
 */
using Common.Definitions;
using Common.Sound;
using Core;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Menu
{
    public class MenuController : MonoBehaviour
    {
        [SerializeField]
        public Animator MenuAnimator;
        private bool _isMenuOpen = false;
        [SerializeField]
        public Image BG;

        public Gauss Gauss;

        private CanvasGroup canvasGroup;
        /// <summary>
        /// Fetched with GetComponent on first access and cached after that.
        /// </summary>
        public CanvasGroup CanvasGroup => canvasGroup != null ? canvasGroup : canvasGroup = GetComponent<CanvasGroup>();

        public static MenuController Instance;

        /// <summary>
        /// Instance is set when the menu wakes, so the last live menu wins.
        /// </summary>
        private void Awake()
        {
            // Because Awake runs per object, Instance ends up pointing at the most recently
            // awakened menu.
            Instance = this;
        }

        public void SetEnable(bool enable)
        {
            // Only alpha is set; interactable and blocksRaycasts are not touched here.
            CanvasGroup.alpha = enable ? 1 : 0;
        }

        public void OnOpenTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);

            // The guard stops Open from being triggered twice, but the sound plays either way.
            if (!_isMenuOpen)
            {
                MenuAnimator.SetTrigger("Open");
                _isMenuOpen = true;
                BG.raycastTarget = true;
            }
        }

        public void ShowGauss()
        {
            // Each tween step adds f * 8, the value is clamped to 0..1, and Resolution follows it
            // up to 10.
            float intencity = 0;

            Transition.Tween(this, 0.3f, Transition.EaseType.LINEAR, 0).Subscribe(f =>
            {
                intencity += f * 8;

                // timeScale is forced to 0 on every step and is not restored anywhere in this
                // method, not even on completion.
                Time.timeScale = 0;

                // For example, 0.9 plus a step of 0.4 gives 1.3, which is clamped to 1.
                intencity = Mathf.Clamp01(intencity);

                // The cast truncates, so an intensity of 0.45 gives a Resolution of 4.
                Gauss.Resolution = (int)(intencity * 10);
            }, () =>
            {
                Debug.Log("Gauss");
            });
        }

        public void OnClose()
        {
            // Close is triggered whether or not the menu is open; OnOtherTap checks the flag
            // before calling.
            MenuAnimator.SetTrigger("Close");
            _isMenuOpen = false;
            BG.raycastTarget = false;
        }

        public void OnCloseTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);
            OnClose();
        }

        public void OnOtherTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);

            if (_isMenuOpen)
            {
                OnClose();
            }
        }

        public async void OnMyRoomTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            OnClose();
            // Top and QuestSelect use NextScene's default loading type, while the other entries
            // pass Fast.
            await GameManager.NextScene("Top", new SceneData());
        }

        public async void OnQuestTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            OnClose();
            await GameManager.NextScene("QuestSelect", new SceneData());
        }

        public async void OnCharaTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            // Unlike the other entries, this one closes the menu only after the scene load has
            // been awaited.
            await GameManager.NextScene("CharaSkill", new SceneData(), GameManager.LoadingType.Fast);
            OnClose();
        }

        public async void OnZukanTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            OnClose();
            await GameManager.NextScene("Zukan", new SceneData(), GameManager.LoadingType.Fast);
        }

        public async void OnShopTap()
        {
            // The shop and item entries only close the menu; no scene is loaded.
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            OnClose();
        }

        public async void OnItemTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            OnClose();
        }

        public async void OnOptionTap()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            OnClose();
            await GameManager.NextScene("Option", new SceneData(), GameManager.LoadingType.Fast);
        }
    }
}
