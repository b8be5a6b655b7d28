// Written from its callers in 048 (Tile): hosts the view of one viewer plug-in in a tile.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles
{
    /// <summary>
    /// Shows a viewer's view in a tile while the viewer supports the tile's content (IsSupported), and hands the view
    /// the tile's context on each update.
    /// </summary>
    public class TilePluginContentPresenter : ContentControl
    {
        public TilePluginContentPresenter(ITileViewer plugin, ITileViewerView view, bool forceInProcess, UIElement layoutView)
        {
            Plugin = plugin;
            View = view;
            ForceInProcess = forceInProcess;
            LayoutView = layoutView;
            Content = view;
            Visibility = Visibility.Collapsed;
        }

        public ITileViewer Plugin { get; private set; }

        public ITileViewerView View { get; private set; }

        /// <summary>Gets whether the view runs in the tile's process even when it could run outside.</summary>
        public bool ForceInProcess { get; private set; }

        /// <summary>Gets the view of the page the tile belongs to.</summary>
        public UIElement LayoutView { get; private set; }

        /// <summary>Gets or sets whether the viewer supports the tile's content; the view is shown only then.</summary>
        public bool IsSupported
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>Runs before the tile changes its content.</summary>
        public void PreUpdate()
        {
        }

        /// <summary>Hands the view the tile's new context.</summary>
        public void Update(ITilePluginContext context)
        {
            View.Update(context);
        }

        /// <summary>Draws the view into a snapshot of the tile.</summary>
        public void DrawToImage(DrawingContext drawingContext, Size size)
        {
            var visual = View as Visual;
            if (visual == null || !IsSupported)
                return;
            drawingContext.DrawRectangle(new VisualBrush(visual), null, new Rect(size));
        }
    }
}
