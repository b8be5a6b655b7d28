// Written from its callers (smart-click, MapHost, the multi-monitor menu): a page that shows a map, on
// one monitor or spread over several.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapPage
    {
        bool IsMultiMonitor { get; set; }
    }
}
