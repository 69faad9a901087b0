// Game script: the playable behaviour of a ReverseTimeline clip, playing another director backwards.
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace ProgrammableTimeline.Timeline {
    /// <summary>
    /// While its clip runs, pauses the director's own playback and moves its time back by each
    /// frame's delta, evaluating it, until time 0. A director standing at 0 (stopped, as after
    /// playing to its end) is reversed from its end. The director stays paused after the clip.
    /// </summary>
    public class ReverseTimelineBehaviour : PlayableBehaviour {
        private PlayableDirector _director;
        private bool _playing;

        public void Initialize(PlayableDirector director) {
            _director = director;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info) {
            if (_director == null)
                return;
            _director.Pause();
            if (_director.time <= 0)
                _director.time = _director.duration;
            _playing = true;
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
            if (!_playing || _director == null || _director.time <= 0)
                return;
            _director.time = Math.Max(0, _director.time - info.deltaTime);
            _director.Evaluate();
        }

        public override void OnBehaviourPause(Playable playable, FrameData info) {
            _playing = false;
        }
    }
}
