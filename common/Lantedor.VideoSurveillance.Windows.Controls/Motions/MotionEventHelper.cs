// Written from its callers in 054 (the video file's timeline turns the motion values the file recorded into the
// timeline's motion events).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Windows.Controls.Timeline.Events;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.VideoSurveillance.Windows.Controls.Motions
{
    public static class MotionEventHelper
    {
        /// <summary>
        /// A motion event of the duration for each motion value (its time and level) recorded within one of the
        /// sequences: motion where no video was recorded is not shown.
        /// </summary>
        public static List<ITimelineEvent> RetrieveMotionEvents(TimeSpan duration, IEnumerable<KeyValuePair<DateTime, uint>> motions, IEnumerable<ITimelineEvent> sequences)
        {
            var recorded = sequences.OfType<SequenceEvent>().ToList();
            return motions
                .Where(motion => recorded.Any(sequence => sequence.StartTime <= motion.Key && motion.Key <= sequence.EndTime))
                .Select(motion => (ITimelineEvent)new MotionEvent(motion.Key, duration, motion.Value))
                .ToList();
        }
    }
}
