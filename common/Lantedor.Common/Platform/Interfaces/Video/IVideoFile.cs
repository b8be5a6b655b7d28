// Written from its callers in 054 (the players and converters of exported video files).
using System;

namespace Lantedor.Platform.Interfaces.Video
{
    /// <summary>An exported video file, played like a camera.</summary>
    public interface IVideoFile
    {
        /// <summary>The zone the file's camera of the collection recorded in.</summary>
        TimeZoneInfo GetTimeZone(Guid collection);
    }
}
