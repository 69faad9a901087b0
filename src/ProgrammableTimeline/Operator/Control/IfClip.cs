/*
 * A condition block whose Start returns true when Compare holds. Otherwise it calls Break and
 * returns false.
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
    public class IfClip : ConditionClip
    {
        public override string DisplayName(TimelineClip clip)
        {
            return "if " + base.DisplayName(clip);
        }
        public override bool Start()
        {
            if(Compare())
                return true;
            Break();
            return false;
        }
    }
}
