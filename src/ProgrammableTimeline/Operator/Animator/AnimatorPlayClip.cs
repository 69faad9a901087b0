/*
 * Plays the named state on the inherited Layer when playback reaches the clip, then waits for
 * WaitState like its base class. Without an Animator it neither plays nor waits.
 */
using System;
using ProgrammableTimeline.Attribute;
using UnityEngine;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Operator.Animator {
    [Serializable]
    public class AnimatorPlayClip : AnimatorWaitClip {
        public string PlayState;

        public override string DisplayName(TimelineClip clip) {
            return "[A] Play " + PlayState;
        }

        public override bool Start() {
            var anim = _target.GetComponent<UnityEngine.Animator>();
            if (anim == null) {
                return true;
            }

            anim.Play(PlayState, Layer);

            return base.Start();
        }
    }
}
