/*
 * Timeline clip asset that builds a ChangeRectTransformBehaviour playable from a template and
 * gives it the start and end RectTransforms, resolved from exposed references through the graph's
 * resolver.
 */
using System;
using ProgrammableTimeline.Timeline.ChangeRectTransform;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class ChangeRectTransformClip : PlayableAsset, ITimelineClipAsset {
    public ChangeRectTransformBehaviour template = new ChangeRectTransformBehaviour ();
    public ExposedReference<RectTransform> startLocation;
    public ExposedReference<RectTransform> endLocation;

    public ClipCaps clipCaps {
        get { return ClipCaps.Blending; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner) {
        var playable = ScriptPlayable<ChangeRectTransformBehaviour>.Create (graph, template);
        // The behaviour is read back from the new playable so the resolved references land on the
        // instance the graph actually runs.
        var clone = playable.GetBehaviour ();
        clone.startLocation = startLocation.Resolve (graph.GetResolver ());
        clone.endLocation = endLocation.Resolve (graph.GetResolver ());
        return playable;
    }
}
