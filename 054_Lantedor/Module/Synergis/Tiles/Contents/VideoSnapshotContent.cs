// Written from its callers in 054 (VideoContent.CreateSnapshotContent): the content of a snapshot taken from a video
// content, the camera at the time it showed. The video viewers leave it to the snapshot's own viewer.
using Lantedor.Epsilon.Common.Interfaces.Contents;

namespace Lantedor.Synergis.Tiles.Contents
{
    public class VideoSnapshotContent : VideoContent, IVideoSnapshotContent
    {
        public VideoSnapshotContent(VideoContent source)
            : base(source.Camera, source.VideoMode, source.VideoTime)
        {
        }
    }
}
