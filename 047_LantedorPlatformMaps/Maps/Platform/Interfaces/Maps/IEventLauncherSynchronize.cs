// Written from its implementer (MapHost): a view that follows the events the workspace launches.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IEventLauncherSynchronize
    {
    }
}
