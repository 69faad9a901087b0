/*
 * Assigns a value to a declared variable when playback reaches the clip. Src, a literal or a
 * "$variable", is converted to the runtime type of Dst's current value; Dst "count" holding int 2
 * with Src "5" gives int 5.
 */
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Parameter;
using UnityEngine;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Operator.Process {
    [global::System.Serializable]
    public class AssignClip : OperatorClip {
        [Variable] public string Dst;

        [Parameter] [HideInInspector] public string Src;

        public override string DisplayName(TimelineClip clip) {
            return Dst + " = " + ParameterUtils.GetDisplayName(Src);
        }

        /// <summary>
        /// Always returns true, so an assignment never blocks later programs.
        /// </summary>
        public override bool Start() {
            var dst = _programContext.Get(Dst);
            var src = ParameterUtils.GetValue(Src, _programContext, dst.GetType());
            _programContext.Set(Dst, src);

            return true;
        }
    }
}
