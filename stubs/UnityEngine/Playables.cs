// Stand-in for Unity's UnityEngine.Playables (PlayableDirector, graphs, playables, behaviours) and UnityEngine's
// ExposedReference<T> / IExposedPropertyTable / PropertyName: a director builds a graph from its TimelineAsset and
// plays it on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine
{
    /// <summary>
    /// Playback differs from Unity's in fixed ways: clip weights are only 0 or 1, clip local time
    /// ignores clipIn and speed, and reaching the end of the timeline stops the director.
    /// </summary>
    public struct PropertyName
    {
        internal string m_Name;
        public PropertyName(string name) { m_Name = name; }
        public static implicit operator PropertyName(string name) => new PropertyName(name);
        public override string ToString() => m_Name;
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                var value = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return value as T;
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableCreate(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnPlayableCreate(Playable playable) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        public virtual object Clone() => MemberwiseClone();
    }

    // One node of a graph: its behaviour, inputs with weights, local time and duration.
    internal sealed class PlayableNode
    {
        internal GraphData graph;
        internal IPlayableBehaviour behaviour;
        internal readonly List<PlayableNode> inputs = new List<PlayableNode>();
        internal readonly List<float> weights = new List<float>();
        internal double time, duration = double.MaxValue;
        internal bool destroyed;

        internal void SetInput(int i, PlayableNode input, float weight)
        {
            while (inputs.Count <= i) { inputs.Add(null); weights.Add(0); }
            inputs[i] = input;
            weights[i] = weight;
        }
    }

    internal sealed class GraphData
    {
        internal PlayableDirector director;
        internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
        internal bool started, destroyed;

        internal void Destroy()
        {
            if (destroyed) return;
            destroyed = true;
            if (started)
                foreach (var n in nodes.ToArray()) Engine.Guard(() => n.behaviour?.OnGraphStop(new Playable(n)));
            foreach (var n in nodes.ToArray())
            {
                Engine.Guard(() => n.behaviour?.OnPlayableDestroy(new Playable(n)));
                n.destroyed = true;
            }
        }
    }

    public interface IPlayable
    {
        internal PlayableNode Node { get; }
    }

    public struct Playable : IPlayable
    {
        internal PlayableNode m_Node;
        internal Playable(PlayableNode node) { m_Node = node; }
        PlayableNode IPlayable.Node => m_Node;
    }

    public struct PlayableGraph
    {
        internal GraphData m_Data;
        internal PlayableGraph(GraphData data) { m_Data = data; }
        public IExposedPropertyTable GetResolver() => m_Data?.director;
        public void Destroy() => m_Data?.Destroy();
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        internal PlayableNode m_Node;
        PlayableNode IPlayable.Node => m_Node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Make(graph, new T(), inputCount);

        // The template is copied (memberwise), so per-graph values set on the copy leave the template alone.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0) =>
            Make(graph, template is ICloneable c ? (T)c.Clone() : new T(), inputCount);

        static ScriptPlayable<T> Make(PlayableGraph graph, T behaviour, int inputCount)
        {
            var node = new PlayableNode { graph = graph.m_Data, behaviour = behaviour };
            for (int i = 0; i < inputCount; i++) node.SetInput(i, null, 0);
            graph.m_Data?.nodes.Add(node);
            behaviour.OnPlayableCreate(new Playable(node));
            return new ScriptPlayable<T> { m_Node = node };
        }

        public T GetBehaviour() => m_Node?.behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.m_Node);

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.m_Node != null && !(playable.m_Node.behaviour is T))
                throw new InvalidCastException($"Can't cast Playable to ScriptPlayable<{typeof(T).Name}>");
            return new ScriptPlayable<T> { m_Node = playable.m_Node };
        }
    }

    public static class PlayableExtensions
    {
        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.Node != null && !playable.Node.destroyed;
        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable => new PlayableGraph(playable.Node.graph);
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => playable.Node.inputs.Count;
        public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable =>
            new Playable(playable.Node.inputs[inputIndex]);
        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable => playable.Node.weights[inputIndex];
        public static double GetTime<U>(this U playable) where U : struct, IPlayable => playable.Node.time;
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable => playable.Node.time = value;
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => playable.Node.duration;
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable => playable.Node.duration = value;
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => double.PositiveInfinity;
    }

    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        // Serialized (copied by Instantiate) key/value entries: track bindings by key, exposed references by name.
        [Serializable]
        internal sealed class Entry { public Object key; public string name; public Object value; }

        // One output track of the running graph.
        sealed class Output
        {
            internal PlayableNode mixer;
            internal Object binding;
            internal TimelineClip[] clips;
            internal bool[] active;
        }

        internal List<Entry> m_Bindings = new List<Entry>();
        internal List<Entry> m_References = new List<Entry>();
        [NonSerialized] GraphData m_Graph;
        [NonSerialized] List<Output> m_Outputs;

        public PlayableAsset playableAsset { get; set; }
        public bool playOnAwake { get; set; } = true;
        [field: NonSerialized] public double time { get; set; }
        [field: NonSerialized] public PlayState state { get; private set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0;

        public void SetGenericBinding(Object key, Object value) => Set(m_Bindings, e => ReferenceEquals(e.key, key), key, null, value);
        public Object GetGenericBinding(Object key) => m_Bindings.Find(e => ReferenceEquals(e.key, key))?.value;

        public void SetReferenceValue(PropertyName id, Object value) => Set(m_References, e => e.name == id.m_Name, null, id.m_Name, value);

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            var e = m_References.Find(x => x.name == id.m_Name);
            idValid = e != null;
            return e?.value;
        }

        static void Set(List<Entry> list, Predicate<Entry> match, Object key, string name, Object value)
        {
            var e = list.Find(match);
            if (e == null) list.Add(e = new Entry { key = key, name = name });
            e.value = value;
        }

        // Builds the graph if there is none (each unmuted output track's mixer with its clips' playables as inputs),
        // then plays from the current time.
        public void Play()
        {
            if (m_Graph == null)
            {
                if (playableAsset == null) return;
                Build();
            }
            state = PlayState.Playing;
        }

        public void Pause() => state = PlayState.Paused;

        public void Resume()
        {
            if (m_Graph != null) state = PlayState.Playing;
        }

        // Destroys the graph (clips still running get OnBehaviourPause; every behaviour OnGraphStop and
        // OnPlayableDestroy) and rewinds to 0.
        public void Stop()
        {
            var g = m_Graph;
            var outputs = m_Outputs;
            m_Graph = null;
            m_Outputs = null;
            state = PlayState.Paused;
            if (g != null)
            {
                foreach (var o in outputs)
                    for (int i = 0; i < o.clips.Length; i++)
                        if (o.active[i])
                        {
                            o.active[i] = false;
                            var input = o.mixer.inputs[i];
                            Engine.Guard(() => input?.behaviour?.OnBehaviourPause(new Playable(input), new FrameData()));
                        }
                g.Destroy();
            }
            time = 0;
        }

        void Build()
        {
            var g = m_Graph = new GraphData { director = this };
            m_Outputs = new List<Output>();
            var graph = new PlayableGraph(g);
            if (playableAsset is TimelineAsset timeline)
                foreach (var track in timeline.GetOutputTracks())
                {
                    if (track.MutedInHierarchy) continue;
                    try
                    {
                        var clips = track.m_Clips.ToArray();
                        var mixer = track.CreateTrackMixer(graph, gameObject, clips.Length).m_Node;
                        if (mixer == null) continue;
                        for (int i = 0; i < clips.Length; i++)
                        {
                            var input = (clips[i].asset as PlayableAsset)?.CreatePlayable(graph, gameObject).m_Node;
                            if (input != null) input.duration = clips[i].duration;
                            mixer.SetInput(i, input, 0);
                        }
                        m_Outputs.Add(new Output
                        {
                            mixer = mixer, binding = GetGenericBinding(track), clips = clips,
                            active = new bool[clips.Length]
                        });
                    }
                    catch (Exception e) { Engine.Report(e); }
                }
            g.started = true;
            foreach (var n in g.nodes.ToArray()) Engine.Guard(() => n.behaviour?.OnGraphStart(new Playable(n)));
        }

        // Called by the core each frame on active enabled directors: advance time, evaluate every track, stop at the end.
        internal void EngineTick(float dt)
        {
            var g = m_Graph;
            if (g == null || state != PlayState.Playing) return;
            // There is no wrap mode here, so reaching the duration stops and rewinds, whereas
            // Unity's director follows its extrapolationMode, which can hold the last frame or
            // loop.
            double end = duration;
            time = Math.Min(time + dt, end);
            EvaluateAll(g, dt);
            if (m_Graph == g && state == PlayState.Playing && time >= end) Stop();
        }

        // Evaluates the graph at the current time without advancing it (building the graph first if there is none).
        public void Evaluate()
        {
            if (m_Graph == null)
            {
                if (playableAsset == null) return;
                Build();
            }
            EvaluateAll(m_Graph, 0);
        }

        void EvaluateAll(GraphData g, float dt)
        {
            var info = new FrameData { deltaTime = dt, weight = 1 };
            foreach (var o in m_Outputs.ToArray())
            {
                if (m_Graph != g) return;
                Evaluate(o, g, info);
            }
        }

        // Sets the clip inputs' weights (1 inside the clip) and local times, signals clips starting and ending,
        // then runs PrepareFrame/ProcessFrame on the running clips and on the mixer with the track's binding.
        void Evaluate(Output o, GraphData g, FrameData info)
        {
            var mixer = o.mixer;
            mixer.time = time;
            for (int i = 0; i < o.clips.Length; i++)
            {
                var clip = o.clips[i];
                // Weights here switch between 0 and 1 at clip edges, whereas Unity blends them
                // across a clip's ease-in, ease-out and blend regions.
                bool on = clip.start <= time && time < clip.end;
                var input = mixer.inputs[i];
                mixer.weights[i] = on ? 1 : 0;
                // Local time is the director time minus the clip start, clamped to the clip's
                // duration, whereas Unity also adds the clip's clipIn and scales by its timeScale.
                if (input != null) input.time = Math.Max(0, Math.Min(time - clip.start, clip.duration));
                if (on == o.active[i]) continue;
                o.active[i] = on;
                if (on) Engine.Guard(() => input?.behaviour?.OnBehaviourPlay(new Playable(input), info));
                else Engine.Guard(() => input?.behaviour?.OnBehaviourPause(new Playable(input), info));
                if (m_Graph != g) return;
            }
            Engine.Guard(() => mixer.behaviour?.PrepareFrame(new Playable(mixer), info));
            for (int i = 0; i < o.clips.Length; i++)
            {
                var input = mixer.inputs[i];
                if (!o.active[i] || input?.behaviour == null) continue;
                Engine.Guard(() => input.behaviour.PrepareFrame(new Playable(input), info));
                Engine.Guard(() => input.behaviour.ProcessFrame(new Playable(input), info, o.binding));
                if (m_Graph != g) return;
            }
            Engine.Guard(() => mixer.behaviour?.ProcessFrame(new Playable(mixer), info, o.binding));
        }

        internal override void EngineEnable()
        {
            if (playOnAwake && playableAsset != null) Play();
        }

        internal override void EngineDisable()
        {
            if (m_Graph != null) Stop();
        }
    }
}
