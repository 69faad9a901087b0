/*
 * Drives float properties of one Material from an animation curve. On each Process call, every
 * active entry in ShaderAnimationProperties gets a value between its start and end, written
 * through Material.SetFloat under the entry's Name. Create and Start do no setup, so Process works
 * as soon as Material is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Attribute;

namespace ProgrammableTimeline.Operator.Animation
{
    [Serializable]
    public class MaterialAnimationClip : ProcessClip
    {
        public Material Material;
        public List<ShaderAnimationProperty> ShaderAnimationProperties = new List<ShaderAnimationProperty>();
        public AnimationCurve Curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        public override string DisplayName(TimelineClip clip)
        {
            if (!Material)
            {
                return "None Material";
            }
            return Material.name;
        }
        public override void Create(PlayableGraph graph, GameObject target)
        {

        }
        public override bool Start()
        {
            return true;
        }
        public override void Process(double time)
        {
            if (!Material)
                return;
            foreach(var data in ShaderAnimationProperties)
            {
                if(data.active == false)
                    continue;
                // Example: with start 0, end 2 and a curve value of 0.25, the value is 0.5. Unlike
                // Lerp, this is not clamped, so curve values above 1 or below 0 push past end or
                // start.
                var value = data.start + (data.end - data.start) * Curve.Evaluate((float)time);
                Material.SetFloat(data.Name, value);
            }
        }
        public override bool End()
        {
            return true;
        }
        /// <summary>
        /// One shader float to animate. Name is the property name passed to SetFloat, and entries
        /// with active false are skipped.
        /// </summary>
        [Serializable]
        public class ShaderAnimationProperty
        {
            public bool active = false;
            public string Name = "";
            public float start = 0.0f;
            public float end = 1.0f;
        }
    }
}
