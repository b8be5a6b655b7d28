/*
 * Presents a browsable, searchable, pageable list of entities of one type, plus the command and
 * count flags a WPF view binds to. Initialize stores the workspace and proxy, subscribes to proxy
 * entity events, and calls LoadEntities. Loading is a chain of asynchronous steps. A count-only
 * query sets the totals and paging. A page query returns entity guids. A guid query for those
 * guids then fills Entities through AddEntity. Entities and m_dicEntities hold the same items and
 * are always changed together, and CurrentPage and PageSize drive both the query and the "show
 * more" state. Callbacks and proxy events that touch dependency properties first re-enter
 * themselves on the Dispatcher thread.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
  /// <summary>
  /// Derives from DependencyObject so its state flags and counts can be dependency properties that
  /// the view binds to directly.
  /// </summary>
  public class EntityConfigBrowserPresenter : DependencyObject
  {
    /// <summary>
    /// One fetcher shared by every item created in AddEntity.
    /// </summary>
    private readonly EntityConfigFetcher m_configFetcher;

    /// <summary>
    /// Entities collection
    /// </summary>
    public ObservableCollection<EntityConfigItem> Entities { get; private set; }

    /// <summary>
    /// Entities collection view
    /// </summary>
    public ICollectionView EntitiesView { get; private set; }

    /// <summary>
    /// Entity type to browse
    /// </summary>
    public EntityType EntityType { get; private set; }

    /// <summary>
    /// Indicate if we are loading the entity list
    /// </summary>
    public bool LoadingEntities
    {
      get { return (bool)GetValue(LoadingEntitiesProperty); }
      set { SetValue(LoadingEntitiesProperty, value); }
    }

    /// <summary>
    /// Indicate if we can delete the selected entity
    /// </summary>
    public bool CanDelete
    {
      get { return (bool)GetValue(CanDeleteProperty); }
      set { SetValue(CanDeleteProperty, value); }
    }

    /// <summary>
    /// Indicate if we can add a new entity
    /// </summary>
    public bool CanAdd
    {
      get { return (bool)GetValue(CanAddProperty); }
      set { SetValue(CanAddProperty, value); }
    }

    /// <summary>
    /// Indicate if we can discover 
    /// </summary>
    public bool CanDiscover
    {
      get { return (bool)GetValue(CanDiscoverProperty); }
      set { SetValue(CanDiscoverProperty, value); }
    }

    /// <summary>
    /// Indicate if we can import 
    /// </summary>
    public bool CanImport
    {
      get { return (bool)GetValue(CanImportProperty); }
      set { SetValue(CanImportProperty, value); }
    }

    /// <summary>
    /// Indicate if we can show the next entities
    /// </summary>
    public bool CanShowMore
    {
      get { return (bool)GetValue(CanShowMoreProperty); }
      set { SetValue(CanShowMoreProperty, value); }
    }

    /// <summary>
    /// Offline entity count 
    /// </summary>
    public int OfflineEntityCount
    {
      get { return (int)GetValue(OfflineEntityCountProperty); }
      set { SetValue(OfflineEntityCountProperty, value); }
    }

    /// <summary>
    /// Total entity count
    /// </summary>
    public int TotalEntityCount
    {
      get { return (int)GetValue(TotalEntityCountProperty); }
      set { SetValue(TotalEntityCountProperty, value); }
    }

    /// <summary>
    /// Search entity count
    /// </summary>
    public int SearchedEntityCount
    {
      get { return (int)GetValue(SearchedEntityCountProperty); }
      set { SetValue(SearchedEntityCountProperty, value); }
    }

    /// <summary>
    /// Loading the next page of entities
    /// </summary>
    public bool LoadingNextPage
    {
      get { return (bool)GetValue(LoadingNextPageProperty); }
      set { SetValue(LoadingNextPageProperty, value); }
    }

    /// <summary>
    /// Indicate if the results span more than one page
    /// </summary>
    public bool IsPaged
    {
      get { return (bool)GetValue(IsPagedProperty); }
      set { SetValue(IsPagedProperty, value); }
    }

    /// <summary>
    /// Gets the current proxy
    /// </summary>
    public IDatastoreProxy Proxy { get; private set; }

    /// <summary>
    /// Text to search for
    /// </summary>
    public string TextSearch
    {
      get { return (string)GetValue(TextSearchProperty); }
      set { SetValue(TextSearchProperty, value); }
    }

    /// <summary>
    /// The application workspace
    /// </summary>
    public IWorkspace Workspace { get; private set; }

    /// <summary>
    /// Selected items
    /// </summary>
    public List<EntityItem> SelectedEntities
    {
      // Rebuilt on each read by scanning all of Entities, so it also includes selected items
      // hidden by the current filter; the returned list is new and editing it does not change the
      // selection.
      get
      {
        List<EntityItem> selected = new List<EntityItem>();
        foreach (EntityConfigItem item in Entities)
        {
          if (item.IsSelected)
          {
            selected.Add(item);
          }
        }
        return selected;
      }
    }    

    /// <summary>
    /// LoadingEntities starts true, so OnProxyEntityAdded ignores add events until the first guid
    /// query completes and sets it false.
    /// </summary>
    public static readonly DependencyProperty LoadingEntitiesProperty = DependencyProperty.Register("LoadingEntities", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(true));
    public static readonly DependencyProperty TextSearchProperty = DependencyProperty.Register("TextSearch", typeof(string), typeof(EntityConfigBrowserPresenter), new UIPropertyMetadata(string.Empty));
    public static readonly DependencyProperty CanDeleteProperty = DependencyProperty.Register("CanDelete", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(false));
    public static readonly DependencyProperty CanAddProperty = DependencyProperty.Register("CanAdd", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(false));
    public static readonly DependencyProperty CanDiscoverProperty = DependencyProperty.Register("CanDiscover", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(false));
    public static readonly DependencyProperty CanImportProperty = DependencyProperty.Register("CanImport", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(false));
    public static readonly DependencyProperty OfflineEntityCountProperty = DependencyProperty.Register("OfflineEntityCount", typeof(int), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(0));
    public static readonly DependencyProperty TotalEntityCountProperty = DependencyProperty.Register("TotalEntityCount", typeof(int), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(0));
    public static readonly DependencyProperty SearchedEntityCountProperty = DependencyProperty.Register("SearchedEntityCount", typeof(int), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(0));
    public static readonly DependencyProperty CanShowMoreProperty = DependencyProperty.Register("CanShowMore", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(false));
    public static readonly DependencyProperty LoadingNextPageProperty = DependencyProperty.Register("LoadingNextPage", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(false));
    public static readonly DependencyProperty IsPagedProperty = DependencyProperty.Register("IsPaged", typeof(bool), typeof(EntityConfigBrowserPresenter), new PropertyMetadata(false));

    /// <summary>
    /// Keyed by entity guid and kept in step with Entities; it gives fast duplicate checks in
    /// AddEntity and lookups in RemoveEntity.
    /// </summary>
    private readonly Dictionary<Guid, EntityConfigItem> m_dicEntities = new Dictionary<Guid, EntityConfigItem>();
    /// <summary>
    /// Not readonly because Dispose releases it and sets it to null.
    /// </summary>
    private EntityDeleter m_entityDeleter = new EntityDeleter();

    private int CurrentPage { get; set; }
    private int PageSize { get; set; }

    /// <summary>
    /// True when the unfiltered total fits in one page, meaning every entity is already loaded and
    /// the filter can run in memory. For example, a total of 800 with a page size of 1000 searches
    /// locally, while 1500 reloads from the server. TotalEntityCount is only updated while the
    /// search text is empty.
    /// </summary>
    private bool CanSearchLocally => TotalEntityCount <= PageSize;

    public EntityConfigBrowserPresenter()
    {
      m_configFetcher = new EntityConfigFetcher();
      CurrentPage = 1;
      PageSize = 1000; // Search 1000 by page
      Entities = new ObservableCollection<EntityConfigItem>();
      // The default view is shared with any control bound to Entities; FilterItem runs on each
      // item whenever the view refreshes.
      EntitiesView = CollectionViewSource.GetDefaultView(Entities);
      EntitiesView.Filter = new Predicate<object>(FilterItem);
    }   

    /// <summary>
    /// Detaches the proxy handlers before releasing the deleter; the null check means a second call
    /// skips the deleter.
    /// </summary>
    public void Dispose()
    {
      UnsubscribeProxy();

      if (m_entityDeleter != null)
      {
        m_entityDeleter.Dispose();
        m_entityDeleter = null;
      }
    }

    /// <summary>
    /// Last step of the load chain. The guid list comes from AsyncState, which
    /// OnEntityPageQueryCompleted supplied as the query state.
    /// </summary>
    private void OnEntityGuidQueryCompleted(IAsyncResult ar)
    {
      if (!Dispatcher.CheckAccess())
      {
        // Re-enters this method on the UI thread, because it changes the collection and dependency
        // properties.
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnEntityGuidQueryCompleted(ar)));
      }
      else
      {
        // Only the first page replaces the list; later pages append to it. Clearing here rather
        // than in LoadEntities keeps the old list visible until new results arrive.
        if (CurrentPage == 1)
        {
          ClearEntities();
        }

        ICollection<Guid> guids = ar.AsyncState as ICollection<Guid>;
        if (guids == null)
        {
          // Returns before the loading flags and commands are updated.
          return;
        }

        foreach (Guid guid in guids)
        {
          AddEntity(guid);
        }

        RefreshCommands();
        RefreshOfflineEntityCount();

        // Worked example with a page size of 1000 and 2500 matches: page 2 gives 2000 < 2500, so
        // more can be shown; page 3 gives 3000, so it cannot.
        CanShowMore = CurrentPage * PageSize < SearchedEntityCount;
        LoadingEntities = false;
        LoadingNextPage = false;
      }
    }

    /// <summary>
    /// Second step of the load chain, reached from LoadEntities; it reads the count, then asks for
    /// the current page.
    /// </summary>
    private void OnEntityCountQueryCompleted(IAsyncResult ar)
    {
      if (!Dispatcher.CheckAccess())
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnEntityCountQueryCompleted(ar)));
      }
      else
      {
        WFEntityQueryResult result = Proxy.EntityManager.EndEntityQuery(ar);
        if (result != null)
        {
          // The total is captured only for an unfiltered query, so it keeps meaning "all entities
          // of this type". The searched count always follows the latest query.
          if (string.IsNullOrEmpty(TextSearch))
          {
            TotalEntityCount = result.ResultCount;
          }
          SearchedEntityCount = result.ResultCount;

          // For example, 1200 matches with a page size of 1000 sets IsPaged to true; exactly 1000
          // does not.
          IsPaged = SearchedEntityCount > PageSize;
          QueryCurrentPage();
        }
      }
    }

    /// <summary>
    /// Third step of the load chain. It runs on the callback thread, since it only reads EntityType
    /// and Proxy and starts the next query.
    /// </summary>
    private void OnEntityPageQueryCompleted(IAsyncResult ar)
    {
      WFEntityQueryResult result = Proxy.EntityManager.EndEntityQuery(ar);
      if (result != null)
      {
        ValidFlags validFlags = ValidFlags.Name | ValidFlags.Description | ValidFlags.Deletion | ValidFlags.State | ValidFlags.Version | ValidFlags.UnitStatus;
        // Cardholders also need their parent and child relations loaded.
        if (EntityType == EntityType.Cardholder)
        {
          validFlags |= ValidFlags.Children | ValidFlags.Parent;
        }

        EntityGuidQuery query = new EntityGuidQuery();

        foreach (Guid guid in result.Results)
        {
          query.AddQuery(guid, EntityType, validFlags);
        }
        // The guid list is passed as the async state so OnEntityGuidQueryCompleted can read it
        // without ending the query.
        Proxy.EntityManager.BeginEntityQuery(query, OnEntityGuidQueryCompleted, result.Results);
      }
    }

    /// <summary>
    /// While the initial load runs, add events are dropped, because that load's results will
    /// include them. Afterwards, only entities of the browsed type are added, and AddEntity skips
    /// guids already present.
    /// </summary>
    private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
    {
      if (!Dispatcher.CheckAccess())
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnProxyEntityAdded(sender, e)));
      }
      else if (LoadingEntities)
      {
        return;
      }
      else
      {
        foreach(EventInsertData data in e.Updates)
        {
          if (data.EntityType == EntityType)
          {
            AddEntity(data.EntityGuid);
          }
        }
        RefreshOfflineEntityCount();
      }
    }

    /// <summary>
    /// Each update is passed to every loaded item with its guid, type and flags, so each item
    /// decides for itself whether it is affected.
    /// </summary>
    private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
    {
      if (!Dispatcher.CheckAccess())
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnProxyEntityInvalidated(sender, e)));
      }
      else
      {
        bool deletedChildEntity = false;

        foreach (EventUpdateData data in e.Updates)
        {
          foreach (EntityConfigItem item in m_dicEntities.Values)
          {
            item.RaiseInvalidated(data.EntityGuid, data.EntityType, data.ValidFlag);
          }

          // Only a deletion-flagged update for an entity already in the list triggers the recount
          // and the view refresh below.
          if (m_dicEntities.ContainsKey(data.EntityGuid) && data.ValidFlag.HasFlag(ValidFlags.Deletion))
          {
            deletedChildEntity = true;
          }
        }

        // Reset offline count if at least one entity deleted
        if (deletedChildEntity)
        {
          RefreshOfflineEntityCount();
          // Refreshing re-runs FilterItem and the sort on every item.
          EntitiesView.Refresh();
        }
      }
    }

    /// <summary>
    /// Matching entities are dropped from the list. Every remaining item is then told about each
    /// removed entity, whatever its type.
    /// </summary>
    private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
    {
      if (!Dispatcher.CheckAccess())
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnProxyEntityRemoved(sender, e)));
      }
      else
      {
        foreach(EventInsertData data in e.Updates)
        {
          if (data.EntityType == EntityType)
          {
            RemoveEntity(data.EntityGuid);
          }

          foreach (EntityConfigItem item in m_dicEntities.Values)
          {
            item.RaiseRemoved(data.EntityGuid, data.EntityType);
          }
        }
        // The selection may have lost items, so CanDelete is recomputed.
        RefreshCommands();
        RefreshOfflineEntityCount();
      }
    }

    /// <summary>
    /// Workspace must be set before Proxy is read from it, and handlers are attached before loading
    /// starts. EntityType is assigned just before LoadEntities because CreateQuery reads it.
    /// </summary>
    public void Initialize(IWorkspace workspace, EntityType entityType)
    {
      Workspace = workspace;
      Proxy = Workspace.Proxy;
      SubscribeProxy();
      m_configFetcher.Initialize(workspace);
      m_entityDeleter.Initialize(workspace);

      EntityType = entityType;
      LoadEntities();
    }

    /// <summary>
    /// With everything already loaded, the view is re-filtered in memory; otherwise the search text
    /// is sent to the server through a fresh load starting at page 1.
    /// </summary>
    public void RefreshSearch()
    {
      if (CanSearchLocally)
      {
        EntitiesView.Refresh();
      }
      else
      {
        LoadEntities();
      }
    }

    /// <summary>
    /// CanDelete depends on the current selection, so this needs calling again whenever selection
    /// changes. Discover is offered only for units, and import only for cardholders.
    /// </summary>
    public void RefreshCommands()
    {
      CanAdd = Workspace.Privileges.IsEntityCreationEnabled(EntityType);
      CanDelete = m_entityDeleter.CanDeleteEntities(SelectedEntities, false);
      CanDiscover = EntityType == EntityType.Unit;
      CanImport = EntityType == EntityType.Cardholder;
    }

    public void DeleteSelectedEntities()
    {
      m_entityDeleter.DeleteEntities(SelectedEntities, false);
    }

    /// <summary>
    /// Replaces any earlier sort, so only one property sorts at a time, always ascending.
    /// </summary>
    public void Sort(string property)
    {
      EntitiesView.SortDescriptions.Clear();
      EntitiesView.SortDescriptions.Add(new SortDescription(property, ListSortDirection.Ascending));
    }

    /// <summary>
    /// Clearing CanShowMore first stops a second request before this one completes. CurrentPage is
    /// incremented before the query because CreateQuery reads it.
    /// </summary>
    public void ShowMore()
    {
      CanShowMore = false;
      LoadingNextPage = true;
      CurrentPage++;

      QueryCurrentPage();
    }

    private void QueryCurrentPage()
    {
      EntityPageQuery query = CreateQuery(false);
      Proxy.EntityManager.BeginEntityQuery(query, OnEntityPageQueryCompleted, null);
    }

    /// <summary>
    /// Builds the item class matching EntityType; every item shares the proxy, workspace, fetcher
    /// and deleter. Guids already in the dictionary are ignored.
    /// </summary>
    private void AddEntity(Guid entity)
    {
      if (m_dicEntities.ContainsKey(entity))
      { // Already exist
        return;
      }

      EntityConfigItem config = null;

      switch (EntityType)
      {
        case EntityType.Unit:
          config = new Unit.UnitItem(Proxy, entity, Workspace, m_configFetcher, m_entityDeleter);
          break;
        case EntityType.Door:
          config = new Door.DoorItem(Proxy, entity, Workspace, m_configFetcher, m_entityDeleter);
          break;
        case EntityType.Cardholder:
          config = new Cardholder.CardholderItem(Proxy, entity, Workspace, m_configFetcher, m_entityDeleter);
          break;
      }

      m_dicEntities.Add(entity, config);
      Entities.Add(config);
    }

    private void ClearEntities()
    {
      m_dicEntities.Clear();
      Entities.Clear();
    }

    /// <summary>
    /// Case-insensitive substring match on Name, or on AdditionalSearchField when it is non-empty.
    /// For example, "lob" matches an item named "Main Lobby". An empty search shows every item, and
    /// objects that are not EntityConfigItem are hidden.
    /// </summary>
    private bool FilterItem(object obj)
    {
      EntityConfigItem item = obj as EntityConfigItem;
      if (item != null)
      {
        if (string.IsNullOrEmpty(TextSearch))
        {
          return true;
        }
        else
        {
          string search = TextSearch.ToLower();
          if (item.Name.ToLower().Contains(search))
          {
            return true;
          }

          if (!string.IsNullOrEmpty(item.AdditionalSearchField) && item.AdditionalSearchField.ToLower().Contains(search))
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Starts the load chain at page 1 with a count-only query; OnEntityCountQueryCompleted
    /// continues it.
    /// </summary>
    private void LoadEntities()
    {
      CurrentPage = 1;
      EntityPageQuery query = CreateQuery(true);
      Proxy.EntityManager.BeginEntityQuery(query, OnEntityCountQueryCompleted, null);
    }

    /// <summary>
    /// Removes from both collections so they stay in step; unknown guids are ignored.
    /// </summary>
    private void RemoveEntity(Guid entity)
    {
      if (!m_dicEntities.ContainsKey(entity))
      { // Not found
        return; 
      }

      Entities.Remove(m_dicEntities[entity]);
      m_dicEntities.Remove(entity);
    }

    /// <summary>
    /// Counts over all loaded items, including those hidden by the filter.
    /// </summary>
    private void RefreshOfflineEntityCount()
    {
      int offlineCount = 0;
      foreach (EntityConfigItem item in Entities)
      {
        if (item.IsOffline)
        {
          offlineCount++;
        }
      }
      OfflineEntityCount = offlineCount;
    }

    /// <summary>
    /// Paired with UnsubscribeProxy; both are skipped when there is no proxy.
    /// </summary>
    private void SubscribeProxy()
    {
      if (Proxy != null)
      {
        Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
        Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
        Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
      }
    }

    private void UnsubscribeProxy()
    {
      if (Proxy != null)
      {
        Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
        Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
        Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
      }
    }
    /// <summary>
    /// Results are always ordered by name ascending. Search text becomes a substring match on the
    /// name. Only page queries carry paging; for example, CurrentPage 2 requests page 2 with a page
    /// size of 1000. Count-only queries leave paging unset.
    /// </summary>
    private EntityPageQuery CreateQuery(bool countOnly)
  {
      EntityPageQuery query = new EntityPageQuery();
      query.EntityTypes.Add(EntityType, new byte[0]);
      query.CountOnly = countOnly;
      query.NameOrder = SortingOption.Ascending;
      if (!string.IsNullOrEmpty(TextSearch))
      {
        query.Name = TextSearch;
        query.NameSearchMode = StringSearchMode.Substring;
      }

      if (!countOnly)
      {
        query.PageSize = PageSize;
        query.Page = CurrentPage;
      }

      return query;
  }
  }
}
