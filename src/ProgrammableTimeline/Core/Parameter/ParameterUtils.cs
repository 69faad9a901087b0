/*
 * Parameter strings are either literals or names prefixed with "$" that refer to variables. These
 * helpers add and strip that prefix. They turn a parameter string into a value either by reading
 * the named variable from a ProgramContext or by parsing the literal.
 */
using System;
using ProgrammableTimeline.Core.Program;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ProgrammableTimeline.Core.Parameter {
    public static class ParameterUtils {
        public static bool IsVariable(string name) {
            if (string.IsNullOrEmpty(name)) {
                return false;
            }

            return name.StartsWith("$");
        }

        public static string SerializeName(string name, bool isVariable) {
            if (isVariable) {
                return "$" + name;
            }

            return name;
        }

        /// <summary>
        /// With isVariable true the first character is removed, e.g. "$speed" becomes "speed";
        /// otherwise the name comes back unchanged.
        /// </summary>
        public static string DeserializeName(string name, bool isVariable) {
            if (isVariable) {
                return name.Remove(0, 1);
            }

            return name;
        }

        public static string GetDisplayName(string name) {
            if (IsVariable(name)) {
                return DeserializeName(name, true);
            }

            return name;
        }

        /// <summary>
        /// "$hp" reads variable hp through Get(name, type), and a missing variable gives null. A
        /// literal such as "2.5" with float is parsed by VariableUtils, and text that fails to
        /// parse gives the type's default.
        /// </summary>
        public static object GetValue(string value, ProgramContext programContext, Type type) {
            if (IsVariable(value)) {
                value = DeserializeName(value, true);
                if (programContext.Exist(value)) {
                    return programContext.Get(value, type);
                }
            }
            else {
                value = DeserializeName(value, false);

                return VariableUtils.ConvertFromString(value, type);
            }

            return null;
        }

        public static T GetValue<T>(string value, ProgramContext programContext) {
            return (T) GetValue(value, programContext, typeof(T));
        }

        /// <summary>
        /// An existing variable gives its value's ToString. A missing one gives its name without
        /// "$", e.g. "$hp" gives "hp", and a literal is returned as is.
        /// </summary>
        public static string GetStringValue(string value, ProgramContext programContext) {
            if (IsVariable(value)) {
                value = DeserializeName(value, true);
                if (programContext.Exist(value)) {
                    return programContext.Get(value).ToString();
                }
            }

            value = DeserializeName(value, false);
            return value;
        }
    }
}
