// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public interface IVideoMouseTrack
    {
    }
}
