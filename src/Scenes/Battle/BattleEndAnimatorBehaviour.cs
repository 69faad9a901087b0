/*
 * Entering the animator state that carries this behaviour starts the battle scene's return to the
 * quest select scene.
 */
using Scenes.Battle.Character;
using UnityEngine;

namespace Scenes.Battle
{
    public class BattleEndAnimatorBehaviour : StateMachineBehaviour
    {
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            BattleController.Instance.BackToQuestSelectScene();
        }
    }
}
