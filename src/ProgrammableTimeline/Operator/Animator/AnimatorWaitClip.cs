/*
 * Holds the program while the target's Animator is awaited. Start calls Wait, which pauses the
 * director, awaits WaitAnimator for WaitState on Layer, and resumes the director afterwards; Start
 * itself returns false.
 */
using System;
using Core.Behaviour;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using UnityEngine;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Operator.Animator {
    [global::System.Serializable]
    public class AnimatorWaitClip : OperatorClip {
        public string WaitState = "Idle";

        public int Layer = 0;

        public override string DisplayName(TimelineClip clip) {
            return "[A] Wait " + WaitState;
        }

        /// <summary>
        /// The code before the await runs inside Start, so the director is already paused when
        /// Start returns and Execute pins the playhead to this clip. A GameBehaviour is added when
        /// the target has no MonoBehaviour to call WaitAnimator on.
        /// </summary>
        public async void Wait() {
            var anim = _target.GetComponent<UnityEngine.Animator>();
            if (anim == null)
                return;

            var monoBehaviour = _target.GetComponent<MonoBehaviour>();
            if (monoBehaviour == null) {
                monoBehaviour = _target.AddComponent<GameBehaviour>();
            }

            _programContext.PlayableDirector.Pause();
            await monoBehaviour.WaitAnimator(anim, WaitState, Layer);
            _programContext.PlayableDirector.Resume();
        }

        /// <summary>
        /// An empty WaitState skips waiting and lets later programs run.
        /// </summary>
        public override bool Start() {
            if (string.IsNullOrEmpty(WaitState)) {
                return true;
            }

            Wait();

            return false;
        }
    }
}
