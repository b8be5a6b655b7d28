// The video viewer dialog and overlay start a camera's video with the stream usage their content chose: as the
// viewer's one-argument form does for the usage it picks, without audio and with live caching.
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public partial class VideoViewer
    {
        public void InitializeVideo(IBOCamera boCamera, StreamUsage usage)
        {
            InitializeVideo(boCamera, usage, false, true);
        }
    }
}
