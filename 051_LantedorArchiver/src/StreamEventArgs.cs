/*
 * Wraps the transfer stream configuration that a stream event refers to.
 */
using System;
using Lantedor.Archiver.ArchiveTransfer.Common;

namespace Lantedor.Archiver
{
    public class StreamEventArgs : EventArgs
    {
        public TransferStreamConfig Stream { get; private set; }

        public StreamEventArgs(TransferStreamConfig stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// Builds a configuration that sets only TransferId; every other field keeps its default.
        /// </summary>
        public StreamEventArgs(Guid id)
        {
            Stream = new TransferStreamConfig { TransferId = id};
        }
    }
}
