// Stand-in for Unity's small services: time, host-set input and screen, application paths, PlayerPrefs kept in a
// file under persistentDataPath, logging, seedable randomness, async operations, yield instructions and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        internal static float s_Delta, s_UnscaledDelta;
        internal static int s_Frame;
        public static float time => (float)s_Time;
        public static float deltaTime => s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_Frame;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    /// <summary>Input state as the host sets it (Host.SetMouse, SetTouches, SetKey, SetButton).</summary>
    public static class Input
    {
        internal static Vector3 s_Mouse;
        internal static bool[] s_Buttons = new bool[3], s_PrevButtons = new bool[3];
        internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        internal static HashSet<string> s_Axes = new HashSet<string>(), s_PrevAxes = new HashSet<string>();
        internal static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition => s_Mouse;
        public static bool GetMouseButton(int b) => s_Buttons[b];
        public static bool GetMouseButtonDown(int b) => s_Buttons[b] && !s_PrevButtons[b];
        public static bool GetMouseButtonUp(int b) => !s_Buttons[b] && s_PrevButtons[b];
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int i) => s_Touches[i];
        public static bool GetKey(KeyCode k) => s_Keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => s_Keys.Contains(k) && !s_PrevKeys.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !s_Keys.Contains(k) && s_PrevKeys.Contains(k);
        public static bool GetButtonDown(string name) => s_Axes.Contains(name) && !s_PrevAxes.Contains(name);

        internal static void EndFrame()
        {
            Array.Copy(s_Buttons, s_PrevButtons, 3);
            s_PrevKeys = new HashSet<KeyCode>(s_Keys);
            s_PrevAxes = new HashSet<string>(s_Axes);
        }

        internal static void Reset()
        {
            s_Mouse = Vector3.zero;
            s_Buttons = new bool[3]; s_PrevButtons = new bool[3];
            s_Keys.Clear(); s_PrevKeys.Clear(); s_Axes.Clear(); s_PrevAxes.Clear();
            s_Touches = new Touch[0];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height start at fixed values here and change only when the host sets them,
        /// while Unity reports the real display size.
        /// </summary>
        public static int width { get; internal set; } = 1366;
        public static int height { get; internal set; } = 768;
    }

    public static class Application
    {
        internal static string s_DataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        public static string persistentDataPath => s_DataPath;
        public static int targetFrameRate { get; set; } = -1;
    }

    /// <summary>Key/value preferences kept in PlayerPrefs.txt under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null || s_LoadedFrom != FilePath)
                {
                    s_Values = new Dictionary<string, object>();
                    s_LoadedFrom = FilePath;
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            var parts = line.Split('\t');
                            if (parts.Length != 3) continue;
                            var key = Uri.UnescapeDataString(parts[0]);
                            var text = Uri.UnescapeDataString(parts[2]);
                            s_Values[key] = parts[1] == "i" ? int.Parse(text)
                                : parts[1] == "f" ? float.Parse(text, System.Globalization.CultureInfo.InvariantCulture)
                                : (object)text;
                        }
                }
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        /// <summary>
        /// Every Set and Delete rewrites the whole file at once, whereas Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Values)
            {
                var type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                var value = pair.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
                text.Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(type).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, text.ToString());
        }

        internal static void Forget() => s_Values = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Host.Write("Warning: " + message);
        public static void LogError(object message) => Host.Write("Error: " + message);
        public static void LogException(Exception e) => Engine.Report(e);
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        public static void InitState(int seed) => s_Rng = new System.Random(seed);
        public static float value => (float)s_Rng.NextDouble();
        /// <summary>
        /// value never reaches 1, so max is never returned, unlike Unity's float Range, which
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min < max ? s_Rng.Next(min, max) : min;
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is unloaded here; the operation only completes on a later frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => Engine.Schedule(null);
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>An operation the frame loop finishes on a later frame; awaited through the game's Core.Async.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Action m_Work;
        internal int m_ReadyFrame;
        Action<AsyncOperation> m_Completed;
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1, unlike Unity, which reports intermediate values
        /// while an operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal void Finish()
        {
            if (m_Work != null) Engine.Guard(m_Work);
            isDone = true;
            var handlers = m_Completed;
            m_Completed = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> handler in handlers.GetInvocationList()) Engine.Guard(() => handler(this));
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The limits are discarded here, while Unity keeps them in the attribute's min and max fields.
    /// </summary>
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type is taken here; Unity also has constructors for two and three
        /// types.
        /// </summary>
        public RequireComponent(Type type) { m_Type0 = type; }
    }
}
