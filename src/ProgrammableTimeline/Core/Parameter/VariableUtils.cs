/*
 * Converts values to and from text through TypeDescriptor converters, turning any conversion
 * failure into a fallback value instead of an exception.
 */
using System;
using System.ComponentModel;
using ProgrammableTimeline.Core.Program;

namespace ProgrammableTimeline.Core.Parameter {
    public static class VariableUtils {
        public static string ConvertToString(object value, Type type) {
            var converter = TypeDescriptor.GetConverter(type);

            try {
                return converter.ConvertToString(value);
            }
            catch (Exception) {
                // A value the converter can't turn into text gives an empty string.
                return "";
            }
        }

        /// <summary>
        /// Null or empty text, or text that fails to parse (e.g. "abc" as int), gives the type's
        /// default for value types (0, false) and null otherwise.
        /// </summary>
        public static object ConvertFromString(string value, Type type) {
            if (string.IsNullOrEmpty(value))
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            var converter = TypeDescriptor.GetConverter(type);

            try {
                return converter.ConvertFromString(value);
            }
            catch (Exception) {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        public static string ConvertToString<T>(T value) {
            return ConvertToString(value, typeof(T));
        }

        public static T ConvertFromString<T>(string value) {
            return (T) ConvertFromString(value, typeof(T));
        }
    }
}
