// Written from its callers in 054 (the video file's timeline shows the motion the file recorded).
using System;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.VideoSurveillance.Windows.Controls.Motions
{
    /// <summary>The motion a camera saw from a time on, for a span, on a playback timeline.</summary>
    public class MotionEvent : ITimelineEvent
    {
        public MotionEvent(DateTime eventTime, TimeSpan duration, uint motionLevel)
        {
            EventTime = eventTime;
            Duration = duration;
            MotionLevel = motionLevel;
        }

        public DateTime EventTime { get; }

        public TimeSpan Duration { get; }

        /// <summary>How much motion there was (the recorded motion value).</summary>
        public uint MotionLevel { get; }
    }
}
