// Game script: the UnityEvents of a director's EventClips, kept on the bound object by key (see EventClip).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ProgrammableTimeline.Timeline
{
    /// <summary>
    /// Scene-side store for EventClip events: a clip asset can't hold scene references, so each
    /// EventClip keeps only its key and finds its UnityEvent here.
    /// </summary>
    public class TimelineEventData : MonoBehaviour
    {
        public List<TimelineEvent> TimelineEvents = new List<TimelineEvent>();

        [Serializable]
        public class TimelineEvent
        {
            public string Name;
            public UnityEvent Event;

            public TimelineEvent() { }

            public TimelineEvent(string name, UnityEvent timelineEvent)
            {
                Name = name;
                Event = timelineEvent;
            }
        }
    }
}
