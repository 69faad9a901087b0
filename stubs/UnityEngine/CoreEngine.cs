// Stand-in for the Unity player loop: one static world stepped by the host. It runs messages by name, coroutines,
// Invoke timers, deferred destroys, Instantiate (deep copy with Unity's serialization rules), scenes, and a
// SynchronizationContext so that every await resumes inside a frame on the one game thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal sealed class SceneInfo
    {
        public string name;
        public int buildIndex = -1;
        public bool live, loaded;
        public List<GameObject> roots = new List<GameObject>();
    }

    internal sealed class GameSyncContext : SynchronizationContext
    {
        internal readonly ConcurrentQueue<(SendOrPostCallback, object)> Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
    }

    internal static class Engine
    {
        internal static readonly List<SceneInfo> s_Scenes = new List<SceneInfo>();
        internal static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
        internal static SceneInfo s_Active, s_Building, s_DontDestroy, s_Assets = new SceneInfo { name = "(assets)" };
        internal static int s_Suspend, s_AssetMode;
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double due)> s_Invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double due)> s_PendingDestroy = new List<(Object, double)>();
        static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly GameSyncContext s_Context = new GameSyncContext();

        // ---- objects and activation ----

        internal static void PlaceNew(GameObject go)
        {
            var scene = s_AssetMode > 0 ? s_Assets : s_Building ?? s_Active ?? DefaultScene();
            go.m_Scene = scene;
            scene.roots.Add(go);
        }

        static SceneInfo DefaultScene()
        {
            s_Active = new SceneInfo { name = "Untitled", live = true, loaded = true };
            s_Scenes.Add(s_Active);
            return s_Active;
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_Suspend == 0 && c.m_GameObject.activeInHierarchy) Wake(c);
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_Enabled;

        static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Guard(c.EngineAwake);
                if (c is MonoBehaviour) Message(c, "Awake");
            }
            if (!c.m_Destroyed && !c.m_EnabledState && IsEnabled(c) && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnabledState = true;
                Guard(c.EngineEnable);
                if (c is MonoBehaviour) Message(c, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (!c.m_EnabledState) return;
            c.m_EnabledState = false;
            Guard(c.EngineDisable);
            if (c is MonoBehaviour) Message(c, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (s_Suspend > 0) return;
            if (go.activeInHierarchy) Activate(go); else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Destroyed) Wake(c);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy) Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                Sleep(c);
                if (c is MonoBehaviour m) StopCoroutines(m);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray()) Deactivate(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_Suspend > 0 || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Wake(b); else Sleep(b);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t) => s_PendingDestroy.Add((obj, Time.s_Time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                go.m_Transform.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Transform t) DestroyNow(t.m_GameObject);
            else if (obj is Component c)
            {
                Sleep(c);
                if (c.m_Awoken) { Guard(c.EngineDestroy); if (c is MonoBehaviour) Message(c, "OnDestroy"); }
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
                if (c is MonoBehaviour m) StopCoroutines(m);
            }
            else obj.m_Destroyed = true;
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c.m_Awoken && !c.m_Destroyed) { Guard(c.EngineDestroy); if (c is MonoBehaviour) Message(c, "OnDestroy"); }
            foreach (var child in go.m_Transform.m_Children.ToArray()) CallOnDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour m) StopCoroutines(m);
            }
            foreach (var child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
        }

        internal static void DontDestroy(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            // A child object is ignored here without a word, while Unity logs a warning that
            // DontDestroyOnLoad only works for root objects.
            if (go == null || go.m_Transform.m_Parent != null) return;
            if (s_DontDestroy == null)
            {
                s_DontDestroy = new SceneInfo { name = "DontDestroyOnLoad", live = true, loaded = true };
                s_Scenes.Add(s_DontDestroy);
            }
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = s_DontDestroy;
            s_DontDestroy.roots.Add(go);
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == argc) ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            }
            return s_Methods[key] = found;
        }

        internal static bool HasMessage(Component c, string name) => FindMethod(c.GetType(), name, 1) != null;

        public static void Message(Component target, string method, params object[] args)
        {
            var m = FindMethod(target.GetType(), method, args.Length);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        public static void Report(Exception e)
        {
            Host.Errors.Add(e);
            Host.Write("Exception: " + e);
        }

        public static void Post(Action a) => s_Context.Post(_ => a(), null);

        internal static void Pump()
        {
            SynchronizationContext.SetSynchronizationContext(s_Context);
            for (var n = 0; n < 100000 && s_Context.Queue.TryDequeue(out var item); n++)
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Report(e); }
            }
        }

        // ---- queries ----

        public static IReadOnlyList<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var scene in s_Scenes.ToArray())
                foreach (var root in scene.roots.ToArray()) Walk(root, list);
            return list;
        }

        static void Walk<T>(GameObject go, List<T> list) where T : Component
        {
            foreach (var c in go.m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            foreach (var child in go.m_Transform.m_Children) Walk(child.m_GameObject, list);
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (co.m_Stack.Count > 0)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); co.m_Done = true; return; }
                if (!moved) { co.m_Stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = top.Current;
                co.m_WaitUntil = top.Current is WaitForSeconds w ? Time.s_Time + w.m_Seconds : Time.s_Frame;
                return;
            }
            co.m_Done = true;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!co.m_Owner || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
                var w = co.m_Wait;
                // A yielded value of any type not tested here, such as a boxed int, never resumes
                // the coroutine. Unity instead treats such a value like null and waits one frame.
                var ready = endOfFrame ? w is WaitForEndOfFrame
                    : w == null ? co.m_WaitUntil < Time.s_Frame
                    : w is WaitForSeconds ? Time.s_Time >= co.m_WaitUntil
                    : w is Coroutine other ? other.m_Done
                    : w is AsyncOperation op && op.isDone;
                if (ready) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines) if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) => s_Invokes.Add((owner, method, Time.s_Time + time));

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var entry in s_Invokes.Where(i => i.due <= Time.s_Time).OrderBy(i => i.due).ToArray())
            {
                s_Invokes.Remove(entry);
                if (entry.owner) Message(entry.owner, entry.method);
            }
        }

        // ---- frame loop ----

        internal static AsyncOperation Schedule(Action work)
        {
            var op = new AsyncOperation { m_Work = work, m_ReadyFrame = Time.s_Frame + 1 };
            s_Ops.Add(op);
            return op;
        }

        internal static void Step()
        {
            Pump();
            Time.s_Frame++;
            Time.s_UnscaledDelta = Host.FrameDelta;
            Time.s_Unscaled += Host.FrameDelta;
            Time.s_Delta = Host.FrameDelta * Time.timeScale;
            Time.s_Time += Time.s_Delta;
            var dt = Time.s_Delta;

            foreach (var op in s_Ops.Where(o => o.m_ReadyFrame <= Time.s_Frame).ToArray())
            {
                s_Ops.Remove(op);
                op.Finish();
                Pump();
            }

            var monos = Live<MonoBehaviour>();
            // FixedUpdate runs exactly once per frame here, whatever the frame time. Unity runs it
            // zero or more times per frame to keep a fixed timestep.
            foreach (var m in monos) if (m.m_Started && m.isActiveAndEnabled) Message(m, "FixedUpdate");
            foreach (var m in monos)
                if (!m.m_Started && m.m_Awoken && m.isActiveAndEnabled) { m.m_Started = true; Message(m, "Start"); }
            Pump();
            foreach (var m in monos) if (m.m_Started && m.isActiveAndEnabled) Message(m, "Update");
            Pump();
            ResumeCoroutines(false);
            RunInvokes();
            Pump();
            foreach (var a in Live<Animator>()) if (a.isActiveAndEnabled) Guard(() => a.EngineTick(dt));
            Pump();
            foreach (var a in Live<AudioSource>()) if (a.isActiveAndEnabled) Guard(() => a.EngineTick(dt));
            Pump();
            foreach (var d in Live<Playables.PlayableDirector>()) if (d.isActiveAndEnabled) Guard(() => d.EngineTick(dt));
            Pump();
            foreach (var m in Live<MonoBehaviour>()) if (m.m_Started && m.isActiveAndEnabled) Message(m, "LateUpdate");
            Pump();
            // Physics steps once per frame here, after LateUpdate. In Unity it steps right after
            // each FixedUpdate, before Update.
            Guard(PhysicsEngine.Step);
            Pump();
            foreach (var c in Live<Camera>()) if (c.isActiveAndEnabled) Guard(c.EngineRender);
            Pump();
            ResumeCoroutines(true);
            Pump();
            foreach (var entry in s_PendingDestroy.Where(p => p.due <= Time.s_Time).ToArray())
            {
                s_PendingDestroy.Remove(entry);
                if (entry.obj) DestroyNow(entry.obj);
            }
            Pump();
            Input.EndFrame();
        }

        // ---- scenes ----

        internal static SceneInfo BuildScene(string name)
        {
            var index = s_Registered.FindIndex(r => r.name == name);
            var info = new SceneInfo { name = name, buildIndex = index, live = true, loaded = true };
            s_Scenes.Insert(s_DontDestroy == null ? s_Scenes.Count : s_Scenes.IndexOf(s_DontDestroy), info);
            if (s_Active == null) s_Active = info;
            var previous = s_Building;
            s_Building = info;
            s_Suspend++;
            try { s_Registered[index].build(); }
            catch (Exception e) { Report(e); }
            finally { s_Suspend--; s_Building = previous; }
            return info;
        }

        internal static void WakeScene(SceneInfo info)
        {
            if (s_Suspend > 0) return;
            foreach (var root in info.roots.ToArray()) if (root.activeInHierarchy) Activate(root);
        }

        internal static void UnloadScene(SceneInfo info)
        {
            foreach (var root in info.roots.ToArray()) DestroyNow(root);
            info.live = info.loaded = false;
            s_Scenes.Remove(info);
            if (s_Active == info) s_Active = s_Scenes.FirstOrDefault(s => s != s_DontDestroy);
        }

        internal static void Reset()
        {
            foreach (var scene in s_Scenes.Append(s_Assets))
                foreach (var root in scene.roots) MarkDestroyed(root);
            s_Scenes.Clear();
            s_Active = s_Building = s_DontDestroy = null;
            s_Assets = new SceneInfo { name = "(assets)" };
            s_Suspend = s_AssetMode = 0;
            s_Registered.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear(); s_Ops.Clear();
            while (s_Context.Queue.TryDequeue(out _)) { }
            SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null) return original.ShallowCopy();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            s_Suspend++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c)
                    {
                        CopyFields(c, pair.Value, map, 0);
                        if (c is Behaviour b) ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                    }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    var world = source.m_Transform.position;
                    var worldRot = source.m_Transform.rotation;
                    clone.m_Transform.m_Parent = parent;
                    parent.m_Children.Add(clone.m_Transform);
                    if (worldStays) { clone.m_Transform.position = world; clone.m_Transform.rotation = worldRot; }
                }
                else PlaceNew(clone);
                if (pos.HasValue) clone.m_Transform.position = pos.Value;
                if (rot.HasValue) clone.m_Transform.rotation = rot.Value;
            }
            finally { s_Suspend--; }
            if (s_Suspend == 0 && clone.activeInHierarchy) Activate(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source, source.m_Transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.m_Transform.m_Children)
            {
                var childCopy = CloneTree(child.m_GameObject, map);
                childCopy.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        static readonly Type[] s_BaseTypes = { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Object), typeof(ScriptableObject), typeof(object) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !s_BaseTypes.Contains(t); t = t.BaseType)
            {
                var engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    if (CopyValue(f.GetValue(src), map, depth, out var value)) f.SetValue(dst, value);
                }
            }
        }

        static bool CopyValue(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null field stays null in the clone. Unity would give a field of a [Serializable]
            // class of the game's own a new instance instead.
            if (v == null) return true;
            if (v is Object o) { result = map.TryGetValue(o, out var mapped) ? mapped : o; return true; }
            var t = v.GetType();
            // A value nested more than eight levels deep is not copied, so its field keeps the
            // value the new instance was created with. Unity's serialization depth limit is ten
            // levels.
            if (v is Delegate || depth > 8) return false;
            // Every struct is copied whole here, including one without [Serializable] and its
            // non-serialized fields. Unity leaves such fields at the new instance's initial
            // values.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return true;
            if (t.IsArray)
            {
                var array = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    if (!CopyValue(array.GetValue(i), map, depth + 1, out var e)) return false;
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    if (!CopyValue(item, map, depth + 1, out var e)) return false;
                    copy.Add(e);
                }
                result = copy;
                return true;
            }
            if (!t.IsSerializable || (t.Namespace ?? "").StartsWith("System")) return false;
            var instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, instance, map, depth + 1);
            result = instance;
            return true;
        }

        internal static void RunInitializers(RuntimeInitializeLoadType when, Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr == null || attr.loadType != when) continue;
                        try { m.Invoke(null, null); }
                        catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
                    }
            }
        }
    }

    /// <summary>
    /// The host's handle on the engine stand-in: it plays the Unity player's part (build settings, start, frames,
    /// input, screen, data path) and reads what the engine logged.
    /// </summary>
    public static class Host
    {
        public static float FrameDelta = 1f / 60f;
        /// <summary>Milliseconds RunUntil sleeps per frame, so wall-clock timers (Task.Delay) can fire.</summary>
        public static int RealTimePerFrame = 1;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static System.IO.TextWriter LogOutput;

        public static string PersistentDataPath
        {
            get => Application.s_DataPath;
            set { Application.s_DataPath = value; PlayerPrefs.Forget(); }
        }

        internal static void Write(string line)
        {
            Log.Add(line);
            LogOutput?.WriteLine(line);
        }

        /// <summary>Empties the world: objects, scenes, build settings, timers, time, input and logs.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.s_Time = Time.s_Unscaled = 0; Time.s_Delta = Time.s_UnscaledDelta = 0; Time.s_Frame = 0;
            Time.timeScale = 1;
            Input.Reset();
            Screen.width = 1366; Screen.height = 768;
            PlayerPrefs.Forget();
            Log.Clear(); Errors.Clear(); Graphics.Log.Clear(); Gizmos.Log.Clear();
        }

        public static void RegisterScene(string name, Action builder) => Engine.s_Registered.Add((name, builder));

        /// <summary>
        /// Starts the player with a build scene: its objects are built, the BeforeSceneLoad initializers run, then
        /// the scene's objects wake, then the AfterSceneLoad initializers run.
        /// </summary>
        public static void Start(string firstScene = null, params Assembly[] assemblies)
        {
            SynchronizationContext.SetSynchronizationContext(Engine.s_Context);
            if (assemblies.Length == 0)
                assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !a.GetName().Name.StartsWith("System")
                    && !a.GetName().Name.StartsWith("Microsoft") && !a.GetName().Name.StartsWith("xunit")).ToArray();
            var info = Engine.BuildScene(firstScene ?? Engine.s_Registered[0].name);
            Engine.s_Active = info;
            Engine.RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad, assemblies);
            Engine.WakeScene(info);
            Engine.RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad, assemblies);
            Engine.Pump();
        }

        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++) Engine.Step();
        }

        /// <summary>Steps frames until the condition holds; false if it still doesn't after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                Engine.Pump();
                if (condition()) return true;
                Engine.Step();
                if (RealTimePerFrame > 0) Thread.Sleep(RealTimePerFrame);
            }
            return condition();
        }

        /// <summary>Objects created inside build are assets (like prefabs): in no scene, never awake.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            Engine.s_AssetMode++;
            Engine.s_Suspend++;
            try { return build(); }
            finally { Engine.s_AssetMode--; Engine.s_Suspend--; }
        }

        public static void SetMouse(Vector2 position, bool down)
        {
            Input.s_Mouse = position;
            Input.s_Buttons[0] = down;
        }

        public static void SetTouches(params Touch[] touches) => Input.s_Touches = touches;
        public static void SetKey(KeyCode key, bool down) { if (down) Input.s_Keys.Add(key); else Input.s_Keys.Remove(key); }
        public static void SetButton(string name, bool down) { if (down) Input.s_Axes.Add(name); else Input.s_Axes.Remove(name); }
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
    }
}
