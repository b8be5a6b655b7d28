/*
 * Passes the configuration of a newly added transfer group to handlers, which may replace it.
 */
using System;
using Lantedor.Archiver.ArchiveTransfer.Common;

namespace Lantedor.Archiver
{
    public class TransferGroupAddedEventArgs : EventArgs
    {
        public ITransferGroupConfig TransferGroupConfig { get; set; }

        public TransferGroupAddedEventArgs(ITransferGroupConfig config)
        {
            TransferGroupConfig = config;
        }
    }
}
