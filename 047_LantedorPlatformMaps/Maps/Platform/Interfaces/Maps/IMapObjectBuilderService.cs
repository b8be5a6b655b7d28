// Written from its callers (MapHost, the smart-click menu): the workspace service that builds the map objects of a map from the providers.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectBuilderService
    {
    }
}
