// Written from its callers in 048 (Tile.xaml, Tile.cs): holds the viewers a tile shows in its own window.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;

namespace Lantedor.Platform.Tiles.Overlay
{
    /// <summary>The layer of a tile that shows its viewers' presenters (those not already hosted in an external window).</summary>
    public class TileOverlayHost : Grid, IDisposable
    {
        private readonly Dictionary<ITileViewer, TilePluginContentPresenter> m_presenters = new Dictionary<ITileViewer, TilePluginContentPresenter>();

        public Tile Tile { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Tile tile, TileContext tileContext)
        {
            Tile = tile;
        }

        public void AddPlugin(ITileViewer plugin, TilePluginContentPresenter presenter)
        {
            m_presenters[plugin] = presenter;
            if (presenter.Parent == null)
                Children.Add(presenter);
        }

        public void RemovePlugin(ITileViewer plugin)
        {
            TilePluginContentPresenter presenter;
            if (m_presenters.TryGetValue(plugin, out presenter))
            {
                m_presenters.Remove(plugin);
                Children.Remove(presenter);
            }
        }

        public void Dispose()
        {
            m_presenters.Clear();
            Children.Clear();
        }

        /// <summary>The height the tile's command menu takes over the viewers (054's digital PTZ keeps clear of it); 0 while no menu shows.</summary>
        public static readonly System.Windows.DependencyProperty TileCommandMenuActualHeightProperty =
            System.Windows.DependencyProperty.Register("TileCommandMenuActualHeight", typeof(double), typeof(TileOverlayHost), new System.Windows.PropertyMetadata(0d));

        public double TileCommandMenuActualHeight
        {
            get { return (double)GetValue(TileCommandMenuActualHeightProperty); }
            set { SetValue(TileCommandMenuActualHeightProperty, value); }
        }
    }
}
