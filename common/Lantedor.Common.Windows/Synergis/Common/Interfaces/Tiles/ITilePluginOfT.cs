// Written from its callers in 048 (Tile.AddPlugin) and the plug-ins of 039 and 054.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A tile plug-in that creates the view it shows contents in.</summary>
    public interface ITilePlugin<out TView> : ITilePlugin
    {
        TView CreateView();
    }
}
