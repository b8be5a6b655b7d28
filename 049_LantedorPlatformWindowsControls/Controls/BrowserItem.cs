// Written from its callers in 049 (the entity browser's items and views).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Threading;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// One node of the entity browser: an entity shown under its parent node, with its check,
    /// expansion and highlight state. Children are loaded on the first expansion.
    /// </summary>
    public class BrowserItem : EntityItem
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BrowserItem), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="Icon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(BrowserItem), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsChecked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(BrowserItem),
                new PropertyMetadata(false, OnIsCheckedPropertyChanged, OnIsCheckedPropertyCoerce));

        /// <summary>
        /// Identifies the <see cref="IsPartialChecked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPartialCheckedProperty =
            DependencyProperty.Register("IsPartialChecked", typeof(bool), typeof(BrowserItem),
                new PropertyMetadata(false, null, OnIsPartialCheckedPropertyCoerce));

        /// <summary>
        /// Identifies the <see cref="IsCheckable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty =
            DependencyProperty.Register("IsCheckable", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(BrowserItem),
                new PropertyMetadata(false, OnIsExpandedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsHighlighted"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

        #endregion

        #region Fields

        /// <summary>
        /// The thread on which the items look up their children, away from the UI thread.
        /// </summary>
        private static readonly WorkerThread s_expandThread = new WorkerThread("EntityBrowserExpand");

        /// <summary>
        /// Placeholder child that makes an item show an expander before its children are loaded.
        /// </summary>
        public static readonly BrowserItem Empty = new BrowserItem();

        /// <summary>
        /// The entity shown by this item.
        /// </summary>
        protected IBOEntity m_boEntity;

        /// <summary>
        /// True while IsChecked is set by the item itself rather than by the user.
        /// </summary>
        protected bool m_isInternalCheck;

        private readonly ObservableCollection<BrowserItem> m_children = new ObservableCollection<BrowserItem>();
        private bool m_isLoaded;
        private bool m_isExpanding;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the placeholder item.
        /// </summary>
        private BrowserItem()
        {
        }

        /// <summary>The workspace, as 054's browser items read it.</summary>
        protected readonly IWorkspace m_workspace;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        /// <param name="presenter">The presenter of the browser that shows this item.</param>
        /// <param name="boEntity">The entity shown by this item.</param>
        public BrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity)
        {
            Workspace = workspace;
            m_workspace = workspace;
            Presenter = presenter;
            m_boEntity = boEntity;
            m_children.CollectionChanged += (sender, e) => Presenter?.InvalidateVisibleItems();

            if (boEntity != null)
            {
                Text = boEntity.Name;
            }

            UpdateIcon();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the thread on which children are looked up.
        /// </summary>
        protected static WorkerThread ExpandThread => s_expandThread;

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; }

        /// <summary>
        /// Gets the datastore proxy of the workspace.
        /// </summary>
        public IDatastoreProxy Proxy => Workspace?.Proxy;

        /// <summary>
        /// Gets the presenter of the browser that shows this item.
        /// </summary>
        public EntityBrowserPresenter Presenter { get; }

        /// <summary>
        /// Gets the entity shown by this item.
        /// </summary>
        public IBOEntity Entity => m_boEntity;

        /// <inheritdoc />
        public override Guid Guid => m_boEntity?.EntityGuid ?? Guid.Empty;

        /// <inheritdoc />
        public override EntityType Type => m_boEntity?.Type ?? EntityType.None;

        /// <summary>
        /// Gets a value indicating whether the item stands for a partition.
        /// </summary>
        public virtual bool IsPartition => Type == EntityType.Partition;

        /// <summary>
        /// Gets the data groups of the entity that must be loaded before the item is updated.
        /// </summary>
        public virtual ValidFlags MonitoredValidFlags => ValidFlags.Attributes;

        /// <summary>Shows the entity's name and icon again.</summary>
        public virtual void Update()
        {
            if (m_boEntity != null)
                Text = m_boEntity.Name;
            UpdateIcon();
        }

        /// <summary>
        /// Gets the key that orders the item among its siblings and tells it apart from them.
        /// </summary>
        protected virtual string UniqueIdentifier
        {
            get
            {
                if (Presenter != null && Presenter.Sorting == Lantedor.Synergis.Common.Interfaces.EntityBrowser.EntityBrowserSorting.Type)
                {
                    return string.Format("{0:D4} {1} {2}", (int)Type, Text, Guid);
                }

                return string.Format("{0} {1}", Text, Guid);
            }
        }

        /// <summary>
        /// Gets the parent item, or null for a root item.
        /// </summary>
        public BrowserItem Parent { get; private set; }

        /// <summary>
        /// Gets the child items.
        /// </summary>
        public ObservableCollection<BrowserItem> Children => m_children;

        /// <summary>
        /// Gets the partition under which this item is shown, or Guid.Empty when it is not shown
        /// under a partition.
        /// </summary>
        public Guid SpecificPartition
        {
            get
            {
                if (Parent == null)
                {
                    return Guid.Empty;
                }

                return Parent.IsPartition ? Parent.Guid : Parent.SpecificPartition;
            }
        }

        /// <summary>
        /// Gets the number of ancestors of the item.
        /// </summary>
        public int Depth
        {
            get
            {
                int depth = 0;
                for (BrowserItem parent = Parent; parent != null; parent = parent.Parent)
                {
                    depth++;
                }

                return depth;
            }
        }

        /// <summary>
        /// Gets or sets the text displayed for the item.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Gets or sets the icon displayed for the item.
        /// </summary>
        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is checked.
        /// </summary>
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether some of the item's descendants are checked.
        /// </summary>
        public bool IsPartialChecked
        {
            get => (bool)GetValue(IsPartialCheckedProperty);
            set => SetValue(IsPartialCheckedProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item can be checked.
        /// </summary>
        public bool IsCheckable
        {
            get => (bool)GetValue(IsCheckableProperty);
            set => SetValue(IsCheckableProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is highlighted as a drop target.
        /// </summary>
        public bool IsHighlighted
        {
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the icon from the item's entity type.
        /// </summary>
        /// <summary>Called when the item is double-clicked.</summary>
        public virtual void OnDoubleClick()
        {
        }

        /// <summary>Called when fields of the entity the item monitors changed.</summary>
        protected virtual void OnInvalidated(ValidFlags flags)
        {
        }

        public override void UpdateIcon()
        {
            Icon = Type == EntityType.None ? null : ImageProvider.GetImageSource(Extension.GetSmallImage(Type));
        }

        /// <summary>
        /// Looks for a loaded child that shows the given entity.
        /// </summary>
        public bool TryGetChild(Guid entityId, out BrowserItem child)
        {
            child = m_children.FirstOrDefault(item => item != Empty && item.Guid == entityId);
            return child != null;
        }

        /// <summary>
        /// Adds a child in the order of the children's identifiers; an item already shown is not
        /// added twice.
        /// </summary>
        public void AddChild(BrowserItem child)
        {
            if (child == null || child == Empty)
            {
                return;
            }

            if (m_children.Any(item => item != Empty && item.UniqueIdentifier == child.UniqueIdentifier))
            {
                return;
            }

            child.Parent = this;

            int index = 0;
            while (index < m_children.Count
                   && (m_children[index] == Empty || string.CompareOrdinal(m_children[index].UniqueIdentifier, child.UniqueIdentifier) < 0))
            {
                index++;
            }

            m_children.Insert(index, child);
        }

        /// <summary>
        /// Removes a child.
        /// </summary>
        public bool RemoveChild(BrowserItem child)
        {
            if (child != null && m_children.Remove(child))
            {
                child.Parent = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the children: looks up their ids with <see cref="InternalExpandAsync"/>, then
        /// creates the missing items on the UI thread. Returns the ids of the children.
        /// </summary>
        public virtual IEnumerator<IContinuation> ExpandAsync()
        {
            CallFlowContinuation lookup = Callflow.CreateContinuation(InternalExpandAsync(), true);
            yield return lookup;
            lookup.EndContinuation();

            var childIds = new List<Guid>();
            if (lookup.Result is IEnumerable<Guid> ids)
            {
                childIds.AddRange(ids);
            }

            yield return DispatcherContinuation.Switch(Dispatcher);

            m_children.Remove(Empty);

            EntityBrowserView provider = Presenter?.Provider;
            if (provider != null && Proxy != null)
            {
                foreach (Guid childId in childIds)
                {
                    if (TryGetChild(childId, out BrowserItem _))
                    {
                        continue;
                    }

                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(childId);
                    if (entity != null && provider.CanInsertEntity(entity))
                    {
                        AddChild(provider.CreateBrowserItem(entity));
                    }
                }
            }

            m_isLoaded = true;
            yield return new CallFlowReturn(childIds);
        }

        /// <summary>
        /// Looks up the ids of the children on the expand thread. The result is the list of ids,
        /// returned with a <see cref="CallFlowReturn"/>.
        /// </summary>
        protected virtual IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var children = new List<Guid>();
            if (m_boEntity != null && Presenter?.Provider != null)
            {
                children.AddRange(Presenter.Provider.GetChildren(m_boEntity));
            }

            yield return new CallFlowReturn(children);
        }

        /// <summary>
        /// Coerces a new value of <see cref="IsChecked"/>: an item that cannot be checked stays
        /// unchecked.
        /// </summary>
        protected virtual bool OnIsCheckedCoerceValue(bool value)
        {
            return value && IsCheckable;
        }

        /// <summary>
        /// Coerces a new value of <see cref="IsPartialChecked"/>: a checked item is not partly
        /// checked.
        /// </summary>
        protected virtual bool OnIsPartialCheckedCoerceValue(bool value)
        {
            return value && !IsChecked;
        }

        /// <summary>
        /// Called when <see cref="IsChecked"/> has changed.
        /// </summary>
        protected virtual void OnIsCheckedChanged()
        {
            if (IsChecked)
            {
                RemovePartialCheck();
            }
        }

        /// <summary>
        /// Called after <see cref="OnIsCheckedChanged"/>: unless the browser is checking items
        /// itself, the loaded children follow the item and the parents' partial check is updated.
        /// </summary>
        protected virtual void OnAfterIsCheckedChanged()
        {
            if (m_isInternalCheck || (Presenter != null && Presenter.IsCheckingInternal))
            {
                return;
            }

            foreach (BrowserItem child in m_children)
            {
                if (child != Empty && child.IsCheckable)
                {
                    child.IsChecked = IsChecked;
                }
            }

            for (BrowserItem parent = Parent; parent != null; parent = parent.Parent)
            {
                parent.IsPartialChecked = parent.m_children.Any(child => child != Empty && (child.IsChecked || child.IsPartialChecked));
            }
        }

        /// <summary>
        /// Turns the state of IsPartialChecked to false.
        /// </summary>
        protected virtual void RemovePartialCheck()
        {
            IsPartialChecked = false;
        }

        /// <summary>
        /// Called when <see cref="IsExpanded"/> has changed: the first expansion loads the
        /// children.
        /// </summary>
        protected virtual void OnIsExpandedChanged()
        {
            if (IsExpanded && !m_isLoaded && !m_isExpanding && Presenter != null)
            {
                m_isExpanding = true;
                Callflow.BeginExecute(ExpandAsync(), result =>
                {
                    bool expanded;
                    try
                    {
                        result.EndExecute();
                        expanded = true;
                    }
                    catch (Exception)
                    {
                        // A failed lookup leaves the placeholder, so the next expansion tries again.
                        expanded = false;
                    }

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        m_isExpanding = false;
                        if (expanded)
                        {
                            // Items that load their children themselves still lose the placeholder.
                            m_isLoaded = true;
                            m_children.Remove(Empty);
                        }
                    }));
                });
            }
        }

        private static void OnIsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (BrowserItem)d;
            item.CoerceValue(IsPartialCheckedProperty);
            item.OnIsCheckedChanged();
            item.OnAfterIsCheckedChanged();
        }

        private static object OnIsCheckedPropertyCoerce(DependencyObject d, object value)
        {
            return ((BrowserItem)d).OnIsCheckedCoerceValue((bool)value);
        }

        private static object OnIsPartialCheckedPropertyCoerce(DependencyObject d, object value)
        {
            return ((BrowserItem)d).OnIsPartialCheckedCoerceValue((bool)value);
        }

        private static void OnIsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (BrowserItem)d;
            item.OnIsExpandedChanged();
            item.Presenter?.InvalidateVisibleItems();
        }

        #endregion

        // Named by 039's credential, door and rule browser items.
        /// <summary>False for an entity shown as inactive (a credential that is not active).</summary>
        public bool IsActive { get; set; } = true;

        /// <summary>Shows the entity's icon again, after a change of what it depends on.</summary>
        protected void RebuildEntityIcon()
        {
            UpdateIcon();
        }

        /// <summary>The children as the tree shows them (039's elevator floors page walks them to expand a whole branch).</summary>
        public System.ComponentModel.ICollectionView VisibleChildren => System.Windows.Data.CollectionViewSource.GetDefaultView(m_children);

        /// <summary>Opens the item; its first expansion loads its children (039's interface module pickers).</summary>
        public void BeginExpand()
        {
            IsExpanded = true;
        }

        /// <summary>A flow that loads the entities in one query (039's unit item before it reads each of its children).</summary>
        protected IEnumerator<IContinuation> PrefetchEntities(IEnumerable<Guid> entities)
        {
            Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(Proxy, entities);
            yield break;
        }
    }
}
