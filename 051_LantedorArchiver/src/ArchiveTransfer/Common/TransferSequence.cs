// Written from its callers (TransferStatusPersistence.GetSequences, the archive importers): a
// recorded sequence of one unique source that a transfer copies.
using System;
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>A time range recorded by one unique source.</summary>
    public class TransferSequence : DateTimeRange
    {
        public TransferSequence(UniqueSource source, DateTime startTime, DateTime endTime)
            : base(startTime, endTime)
        {
            Source = source;
        }

        public UniqueSource Source { get; private set; }
    }
}
