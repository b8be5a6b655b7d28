// Written from its callers in 054.
namespace Lantedor.Sentinel.Common.DataSet.Video
{
    public interface IEventLauncherSynchronize
    {
    }
}
