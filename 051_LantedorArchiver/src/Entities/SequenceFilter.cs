// Written from its callers (TransferGroupConfig, ImportFileConfig, the importers).
using System;
using System.Collections.Generic;
using System.Text;

namespace Lantedor.Archiver.Entities
{
    /// <summary>The kinds of sequence a transfer keeps; none set means everything.</summary>
    [Flags]
    public enum SequenceFilterFlags
    {
        Everything = 0,
        Alarm = 1,
        InputTrigger = 2,
        VideoAnalytics = 4,
        MotionEvents = 8,
        Bookmarks = 16,
        ProtectedVideos = 32,
    }

    /// <summary>Which recorded sequences a transfer takes: by kind, around events, and by time ranges.</summary>
    [Serializable]
    public class SequenceFilter
    {
        public SequenceFilter()
        {
            AbsoluteRanges = new List<DataRange<DateTime>>();
        }

        public SequenceFilterFlags SequenceFilterFlags { get; set; }
        public TimeSpan RecordBeforeEventTime { get; set; }
        public TimeSpan RecordAfterEventTime { get; set; }
        public int AdditionnalRangeInMinutes { get; set; }
        /// <summary>DateTime.MaxValue while the range is the last minutes before each run.</summary>
        public DateTime AdditionnalRangeStartTime { get; set; }
        public bool AdditionnaRangeIsLastXMinutes { get; set; }
        public bool UseAdditionnalRange { get { return AdditionnalRangeInMinutes > 0; } }
        public List<DataRange<DateTime>> AbsoluteRanges { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder(SequenceFilterFlags.ToString());
            if (UseAdditionnalRange)
                sb.AppendFormat(" +{0} min", AdditionnalRangeInMinutes);
            if (AbsoluteRanges.Count > 0)
                sb.AppendFormat(" {0} ranges", AbsoluteRanges.Count);
            return sb.ToString();
        }
    }
}
