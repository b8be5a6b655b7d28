// Written from its subclass in 048 (Tile): the control that hosts the viewer plug-ins of one tile.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles
{
    /// <summary>The base of a tile: it knows its workspace and its tile context, and applies content to its plug-ins.</summary>
    public class TilePluginsContainer : UserControl, IDisposable
    {
        /// <summary>What the tile's plug-ins share: its size as the viewers last saw it.</summary>
        protected readonly TileContext m_tileContext = new TileContext();

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>Gets or sets the page the tile belongs to.</summary>
        public TileLayout Layout { get; set; }

        public virtual void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Applies the tile's current content to its plug-ins (none: the empty context).</summary>
        protected virtual void ApplyContent()
        {
            ApplyContent(TilePluginContext.Empty);
        }

        /// <summary>Applies the content of the context to the plug-ins that support it; a container without plug-ins has none.</summary>
        protected virtual void ApplyContent(ITilePluginContext context)
        {
        }

        /// <summary>Follows the content's changes: when it shows another of its contents, the tile applies it again.</summary>
        protected void SubscribeContent(ITileContentGroup content)
        {
            var notifying = content as INotifyPropertyChanged;
            if (notifying != null)
                notifying.PropertyChanged += OnContentPropertyChanged;
        }

        protected void UnsubscribeContent(ITileContentGroup content)
        {
            var notifying = content as INotifyPropertyChanged;
            if (notifying != null)
                notifying.PropertyChanged -= OnContentPropertyChanged;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        private void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Current")
                Dispatcher.BeginInvoke(new Action(ApplyContent));
        }
    }
}
