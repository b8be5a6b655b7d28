// Written from its callers in 054 (the transfer group details): where one camera's transfer stands, as the
// archiver's transfer state query reports it.
using System;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class TransferItemState : Lantedor.VideoSurveillance.DataModel.EventQuery.TransferState
    {
        public Guid TransferGuid { get; set; }
        public Guid RoleId { get; set; }
        public Guid CameraId { get; set; }
        public string CameraName { get; set; }
        public DateTime LastTransferStart { get; set; }
        public DateTime LastTransferEnd { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorDetails { get; set; }
        public float Bitrate { get; set; }
        public long TransferredDataSize { get; set; }
    }
}
