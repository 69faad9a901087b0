using System;
using Core;
using Core.Behaviour;
using UnityEngine;

namespace Scenes.Splash
{
    public class SplashController : SceneBehaviour
    {
        public static SplashController Instance;

        private Animator animator;

        public Animator Animator
        {
            get
            {
                if (animator == null)
                    return animator = GetComponent<Animator>();
                return animator;
            }
        }

        /// <summary>
        /// The menu is hidden during the splash; if the menu controller does not exist yet, the
        /// exception is only logged, and Instance is already set.
        /// </summary>
        public override async System.Threading.Tasks.Task InitializeAsync()
        {
            try
            {
                Instance = this;
                Scenes.Menu.MenuController.Instance.SetEnable(false);
            }
            catch (NullReferenceException e)
            {
                Debug.Log(e);
            }
        }

        public void SceneChangeAnimation()
        {
            // The trigger drives the fade animation, whose state behaviour then changes the scene.
            Animator.SetTrigger("FadeOutTrigger");
        }

        public async void SceneChange()
        {

            await GameManager.ChangeScene("Title", new SceneData(), GameManager.LoadingType.Fast);
        }
    }
}
