/*
 * Runs a block Count times, reading Count as an int parameter through the program context. Start
 * with a count of 0 calls Break and returns false. Each End increments _index and calls Continue
 * until _index reaches the count, then resets _index for the next entry. Example: with a count of
 * 3, the first End gives 1 and the second gives 2, and both continue. The third End gives 3,
 * resets to 0 and returns true, so the block runs three passes.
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
    public class RepeatClip : BlockClip
    {
        [Parameter(typeof(int))]
        public string Count;
        /// <summary>
        /// Counts completed passes for the current loop. It is reset to 0 only when the loop
        /// finishes through End.
        /// </summary>
        private int _index = 0;
        public override string DisplayName(TimelineClip clip)
        {
            return $"repeat ({ParameterUtils.GetDisplayName(Count)})";
        }
        public int GetCount()
        {
            return ParameterUtils.GetValue<int>(Count, _programContext);
        }
        public override bool Start()
        {
            if (GetCount() != 0)
                return true;
            Break();
            return false;
        }
        public override bool End()
        {
            _index++;
            // The count is read again on every End, so a variable changed inside the block changes
            // how many passes remain. A negative count passes Start and ends after the first pass.
            if (_index < GetCount())
            {
                Continue();
                return false;
            }
            _index = 0;
            return true;
        }
    }
}
