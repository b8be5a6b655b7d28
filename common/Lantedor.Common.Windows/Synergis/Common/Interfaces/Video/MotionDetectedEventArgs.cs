// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Video
{
    public class MotionDetectedEventArgs : System.EventArgs
    {
    }
}
