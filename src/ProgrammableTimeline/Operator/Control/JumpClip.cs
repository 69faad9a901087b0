/*
 * Start hands the label in JumpTo to the program context's Jump and returns false. DisplayName
 * shows "->" and the label.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Parameter;

namespace ProgrammableTimeline.Operator.Control
{
    [Serializable]
    public class JumpClip : OperatorClip
    {
        [Label]
        public string JumpTo;
        public override string DisplayName(TimelineClip clip)
        {
            return "->" + JumpTo;
        }
        public override bool Start()
        {
            _programContext.Jump(JumpTo);
            return false;
        }
    }
}
