// Written from its callers in 054 (the camera and video file timeline providers turn the motion found into timeline
// events).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Windows.Controls.Timeline.Events;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.VideoSurveillance.Windows.Controls.Motions
{
    public static class MotionEventHelper
    {
        /// <summary>One motion event per row of a motion query's answer, lasting one precision step from the row's time (see Build).</summary>
        public static List<ITimelineEvent> RetrieveMotionEvents(Guid source, Guid camera, TimeSpan duration, VideoEventDataSet.VideoEventsDataTable table, IList<ITimelineEvent> sequences)
        {
            return Build(source, camera, duration, table.Rows.Cast<VideoEventDataSet.VideoEventsRow>().Select(row => row.EventTime), sequences);
        }

        /// <summary>One motion event per motion value of a file (its time and amount; an amount of 0 is no motion), lasting the duration (see Build).</summary>
        public static List<ITimelineEvent> RetrieveMotionEvents(TimeSpan duration, IEnumerable<KeyValuePair<DateTime, uint>> motions, IList<ITimelineEvent> sequences)
        {
            return Build(Guid.Empty, Guid.Empty, duration, motions.Where(motion => motion.Value > 0).Select(motion => motion.Key), sequences);
        }

        /// <summary>Once recorded sequences are known, a motion outside all of them is left out (no video shows it).</summary>
        private static List<ITimelineEvent> Build(Guid source, Guid camera, TimeSpan duration, IEnumerable<DateTime> times, IList<ITimelineEvent> sequences)
        {
            var recorded = sequences == null ? new List<SequenceEvent>() : sequences.OfType<SequenceEvent>().ToList();
            return times.Where(time => recorded.Count == 0 || recorded.Any(s => s.StartTime <= time && time < s.EndTime))
                        .Select(time => (ITimelineEvent)new MotionEvent(source, camera, time, duration))
                        .ToList();
        }
    }
}
