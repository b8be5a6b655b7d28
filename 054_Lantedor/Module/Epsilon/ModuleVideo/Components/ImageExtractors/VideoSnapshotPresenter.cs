// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Components.ImageExtractors
{
    public abstract class VideoSnapshotPresenter
    {
    }
}
