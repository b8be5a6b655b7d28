// Written from its callers in 054 (the tile's overlay menus).
using System;

namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    /// <summary>Reads a stream's media type.</summary>
    public static class StreamingTypeExtensions
    {
        /// <summary>True when the media type is that of an overlay (metadata drawn over the video).</summary>
        public static bool IsOverlayStream(this Guid mediaType)
        {
            return mediaType == StreamingType.OverlayStream;
        }
    }
}
