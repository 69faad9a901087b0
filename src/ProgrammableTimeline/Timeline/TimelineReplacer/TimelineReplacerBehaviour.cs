// Game script: the playable behaviour of a TimelineReplacerClip, playing a timeline on another director.
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Timeline.TimelineReplacer {
    /// <summary>
    /// While its clip runs, the director plays the given timeline in step with the clip: its time is
    /// the clip's local time (or, reversed, the timeline's duration minus it), evaluated each frame
    /// with the director's own playback paused. The director's object is shown during the clip,
    /// hidden from graph start when defaultHide is set, and left as postPlayback says at clip end
    /// (Revert = as it was when the clip started).
    /// </summary>
    [Serializable]
    public class TimelineReplacerBehaviour : PlayableBehaviour {
        private PlayableDirector _director;
        private TimelineAsset _timelineAsset;
        private bool _reverse;
        private bool _defaultHide;
        private ActivationControlPlayable.PostPlaybackState _postPlayback;
        private bool _playing;
        private bool _wasActive;

        public void Initialize(PlayableDirector director, TimelineAsset timelineAsset, bool reverse, bool defaultHide,
            ActivationControlPlayable.PostPlaybackState postPlayback) {
            _director = director;
            _timelineAsset = timelineAsset;
            _reverse = reverse;
            _defaultHide = defaultHide;
            _postPlayback = postPlayback;
        }

        public override void OnGraphStart(Playable playable) {
            if (_director != null && _defaultHide)
                _director.gameObject.SetActive(false);
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info) {
            if (_director == null)
                return;
            _wasActive = _director.gameObject.activeSelf;
            // The old graph goes first; the asset is set before activation so playOnAwake can't start the old one.
            _director.Stop();
            _director.playableAsset = _timelineAsset;
            _director.gameObject.SetActive(true);
            _director.Pause();
            _playing = true;
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
            if (!_playing)
                return;
            double time = Math.Min(playable.GetTime(), _director.duration);
            _director.time = _reverse ? _director.duration - time : time;
            _director.Evaluate();
        }

        public override void OnBehaviourPause(Playable playable, FrameData info) {
            if (!_playing)
                return;
            _playing = false;
            if (_postPlayback == ActivationControlPlayable.PostPlaybackState.Active)
                _director.gameObject.SetActive(true);
            else if (_postPlayback == ActivationControlPlayable.PostPlaybackState.Inactive)
                _director.gameObject.SetActive(false);
            else
                _director.gameObject.SetActive(_wasActive);
        }
    }
}
