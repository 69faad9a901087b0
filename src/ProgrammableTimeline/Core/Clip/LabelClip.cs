/*
 * Marks a named point on the timeline. ProgramContext.Initialize records Label against the clip's
 * start time so Jump can find it, and the clip's playable carries an empty behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Core.Clip {
    [System.Serializable]
    public class LabelClip : PlayableAsset {
        public string Label;
        public OperatorBehaviour Template = new OperatorBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
            return ScriptPlayable<OperatorBehaviour>.Create(graph, Template);
        }

        /// <summary>
        /// Shown as the label followed by a colon, e.g. "loop:".
        /// </summary>
        public virtual string DisplayName(TimelineClip clip) {
            return Label + ":";
        }
    }
}
