/*
 * Lets code reach a director's program through the director itself: jumps, variable reads and
 * writes, and muting track groups. When ProgrammableTrack has no context for the director, Get and
 * Set fall back to a per-director PreVariables dictionary, so values can be stored and read while
 * no context exists.
 */
using System.Collections.Generic;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Program;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ProgrammableTimeline.Core.Extensions {
    public static class PlayableDirectorExtensions {
        static ProgramContext GetContext(this PlayableDirector playableDirector) {
            return ProgrammableTrack.GetContext(playableDirector);
        }

        /// <summary>
        /// Does nothing when the director has no program context.
        /// </summary>
        public static void Jump(this PlayableDirector playableDirector, string label) {
            playableDirector.GetContext()?.Jump(label);
        }

        public static object Get(this PlayableDirector playableDirector, string variable) {
            var programContext = playableDirector.GetContext();
            if (programContext != null) {
                return programContext.Get(variable);
            }

            // Without a context, reads the director's PreVariables entry; a missing director or
            // name gives null.
            if (ProgrammableTrack.PreVariables.ContainsKey(playableDirector)) {
                var variables = ProgrammableTrack.PreVariables[playableDirector];
                if (variables.ContainsKey(variable)) {
                    return variables[variable];
                }
            }
            
            return null;
        }

        public static void Set(this PlayableDirector playableDirector, string variable, object value) {
            var programContext = playableDirector.GetContext();
            if (programContext != null) {
                programContext.Set(variable, value);
            }
            else {
                // Creates the director's PreVariables dictionary on first write; later writes of
                // the same name overwrite the stored value.
                if (!ProgrammableTrack.PreVariables.ContainsKey(playableDirector)) {
                    ProgrammableTrack.PreVariables[playableDirector] = new Dictionary<string, object>();
                }
                ProgrammableTrack.PreVariables[playableDirector][variable] = value;
            }
        }

        public static void SetMute(this PlayableDirector playableDirector, string target, bool muted = true) {
            var asset = playableDirector.playableAsset as TimelineAsset;

            // A group that TrackAttribute.FindGroup returns as null leaves every track as it is.
            var tracks = TrackAttribute.FindGroup(asset, target);
            if (tracks == null) {
                return;
            }

            foreach (var track in tracks) {
                track.muted = muted;
            }
        }
    }
}
