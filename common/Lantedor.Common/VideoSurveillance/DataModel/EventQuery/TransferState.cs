// Written from its callers in 054 (the archive transfer service): what a transfer group's and a camera's
// transfer states share, as the transfer state query's rows report them (the statuses are the rows'
// numbers, of TransferStateStatus).
using System;

namespace Lantedor.VideoSurveillance.DataModel.EventQuery
{
    public class TransferState
    {
        public Guid ArchiveSourceId { get; set; }
        public Guid TransferGroupId { get; set; }
        public int Status { get; set; }
        public int LastTransferStatus { get; set; }
        public float Progress { get; set; }
    }
}
