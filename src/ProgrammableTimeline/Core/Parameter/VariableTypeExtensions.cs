/*
 * Maps between the VariableType enum and the CLR types int, float, double, string, bool and
 * UnityEngine.Object, in both directions.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ProgrammableTimeline.Core.Parameter {
    public static class VariableTypeExtensions {
        public static Type ToType(this VariableType variableType) {
            switch (variableType) {
                case VariableType.Int:
                    return typeof(int);
                case VariableType.Float:
                    return typeof(float);
                case VariableType.Double:
                    return typeof(double);
                case VariableType.String:
                    return typeof(string);
                case VariableType.Bool:
                    return typeof(bool);
                case VariableType.Object:
                    return typeof(Object);
                // Any enum value outside the six listed gives null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Exact type matches are checked first; every other type, including ones such as long that
        /// don't derive from UnityEngine.Object, ends up as Object.
        /// </summary>
        public static VariableType Create(Type type) {
            if (type == typeof(int)) {
                return VariableType.Int;
            }

            if (type == typeof(float)) {
                return VariableType.Float;
            }

            if (type == typeof(double)) {
                return VariableType.Double;
            }

            if (type == typeof(string)) {
                return VariableType.String;
            }

            if (type == typeof(bool)) {
                return VariableType.Bool;
            }

            if (type.IsSubclassOf(typeof(Object))) {
                return VariableType.Object;
            }

            return VariableType.Object;
        }
    }
}
