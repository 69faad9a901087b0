/*
 * Loops a block while the inherited condition holds. Start tests it before the first pass and
 * calls Break when it is false. End tests it again after each pass, and calls Continue and returns
 * false while it holds.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Parameter;

namespace ProgrammableTimeline.Operator.Control
{
    [Serializable]
    public class WhileClip : ConditionClip
    {
        public override string DisplayName(TimelineClip clip)
        {
            return "while " + base.DisplayName(clip);
        }
        public override bool Start()
        {
            if(Compare())
                return true;
            Break();
            return false;
        }
        public override bool End()
        {
            if(Compare())
            {
                Continue();
                return false;
            }
            return true;
        }
    }
}
