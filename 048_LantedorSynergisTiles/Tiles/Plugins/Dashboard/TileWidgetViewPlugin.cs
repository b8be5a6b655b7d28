// Written from its subclasses in 054 and 039 (the tile widgets).
namespace Lantedor.Synergis.Tiles.Plugins.Dashboard
{
    /// <summary>The base of a tile widget's view: a tile plug-in view shown in the side panel.</summary>
    public class TileWidgetViewPlugin : TilePluginBase, IDashboardViewerView
    {
    }
}
