// Written from its callers in 054: the view TileVideoPreviewBuilder shows an alarm's video preview in; it follows
// the tile's context as every tile plug-in does and adds nothing to the tile's context menu.
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    public partial class TileVideoPreview : TilePluginBase, ITileViewerView
    {
        public IList<Control> ContextMenuItems => null;
    }
}
