// Written from its callers in 054 (TileVideoViewer follows the size of the tile it shows video in).
using System;
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>What a tile's plug-ins share: the tile's size, and its changes.</summary>
    public interface ITileContext
    {
        Size RenderSize { get; }

        event EventHandler RenderSizeChanged;
    }
}
