/*
 * Block clip that also receives its progress through Process.
 */
using System;

namespace ProgrammableTimeline.Core.Clip {
    [System.Serializable]
    public class ProcessClip : BlockClip {
        /// <summary>
        /// time is the clamped progress, from 0 at clip start to 1 at clip end.
        /// </summary>
        public virtual void Process(double time) {
        }
    }
}
