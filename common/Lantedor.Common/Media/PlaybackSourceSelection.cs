// The media engine's playback source (moved from the engine's stand-in, stubs/MediaEngine, so that the video content
// contract in common/ can name the archive source that holds it).
using System;

namespace Lantedor.Media
{
    /// <summary>A source recorded video can be played back from: the role or unit that holds it, and its kind.</summary>
    public class PlaybackSourceSelection
    {
        public PlaybackSourceSelection()
        {
        }

        public PlaybackSourceSelection(Guid sourceGuid, PlaybackSourceType sourceType)
        {
            SourceGuid = sourceGuid;
            SourceType = sourceType;
        }

        public Guid SourceGuid { get; set; }

        /// <summary>The same source, under the name the engine's first callers used.</summary>
        public Guid SourceId
        {
            get { return SourceGuid; }
            set { SourceGuid = value; }
        }

        public PlaybackSourceType SourceType { get; set; }
    }
}
