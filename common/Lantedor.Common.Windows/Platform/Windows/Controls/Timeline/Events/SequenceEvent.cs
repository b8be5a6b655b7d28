// Written from its callers in 054 (the camera and video file timeline providers): a recorded sequence on a
// camera's timeline.
using System;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public class SequenceEvent : ITimelineEvent
    {
        public SequenceEvent(Guid source, Guid camera, DateTime startTime, DateTime endTime)
        {
            Source = source;
            Camera = camera;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>The timeline the sequence stands on.</summary>
        public Guid Source { get; }

        public Guid Camera { get; }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public DateTime EventTime => StartTime;
    }
}
