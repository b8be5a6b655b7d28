/*
 * Names the transfer group whose configuration changed.
 */
using System;

namespace Lantedor.Archiver
{
    public class TransferGroupConfigUpdatedEventArgs : EventArgs
    {
        public Guid Id { get; set; }

        public TransferGroupConfigUpdatedEventArgs(Guid id)
        {
            Id = id;
        }
    }
}
