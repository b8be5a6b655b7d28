// Written from its callers in 054 (the players and converters of exported video files).
using System;
using System.Collections.Generic;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Platform.Interfaces.Video
{
    /// <summary>An exported video file, played like a camera.</summary>
    public interface IVideoFile
    {
        /// <summary>The zone the file's camera of the collection recorded in.</summary>
        TimeZoneInfo GetTimeZone(Guid collection);

        string FilePath { get; }
        /// <summary>The address the player opens the file by (set when a playback is prepared).</summary>
        string FileUrl { get; set; }
        /// <summary>The camera (or other entity) the file was recorded or exported from.</summary>
        Guid EntityId { get; }
        string CameraName { get; }
        DateTime StartTime { get; }
        DateTime EndTime { get; }
        TimeZoneInfo TimeZone { get; }
        G64xArchive.ArchiveType ArchiveType { get; }
        /// <summary>What the archive's kind adds (a tile recording, a multi-tile export package); null when none.</summary>
        string SpecificData { get; }
        IList<UniqueSource> UniqueSources { get; }
        bool Watermarked { get; }
        bool UsesThirdPartyWatermarkingValidation { get; }
        /// <summary>The name of the media source (encoder) in the file.</summary>
        string GetMediaSourceName(Guid mediaSource);
    }
}
