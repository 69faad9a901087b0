/*
 * Passes a screen tap on the quest failed screen to the Animator on the same object as its Tapped
 * trigger. The Animator is fetched and cached on first use.
 */
using Common.Definitions;
using Common.Sound;
using ProgrammableTimeline.Core.Extensions;
using UnityEngine;
using UnityEngine.Playables;

namespace Scenes.Quest.Failed
{
    public class QuestFailed : MonoBehaviour
    {
        private Animator animator;
        public Animator Animator => animator != null ? animator : animator = GetComponent<Animator>();

        public void OnScreenTap()
        {
            Animator.SetTrigger("Tapped");
        }
    }
}
