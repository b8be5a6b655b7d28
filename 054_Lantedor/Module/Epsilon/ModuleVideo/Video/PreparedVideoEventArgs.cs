// Written from its callers in 054: a prepared video (a camera the viewer prepared to switch to) started rendering, or failed to.
using System;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public class PreparedVideoEventArgs : EventArgs
    {
        public PreparedVideoEventArgs(Guid preparedCamera, bool isSucceeded)
        {
            PreparedCamera = preparedCamera;
            IsSucceeded = isSucceeded;
        }

        public Guid PreparedCamera { get; }

        public bool IsSucceeded { get; }
    }
}
