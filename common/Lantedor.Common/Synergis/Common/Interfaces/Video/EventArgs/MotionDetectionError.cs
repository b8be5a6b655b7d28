// Written from its callers in 054 (the motion view skips a map that has an error).
namespace Lantedor.Synergis.Common.Interfaces.Video.EventArgs
{
    public enum MotionDetectionError
    {
        None,
    }
}
