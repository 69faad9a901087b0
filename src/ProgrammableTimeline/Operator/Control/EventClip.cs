/*
 * Binds a UnityEvent to a clip through a TimelineEventData component on the target object. The
 * component holds a list of events keyed by name, and EventKey holds this clip's key into that
 * list. DisplayName and Create both add the component when it is missing, and both call
 * EventCheck, so a uniquely keyed entry exists before the event is looked up. Start invokes the
 * bound event. EventDestroyCheck prunes entries that no EventClip on the director's timeline still
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine.Events;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Timeline;
using ProgrammableTimeline.Core.Program;
using ProgrammableTimeline.Core.Parameter;

namespace ProgrammableTimeline.Operator.Control
{
    [Serializable]
    public class EventClip : OperatorClip
    {
        [HideInInspector]
        public TimelineEventData TempObject;
        [HideInInspector]
        public string EventKey = "";
        [HideInInspector]
        public UnityEvent Event;

        /// <summary>
        /// Shows "!" plus the first persistent listener's method name. It shows "None Event" when
        /// there is no target or no persistent listener. Running it can add the component and an
        /// event entry to the target.
        /// </summary>
        public override string DisplayName(TimelineClip clip)
        {
            if (_target == null)
            {
                return "None Event";
            }
            TempObject = _target.GetComponent<TimelineEventData>();
            if(!TempObject)
            {
                _target.AddComponent<TimelineEventData>();
                TempObject = _target.GetComponent<TimelineEventData>();
            }
            EventCheck();
            // First cannot fail here, because EventCheck has just ensured that an entry named
            // EventKey exists.
            Event = TempObject.TimelineEvents.First(e => e.Name == EventKey).Event;
            if (Event != null && Event.GetPersistentEventCount() > 0)
            {
                return "!" + Event.GetPersistentMethodName(0);
            }
            return "None Event";
        }
        /// <summary>
        /// Uses the target parameter rather than _target. Start relies on the Event found here.
        /// </summary>
        public override void Create(PlayableGraph graph, GameObject target)
        {   
            TempObject = target.GetComponent<TimelineEventData>();
            if(TempObject == null)
            {
                target.AddComponent<TimelineEventData>();
                TempObject = target.GetComponent<TimelineEventData>();
            }
            EventCheck();
            Event = TempObject.TimelineEvents.First(e => e.Name == EventKey).Event;
        }
        public override bool Start()
        {
            Event.Invoke();
            return true;
        }

        /// <summary>
        /// When the key is empty or has no entry, picks a random number as the key. On a collision
        /// it appends further random digits until the key is unused, then adds a new empty
        /// UnityEvent under it. Example: "42" already taken becomes "42" plus another random
        /// number, such as "42917".
        /// </summary>
        public void EventCheck()
        {
            var findEvent = TempObject.TimelineEvents.FirstOrDefault(e => e.Name == EventKey);
            if (EventKey == "" || findEvent == null)
            {
                EventKey = UnityEngine.Random.Range(0, 10000000).ToString();
                while (true)
                {
                    var checkName = TempObject.TimelineEvents.Where(e => e.Name == EventKey).ToArray();
                    if (checkName.Length == 0)
                    {
                        TempObject.TimelineEvents.Add(new TimelineEventData.TimelineEvent(EventKey, new UnityEvent()));
                        break;
                    }
                    EventKey += UnityEngine.Random.Range(0, 10000000).ToString();
                }
            }
        }

        /// <summary>
        /// Gathers the EventKey of every EventClip on every output track of the director's
        /// TimelineAsset. Any event entry whose name is not among them is removed. It does nothing
        /// when the director's asset is not a TimelineAsset.
        /// </summary>
        public void EventDestroyCheck()
        {
            PlayableDirector target = TempObject.gameObject.GetComponent<PlayableDirector>();
            TimelineAsset timelineAsset = target.playableAsset as TimelineAsset;
            if (timelineAsset != null)
            {
                var assetKey = ((timelineAsset.GetOutputTracks())
                    .SelectMany(playableTrack => playableTrack.GetClips()).Select(clip => clip.asset)
                    .OfType<EventClip>()
                    .Select(asset => asset.EventKey)).ToArray();
                // Removal is deferred to a second loop, because removing from TimelineEvents while
                // enumerating it would throw.
                var removed = new List<TimelineEventData.TimelineEvent>();
                foreach (var tempObjectTimelineEvent in TempObject.TimelineEvents)
                {
                    if (!assetKey.Contains(tempObjectTimelineEvent.Name))
                    {
                        removed.Add(tempObjectTimelineEvent);
                    }
                }

                foreach (var timelineEvent in removed)
                {
                    TempObject.TimelineEvents.Remove(timelineEvent);
                }
            }
        }
    }
}
