using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Timeline;
using ProgrammableTimeline.Core.Program;

namespace ProgrammableTimeline.Attribute
{
    [Serializable]
    public class TrackAttribute : PropertyAttribute
    {
        /// <summary>
        /// Collects every non-group descendant of the group, depth first in child order. Nested
        /// groups are flattened into their leaf tracks rather than being returned themselves.
        /// </summary>
        private static IEnumerable<TrackAsset> GetChildTracksAll(GroupTrack groupTrack)
        {   
            var list = new List<TrackAsset>();
            foreach(var track in groupTrack.GetChildTracks())
            {   
                var group = track as GroupTrack;
                if(group == null)
                {   
                    list.Add(track);
                }
                else
                {
                    list.AddRange(GetChildTracksAll(group));
                }
            }
            return list;
        }
        /// <summary>
        /// Consumes one segment from the front of path on each call, so the same list shrinks as
        /// the recursion descends. Example: for the segments [B, *] under group A, B is taken here
        /// and matched to a subgroup, then the call for B takes "*".
        /// </summary>
        private static IEnumerable<TrackAsset> _FindGroup(GroupTrack groupTrack, List<string> path)
        {   
            var targetPath = path.First();
            path.RemoveAt(0);
            // "*" only acts as a wildcard when it is the last segment. Anywhere else it is
            // compared literally against track names.
            if (path.Count == 0 && targetPath == "*")
            {
                return GetChildTracksAll(groupTrack);
            }
            var childTracks = groupTrack.GetChildTracks();
            foreach (var track in childTracks)
            {
                // A matching non-group track is only returned when no segments remain. With
                // segments still left, the loop goes on and may match a later sibling of the same
                // name.
                if (track.name == targetPath)
                {   
                    var targetGroup = track as GroupTrack;
                    if (targetGroup == null)
                    {
                        if (path.Count == 0)
                        {
                            return new TrackAsset[]{track};
                        }
                    }
                    else
                    {
                        return _FindGroup(targetGroup, path);
                    }
                }
            }
            // Null, not an empty sequence, signals that nothing matched. Callers must check for
            // it.
            return null;
        }
        public static IEnumerable<TrackAsset> FindGroup(TimelineAsset timelineAsset, string path)
        {   
            var paths = path.Split('/').ToList();
            if (paths.Count == 0)
            {
                return null;
            }
            var targetPath = paths.First();
            paths.RemoveAt(0);
            var tracks = timelineAsset.GetRootTracks();
            foreach (var track in tracks)
            {
                if (track.name == targetPath)
                {   
                    if (paths.Count == 0)
                    {
                        return new TrackAsset[]{track};
                    }
                    var group = track as GroupTrack;
                    if (group != null)
                    {
                        return _FindGroup(group, paths);
                    }
                }
            }
            return null;
        }
        private static void _GetTrackGroupPaths (List<string> trackGroups, GroupTrack groupTrack, string path = "")
        {
            var groupName = groupTrack.name;
            trackGroups.Add(path + groupName + "/*");
            var childTracks = groupTrack.GetChildTracks();
            foreach (var track in childTracks)
            {
                var group = track as GroupTrack;
                if (group == null)
                {
                    trackGroups.Add(path + groupName + "/" + track.name);
                }
                else
                {
                    _GetTrackGroupPaths(trackGroups, group, path + groupName + "/");
                }
            }
        }
        /// <summary>
        /// Returns the choices for a track field. Root leaf tracks appear as bare names and groups
        /// are expanded through _GetTrackGroupPaths, in root order.
        /// </summary>
        public string[] GetTrackGroupPaths(ProgramContext context)
        {   
            // "-" is always the first entry. MuteClip treats "-" the same as an empty target and
            // acts on its own track.
            var names = new List<string>(){"-"};
            var tracks = context.TimelineAsset.GetRootTracks();
            foreach (var track in tracks)
            {
                var group = track as GroupTrack;
                if (group == null)
                {
                    names.Add(track.name);
                }
                else
                {
                    _GetTrackGroupPaths(names, group);
                }
            }
            return names.ToArray();
        }
    }
}
