// Written from its callers in 054: a time range a transfer group adds to the sequences its criteria select.
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class TransferGroupAdditionalTimeRangeXml
    {
        public bool IsEnable { get; set; }
        /// <summary>The last minutes before the transfer; 0 when the interval is used instead.</summary>
        public int LastPeriodInMinute { get; set; }
        public DateTime IntervalStart { get; set; }
        public DateTime IntervalStop { get; set; }
    }
}
