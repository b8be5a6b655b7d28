// Written from its implementer (MapHost).

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IEventLauncherSynchronize
    {
    }
}
