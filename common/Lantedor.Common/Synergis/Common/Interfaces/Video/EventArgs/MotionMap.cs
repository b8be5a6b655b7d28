// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Video.EventArgs
{
    public class MotionMap
    {
    }
}
