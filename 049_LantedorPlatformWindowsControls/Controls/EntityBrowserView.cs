// Written from its callers in 049: the base of the entity browser's views (EntityBrowser*View).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A way of showing entities in the entity browser: which entities are roots, which are the
    /// children of an entity, and which item shows an entity. The presenter creates one by type.
    /// </summary>
    public abstract class EntityBrowserView : EntityBrowserProvider
    {
        private EntityBrowserFilter m_filter;

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>
        public IDatastoreProxy Proxy => Workspace?.Proxy;

        /// <summary>
        /// Gets the presenter of the browser.
        /// </summary>
        public EntityBrowserPresenter Presenter { get; private set; }

        /// <summary>
        /// Gets the entity types the view browses when none are given.
        /// </summary>
        public virtual IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection(new EntityType[0]);

        /// <summary>
        /// Gets the entity types browsed: the browser's types, or the defaults when it has none.
        /// </summary>
        public IEntityTypeCollection EntityTypes
        {
            get
            {
                if (Presenter != null && Presenter.EntityTypes != null && Presenter.EntityTypes.Count > 0)
                {
                    return Presenter.EntityTypes;
                }

                return DefaultEntityTypes;
            }
        }

        /// <summary>
        /// Gets a value indicating whether items can be dragged and dropped in this view.
        /// </summary>
        public virtual bool SupportsDragDrop => false;

        /// <summary>
        /// Gets a value indicating whether the last refresh was made with a filter.
        /// </summary>
        public bool IsFiltered => m_filter != null && !m_filter.IsEmpty;

        /// <summary>
        /// Gets the filter of the last refresh.
        /// </summary>
        public EntityBrowserFilter Filter => m_filter;

        /// <summary>
        /// Gives the view its workspace and presenter.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace, EntityBrowserPresenter presenter)
        {
            Workspace = workspace;
            Presenter = presenter;
            AllowSynchronizedEntities = false;
        }

        /// <summary>False (as Initialize leaves it; 054's transfer and restore views set it after) to leave out the
        /// entities a synchronisation role keeps.</summary>
        public bool AllowSynchronizedEntities { get; set; }

        /// <summary>
        /// Creates the item that shows an entity.
        /// </summary>
        public virtual BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            if (entity is IBOSystemConfiguration systemConfiguration)
            {
                return new SystemConfigurationBrowserItem(Workspace, Presenter, systemConfiguration);
            }

            var item = new BrowserItem(Workspace, Presenter, entity);
            if (GetChildren(entity).Any())
            {
                item.Children.Add(BrowserItem.Empty);
            }

            return item;
        }

        /// <summary>
        /// Tells whether an item may be selected: only items of the browsed types are.
        /// </summary>
        public virtual bool IsSelectable(BrowserItem item)
        {
            return item != null && item != BrowserItem.Empty && EntityTypes.Contains(item.Type);
        }

        /// <summary>
        /// Tells whether an entity is shown: entities of the browsed types, and the containers
        /// that can lead to them.
        /// </summary>
        public virtual bool CanInsertEntity(IBOEntity entity)
        {
            if (entity == null)
            {
                return false;
            }

            if (m_filter != null && !m_filter.IsEmpty && !m_filter.Matches(entity) && !GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type))
            {
                return false;
            }

            if (!IsAllowedRole(entity) || (!AllowSynchronizedEntities && entity.Synchronised))
            {
                return false;
            }

            return EntityTypes.Contains(entity.Type)
                   || entity.Type == EntityType.SystemConfiguration
                   || GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type);
        }

        /// <summary>
        /// Tells whether an entity passes the browser's role types: entities other than roles
        /// always do, roles when no role type is set (by the view, else the browser) or theirs is one of them.
        /// </summary>
        protected bool IsAllowedRole(IBOEntity entity)
        {
            var roleTypes = RoleTypes.Count > 0 ? RoleTypes : Presenter?.RoleTypes;
            if (entity == null || entity.Type != EntityType.Role || roleTypes == null || roleTypes.Count == 0)
            {
                return true;
            }

            return entity is IBORole role && roleTypes.Contains(role.RoleType);
        }


        /// <summary>
        /// Gives the ids of an entity's children as this view shows them.
        /// </summary>
        public virtual IEnumerable<Guid> GetChildren(IBOEntity entity)
        {
            if (entity == null)
            {
                return new Guid[0];
            }

            if (entity.Type == EntityType.SystemConfiguration || GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type))
            {
                return new List<Guid>(entity.HierarchicalChildren);
            }

            return new List<Guid>(entity.Children);
        }

        /// <summary>
        /// Gives the ids of the entities shown directly under the root item.
        /// </summary>
        public virtual IEnumerable<Guid> GetRootChildren()
        {
            IBOSystemConfiguration systemConfiguration = Proxy?.EntityManager.SystemConfiguration;
            return systemConfiguration == null ? new Guid[0] : GetChildren(systemConfiguration);
        }

        /// <summary>
        /// Rebuilds the root items with the given filter.
        /// </summary>
        public virtual IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            var result = new AsyncResult(callback, state);
            m_filter = filter;

            StartRefresh();
            try
            {
                List<BrowserItem> rootItems = Proxy == null ? new List<BrowserItem>() : CreateRootItems();
                Presenter?.SetRootItems(rootItems ?? new List<BrowserItem>());
                result.Complete(null, true);
            }
            catch (Exception error)
            {
                result.Complete(error, true);
            }
            finally
            {
                StopRefresh();
            }

            return result;
        }

        /// <summary>
        /// Marks the start of a refresh.
        /// </summary>
        public void StartRefresh()
        {
            Presenter?.OnRefreshStarted();
        }

        /// <summary>
        /// Marks the end of a refresh.
        /// </summary>
        public void StopRefresh()
        {
            Presenter?.OnRefreshStopped();
        }

        /// <summary>
        /// Removes an item from the tree.
        /// </summary>
        public void RemoveItem(BrowserItem item)
        {
            Presenter?.RemoveItem(item);
        }

        /// <summary>
        /// Creates the root items: the system configuration item.
        /// </summary>
        protected virtual List<BrowserItem> CreateRootItems()
        {
            var rootItems = new List<BrowserItem>();
            IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                rootItems.Add(CreateBrowserItem(systemConfiguration));
            }

            return rootItems;
        }

        /// <summary>
        /// Gives the ids of an entity's parents as this view shows them.
        /// </summary>
        protected virtual List<Guid> GetParents(IBOEntity entity)
        {
            return new List<Guid>(entity.Parents);
        }

        /// <summary>
        /// Gives the root item under which an entity is found: the root item that shows the
        /// entity itself, or, going up the entity's parents, the one that shows an ancestor.
        /// </summary>
        protected virtual BrowserItem GetRootItem(Guid entityGuid)
        {
            List<BrowserItem> rootItems = Presenter == null ? new List<BrowserItem>() : Presenter.RootItems.ToList();
            var visited = new HashSet<Guid>();
            var pending = new Queue<Guid>();
            pending.Enqueue(entityGuid);

            while (pending.Count > 0)
            {
                Guid current = pending.Dequeue();
                if (!visited.Add(current))
                {
                    continue;
                }

                BrowserItem root = rootItems.FirstOrDefault(item => item.Guid == current);
                if (root != null)
                {
                    return root;
                }

                IBOEntity entity = Proxy?.EntityManager.GetEntity<IBOEntity>(current);
                if (entity != null)
                {
                    foreach (Guid parent in GetParents(entity))
                    {
                        pending.Enqueue(parent);
                    }
                }
            }

            return null;
        }
    }
}
