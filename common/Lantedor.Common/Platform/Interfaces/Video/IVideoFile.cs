// Written from its callers in 054.
namespace Lantedor.Platform.Interfaces.Video
{
    public interface IVideoFile
    {
    }
}
