// Written from its callers in 048 (Tile.xaml, Tile.cs): holds the viewers of a tile that draw in windows of their own.
using System;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;

namespace Lantedor.Platform.Tiles.Overlay
{
    /// <summary>
    /// Hosts the presenters of a tile's external viewers (those drawing in a window of their own) over the tile's area,
    /// placing them again when the tile moves or resizes.
    /// </summary>
    public class ExternalWindowsHostControl : Grid, IDisposable
    {
        public TileContext TileContext { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, TileContext tileContext)
        {
            TileContext = tileContext;
        }

        public void AddChildWindow(TilePluginContentPresenter presenter)
        {
            Children.Add(presenter);
        }

        public void RemoveChildWindow(TilePluginContentPresenter presenter)
        {
            Children.Remove(presenter);
        }

        /// <summary>Places the child windows over the tile again; false when there are none to place.</summary>
        public bool Reposition(bool forceRedraw)
        {
            if (Children.Count == 0)
                return false;
            if (TileContext != null)
                TileContext.RenderSize = RenderSize;
            if (forceRedraw)
                RedrawChildWindows();
            else
                InvalidateArrange();
            return true;
        }

        public void RedrawChildWindows()
        {
            foreach (var child in Children)
                ((System.Windows.UIElement)child).InvalidateVisual();
        }

        public void Dispose()
        {
            Children.Clear();
        }
    }
}
