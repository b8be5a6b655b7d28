// Written from its subclasses in 054 and 039 (the tile viewers and widgets) and their builders.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Plugins
{
    /// <summary>
    /// The base of a tile plug-in's view: it knows its workspace and proxy, and follows the context the tile
    /// gives it, telling its subclass when the tile's state, content group or current content changes.
    /// </summary>
    public class TilePluginBase : UserControl, IDisposable
    {
        private ITileContext m_tileContext;

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>Gets the context last given by the tile.</summary>
        public ITilePluginContext Context { get; private set; }

        public ITileState State { get; private set; }

        /// <summary>Gets the tile's content group.</summary>
        public ITileContentGroup Data { get; private set; }

        public ITileContentGroup ContentGroup => Data;

        /// <summary>Gets the content of the group the tile shows now.</summary>
        public ITileContent CurrentData { get; private set; }

        public ITileContext TileContext => m_tileContext;

        public bool IsDisposed { get; private set; }

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            if (Proxy != null)
                Proxy.LoggedOff -= OnProxyLoggedOff;
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
            Proxy = Workspace?.Proxy;
            if (Proxy != null)
                Proxy.LoggedOff += OnProxyLoggedOff;
        }

        /// <summary>Takes the tile's context, and calls the change handlers for what differs from the last one.</summary>
        public virtual void Update(ITilePluginContext context)
        {
            Context = context;
            ITileState state = context?.State;
            ITileContentGroup data = context?.ContentGroup;
            ITileContent current = context?.Content;
            ITileContext tileContext = context?.TileContext;

            if (!ReferenceEquals(tileContext, m_tileContext))
            {
                if (m_tileContext != null)
                    UnsubcribeTileContext(m_tileContext);
                m_tileContext = tileContext;
                if (m_tileContext != null)
                    SubcribeTileContext(m_tileContext);
            }
            if (!ReferenceEquals(state, State))
            {
                State = state;
                OnStateChanged();
            }
            if (!ReferenceEquals(data, Data))
            {
                Data = data;
                OnDataChanged();
            }
            if (!ReferenceEquals(current, CurrentData))
            {
                CurrentData = current;
                OnCurrentDataChanged();
            }
        }

        protected virtual void OnStateChanged()
        {
        }

        protected virtual void OnDataChanged()
        {
        }

        protected virtual void OnCurrentDataChanged()
        {
        }

        protected virtual void SubcribeTileContext(ITileContext tileContext)
        {
        }

        protected virtual void UnsubcribeTileContext(ITileContext tileContext)
        {
        }

        protected virtual void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
        }

        /// <summary>Whether the view can get ready for the contents a tile is about to show.</summary>
        protected virtual bool CanPrepareContents(IList<ITileContent> tileContents)
        {
            return false;
        }

        protected virtual void PrepareContents(IList<ITileContent> tileContents)
        {
        }

        /// <summary>Readies the view for the contents when it can; true when it did.</summary>
        public bool Prepare(IList<ITileContent> tileContents)
        {
            if (tileContents == null || !CanPrepareContents(tileContents))
                return false;
            PrepareContents(tileContents);
            return true;
        }

        /// <summary>Called by the subclass once the contents it prepared are ready.</summary>
        protected void PrepareContentsDone()
        {
            PreparedContents?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler PreparedContents;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            if (disposing)
            {
                if (m_tileContext != null)
                    UnsubcribeTileContext(m_tileContext);
                if (Proxy != null)
                    Proxy.LoggedOff -= OnProxyLoggedOff;
            }
        }

        /// <summary>Draws what the plug-in shows into an image of the tile (a snapshot of it); nothing by default.</summary>
        public virtual void DrawToImage(System.Windows.Media.DrawingContext dc, System.Windows.Size size)
        {
        }
    }
}
