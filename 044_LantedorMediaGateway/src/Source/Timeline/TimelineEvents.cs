/*
 * Two immutable timeline events. A sequence covers a time range: it is timed from the range's
 * start and lasts the range's span. A bookmark marks a single instant with a text and has zero
 * duration.
 */
using System;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    /// <summary>A recorded sequence of the timeline's camera.</summary>
    internal class SequenceEvent : ITimelineEvent
    {
        public SequenceEvent(DateTimeRange range)
        {
            Range = range;
        }

        public DateTimeRange Range { get; }
        public DateTime EventTime => Range.StartTime;
        public TimeSpan Duration => Range.SpanBetweenBoundaries;

        public override string ToString() => $"Sequence {Range}";
    }

    /// <summary>A bookmark of the timeline's camera, with its notes.</summary>
    internal class BookmarkEvent : ITimelineEvent
    {
        public BookmarkEvent(DateTime eventTime, string details)
        {
            EventTime = eventTime;
            Details = details;
        }

        public DateTime EventTime { get; }
        public TimeSpan Duration => TimeSpan.Zero;
        public string Details { get; }

        /// <summary>
        /// The "o" format is the round-trip ISO 8601 form, so the full precision and the kind of
        /// the time are printed.
        /// </summary>
        public override string ToString() => $"Bookmark {EventTime:o} {Details}";
    }
}
