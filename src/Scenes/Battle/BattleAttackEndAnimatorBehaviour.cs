/*
 * Entering the animator state that carries this behaviour tells the scene's player character that
 * its attack has ended.
 */
using Scenes.Battle.Character;
using UnityEngine;

namespace Scenes.Battle
{
    public class BattleAttackEndAnimatorBehaviour : StateMachineBehaviour
    {
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            BattleController.Instance.TargetCharacter.AttackEnd();
        }
    }
}
