// Written from its callers in 054: which sequences a transfer group transfers (the archiver's
// criteria: everything, or the sequences around the events chosen, plus time ranges).
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class TransferGroupCriteriaXml
    {
        public bool Everything { get; set; } = true;
        public bool Alarms { get; set; }
        public bool Bookmarks { get; set; }
        public bool InputTriggers { get; set; }
        public bool MotionEvents { get; set; }
        public bool VideoAnalyticsEvents { get; set; }
        public bool AllArchiveswhenTheCameraWasOffline { get; set; }
        public bool ProtectedVideos { get; set; }
        /// <summary>How much video before an event is transferred with it.</summary>
        public int OffloadBefore { get; set; }
        /// <summary>How much video after an event is transferred with it.</summary>
        public int OffloadAfter { get; set; }
        public TransferGroupAdditionalTimeRangeXml AdditionalTimeRange { get; set; } = new TransferGroupAdditionalTimeRangeXml();
        public List<DateTimeRange> AbsoluteRanges { get; set; } = new List<DateTimeRange>();
    }
}
