// Written from its callers in 054 (ArchiveTransferService tells the transfer groups that went away).
using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class TransferRemovedEventArgs : EventArgs
    {
        public TransferRemovedEventArgs(IList<Guid> transferGroupIds)
        {
            TransferGroupIds = transferGroupIds ?? new List<Guid>();
        }

        public IList<Guid> TransferGroupIds { get; private set; }
    }
}
