using System;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Progress point saved after each successful transfer, so the next run resumes from Timestamp
    /// rather than copying the same footage again.
    /// </summary>
    public interface ITransferMarker
    {
        /// <summary>
        /// If the transfer strategy is time based, this property represent the last available time
        /// in archive that has been transferred successfully.
        /// </summary>
        DateTime Timestamp { get; }
    }
}
