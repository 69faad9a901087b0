// Game script: the per-clip data of a ChangeRectTransformClip, read by ChangeRectTransformMixerBehaviour.
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace ProgrammableTimeline.Timeline.ChangeRectTransform {
    /// <summary>
    /// One clip's move from startLocation to endLocation, eased through curve. The mixer blends from
    /// startingPosition, which is taken from startLocation when the graph starts (the locations are
    /// resolved onto this copy after it is created).
    /// </summary>
    [Serializable]
    public class ChangeRectTransformBehaviour : PlayableBehaviour {
        public RectTransform startLocation;
        public RectTransform endLocation;
        public RectTransform startingPosition;
        public bool changePosition = true;
        public bool changeSize = true;
        public bool changeAnchor = true;
        public AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

        public override void OnGraphStart(Playable playable) {
            if (startLocation != null)
                startingPosition = startLocation;
        }

        public float EvaluateCurrentCurve(float time) {
            return curve.Evaluate(time);
        }
    }
}
