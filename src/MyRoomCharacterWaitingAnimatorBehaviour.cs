using UnityEngine;

public class MyRoomCharacterWaitingAnimatorBehaviour : StateMachineBehaviour {
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Tapping the character is allowed again once the waiting state starts.
        Scenes.Home.HomeController.Instance.CharacterTapArea.interactable = true;
    }
}
