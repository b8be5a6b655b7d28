// Written from its callers in 048 (Tile.LoadPlugins) and the plug-ins of 039 and 054.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A plug-in of a tile: it says which contents it shows; lower priorities are tried first.</summary>
    public interface ITilePlugin
    {
        int Priority { get; }

        bool IsSupported(ITilePluginContext context);
    }
}
