// Written from its callers in 049 (the browser items, the views and EntityBrowser).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The state of one entity browser: its view (the provider that builds the items), its root
    /// items and the flat list of the items that are shown.
    /// </summary>
    public class EntityBrowserPresenter
    {
        #region Fields

        private readonly ObservableCollection<BrowserItem> m_rootItems = new ObservableCollection<BrowserItem>();
        private readonly ObservableCollection<BrowserItem> m_visibleItems = new ObservableCollection<BrowserItem>();
        private readonly Dispatcher m_dispatcher;
        private Type m_viewType;
        private EntityBrowserView m_provider;
        private int m_refreshCount;
        private bool m_rebuildPending;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBrowserPresenter"/> class, on the
        /// thread whose dispatcher shows the items.
        /// </summary>
        public EntityBrowserPresenter()
        {
            m_dispatcher = Dispatcher.CurrentDispatcher;
            EntityTypes = new EntityTypeCollection(new EntityType[0]);
            m_rootItems.CollectionChanged += (sender, e) => InvalidateVisibleItems();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the workspace, set by <see cref="Initialize"/>.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the view that builds the items.
        /// </summary>
        public EntityBrowserView Provider => m_provider;

        /// <summary>
        /// Gets or sets the type of the view; setting it creates the view.
        /// </summary>
        public Type ViewType
        {
            get => m_viewType;
            set
            {
                if (value == m_viewType)
                {
                    return;
                }

                if (value != null && !typeof(EntityBrowserView).IsAssignableFrom(value))
                {
                    throw new ArgumentException("The view type must derive from EntityBrowserView.", nameof(value));
                }

                m_viewType = value;
                m_provider = value == null ? null : (EntityBrowserView)Activator.CreateInstance(value);
                if (m_provider != null && Workspace != null)
                {
                    m_provider.Initialize(Workspace, this);
                }

                m_rootItems.Clear();
            }
        }

        /// <summary>
        /// Gets the root items.
        /// </summary>
        public ObservableCollection<BrowserItem> RootItems => m_rootItems;

        /// <summary>
        /// Gets the items shown, in tree order: the roots and the children of expanded items.
        /// </summary>
        public ObservableCollection<BrowserItem> VisibleItems => m_visibleItems;

        /// <summary>
        /// Gets or sets the entity types browsed.
        /// </summary>
        public EntityTypeCollection EntityTypes { get; set; }

        /// <summary>
        /// Gets the role types the roles shown are limited to; every role is shown when empty.
        /// </summary>
        public List<Guid> RoleTypes { get; } = new List<Guid>();

        /// <summary>
        /// Gets a value indicating whether the view is refreshing its items.
        /// </summary>
        public bool IsRefreshing => System.Threading.Volatile.Read(ref m_refreshCount) > 0;

        /// <summary>
        /// Gets or sets a value indicating whether the browser is setting check states itself.
        /// </summary>
        public bool IsCheckingInternal { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether only checked or partly checked items are shown.
        /// </summary>
        public bool ShowOnlyCheckedEntities { get; set; }

        /// <summary>
        /// Gets or sets how siblings are ordered.
        /// </summary>
        public EntityBrowserSorting Sorting { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the workspace and initializes the view with it.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            m_provider?.Initialize(workspace, this);
        }

        /// <summary>
        /// Rebuilds the root items through the view.
        /// </summary>
        public IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            if (m_provider == null)
            {
                var result = new AsyncResult(callback, state);
                result.Complete(null, true);
                return result;
            }

            return m_provider.Refresh(filter, callback, state);
        }

        /// <summary>
        /// Replaces the root items.
        /// </summary>
        public void SetRootItems(IEnumerable<BrowserItem> items)
        {
            m_rootItems.Clear();
            foreach (BrowserItem item in items)
            {
                if (item != null)
                {
                    m_rootItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Removes an item from the tree.
        /// </summary>
        public void RemoveItem(BrowserItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.Parent != null)
            {
                item.Parent.RemoveChild(item);
            }
            else
            {
                m_rootItems.Remove(item);
            }
        }

        /// <summary>
        /// Finds the loaded items that show the given entity.
        /// </summary>
        public List<BrowserItem> FindItems(Guid entityId)
        {
            var found = new List<BrowserItem>();
            var pending = new Stack<BrowserItem>(m_rootItems);
            while (pending.Count > 0)
            {
                BrowserItem item = pending.Pop();
                if (item == BrowserItem.Empty)
                {
                    continue;
                }

                if (item.Guid == entityId)
                {
                    found.Add(item);
                }

                foreach (BrowserItem child in item.Children)
                {
                    pending.Push(child);
                }
            }

            return found;
        }

        /// <summary>
        /// Called by the view when a refresh starts.
        /// </summary>
        internal void OnRefreshStarted()
        {
            System.Threading.Interlocked.Increment(ref m_refreshCount);
        }

        /// <summary>
        /// Called by the view when a refresh ends.
        /// </summary>
        internal void OnRefreshStopped()
        {
            int count;
            do
            {
                count = m_refreshCount;
                if (count == 0)
                {
                    return;
                }
            }
            while (System.Threading.Interlocked.CompareExchange(ref m_refreshCount, count - 1, count) != count);
        }

        /// <summary>
        /// Asks for the shown items to be rebuilt; changes that come together are applied once.
        /// </summary>
        public void InvalidateVisibleItems()
        {
            if (m_rebuildPending)
            {
                return;
            }

            m_rebuildPending = true;
            m_dispatcher.BeginInvoke(new Action(RebuildVisibleItems), DispatcherPriority.Background);
        }

        private void RebuildVisibleItems()
        {
            m_rebuildPending = false;

            var items = new List<BrowserItem>();
            foreach (BrowserItem root in m_rootItems)
            {
                AddVisible(root, items);
            }

            m_visibleItems.Clear();
            foreach (BrowserItem item in items)
            {
                m_visibleItems.Add(item);
            }
        }

        private void AddVisible(BrowserItem item, List<BrowserItem> items)
        {
            if (item == BrowserItem.Empty)
            {
                return;
            }

            if (ShowOnlyCheckedEntities && !item.IsChecked && !item.IsPartialChecked)
            {
                return;
            }

            items.Add(item);
            if (item.IsExpanded)
            {
                foreach (BrowserItem child in item.Children)
                {
                    AddVisible(child, items);
                }
            }
        }

        #endregion
    }
}
