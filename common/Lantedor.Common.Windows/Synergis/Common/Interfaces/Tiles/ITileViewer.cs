// Written from its callers in 048 (Tile, TileLayout): the viewers listed under Components.TileViewBuilder.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A component that shows tile contents in views it creates.</summary>
    public interface ITileViewer : ITilePlugin<ITileViewerView>, Lantedor.Workspace.Components.IComponent
    {
    }
}
