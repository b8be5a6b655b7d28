// Written from its callers in 048 (Tile, TilePluginContentPresenter).
using System.Collections.Generic;
using System.Windows.Controls;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The view a tile viewer shows a content in; it follows the context it is given.</summary>
    public interface ITileViewerView
    {
        /// <summary>Gets the entries the view adds to the tile's context menu, or null.</summary>
        IEnumerable<MenuItem> ContextMenuItems { get; }

        /// <summary>Shows the content of the context (nothing with an empty context).</summary>
        void Update(ITilePluginContext context);
    }
}
