// Written from its callers in 054.
namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    public interface IMotionDetection
    {
    }
}
