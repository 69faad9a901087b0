/*
 * Animates the RectTransform on the clip's target toward a second RectTransform referenced through
 * the playable graph. Create resolves both transforms. Start snapshots the target's position,
 * sizeDelta, localScale and rotation. Each Process call then blends from that snapshot toward the
 * other transform's current values, by an amount the curve gives for the passed time. Each of the
 * four flags turns one property's blend on or off.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using ProgrammableTimeline.Core.Clip;

namespace ProgrammableTimeline.Operator.Animation
{
    [Serializable]
    public class ChangeRectTransform : ProcessClip
    {
        public bool changePosition = true;
        public bool changeSize = true;
        public bool changeScale = true;
        public bool changeRotation = true;
        /// <summary>
        /// Resolved against the graph's exposed-property table in Create. It stays unresolved until
        /// Create has run.
        /// </summary>
        public ExposedReference<RectTransform> Recttransform;
        /// <summary>
        /// The destination transform. Its values are read live on every Process call, so if it
        /// moves during the clip, the blend follows it.
        /// </summary>
        private RectTransform _toRectTransform;
        /// <summary>
        /// The transform being changed, taken from the clip's target object.
        /// </summary>
        private RectTransform _fromRectTransform;
        private Vector3 startPosition;
        private Vector3 startSize;
        private Vector3 startScale;
        private Quaternion startRotation;
        /// <summary>
        /// Process is ignored until Start has captured the starting values, and while the target
        /// is not resolved.
        /// </summary>
        private bool initialize = false;
        /// <summary>
        /// Maps the time passed to Process onto a blend amount. The default linear curve makes
        /// progress equal to time between 0 and 1.
        /// </summary>
        public AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

        public override string DisplayName(TimelineClip clip)
        {
            if (!_toRectTransform || !_toRectTransform.gameObject)
            {
                return "None Target";
            }
            return _toRectTransform.gameObject.name;
        }
        public override void Create(PlayableGraph graph, GameObject target)
        {
            // Create must run before Start, because Start reads the snapshot from
            // _fromRectTransform.
            _fromRectTransform = _target.GetComponent<RectTransform>();
            _toRectTransform = Recttransform.Resolve(graph.GetResolver());
        }
        public override bool Start()
        {
            // These values are captured once per Start, so repeated runs blend from wherever the
            // transform stood when each run began.
            startPosition = _fromRectTransform.position;
            startSize = _fromRectTransform.sizeDelta;
            startScale = _fromRectTransform.localScale;
            startRotation = _fromRectTransform.rotation;
            initialize = true;
            return true;
        }
        public override void Process(double time)
        {
            if(!initialize || !_toRectTransform)
                return;
            // Example: with the default curve and time 0.5, progress is 0.5, so the position lands
            // halfway between the snapshot and the destination. Vector3.Lerp and Quaternion.Lerp
            // clamp progress to 0..1, so curve values outside that range hold at the ends.
            float progress = curve.Evaluate((float)time);
            if (changePosition)
            {
                _fromRectTransform.position = Vector3.Lerp(startPosition, _toRectTransform.position, progress);
            }
            if (changeSize)
            {
                // sizeDelta is a Vector2. It is widened to Vector3 for Lerp and narrowed back on
                // assignment, so z is dropped.
                _fromRectTransform.sizeDelta = Vector3.Lerp(startSize, _toRectTransform.sizeDelta, progress);
            }
            if (changeScale)
            {
                _fromRectTransform.localScale = Vector3.Lerp(startScale, _toRectTransform.localScale, progress);
            }
            if (changeRotation)
            {
                _fromRectTransform.rotation = Quaternion.Lerp(startRotation, _toRectTransform.rotation, progress);
            }
        }
        public override bool End()
        {
            return true;
        }
    }
}
