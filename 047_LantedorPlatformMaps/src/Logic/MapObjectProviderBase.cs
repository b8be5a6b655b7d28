/*
 * Base for map object providers. Initialize stores the workspace (cast to the Epsilon workspace
 * interface) and its proxy, then calls SubscribeProxy, then the parameterless Initialize hook, so
 * both hooks can rely on Workspace and Proxy being set. Subclasses must supply UniqueId and Query,
 * while Build returns null and the list Invalidate does nothing unless overridden. Dispose calls
 * UnsubscribeProxy only on explicit disposal, not from the finalizer.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Logic
{
    /// <summary>
    /// Provides base functionality to query for map objects.
    /// </summary>
    public abstract class MapObjectProviderBase : IMapObjectProvider
    {
        //
        // Fields
        //
        IWorkspace m_workspace;
        IDatastoreProxy m_proxy;
        //
        // Public Properties
        //
        public abstract Guid UniqueId { get; }

        public virtual bool IsGlobal => true;

        public virtual int Priority => 0;

        public IDatastoreProxy Proxy => m_proxy;

        public IWorkspace Workspace => m_workspace;

        //
        // Public Events
        //
        public event EventHandler<QueryCompletedEventArgs> QueryCompleted;
        public event EventHandler<InvalidatedEventArgs> Invalidated;

        //
        // Public Methods
        //
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // Throws before any field is set, so a null workspace leaves the provider
            // uninitialized.
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            // Store pointers
            m_workspace = (IWorkspace)workspace;
            // Must be assigned before SubscribeProxy runs, because subclasses that attach to proxy
            // events read Proxy there.
            m_proxy = m_workspace.Proxy;

            // Subscribe to events
            SubscribeProxy();

            // Custom initialization
            Initialize();
        }

        public abstract IList<IMapObject> Query(MapObjectBuilderContext context);

        public virtual IList<IMapObject> Build(Guid mapId, FieldsCollection fields)
        {
            return null;
        }

        public void Invalidate(MapUpdate update)
        {
            // Wraps the single update in a one-item list, so subclasses only need to override the
            // list overload.
            Invalidate(new List<MapUpdate> { update });
        }

        public virtual void Invalidate(IList<MapUpdate> updates) { }

        protected virtual void Initialize() { }
        protected virtual void SubscribeProxy() { }
        protected virtual void UnsubscribeProxy() { }

        //
        // Protected Methods
        //
        protected void OnInvalidated(InvalidatedEventArgs e)
        {
            Invalidated?.Invoke(this, e);
        }

        //
        // IDisposable Methods
        //
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Skipped when called from the finalizer, where the proxy may already be
                // finalized.
                UnsubscribeProxy();
            }
        }

        ~MapObjectProviderBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// One static zero-capacity list shared by every provider, so anything added to it shows up
        /// for all of them.
        /// </summary>
        protected static readonly List<IMapObject> EmptyList = new List<IMapObject>(0);
    }
}
