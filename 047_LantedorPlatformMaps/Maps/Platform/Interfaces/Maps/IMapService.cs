// Written from its callers (MapHost, GeographicMapCanvas, the layers audit formatter): the workspace service of the maps.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapService
    {
    }
}
