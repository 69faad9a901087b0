/*
 * Animator state hook: entering the state it is attached to makes the splash controller change to
 * the Title scene.
 */
using UnityEngine;

namespace Scenes.Splash
{
    public class NextSceneAnimatorBehaviour : StateMachineBehaviour
    {
        // OnStateEnterは、ステートが開始された時に呼び出されます
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            SplashController.Instance.SceneChange();
        }
    }
}
