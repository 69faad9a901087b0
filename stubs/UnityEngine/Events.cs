// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvents with runtime and persistent (scene-serialized) listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One serialized listener: a method, by name, on a target object (Instantiate copies it and remaps the target).
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool passArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> listeners;

        public int GetPersistentEventCount() => persistentCalls.Count;
        public string GetPersistentMethodName(int index) => persistentCalls[index].methodName;
        public void RemoveAllListeners() => listeners?.Clear();

        // Host-facing: what a scene file serializes; call.Target must be a UnityEngine.Object, its method is called by name.
        public void AddPersistentListener(UnityAction call) => AddPersistent(call, false);

        private protected void AddPersistent(Delegate call, bool passArgument)
        {
            if (!(call.Target is Object target)) throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object.");
            persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, passArgument = passArgument });
        }

        private protected void AddDelegate(Delegate call) => (listeners ??= new List<Delegate>()).Add(call);
        private protected void RemoveDelegate(Delegate call) => listeners?.Remove(call);

        // Persistent calls first (destroyed targets skipped), then the runtime listeners.
        private protected void Call(object arg, Type argType, Action<Delegate> runtime)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var c in persistentCalls.ToArray())
            {
                if (c.target == null) continue;
                var types = c.passArgument ? new[] { argType } : Type.EmptyTypes;
                MethodInfo method = null;
                for (var t = c.target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(c.methodName, flags, null, types, null);
                if (method == null) throw new MissingMethodException(c.target.GetType().Name, c.methodName);
                method.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, c.passArgument ? new[] { arg } : null, null);
            }
            if (listeners != null)
                foreach (var d in listeners.ToArray()) runtime(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => Call(null, null, d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        // Host-facing: a persistent call that receives the event's argument.
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call, true);
        public void Invoke(T0 arg0) => Call(arg0, typeof(T0), d => ((UnityAction<T0>)d)(arg0));
    }
}
