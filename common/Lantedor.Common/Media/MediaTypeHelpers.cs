// Written from its callers in 054 (the CCTV keyboard): the stream type (StreamingType Guid) of a camera's media.
using System;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Media
{
    public static class MediaTypeHelpers
    {
        public static Guid ToMediaTypeGuid(MediaType mediaType)
        {
            switch (mediaType)
            {
                case MediaType.Bitrate:
                    return StreamingType.Bitrate;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mediaType));
            }
        }
    }
}
