// Written from its caller in 048 (Tile.IsExternalViewerPlugin).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A viewer view that may draw in a window of another process.</summary>
    public interface IExternalTileViewerView : ITileViewerView
    {
        bool IsExternalViewEnabled { get; }
    }
}
