/*
 * On Start, when the inherited condition holds, sets muted on tracks. With UnMute false it mutes
 * them, and with UnMute true it unmutes them. Start returns true whether or not the condition
 * held.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Program;
using ProgrammableTimeline.Core.Parameter;

namespace ProgrammableTimeline.Operator.Control
{
    [Serializable]
    public class MuteClip : ConditionClip
    {
        public bool UnMute;
        [Track]
        public string Target;
        private TimelineAsset _timelineAsset;
        public override string DisplayName(TimelineClip clip)
        {
            // No space is inserted, so a condition of x == 1 shows as "mute(x == 1)".
            return (UnMute ? "unmute" : "mute") + base.DisplayName(clip);
        }
        public override bool Start()
        {
            if (Compare() == true)
            {   
                var program = _programContext.GetProgram(this);
                if (!string.IsNullOrEmpty(Target) && Target != "-")
                {   
                    var timelineAsset = program.track.timelineAsset;
                    // Target is resolved against the timeline that owns this clip's program track,
                    // using the path forms TrackAttribute produces. When the path matches nothing,
                    // no track changes.
                    var tracks = TrackAttribute.FindGroup(timelineAsset, Target);
                    if (tracks == null)
                        return true;
                    foreach (var track in tracks)
                    {
                        track.muted = !UnMute;
                    }
                }
                else
                {
                    // As for targets: a mute clip mutes its own track, an unmute clip unmutes it.
                    program.track.muted = !UnMute;
                }
            }
            return true;
        }
    }
}
