/*
 * Loading overlay. FadeIn may show a random tip, resets the progress display, activates the object
 * and drives the animator into its Loading state. FadeOut plays the animator back to Idle before
 * deactivating the object. Process sets the percentage text and slider in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Behaviour;
using Velnelin.Scenes.Game.Tips;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Loading
{
    [RequireComponent(typeof(Animator))]
    public class Loading : MonoBehaviour
    {
        private Animator _animator;

        public Animator Animator => _animator ?? (_animator = GetComponent<Animator>());

        private float _percent;

        public Tips Tips;
        public Text PercentText;
        public Slider ProgressBar;

        private readonly List<(string, string)> _tipContents = new List<(string, string)>
        {
            ("" , ""),
            ("" , ""),
            ("" , ""),
            ("" , "")
        };

        private void Awake()
        {
            Process(0f);
        }

        public async Task FadeIn(bool fast)
        {
            // A fast fade hides the tips instead of picking one, and plays the animation at four
            // times speed.
            if (fast)
            {
                if (Tips != null) Tips.Disable();
            }
            else
            {
                if (_tipContents.Count > 0)
                {
                    var index = UnityEngine.Random.Range(0, _tipContents.Count);
                    var content = _tipContents[index];
                    if (Tips != null) Tips.Set(content.Item1, content.Item2);
                    if (Tips != null) Tips.Enable();
                }
            }

            Process(0f);
            gameObject.SetActive(true);
            Animator.SetFloat("Speed", fast ? 4f : 1f);
            Animator.SetBool("Loading", true);

            await this.WaitAnimator(Animator, "Loading");
        }

        public async Task FadeOut(bool fast)
        {
            // Returns at once when the overlay is already hidden.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Animates out only when layer 0 is in the Loading state; otherwise the overlay is
            // simply deactivated.
            if (Animator.GetCurrentAnimatorStateInfo(0).IsName("Loading"))
            {
                Animator.SetFloat("Speed", fast ? 2f : 1f);
                Animator.SetBool("Loading", false);

                await this.WaitAnimator(Animator, "Idle");
            }

            gameObject.SetActive(false);
        }

        public void Process(float percentage)
        {
            _percent = percentage;
            // N2 gives two decimals, so Process(42.5f) shows 42.50% and sets the slider to 42.5.
            if (PercentText != null) PercentText.text = _percent.ToString("N2") + "%";
            if (ProgressBar != null) ProgressBar.value = _percent;
        }
    }
}
