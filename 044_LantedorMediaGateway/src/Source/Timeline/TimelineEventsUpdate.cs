/*
 * Pairs a time range with the timeline events found in it, and wraps that pair in EventArgs so it
 * can be passed through an event. The range and the list are both checked for null and stored as
 * given.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    public class TimelineEventsUpdate
    {
        public IDateTimeRange Range { get; }
        /// <summary>
        /// This list is mutable and shared with whoever built the update.
        /// </summary>
        public List<ITimelineEvent> Events { get; }

        public TimelineEventsUpdate(IDateTimeRange range, List<ITimelineEvent> events)
        {
            Guard.ArgumentNotNull(range, nameof(range));
            Guard.ArgumentNotNull(events, nameof(events));

            Range = range;
            Events = events;
        }
    }

    internal class TimelineEventsUpdateEventArgs : EventArgs
    {
        public TimelineEventsUpdate Updates { get; }

        internal TimelineEventsUpdateEventArgs(TimelineEventsUpdate updates)
        {
            Updates = updates;
        }
    }
}
