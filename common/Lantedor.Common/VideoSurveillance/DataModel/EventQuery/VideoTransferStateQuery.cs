// Written from its callers in 054 (the archive transfer service monitors its transfer groups with it).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.DataModel.EventQuery
{
    /// <summary>The transfer state of the transfer groups, asked of the archiver roles that run them.</summary>
    public class VideoTransferStateQuery : ReportQueryBase
    {
        public VideoTransferStateQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.VideoTransferState, convertUsingDeviceTimeZone)
        {
        }

        /// <summary>How long the roles keep reporting the states.</summary>
        public TimeSpan TotalDuration { get; set; }

        /// <summary>The transfer groups asked about; empty for all.</summary>
        public List<Guid> TransferGroupIds { get; } = new List<Guid>();

        /// <summary>Only the transfers running now.</summary>
        public bool OnlyActiveTransfers { get; set; }
    }
}
