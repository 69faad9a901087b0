// Stand-in for Unity's UnityEngine.Timeline: timeline, group and track assets with their clips (plain data built
// by the host's scene builders), clip/track attributes and ControlPlayableAsset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public enum ClipCaps { None = 0, Blending = 16 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public interface IPropertyCollector { }

    public interface IPropertyPreview
    {
        void GatherProperties(PlayableDirector director, IPropertyCollector driver);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type) { }
    }

    // A clip on a track: its asset, placed at [start, end).
    public class TimelineClip
    {
        internal TimelineClip() { }
        public Object asset { get; set; }
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
        public string displayName { get; set; }
    }

    public class TimelineAsset : PlayableAsset
    {
        internal List<TrackAsset> m_Tracks = new List<TrackAsset>();

        // Adds a track named name under parent (a GroupTrack), or at the root when parent is null.
        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new()
        {
            var track = new T { name = name, timelineAsset = this, m_Parent = parent };
            (parent != null ? parent.m_Children : m_Tracks).Add(track);
            return track;
        }

        public IEnumerable<TrackAsset> GetRootTracks() => m_Tracks;

        // Every track that is not a group, depth first.
        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            var list = new List<TrackAsset>();
            void Walk(List<TrackAsset> tracks)
            {
                foreach (var t in tracks)
                {
                    if (!(t is GroupTrack)) list.Add(t);
                    Walk(t.m_Children);
                }
            }
            Walk(m_Tracks);
            return list;
        }

        public override double duration => GetOutputTracks().Select(t => t.duration).DefaultIfEmpty(0).Max();

        /// <summary>
        /// Unity builds the timeline's playable graph here; this stub returns an invalid default
        /// Playable, and so do the track and control assets below.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => default;
    }

    public abstract class TrackAsset : PlayableAsset, IPropertyPreview
    {
        internal List<TrackAsset> m_Children = new List<TrackAsset>();
        internal List<TimelineClip> m_Clips = new List<TimelineClip>();
        internal TrackAsset m_Parent;

        public bool muted { get; set; }
        public TimelineAsset timelineAsset { get; internal set; }
        internal bool MutedInHierarchy => muted || (m_Parent != null && m_Parent.MutedInHierarchy);

        // Host-facing building API: places asset on this track at [start, start + duration).
        public TimelineClip CreateClip(PlayableAsset asset, double start, double duration)
        {
            var clip = new TimelineClip { asset = asset, start = start, duration = duration, displayName = asset?.GetType().Name };
            m_Clips.Add(clip);
            return clip;
        }

        public IEnumerable<TrackAsset> GetChildTracks() => m_Children;
        public IEnumerable<TimelineClip> GetClips() => m_Clips;
        public override double duration => m_Clips.Select(c => c.end).DefaultIfEmpty(0).Max();

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) =>
            ScriptPlayable<EmptyMixer>.Create(graph, inputCount);

        public virtual void GatherProperties(PlayableDirector director, IPropertyCollector driver) { }

        public sealed override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => default;

        internal sealed class EmptyMixer : PlayableBehaviour { }
    }

    public class GroupTrack : TrackAsset { }

    public class ActivationControlPlayable : PlayableBehaviour
    {
        public enum PostPlaybackState { Active, Inactive, Revert }
    }

    public class ControlPlayableAsset : PlayableAsset
    {
        public ExposedReference<GameObject> sourceGameObject;
        public ActivationControlPlayable.PostPlaybackState postPlayback = ActivationControlPlayable.PostPlaybackState.Revert;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) => default;
    }
}
