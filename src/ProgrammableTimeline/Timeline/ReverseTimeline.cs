/*
 * Timeline asset whose playable gets a ReverseTimelineBehaviour initialized with the
 * PlayableDirector resolved from the exposed reference through the graph's resolver.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Timeline {
    [System.Serializable]
    public class ReverseTimeline : PlayableAsset {
        public ExposedReference<PlayableDirector> PlayableDirector;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) {
            var template = new ReverseTimelineBehaviour();
            template.Initialize(PlayableDirector.Resolve(graph.GetResolver()));

            return ScriptPlayable<ReverseTimelineBehaviour>.Create(graph, template);
        }
    }
}
