/*
 * Switches off the animator's whole GameObject as soon as the animator enters the state carrying
 * this behaviour.
 */
using UnityEngine;

namespace Common
{
    public class InactiveAnimatorBehaviour : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.gameObject.SetActive(false);
        }
    }
}
