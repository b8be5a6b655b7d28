/*
 * Identifies the transfer group that finished.
 */
using System;

namespace Lantedor.Archiver
{
    public class TransferGroupDoneEventArgs : EventArgs
    {
        public Guid Id { get; private set; }

        public TransferGroupDoneEventArgs(Guid id)
        {
            Id = id;
        }

    }
}
