// Data binding kit: named root values read and written by path, and the binders that follow them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Core.Repeater;
using UnityEngine;

namespace Core.Binding
{
    /// <summary>
    /// Paths look like "Root.Member.Key[2].Other": the first segment names a value given to Set, then each
    /// segment is a field or property, a SceneData key or an array/IList index. A path starting with "@" is
    /// relative to the element of the nearest RepeatItem above the context ("@.Name" is "Target[index].Name").
    /// </summary>
    public static class DataBinding
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly Regex Segment = new Regex(@"([^.\[\]]+)|\[(\d+)\]");
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private static readonly HashSet<(string name, DataBinder binder)> _binders = new HashSet<(string, DataBinder)>();

        /// <summary>The binder being rebuilt, the context of GetValue(name) (set by DataBinder).</summary>
        internal static GameObject Rebuilding;

        public static void Set(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
                return;
            _values[name] = value;
            Changed(name);
        }

        public static object GetValue(string name)
        {
            return Read(Absolute(name, Rebuilding));
        }

        /// <summary>A missing value, or one that can't be converted to T, gives default(T).</summary>
        public static T GetValue<T>(string name, GameObject context)
        {
            var value = Read(Absolute(name, context));
            if (value is T result)
                return result;
            if (value == null)
                return default;
            try
            {
                return (T)ConvertTo(value, typeof(T));
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return default;
            }
        }

        /// <summary>Writes the value at the end of the path, then marks the binders of that path dirty.</summary>
        public static void SetValue(string name, object value, GameObject context)
        {
            var path = Absolute(name, context);
            // An empty name, or a relative one outside any repeat item, writes nothing.
            if (string.IsNullOrEmpty(path) || path[0] == '@')
                return;
            var segments = Segment.Matches(path);
            if (segments.Count == 1)
            {
                Set(path, value);
                return;
            }
            if (segments.Count == 0 || !_values.TryGetValue(segments[0].Value, out var owner))
                return;
            for (var i = 1; i < segments.Count - 1 && owner != null; i++)
                owner = Step(owner, segments[i]);
            if (owner == null || !Write(owner, segments[segments.Count - 1], value))
                return;
            Changed(path);
        }

        /// <summary>The binder is marked dirty whenever the value at that path, above or below it changes.</summary>
        public static void Register(string name, DataBinder binder)
        {
            if (!string.IsNullOrEmpty(name) && binder != null)
                _binders.Add((name, binder));
        }

        public static void CleanAll()
        {
            _values.Clear();
            _binders.Clear();
        }

        private static void Changed(string path)
        {
            _binders.RemoveWhere(entry => entry.binder == null);
            foreach (var (name, binder) in _binders.ToArray())
            {
                var bound = Absolute(name, binder.gameObject);
                if (Within(bound, path) || Within(path, bound))
                    binder.SetDirty(true);
            }
        }

        private static bool Within(string path, string root)
        {
            return path.StartsWith(root, StringComparison.Ordinal)
                && (path.Length == root.Length || path[root.Length] == '.' || path[root.Length] == '[');
        }

        /// <summary>Replaces a leading "@" with the element of the nearest initialized RepeatItem above the context.</summary>
        private static string Absolute(string path, GameObject context)
        {
            if (string.IsNullOrEmpty(path) || path[0] != '@' || context == null)
                return path;
            for (var t = context.transform; t != null; t = t.parent)
            {
                var item = t.GetComponent<RepeatItem>();
                if (item != null && item.Element != null)
                    return Absolute(item.Element + path.Substring(1), t.parent != null ? t.parent.gameObject : null);
            }
            return path;
        }

        private static object Read(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            var segments = Segment.Matches(path);
            if (segments.Count == 0 || !_values.TryGetValue(segments[0].Value, out var value))
                return null;
            for (var i = 1; i < segments.Count && value != null; i++)
                value = Step(value, segments[i]);
            return value;
        }

        private static object Step(object owner, Match segment)
        {
            if (!segment.Groups[1].Success)
            {
                var index = int.Parse(segment.Groups[2].Value);
                return owner is IList list && index < list.Count ? list[index] : null;
            }
            var name = segment.Value;
            if (owner is SceneData data)
                return data.Exist(name) ? data.Get<object>(name) : null;
            var field = owner.GetType().GetField(name, Members);
            if (field != null)
                return field.GetValue(owner);
            var property = owner.GetType().GetProperty(name, Members);
            return property != null && property.CanRead && property.GetIndexParameters().Length == 0
                ? property.GetValue(owner) : null;
        }

        private static bool Write(object owner, Match segment, object value)
        {
            var type = owner.GetType();
            if (!segment.Groups[1].Success)
            {
                var index = int.Parse(segment.Groups[2].Value);
                if (!(owner is IList list) || index >= list.Count)
                    return false;
                list[index] = ConvertTo(value, type.GetElementType() ?? type.GetGenericArguments().FirstOrDefault() ?? typeof(object));
                return true;
            }
            var name = segment.Value;
            if (owner is SceneData data)
            {
                // A key keeps the type it had, so a slider's float written to an int key stays an int.
                var old = data.Exist(name) ? data.Get<object>(name) : null;
                data.Set(name, old == null ? value : ConvertTo(value, old.GetType()));
                return true;
            }
            var field = type.GetField(name, Members);
            if (field != null)
            {
                field.SetValue(owner, ConvertTo(value, field.FieldType));
                return true;
            }
            var property = type.GetProperty(name, Members);
            if (property == null || !property.CanWrite)
                return false;
            property.SetValue(owner, ConvertTo(value, property.PropertyType));
            return true;
        }

        /// <summary>Numbers and strings go through Convert; an array is copied into an array of the wanted element type.</summary>
        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (value is Array array && type.IsArray)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                Array.Copy(array, copy, array.Length);
                return copy;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
