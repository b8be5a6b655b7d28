// Written from its callers in 054 and 039 (the tile widget builders' views).
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Plugins.Dashboard
{
    /// <summary>A widget's view in the side panel: it follows the selected tile's context.</summary>
    public interface IDashboardViewerView
    {
        void Update(ITilePluginContext context);
    }
}
