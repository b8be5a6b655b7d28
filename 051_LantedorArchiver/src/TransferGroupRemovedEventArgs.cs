/*
 * Identifies the transfer group that was removed.
 */
using System;

namespace Lantedor.Archiver
{
    public class TransferGroupRemovedEventArgs : EventArgs
    {
        public Guid TransferGroupId { get; set; }

        public TransferGroupRemovedEventArgs(Guid transferGroupId)
        {
            TransferGroupId = transferGroupId;
        }
    }
}
