// Written from its callers in 051 (the restore, the backup set query, the transfer manager): an
// open G64x archive (see G64xArchive).
using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Memory;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Video.IO
{
    public interface IG64xArchiveReader : IDisposable
    {
        G64xArchive.ArchiveType ArchiveType { get; }
        Guid EntityId { get; }
        string EntityName { get; }
        DateTime StartTime { get; }
        DateTime EndTime { get; }
        /// <summary>What the archive's kind adds (a backup's: G64xArchive.BackupSpecificData); null when none.</summary>
        string SpecificData { get; }
        /// <summary>The sources of the archive's files; a file's SourceId is its index here.</summary>
        List<UniqueSource> Sources { get; }
        List<G64xArchive.ArchiveFileInfo> Files { get; }
        /// <summary>The events of the archive's files of that source.</summary>
        List<IG64Event> GetEventsFromSource(UniqueSource source);
        IG64ArchiveReader OpenFile(string fileName, IBufferPool bufferPool);
        /// <summary>
        /// Copies the file out to <paramref name="destination"/>, the bytes taken from the bucket;
        /// <paramref name="bytesCopied"/> counts them as they are copied. Answers the bytes written.
        /// </summary>
        long ExtractFile(string fileName, string destination, out long bytesCopied, CancellationToken cancelToken, LeakyBucket bucket);
    }
}
