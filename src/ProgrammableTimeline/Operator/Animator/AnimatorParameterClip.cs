/*
 * Sets one Animator parameter on the target when playback reaches the clip, reading Value as a
 * literal or a "$variable". It then waits for the inherited WaitState like any animator wait clip.
 */
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Parameter;
using UnityEngine;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Operator.Animator {
    [global::System.Serializable]
    public class AnimatorParameterClip : AnimatorWaitClip {
        [global::System.Serializable]
        public enum ParameterType {
            Float,
            Integer,
            Bool,
            Trigger
        }

        public ParameterType Type;

        public string Key;

        [Parameter] [HideInInspector] public string Value;

        /// <summary>
        /// Shows Value as written, e.g. "[A] Speed = $spd".
        /// </summary>
        public override string DisplayName(TimelineClip clip) {
            return "[A] " + Key + " = " + Value;
        }

        /// <summary>
        /// Without an Animator on the target it returns true at once: no parameter is set and no
        /// wait begins.
        /// </summary>
        public override bool Start() {
            var anim = _target.GetComponent<UnityEngine.Animator>();
            if (anim == null) {
                return true;
            }

            switch (Type) {
                case ParameterType.Float:
                    anim.SetFloat(Key, ParameterUtils.GetValue<float>(Value, _programContext));
                    break;
                case ParameterType.Integer:
                    anim.SetInteger(Key, ParameterUtils.GetValue<int>(Value, _programContext));
                    break;
                case ParameterType.Bool:
                    anim.SetBool(Key, ParameterUtils.GetValue<bool>(Value, _programContext));
                    break;
                // A true value sets the trigger and false resets it, so "false" clears a trigger
                // left pending.
                case ParameterType.Trigger:
                    if (ParameterUtils.GetValue<bool>(Value, _programContext)) {
                        anim.SetTrigger(Key);
                    }
                    else {
                        anim.ResetTrigger(Key);
                    }

                    break;
            }

            // Hands over to the inherited wait, which returns false and blocks unless WaitState is
            // empty.
            return base.Start();
        }
    }
}
