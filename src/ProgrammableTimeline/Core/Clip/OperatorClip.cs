/*
 * Base of program clips. ProgramContext.Initialize gives each one its context, clip and target
 * through _Initialize, which then calls the virtual Initialize. Execute later calls Start when
 * playback passes the clip's start.
 */
using ProgrammableTimeline.Core.Program;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


namespace ProgrammableTimeline.Core.Clip {
    [System.Serializable]
    public class OperatorClip : PlayableAsset {
        protected ProgramContext _programContext;

        public ProgramContext Context => _programContext;

        protected GameObject _target;

        public OperatorBehaviour template = new OperatorBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
            // The Create hook gets the target stored by _Initialize, not the owner argument.
            Create(graph, _target);
            
            return ScriptPlayable<OperatorBehaviour>.Create(graph, template);
        }

        public void _Initialize(ProgramContext programContext, TimelineClip clip, GameObject target) {
            _programContext = programContext;
            _target = target;

            Initialize(clip);
        }

        public virtual string DisplayName(TimelineClip clip) {
            return clip.displayName;
        }

        public virtual void Create(PlayableGraph graph, GameObject owner) {
        }

        public virtual void Initialize(TimelineClip clip) {
        }

        /// <summary>
        /// Returning false blocks programs scheduled later in the same Execute pass; true lets them
        /// run.
        /// </summary>
        public virtual bool Start() {
            return true;
        }
    }
}
