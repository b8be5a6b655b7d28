// Written from its callers in 054: the motion blocks a video viewer received.
using Lantedor.Synergis.Common.Interfaces.Video.EventArgs;

namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    public class MotionMapEventArgs : System.EventArgs
    {
        public MotionMapEventArgs(MotionMap motionMap)
        {
            MotionMap = motionMap;
        }

        public MotionMap MotionMap { get; }
    }
}
