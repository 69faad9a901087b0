/*
 * Writes a parameter to the Unity console. Start resolves Log to a string through the program
 * context. When Log refers to a variable, the line is "name = value". For a literal, only the
 * value is written.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Parameter;

namespace ProgrammableTimeline.Operator.System
{
    [Serializable]
    public class LogClip : OperatorClip
    {
        [Parameter]
        public string Log;
        public override string DisplayName(TimelineClip clip)
        {
            return $"Log({ParameterUtils.GetDisplayName(Log)})";
        }
        public override bool Start()
        {
            var log = ParameterUtils.GetStringValue(Log, _programContext);
            if (ParameterUtils.IsVariable(Log))
            {
                var value = ParameterUtils.DeserializeName(Log, true);
                Debug.Log(value + " = " + log);
            }
            else
            {
                Debug.Log(log);
            }
            return true;
        }
    }
}
