// Written from its caller in 054 (the tile's auxiliary recording menu, opened by a command, is centred on the current tile).
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The monitor's tile canvas, as a shared component: the tiles it shows.</summary>
    public interface ITileEngine
    {
        /// <summary>The tile at the zero-based index; null when the canvas shows no such tile.</summary>
        UIElement GetTile(int index);
    }
}
