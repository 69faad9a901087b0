/*
 * Control-track clip that builds a TimelineReplacerBehaviour playable after handing its template
 * the PlayableDirector on the resolved source object, plus the target timeline and the Reverse,
 * DefaultHide and postPlayback settings.
 */
using System;
using ProgrammableTimeline.Timeline.TimelineReplacer;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TimelineReplacerClip : ControlPlayableAsset {
    public TimelineReplacerBehaviour template = new TimelineReplacerBehaviour();
    public bool Reverse = false;
    public bool DefaultHide = false;
    public TimelineAsset TimelineAsset;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject go) {
        template.Initialize(sourceGameObject.Resolve(graph.GetResolver()).GetComponent<PlayableDirector>(),
            TimelineAsset, Reverse, DefaultHide, postPlayback);
        return ScriptPlayable<TimelineReplacerBehaviour>.Create(graph, template);
    }
}
