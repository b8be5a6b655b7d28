// Written from its callers (MapHost, GeographicMapCanvas): the default view of a map, its centre and scale.

namespace Lantedor.Mapping.Controls
{
    public class MapViewXml
    {
    }
}
