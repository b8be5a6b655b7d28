// Written from its callers (MapHost, MapObjectProviderBase): what a map object query asks for.

namespace Lantedor.Platform.Interfaces.Maps
{
    public class MapObjectBuilderContext
    {
    }
}
