// Stand-in for Unity's animation: an Animator state machine run from a plain-data AnimatorController (built by the
// host's scene builders in place of the controller asset), StateMachineBehaviour callbacks, and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Host-facing controller data: parameters, states, transitions; the first state added is the default.</summary>
    public class AnimatorController : RuntimeAnimatorController
    {
        internal readonly List<(string name, AnimatorControllerParameterType type, float value)> m_Parameters =
            new List<(string, AnimatorControllerParameterType, float)>();
        public readonly List<AnimatorState> States = new List<AnimatorState>();
        public readonly List<AnimatorTransition> Transitions = new List<AnimatorTransition>();
        public string DefaultState;

        public AnimatorController Float(string name, float value = 0) => Param(name, AnimatorControllerParameterType.Float, value);
        public AnimatorController Int(string name, int value = 0) => Param(name, AnimatorControllerParameterType.Int, value);
        public AnimatorController Bool(string name, bool value = false) => Param(name, AnimatorControllerParameterType.Bool, value ? 1 : 0);
        public AnimatorController Trigger(string name) => Param(name, AnimatorControllerParameterType.Trigger, 0);

        AnimatorController Param(string name, AnimatorControllerParameterType type, float value)
        {
            m_Parameters.RemoveAll(p => p.name == name);
            m_Parameters.Add((name, type, value));
            return this;
        }

        public AnimatorState State(string name, float length = 1f, bool loop = false, float speed = 1f, string speedParameter = null)
        {
            var s = new AnimatorState { Name = name, Length = length, Loop = loop, Speed = speed, SpeedParameter = speedParameter };
            States.Add(s);
            DefaultState ??= name;
            return s;
        }

        /// <summary>A transition from the named state.</summary>
        public AnimatorTransition Transition(string from, string to) => Add(new AnimatorTransition { From = from, To = to });

        /// <summary>A transition from Any State (never to the state already playing).</summary>
        public AnimatorTransition AnyState(string to) => Add(new AnimatorTransition { To = to });

        AnimatorTransition Add(AnimatorTransition t) { Transitions.Add(t); return t; }

        internal AnimatorState Find(string name) =>
            name == null ? null : States.Find(s => s.Name == name || "Base Layer." + s.Name == name);

        internal AnimatorControllerParameterType? TypeOf(string name)
        {
            foreach (var p in m_Parameters) if (p.name == name) return p.type;
            return null;
        }
    }

    public class AnimatorState
    {
        public string Name;
        public float Length = 1f, Speed = 1f;
        public bool Loop;
        /// <summary>Float parameter multiplying the speed, or null.</summary>
        public string SpeedParameter;
        public readonly List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
        /// <summary>Method names sent to the Animator's GameObject when the state is entered.</summary>
        public readonly List<string> Events = new List<string>();
    }

    public class AnimatorTransition
    {
        public string From, To; // From null: Any State
        internal float? m_ExitTime;
        internal readonly List<(string param, int mode, float value)> m_Conditions = new List<(string, int, float)>();

        public AnimatorTransition If(string param) => Cond(param, 0, 0);
        public AnimatorTransition IfNot(string param) => Cond(param, 1, 0);
        public AnimatorTransition Greater(string param, float value) => Cond(param, 2, value);
        public AnimatorTransition Less(string param, float value) => Cond(param, 3, value);
        public AnimatorTransition Equals(string param, float value) => Cond(param, 4, value);
        public AnimatorTransition NotEqual(string param, float value) => Cond(param, 5, value);
        /// <summary>Fires when the state's normalized time reaches t (each loop for a looping state and t &lt; 1).</summary>
        public AnimatorTransition ExitTime(float t) { m_ExitTime = t; return this; }

        AnimatorTransition Cond(string param, int mode, float value) { m_Conditions.Add((param, mode, value)); return this; }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        public float speed { get; set; } = 1f;
        [NonSerialized] Dictionary<string, float> m_Values = new Dictionary<string, float>();
        [NonSerialized] AnimatorState m_Current;
        [NonSerialized] float m_Time;
        [NonSerialized] string m_Pending;
        [NonSerialized] float m_PendingTime;

        AnimatorController Controller => m_Controller as AnimatorController;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; Rebind(); }
        }

        // Coming on again restarts from the default state but keeps the parameters, also those set while it was off
        // (a scene's controllers set them during its load, while the scene's roots are inactive).
        internal override void EngineEnable()
        {
            base.EngineEnable();
            var kept = m_Values;
            Rebind();
            foreach (var p in kept) m_Values[p.Key] = p.Value;
        }

        void Rebind()
        {
            m_Values = new Dictionary<string, float>();
            m_Current = null;
            m_Pending = null;
            var c = Controller;
            if (c == null) return;
            foreach (var p in c.m_Parameters) m_Values[p.name] = p.value;
            m_Pending = c.DefaultState;
            m_PendingTime = 0;
        }

        float Get(string name) => m_Values.TryGetValue(name, out var v) ? v : 0;
        /// <summary>
        /// These setters store a value for any name, also one the controller lacks or one of
        /// another type; Unity warns that the parameter does not exist and keeps nothing.
        /// </summary>
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public float GetFloat(string name) => Get(name);
        public void SetInteger(string name, int value) => m_Values[name] = value;
        public int GetInteger(string name) => (int)Get(name);
        public void SetBool(string name, bool value) => m_Values[name] = value ? 1 : 0;
        public bool GetBool(string name) => Get(name) != 0;
        public void SetTrigger(string name) => m_Values[name] = 1;
        public void ResetTrigger(string name) => m_Values[name] = 0;

        /// <summary>
        /// The layer is ignored here, and so is the layerIndex of GetCurrentAnimatorStateInfo
        /// below. This Animator has a single state machine, while Unity keeps a current state per
        /// layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (Controller?.Find(stateName) == null) { Debug.LogWarning($"Animator.Play: state '{stateName}' could not be found"); return; }
            m_Pending = stateName;
            m_PendingTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(m_Current);

        AnimatorStateInfo Info(AnimatorState s) =>
            s == null ? default : new AnimatorStateInfo { m_Name = s.Name, normalizedTime = m_Time, length = s.Length };

        public void Update(float deltaTime) => Evaluate(deltaTime);
        internal void EngineTick(float dt) => Evaluate(dt);

        void Evaluate(float dt)
        {
            var c = Controller;
            if (c == null) return;
            var live = isActiveAndEnabled;
            bool Interrupted() => Controller != c || (live && !isActiveAndEnabled);
            if (m_Pending != null)
            {
                var s = c.Find(m_Pending);
                var t = m_PendingTime;
                m_Pending = null;
                if (!float.IsNegativeInfinity(t) || s != m_Current) Enter(s, float.IsNegativeInfinity(t) ? 0 : t);
                if (Interrupted()) return;
            }
            if (m_Current == null) return;
            var prev = m_Time;
            var multiplier = m_Current.SpeedParameter != null ? Get(m_Current.SpeedParameter) : 1f;
            m_Time += dt * speed * m_Current.Speed * multiplier / Mathf.Max(m_Current.Length, 1e-4f);
            foreach (var b in m_Current.Behaviours.ToArray())
                Engine.Guard(() => b.OnStateUpdate(this, Info(m_Current), 0));
            for (var i = 0; i < 8 && m_Current != null; i++)
            {
                var tr = FindTransition(c, prev);
                if (tr == null) break;
                foreach (var cond in tr.m_Conditions)
                    if (c.TypeOf(cond.param) == AnimatorControllerParameterType.Trigger) m_Values[cond.param] = 0;
                // The new state starts at once, with no blend: this stub has no transition
                // duration, while Unity crossfades from one state to the next over the
                // transition's duration.
                Enter(c.Find(tr.To), 0);
                if (Interrupted()) return;
                prev = 0;
            }
        }

        AnimatorTransition FindTransition(AnimatorController c, float prev)
        {
            // Any State transitions are checked first, as in Unity. Here they never lead to the
            // state already playing, while a Unity Any State transition may re-enter it, since
            // can-transition-to-self is on by default.
            foreach (var t in c.Transitions)
                if (t.From == null && t.To != m_Current.Name && Holds(t, prev)) return t;
            foreach (var t in c.Transitions)
                if (t.From == m_Current.Name && Holds(t, prev)) return t;
            return null;
        }

        bool Holds(AnimatorTransition t, float prev)
        {
            if (t.m_ExitTime is float e)
            {
                var reached = !m_Current.Loop ? m_Time >= e
                    : e < 1 ? Mathf.FloorToInt(m_Time - e) > Mathf.FloorToInt(prev - e) : prev < e && e <= m_Time;
                if (!reached) return false;
            }
            foreach (var (param, mode, value) in t.m_Conditions)
            {
                var v = Get(param);
                var ok = mode switch { 0 => v != 0, 1 => v == 0, 2 => v > value, 3 => v < value, 4 => v == value, _ => v != value };
                if (!ok) return false;
            }
            return true;
        }

        void Enter(AnimatorState s, float normalizedTime)
        {
            if (s == null) return;
            if (m_Current != null)
            {
                var old = m_Current;
                foreach (var b in old.Behaviours.ToArray())
                    Engine.Guard(() => b.OnStateExit(this, Info(old), 0));
            }
            m_Current = s;
            m_Time = normalizedTime;
            foreach (var b in s.Behaviours.ToArray())
                Engine.Guard(() => b.OnStateEnter(this, Info(s), 0));
            foreach (var name in s.Events.ToArray())
                Engine.Guard(() => gameObject.SendMessage(name, null, SendMessageOptions.DontRequireReceiver));
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Piecewise-linear curve through its keys, clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])keys.Clone();
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>
        /// Between two keys Unity interpolates with the keys' tangents, which are flat for
        /// Keyframe(time, value), so it eases in and out. This stub draws straight lines, so its
        /// values match Unity's only for curves made by Linear.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
    }
}
