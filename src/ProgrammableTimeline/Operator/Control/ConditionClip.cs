/*
 * Base for clips that test a condition of the form Left Op Right against the program's variables.
 * Left names a variable. Right is a parameter string holding either a literal or a variable
 * reference, as ParameterUtils decides. Compare reads both values from the program context,
 * unboxes them to the runtime type of Left's value and applies Comp. DisplayName renders the same
 * condition as text. Subclasses call Compare from their Start and End.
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
    public class ConditionClip : BlockClip
    {
        [HideInInspector]
        [Variable]
        public string Left;

        [HideInInspector]
        [EnumDisplayName("Op")]
        public OperatorType Op;
        [HideInInspector]
        [Parameter]
        public string Right;

        [Serializable]
        public enum OperatorType
        {
            [EnumDisplayName("==")]
            Equal,
            [EnumDisplayName("!=")]
            NotEqual,
            [EnumDisplayName("<")]
            Greater,
            [EnumDisplayName("<=")]
            GreaterEqual,
            [EnumDisplayName(">")]
            Lesser,
            [EnumDisplayName(">=")]
            LessorEqual
        }
        /// <summary>
        /// Each value maps to the symbol its EnumDisplayName shows, so Greater prints "&lt;" and
        /// Lesser prints "&gt;". This matches how Comp evaluates them.
        /// </summary>
        public string GetOperatorString()
        {
            switch (Op)
            {
                case OperatorType.Equal:
                    return "==";
                case OperatorType.NotEqual:
                    return "!=";
                case OperatorType.Greater:
                    return "<";
                case OperatorType.GreaterEqual:
                    return "<=";
                case OperatorType.Lesser:
                    return ">";
                case OperatorType.LessorEqual:
                    return ">=";
            }
            return "";
        }
        /// <summary>
        /// Equality against the literals True or False is shortened. Example: Left "flag" with "==
        /// True" shows "(flag)", and with "== False" it shows "(!flag)". Everything else shows
        /// "(Left op Right)".
        /// </summary>
        public override string DisplayName(TimelineClip clip)
        {
            if (Left == "-")
            {
                return "(true)";
            }

            string rightParameter = ParameterUtils.GetDisplayName(Right);
            if (Op == OperatorType.Equal)
            {
                if (rightParameter == "True")
                {
                    return $"({Left})";
                }
                else if (rightParameter == "False")
                {
                    return $"(!{Left})";
                }
            }
            return $"({Left} {GetOperatorString()} {rightParameter})";
        }
        /// <summary>
        /// Works from the sign of CompareTo. Example: param1 3 and param2 5 give a negative result,
        /// so Greater and GreaterEqual return true, and Lesser, LessorEqual and Equal return false.
        /// </summary>
        public bool Comp<T>(T param1, T param2) where T : IComparable
        {
            var result = param1.CompareTo(param2);
            switch (Op)
            {
                case OperatorType.Equal:
                    return result == 0;
                case OperatorType.NotEqual:
                    return result != 0;
                case OperatorType.Greater:
                    return result <= -1;
                case OperatorType.GreaterEqual:
                    return result <= 0;
                case OperatorType.Lesser:
                    return result >= 1;
                case OperatorType.LessorEqual:
                    return result >= 0;
            }
            return false;
        }
        /// <summary>
        /// Both values must have the same runtime type, because param2 is unboxed to the type
        /// param1 has. A Left value of any other type makes the result false.
        /// </summary>
        public bool Compare()
        {
            if (Left == "-")
            {
                return true;
            }

            var param1 = _programContext.Get(Left);
            object param2;

            if (ParameterUtils.IsVariable(Right))
            {
                var variableName = ParameterUtils.DeserializeName(Right, true);
                param2 = _programContext.Get(variableName);
            }
            else
            {
                // A literal Right is converted using Left's variable, so "5" becomes an int when
                // Left holds an int.
                param2 = _programContext.Convert(Left, Right);
            }

            if (param1 is int)
            {
                return Comp((int)param1, (int)param2);
            }
            else if (param1 is float)
            {
                return Comp((float)param1, (float)param2);
            }
            else if (param1 is double)
            {
                return Comp((double)param1, (double)param2);
            }
            else if (param1 is string)
            {
                return Comp((string)param1, (string)param2);
            }
            else if (param1 is bool)
            {
                // bool is compared through IComparable as well, where false sorts before true.
                return Comp((bool)param1, (bool)param2);
            }
            return false;
        }
    }
}
