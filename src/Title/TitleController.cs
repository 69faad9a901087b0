/*
 * Title scene controller. It disables the menu during initialization, plays the title BGM, and
 * runs the fade-out animation and the switch to the Top scene.
 */
using UnityEngine;
using System;
using System.Threading.Tasks;
using Core.Behaviour;
using Core;
using Common.Sound;
using Common.Definitions;
using Scenes.Menu;

namespace Title
{
    public class TitleController : SceneBehaviour
    {
        Animator animator;
        public Animator Animator
        {
            get
            {
                // Fetched from this GameObject on first use, then cached.
                return animator != null ? animator : (animator = GetComponent<Animator>());
            }
        }

        public override async Task InitializeAsync()
        {
            try
            {
                MenuController.Instance.SetEnable(false);
            }
            catch (System.NullReferenceException e)
            {
                // A NullReferenceException here is logged, and initialization still completes.
                Debug.Log(e);
            }
        }

        void Start()
        {
            SoundManager.PlayBGM(Definitions.Instance.GetBGM("Title").AudioClip, 0, true);
        }

        public void SceneChangeAnimation()
        {
            SoundManager.PlaySE(Definitions.Instance.GetSystemSE("QuestDecide").AudioClip);
            // The fade is not awaited, so the animation trigger fires while the BGM is still
            // fading.
            SoundManager.FadeoutBGM(0, 1f);
            Animator.SetTrigger("FadeOutTrigger");
        }

        public async void SceneChange()
        {
            await GameManager.ChangeScene("Top", new SceneData(), GameManager.LoadingType.Normal);
        }
    }
}
