/*
 * Clip that covers a time range. Initialize stores the clip's start and end. ProgramContext also
 * schedules an End call just before the end, and End returning true, as here, lets later programs
 * run. Continue jumps back to the start and Break jumps to the end.
 */
using System;
using ProgrammableTimeline.Core.Program;
using UnityEngine;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Core.Clip {
    [System.Serializable]
    public class BlockClip : OperatorClip {
        protected double start;
        protected double end;

        public override void Initialize(TimelineClip clip) {
            start = clip.start;
            end = clip.end;
        }

        public virtual bool End() {
            return true;
        }

        public void Continue() {
            _programContext.Jump(start);
        }

        public void Break() {
            _programContext.Jump(end);
        }
    }
}
