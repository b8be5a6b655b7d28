// Written from its callers in 054 (ArchiveSource implements it; the export sequence finds a camera's archive source by
// its owner or by one of its playback sources; the thumbnail strip reads from one; the video content holds one).
using System;
using System.Collections.Generic;
using Lantedor.Media;

namespace Lantedor.Synergis.Common.Interfaces.Export
{
    /// <summary>Where a camera's recorded video can be read from: an archiver role or an auxiliary archiver, and its playback sources.</summary>
    public interface IArchiveSource
    {
        /// <summary>The role that owns the archive; Guid.Empty for any source.</summary>
        Guid ArchiveSourceOwner { get; }

        List<Guid> QueryableArchiveSources { get; }

        IList<PlaybackSourceSelection> PlaybackSources { get; }
    }
}
