/*
 * Applies an arithmetic or logical assignment to a program variable, in the form Dst op= Src.
 * Start reads Dst's current value and picks the Calc overload by its runtime type. It reads Src as
 * that type through ParameterUtils and writes the result back with Set. The enum's display labels
 * and GetOperatorString give the operator symbols used in the clip name.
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
    public class CalcClip : OperatorClip
    {
        [Variable]
        public string Dst;

        [EnumDisplayName("Op")]
        public OperatorType Op;

        [HideInInspector]
        [Parameter]
        public string Src;
        [Serializable]
        public enum OperatorType
        {
            [EnumDisplayName("=")]
            Assign,
            [EnumDisplayName("+=")]
            Add,
            [EnumDisplayName("-=")]
            Subtract,
            [EnumDisplayName("*=")]
            Multiply,
            [EnumDisplayName("∕=")]
            Divide,
            [EnumDisplayName("%=")]
            Remainder
        }
        public string GetOperatorString()
        {
            switch (Op)
            {
                case OperatorType.Assign:
                    return "=";
                case OperatorType.Add:
                    return "+=";
                case OperatorType.Subtract:
                    return "-=";
                case OperatorType.Multiply:
                    return "*=";
                case OperatorType.Divide:
                    return "/=";
                case OperatorType.Remainder:
                    return "%=";
            }
            return "";
        }
        public override string DisplayName(TimelineClip clip)
        {
            return $"{Dst} {GetOperatorString()} {ParameterUtils.GetDisplayName(Src)}";
        }
        /// <summary>
        /// Uses C# integer rules. Example: 7 / 2 gives 3, and -7 % 3 gives -1. A zero divisor
        /// throws DivideByZeroException for Divide and Remainder.
        /// </summary>
        public int Calc(int param1, int param2)
        {
            switch (Op)
            {
                case OperatorType.Assign:
                    return param2;
                case OperatorType.Add:
                    return param1 + param2;
                case OperatorType.Subtract:
                    return param1 - param2;
                case OperatorType.Multiply:
                    return param1 * param2;
                case OperatorType.Divide:
                    return param1 / param2;
                case OperatorType.Remainder:
                    return param1 % param2;
            }
            return 0;
        }
        /// <summary>
        /// The arithmetic runs in float and is widened to double on return, so for a float variable
        /// Start hands Set a boxed double. Dividing by zero gives infinity or NaN instead of
        /// throwing.
        /// </summary>
        public double Calc(float param1, float param2)
        {
            switch (Op)
            {
                case OperatorType.Assign:
                    return param2;
                case OperatorType.Add:
                    return param1 + param2;
                case OperatorType.Subtract:
                    return param1 - param2;
                case OperatorType.Multiply:
                    return param1 * param2;
                case OperatorType.Divide:
                    return param1 / param2;
                case OperatorType.Remainder:
                    return param1 % param2;
            }
            return 0.0;
        }
        public double Calc(double param1, double param2)
        {
            switch (Op)
            {
                case OperatorType.Assign:
                    return param2;
                case OperatorType.Add:
                    return param1 + param2;
                case OperatorType.Subtract:
                    return param1 - param2;
                case OperatorType.Multiply:
                    return param1 * param2;
                case OperatorType.Divide:
                    return param1 / param2;
                case OperatorType.Remainder:
                    return param1 % param2;
            }
            return 0.0;
        }
        /// <summary>
        /// Only Assign and Add (concatenation) change the string. Every other operator returns
        /// param1 unchanged.
        /// </summary>
        public string Calc(string param1, string param2)
        {
            switch (Op)
            {
                case OperatorType.Assign:
                    return param2;
                case OperatorType.Add:
                    return param1 + param2;
            }
            return param1;
        }
        /// <summary>
        /// Add is OR, Subtract is NOR, Multiply is AND and Divide is NAND. Remainder returns
        /// param1. Example: with true and false, Add gives true, Subtract false, Multiply false and
        /// Divide true.
        /// </summary>
        public bool Calc(bool param1, bool param2)
        {
            switch (Op)
            {
                case OperatorType.Assign:
                    return param2;
                case OperatorType.Add:
                    return param1 | param2;
                case OperatorType.Subtract:
                    return !(param1 | param2);
                case OperatorType.Multiply:
                    return param1 & param2;
                case OperatorType.Divide:
                    return !(param1 & param2);
            }
            return param1;
        }
        public override bool Start()
        {
            // The current value decides the overload, so Src is read as whatever type the variable
            // already holds.
            var dst = _programContext.Get(Dst);
            if (dst is int)
            {
                dst = Calc((int)dst, ParameterUtils.GetValue<int>(Src, _programContext));
            }
            else if (dst is float)
            {
                dst = Calc((float)dst, ParameterUtils.GetValue<float>(Src, _programContext));
            }
            else if (dst is double)
            {
                dst = Calc((double)dst, ParameterUtils.GetValue<double>(Src, _programContext));
            }
            else if (dst is string)
            {
                dst = Calc((string)dst, ParameterUtils.GetValue<string>(Src, _programContext));
            }
            else if (dst is bool)
            {
                dst = Calc((bool)dst, ParameterUtils.GetValue<bool>(Src, _programContext));
            }
            // Set always runs. A variable of any other type is written back with its value
            // unchanged.
            _programContext.Set(Dst, dst);
            return true;
        }
    }
}
