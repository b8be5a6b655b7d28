// Written from its callers in 048 (Tile, TilePluginContentPresenter) and its implementations in 054 and 039.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The view a tile viewer shows a content in; it follows the context it is given.</summary>
    public interface ITileViewerView
    {
        /// <summary>Gets the entries the view adds to the tile's context menu, or null.</summary>
        IList<Control> ContextMenuItems { get; }

        /// <summary>Whether the view shows.</summary>
        Visibility Visibility { get; set; }

        /// <summary>Shows the content of the context (nothing with an empty context).</summary>
        void Update(ITilePluginContext context);
    }
}
