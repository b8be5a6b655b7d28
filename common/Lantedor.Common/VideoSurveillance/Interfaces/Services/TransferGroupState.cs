// Written from its callers in 054 (the archive transfer service and pages): where a transfer group stands, as the
// archiver's transfer state query reports it.
using System;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class TransferGroupState : Lantedor.VideoSurveillance.DataModel.EventQuery.TransferState
    {
        public Guid RoleId { get; set; }
        public string Name { get; set; }
        public TransferGroupType Type { get; set; }
        public bool IsActive { get; set; }
        public DateTime LastTransferStart { get; set; }
        public DateTime LastTransferEnd { get; set; }
        public DateTime NextTransferStart { get; set; }
        public Guid RequestingUser { get; set; }
        public float Bitrate { get; set; }
        public long TransferredDataSize { get; set; }
    }
}
