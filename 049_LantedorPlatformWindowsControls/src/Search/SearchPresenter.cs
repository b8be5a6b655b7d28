/*
 * Collects the entity types, sub-types, roles, owner types, application types and exclusions that
 * scope an entity search, obtains a search provider from the workspace's search service on first
 * use, and runs paged queries through it. Initialize must come first, since Provider, Proxy, page
 * size and search mode all depend on the workspace. Search fills and launches the provider's
 * query, and the provider's SearchCompleted then feeds OnSearchCompleted, which sets paging flags,
 * keeps the usable result GUIDs and raises SearchCompleted on the constructing thread's
 * dispatcher. An activation flag ignores new searches while one is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Filters;
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Search
{
    public class SearchPresenter : DependencyObject, IDisposable
    {
        private readonly List<ApplicationType> m_colAvailableApplicationTypes = new List<ApplicationType>();
        /// <summary>
        /// Flat, duplicate-free union of sub-type ids from every collection passed to
        /// AddEntityTypeToFilters. A copy goes to the provider when it is created, and to the
        /// search filter when Filters is first read.
        /// </summary>
        private readonly IList<byte> m_entitySubTypes = new List<byte>();
        private readonly List<ExternalSystemType> m_entityOwnerTypes = new List<ExternalSystemType>();
        private readonly List<EntityType> m_entityTypes = new List<EntityType>();
        /// <summary>
        /// Replaced wholesale by SetExcludedItems, and added to the query's ExcludedGuids on each
        /// search.
        /// </summary>
        private readonly List<Guid> m_excludedEntities = new List<Guid>();
        /// <summary>
        /// GUIDs kept from the last completion after page trimming and the feature and role
        /// visibility checks; ItemsCount copies its count.
        /// </summary>
        private readonly IList<Guid> m_results = new List<Guid>();
        private readonly List<Guid> m_roleTypes = new List<Guid>();
        private int m_itemsCount;
        private SearchProviderBase m_provider;
        private SearchFilterBase m_searchFilter;
        /// <summary>
        /// Loaded on the first read of PageSize or SearchMode and cached for the presenter's
        /// lifetime.
        /// </summary>
        private SearchParameters m_searchParameters;
        /// <summary>
        /// Set when a search starts and cleared once its completion is handled. While set, Search
        /// does nothing; while clear, OnSearchCompleted ignores completions.
        /// </summary>
        private bool m_searchPresenterActivated;

        public SearchPresenter()
        {
            EntitySubTypeMaskList = new Dictionary<EntityType, IList<byte>>();
            // Archiver roles start masked to one archiver sub-type. Provider applies a mask only
            // if ArchiverRole is also in EntityTypes.
            EntitySubTypeMaskList.Add(EntityType.ArchiverRole, new List<byte> { (byte)ArchiverType.Lantedor });
            Page = 1;
            CanExecutePreviousPage = false;
            CanExecuteNextPage = false;

            // Captured on the constructing thread so OnSearchCompleted can post SearchCompleted
            // back to it.
            m_currentDispatcher = Dispatcher.CurrentDispatcher;
        }

        public List<ApplicationType> AvailableApplicationTypes { get { return m_colAvailableApplicationTypes; } }
        public bool CanExecuteNextPage { get; private set; }
        public bool CanExecutePreviousPage { get; private set; }
        public Dictionary<EntityType, IList<byte>> EntitySubTypeMaskList { get; set; }
        public List<ExternalSystemType> EntityOwnerTypes => m_entityOwnerTypes;
        public List<EntityType> EntityTypes { get { return m_entityTypes; } }
        public List<Guid> ExcludedItems { get { return m_excludedEntities; } }
        /// <summary>
        /// Reading this creates the provider through Provider if none exists yet.
        /// </summary>
        public IFieldCollection Fields => Provider.Fields;

        public List<FilterBase> Filters
        {
            get
            {
                // On the first call generate the filters.
                if (m_searchFilter == null)
                {
                    // Built once, on the first read: the filter's lists are replaced with this
                    // presenter's scope. Later changes to EntityTypes, sub-types or RoleTypes are
                    // not copied over.
                    m_searchFilter = Provider.SearchFilter as SearchFilterBase;
                    if (m_searchFilter != null)
                    {
                        m_searchFilter.EntityTypes.Clear();
                        foreach (var entityType in EntityTypes)
                        {
                            m_searchFilter.EntityTypes.Add(entityType);
                        }
                        m_searchFilter.EntitySubTypes.Clear();
                        foreach (var entityType in m_entitySubTypes.ToArray())
                        {
                            m_searchFilter.EntitySubTypes.Add(entityType);
                        }
                        m_searchFilter.RoleTypes.Clear();
                        foreach (Guid roleType in RoleTypes)
                        {
                            m_searchFilter.RoleTypes.Add(roleType);
                        }
                        // The dictionary is assigned by reference, so later edits to
                        // EntitySubTypeMaskList are visible to the filter.
                        m_searchFilter.EntityTypeMaskList = EntitySubTypeMaskList;
                    }
                }

                return m_searchFilter.Filters;
            }
        }

        public bool IsSearchActivated { get { return m_searchPresenterActivated; } }
        public int ItemsCount => m_itemsCount;
        public int Page { get; set; }

        public IEntitySearchProvider Provider
        {
            get
            {
                // Create the provider if it doesn't exist.
                if (m_provider == null && Workspace != null)
                {
                    ISearchService service = Workspace.Services.Get<ISearchService>();

                    if (service != null)
                        m_provider = service.CreateEntitySearchProvider(new EntityTypeCollection(EntityTypes), AvailableApplicationTypes, RoleTypes, EntityOwnerTypes) as SearchProviderBase;
                    
                    if (m_provider != null)
                    {
                        m_provider.EntitySubTypes = new List<byte>(m_entitySubTypes.ToArray());
                        // A mask is applied only for a type already in EntityTypes with a
                        // non-empty list. For example, the default ArchiverRole mask is skipped
                        // unless ArchiverRole was added.
                        foreach (EntityType entityType in EntitySubTypeMaskList.Keys)
                        {
                            if (EntityTypes.Contains(entityType) && EntitySubTypeMaskList[entityType] != null && EntitySubTypeMaskList[entityType].Count > 0)
                            {
                                m_provider.MaskEntityType(entityType, EntitySubTypeMaskList[entityType]);
                            }
                        }

                        // OnProviderChanged reads Provider again. Because m_provider is already
                        // set, this returns the new instance without re-creating it.
                        OnProviderChanged();
                    }
                }
                return m_provider;
            }
            set
            {
                if (m_provider != value)
                {
                    // A value that isn't a SearchProviderBase is stored as null.
                    m_provider = value as SearchProviderBase;
                    OnProviderChanged();
                }
            }
        }

        public IDatastoreProxy Proxy { get; private set; }

        public ICollectionView ResultItems
        {
            get
            {
                if (m_provider != null)
                {
                    // When a next page exists, the provider's view trimmed to the page size is
                    // returned; otherwise its full results view is returned.
                    return CanExecuteNextPage ? m_provider.GetResultsViewTrimmedToPageSize() : m_provider.ResultsView;
                }
                return null;
            }
        }
        public List<Guid> RoleTypes { get { return m_roleTypes; } }
        public IWorkspace Workspace { get; private set; }

        private int PageSize
        {
            get
            {
                // Needs Proxy, so this must not be read before Initialize.
                if (m_searchParameters == null)
                {
                    m_searchParameters = RetrieveSearchParameters(Proxy);
                }
                return m_searchParameters.PageSize;
            }
        }
        private StringSearchMode SearchMode
        {
            get
            {
                if (m_searchParameters == null)
                {
                    m_searchParameters = RetrieveSearchParameters(Proxy);
                }
                return m_searchParameters.SearchMode;
            }
        }

        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        public event EventHandler ProviderChanged;
        public event EventHandler SearchCompleted;
        public event EventHandler<EntityQueryCompletedEventArgs> FilterResults;

        public void Dispose()
        {
            // Unsubscribes only when the provider reports a subscription. Reading Provider here
            // can create one if none exists.
            if (Provider != null && Provider.AlreadySubscribeToSearchCompleted)
            {
                Provider.SearchCompleted -= OnSearchCompleted;
            }

            if (m_searchFilter != null && m_searchFilter.Filters != null)
            {          
                // Each filter is disposed and the set is dropped, so a later read of Filters would
                // rebuild it.
                foreach (FilterBase filter in m_searchFilter.Filters)
                {
                    filter.Dispose();
                }

                m_searchFilter = null;
            }
        }

        /// <summary>
        /// Shaped as a dependency-property change callback. It forwards only when the sender is a
        /// SearchPresenter.
        /// </summary>
        protected static void OnPropertyProviderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Is the notification coming from a search presenter?
            var relatedEntitiesGrid = sender as SearchPresenter;
            if (relatedEntitiesGrid != null)
            {
                // Notify listener that the provider has changed.
                relatedEntitiesGrid.OnProviderChanged();
            }
        }

        protected void OnProviderChanged()
        {
            // ProviderChanged is raised only when a provider can be obtained.
            if (Provider != null)
            {
                if (ProviderChanged != null)
                    ProviderChanged(this, EventArgs.Empty);
            }
        }

        private readonly Dispatcher m_currentDispatcher;


        private void OnSearchCompleted(object sender, EntityQueryCompletedEventArgs e)
        {
            // Reached both from the provider and directly from Search with null arguments.
            if(m_searchPresenterActivated)
            {
                if(FilterResults != null)
                {
                    // Handlers receive the same arguments before the paging flags and results are
                    // computed from them, so any change they make to e.Result is seen.
                    FilterResults(this,e);
                }

                // Must precede AddResults, which trims the extra row only when CanExecuteNextPage
                // is true.
                RefreshCanExecuteCommands(e);
                AddResults(e);
                m_itemsCount = m_results.Count;
                m_currentDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    if(SearchCompleted != null)
                        SearchCompleted(this, EventArgs.Empty);
                }));
                // Cleared synchronously, before the queued SearchCompleted handlers run, so those
                // handlers can start another search.
                m_searchPresenterActivated = false;
            }
            
        }
        public void AddApplicationToFilters(ApplicationType applicationType)
        {
            if (!m_colAvailableApplicationTypes.Contains(applicationType))
            {
                m_colAvailableApplicationTypes.Add(applicationType);
            }
        }

        public void AddEntityTypeToFilters(EntityType entityType, bool bSelected)
        {
            if (m_entityTypes.Contains(entityType)) return;

            // A type is added only if it is not already present, the security manager displays it,
            // its feature is available and its definition is displayed. Proxy must be set by
            // Initialize first.
            if (Proxy.SecurityManager.IsEntityTypeDisplayed(entityType) &&
                FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(entityType))
            {
                EntityTypeDefinition entityDef = GlobalTypes.GetEntityDefinition(entityType);

                if (entityDef.IsDisplayed)
                {
                    m_entityTypes.Add(entityType);
                }
            }
        }

        public void AddEntityTypeToFilters(IEntityTypeCollection entityTypeCollection, bool isSelected)
        {
            foreach (EntityType entityType in entityTypeCollection)
            {
                // The sub-type ids below are recorded even when this call rejects the type. A
                // missing or null mask list is created first.
                AddEntityTypeToFilters(entityType, isSelected);
                // Update the entity type list for sub-types
                if (!EntitySubTypeMaskList.ContainsKey(entityType))
                {
                    EntitySubTypeMaskList.Add(entityType, new List<byte>());
                }
                else
                {
                    if (EntitySubTypeMaskList[entityType] == null)
                    {
                        EntitySubTypeMaskList[entityType] = new List<byte>();
                    }
                }

                // Each sub-type id goes both into the type's mask list and into the flat sub-type
                // list, skipping duplicates in each.
                if (entityTypeCollection[entityType] != null)
                {
                    foreach (byte entitySubTypeId in entityTypeCollection[entityType])
                    {
                        if (!EntitySubTypeMaskList[entityType].Contains(entitySubTypeId))
                        {
                            EntitySubTypeMaskList[entityType].Add(entitySubTypeId);
                        }
                        if (!m_entitySubTypes.Contains(entitySubTypeId))
                        {
                            m_entitySubTypes.Add(entitySubTypeId);
                        }
                    }
                }

            }
        }

        public void AddEntityOwnerType(ExternalSystemType externalSystemType)
        {
            if (!m_entityOwnerTypes.Contains((externalSystemType)))
            {
                m_entityOwnerTypes.Add(externalSystemType);

            }
        }

        public void AddEntityTypeToFilters(IList<EntityType> lstTypes, bool isSelected)
        {
            foreach (var entityType in lstTypes)
            {
                AddEntityTypeToFilters(entityType, isSelected);
            }
        }

        public void AddRoleType(Guid roleType)
        {
            if (!m_roleTypes.Contains(roleType))
                m_roleTypes.Add(roleType);
        }

        public void Initialize(IWorkspace workspace)
        {
            // Supplies the workspace that creates the provider and the proxy used for security
            // checks and user preferences, so it is needed before Provider, AddEntityTypeToFilters
            // or Search.
            if (workspace == null)
                throw new ArgumentNullException();

            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        public void Search(List<ISearchCriteria> searchFields)
        {
            if (!m_searchPresenterActivated)
            {
                // With no entity types nothing is queried. OnSearchCompleted still runs with null
                // arguments, which clears results and paging flags and raises SearchCompleted.
                if (m_entityTypes != null && m_entityTypes.Count > 0)
                {
                    m_searchPresenterActivated = true;

                    Provider.ResetQuery();

                    // Runs after ResetQuery. It builds the query through FillQuery and subscribes
                    // to completion, so exclusions below go into the freshly built query.
                    InitializeProviderParameters(searchFields);

                    bool tooManyCustomExcludedEntities = false;

                    List<Guid> excludedGuidsFromResourceManager = new List<Guid>();

                    // Above 1000 exclusions, default system GUIDs are counted separately, and only
                    // they are sent if more than 1000 others remain. For example, 1500 with 200
                    // system GUIDs leaves 1300 others, so only the 200 are sent; with 600 system
                    // GUIDs, 900 remain and all 1500 are sent.
                    if (m_excludedEntities.Count > 1000)
                    {
                        foreach (Guid guid in m_excludedEntities)
                        {
                            if (Guids.IsDefaultSystemGuid(guid))
                            {
                                excludedGuidsFromResourceManager.Add(guid);
                            }
                        }

                        if (m_excludedEntities.Count - excludedGuidsFromResourceManager.Count > 1000)
                        {
                            tooManyCustomExcludedEntities = true;
                        }
                    }

                    (Provider.Query as EntityPageQuery)?.ExcludedGuids.AddRange(tooManyCustomExcludedEntities ? excludedGuidsFromResourceManager : m_excludedEntities);

                    // Raised after exclusions are added, so handlers see the fully built query
                    // before it is launched.
                    HandleBeforeQueryLaunched();

                    // Completion arrives through OnSearchCompleted, which was subscribed while the
                    // parameters were initialized.
                    Provider.LaunchQuery();
                }
                else
                {
                    #region RS-26697

                    m_searchPresenterActivated = true;
                    OnSearchCompleted(this, null);

                    #endregion
                }
            }
        }
        public void SetExcludedItems(IList<Guid> excludedEntities)
        {
            // Replaces rather than appends; a null list throws after the old entries are cleared.
            m_excludedEntities.Clear();

            foreach (Guid entityGuid in excludedEntities)
            {
                m_excludedEntities.Add(entityGuid);
            }
        }

        private static SearchParameters RetrieveSearchParameters(IDatastoreProxy proxy)
        {
            var result = new SearchParameters();
            TBOUser user = proxy.EntityManager.CurrentUser as TBOUser;

            // If the current user is not a TBOUser, a default SearchParameters is returned.
            if (user != null)
            {
                var searchPreferences = user.SearchOptions;
                result.SearchMode = searchPreferences.SearchMode;
                result.PageSize = searchPreferences.PageSize;
            }

            return result;
        }


        private void AddResults(EntityQueryCompletedEventArgs e)
        {
            m_results.Clear();

            if (e == null || e.Result == null || e.Result.Count == 0)
                return;

            // When another page exists, Result holds one row beyond the page. Rows from index
            // PageSize upward are removed from the end, so the remaining indices stay valid. For
            // example, with PageSize 50 and 51 rows, index 50 is removed.
            if (CanExecuteNextPage)
            {
                var toRemove = new List<int>();
                for (int index = e.Result.Count - 1; index >= PageSize; index--)
                {
                    toRemove.Add(index);
                }

                foreach (int row in toRemove)
                {
                    e.Result.RemoveAt(row);
                }
            }

            // Entities are prefetched in one call, then looked up one by one. A GUID is dropped if
            // GetEntity returns null, its feature is unavailable, or it is a role whose role type
            // isn't visible.
            Provider.PrefetchEntities(e.Result);
            foreach (Guid guidItem in e.Result)
            {
                IBOEntity item = Proxy.EntityManager.GetEntity<IBOEntity>(guidItem);

                // Item must exist in SDK cache
                // Feature must be enabled for entity type
                if (item != null && FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(item.Type))
                {
                    var roleItem = item as IBORole;
                    // Only returned roles explicitly declared as Visible.
                    if (roleItem == null || FeatureManager.FeatureAvailabilityManager.Instance.CheckRoleVisibility(roleItem.RoleType))
                    {
                        m_results.Add(guidItem);
                    }
                }
            }
        }

        private void HandleBeforeQueryLaunched()
        {
            if (BeforeQueryLaunched != null)
                BeforeQueryLaunched(this,new BeforeQueryLaunchedEventArgs(Provider.Query as EntityPageQuery));
        }

        private void InitializeProviderParameters(List<ISearchCriteria> searchFields)
        {
            // Reading PageSize and SearchMode here loads the user's preferences on the first
            // search.
            Provider.Page = Page;
            Provider.PageSize = PageSize;
            Provider.SearchMode = SearchMode;
            // Criteria are replaced, not merged, on each search.
            Provider.ClearSearchFields();
            Provider.AddSearchFields(searchFields);
            Provider.RoleTypes = RoleTypes;
            Provider.EntityOwnerTypes = EntityOwnerTypes;


            // The query is now fully defined and part of the SearchProvider
            Provider.FillQuery();

            SubscribeToSearchCompleted();
                                                        
        }

        private void RefreshCanExecuteCommands(EntityQueryCompletedEventArgs e)
        {
            bool executePreviousPage = false;
            bool executeNextPage = false;
                        
            if (e != null && e.Result != null)
            {
                // The next page is detected from the extra row: with PageSize 50, 51 results
                // enable it and 50 do not. Both flags stay false for null arguments.
                executePreviousPage = Page > 1;
                executeNextPage = e.Result.Count > PageSize;
            }

            CanExecutePreviousPage = executePreviousPage;
            CanExecuteNextPage = executeNextPage;
        }

        private void SubscribeToSearchCompleted()
        {
            // The provider's flag keeps the handler from being added twice across repeated
            // searches.
            if (!Provider.AlreadySubscribeToSearchCompleted)
            {
                Provider.SearchCompleted += OnSearchCompleted;
            }
        }
    }
}
