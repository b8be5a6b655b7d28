// Written from its callers in 054.
namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    public class MotionMapEventArgs : System.EventArgs
    {
    }
}
