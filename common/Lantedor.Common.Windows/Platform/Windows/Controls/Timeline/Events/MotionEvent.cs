// Written from its callers in 054 (the camera timeline provider): motion found on a camera, over one precision step.
using System;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public class MotionEvent : ITimelineEvent
    {
        public MotionEvent(Guid source, Guid camera, DateTime startTime, TimeSpan duration)
        {
            Source = source;
            Camera = camera;
            StartTime = startTime;
            Duration = duration;
        }

        /// <summary>The timeline the motion stands on.</summary>
        public Guid Source { get; }

        public Guid Camera { get; }

        public DateTime StartTime { get; }

        public TimeSpan Duration { get; }

        public DateTime EndTime => StartTime + Duration;

        public DateTime EventTime => StartTime;
    }
}
