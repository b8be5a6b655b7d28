// Written for ITimelineProvider's events, which carry the events a provider drops or finds (054's providers pass
// them as lists of ITimelineEvent).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    /// <summary>Events of a timeline provider.</summary>
    public class TimelineEventsEventArgs : EventArgs
    {
        public TimelineEventsEventArgs(IEnumerable<ITimelineEvent> events)
        {
            Events = new List<ITimelineEvent>(events ?? new ITimelineEvent[0]);
        }

        public IList<ITimelineEvent> Events { get; }
    }
}
