/*
 * Entering the owning animator state reports the quest as failed to the battle controller.
 */
using Scenes.Battle;
using UnityEngine;

public class TimeupTrigger : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        BattleController.Instance.QuestFailed();
    }
}
