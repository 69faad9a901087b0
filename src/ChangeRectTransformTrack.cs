using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.8550f, 0.8623f, 0.8700f)]
[TrackClipType(typeof(ChangeRectTransformClip))]
[TrackBindingType(typeof(RectTransform))]
public class ChangeRectTransformTrack : TrackAsset {
    public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount) {
        var mixer = ScriptPlayable<ChangeRectTransformMixerBehaviour>.Create (graph, inputCount);
        return mixer;
    }

    public override void GatherProperties (PlayableDirector director, IPropertyCollector driver) {
#if UNITY_EDITOR
        var comp = director.GetGenericBinding (this) as RectTransform;
        if (comp == null)
            return;
#endif
        base.GatherProperties (director, driver);
    }
}
