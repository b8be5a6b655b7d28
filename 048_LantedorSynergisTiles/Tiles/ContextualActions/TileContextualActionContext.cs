// Written from its caller in 048 (Tile's context menu) and the contextual actions of 039 and 054 that read it.
using System;
using System.Windows;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.ContextualActions
{
    /// <summary>The context of a tile's menu: the tile and its state.</summary>
    public class TileContextualActionContext : ITileContextualActionContext
    {
        public TileContextualActionContext(UIElement tile, ITileState state)
        {
            Target = tile;
            State = state;
        }

        public Guid Id { get { return ContextualActionContextGuids.Tile; } }

        public UIElement Target { get; private set; }

        public ITileState State { get; private set; }
    }
}
