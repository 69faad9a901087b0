/*
 * Converts a value into an existing variable while keeping that variable's type. Start resolves
 * Src to a string through ParameterUtils and converts the string with VariableUtils to the runtime
 * type of Dst's current value. It then stores the result with Set. The Type field only affects the
 * displayed name, such as "x = (int)y", not the conversion Start performs.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Parameter;

namespace ProgrammableTimeline.Operator.Process
{
    [Serializable]
    public class CastClip : OperatorClip
    {
        [Variable]
        public string Dst;

        [EnumDisplayName("Type")]
        public CastType Type;

        [Variable]
        public string Src;
        [Serializable]
        public enum CastType
        {
            [EnumDisplayName("int")]
            Int,
            [EnumDisplayName("float")]
            Float,
            [EnumDisplayName("double")]
            Double,
            [EnumDisplayName("string")]
            String,
            [EnumDisplayName("bool")]
            Bool
        }
        public string GetTypeString()
        {
            switch (Type)
            {
                case CastType.Int:
                    return "(int)";
                case CastType.Float:
                    return "(float)";
                case CastType.Double:
                    return "(double)";
                case CastType.String:
                    return "(string)";
                case CastType.Bool:
                    return "(bool)";
            }
            return "()";
        }
        public override string DisplayName(TimelineClip clip)
        {
            return $"{Dst} = {GetTypeString()}{Src}";
        }
        public T Cast<T>(object value)
        {
            return VariableUtils.ConvertFromString<T>(Src);
        }
        public override bool Start()
        {   
            var dst = _programContext.Get(Dst);
            // The target type comes from the value Dst already holds, not from the Type field.
            var cast = VariableUtils.ConvertFromString(ParameterUtils.GetStringValue(Src, _programContext), dst.GetType());
            _programContext.Set(Dst, cast);
            return true;
        }
    }
}
