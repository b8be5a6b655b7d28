// Written from its callers (smart-click, MapHost, the multi-monitor menu): a page that shows a map.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapPage
    {
    }
}
