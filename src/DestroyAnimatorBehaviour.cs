/*
 * Destroys the animator's GameObject as soon as the owning animator state is entered.
 */
using UnityEngine;

public class DestroyAnimatorBehaviour : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Destroy(animator.gameObject);
    }
}
