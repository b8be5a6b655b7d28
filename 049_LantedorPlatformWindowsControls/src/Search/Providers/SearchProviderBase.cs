using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Device.Location;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Drawing;
using Lantedor.Mapping;
using Lantedor.Platform.BusinessObjects;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Security;
using Lantedor.Platform.Windows.Controls.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Filters;
using Lantedor.Platform.Windows.Controls.Widgets;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Synergis.Windows.Data.Search;
using Lantedor.Workspace.Interfaces.Workspaces;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.Search.Providers
{
    /// <summary>
    /// SearchProviderBase class.
    /// </summary>
    public abstract partial class SearchProviderBase : IEntitySearchProvider, IDisposable
    {
        #region Constants

        /// <summary>
        /// Field Guid.
        /// </summary>
        protected const string FieldGuid = "Guid";

        /// <summary>
        /// Field Name.
        /// </summary>
        protected const string FieldName = "Name";

        /// <summary>
        /// Field Description.
        /// </summary>
        protected const string FieldDescription = "Description";

        /// <summary>
        /// Field Creation Time.
        /// </summary>
        protected const string FieldCreationTime = "CreationTime";

        /// <summary>
        /// Field Role.
        /// </summary>
        protected const string FieldRole = "Role";

        #endregion

        //------------------------------------------
        // Delegates and Events
        //------------------------------------------

        #region Events

        /// <summary>
        /// Occurs when the entity query completes.
        /// </summary>
        public event EventHandler<EntityQueryCompletedEventArgs> SearchCompleted;

        #endregion

        //------------------------------------------
        // Private Fields
        //------------------------------------------

        #region Variables

        private readonly Dictionary<string, IField> m_fieldsNamesToFields = new Dictionary<string, IField>();
        private readonly ResourceDictionary m_resourceDictionary = new ResourceDictionary();
        private readonly DataTable m_resultsTable = new DataTable();

        /// <summary>
        /// m_entityTypeMaskList.
        /// </summary>
        protected IDictionary<EntityType, IList<byte>> m_entityTypeMaskList = new Dictionary<EntityType, IList<byte>>();

        /// <summary>
        /// Criteria are keyed by FieldName; AddSearchFields keeps the first criterion for a name
        /// and ignores later ones with the same name, so a changed criterion needs
        /// ClearSearchFields first.
        /// </summary>
        private IDictionary<string, ISearchCriteria> m_dicSearchFields = new Dictionary<string, ISearchCriteria>();
        private IFieldCollection m_fields;
        private bool m_searchActivated;

        /// <summary>
        /// Reset to zero when a query starts and incremented when its completion is accepted, so
        /// after one search it is 1.
        /// </summary>
        private int m_searchCount;
        /// <summary>
        /// Id returned by the proxy for the query in flight; completions carrying any other id are
        /// ignored. Set back to zero once the matching completion arrives.
        /// </summary>
        private int m_searchUniqueId;
        /// <summary>
        /// Guards the proxy event subscription so the handler is attached at most once and detached
        /// only if it was attached.
        /// </summary>
        private bool m_subscribedProxy;

        /// <summary>
        /// Built in the constructor and replaced by ResetQuery. FillQuery,
        /// InitializeQueryParameters and BeginEntityQuery all write into this same object, so
        /// settings from one search carry into the next unless ResetQuery is called.
        /// </summary>
        private EntityPageQuery m_query;

        #endregion

        //------------------------------------------
        // Constructors and Destructor
        //------------------------------------------

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        protected SearchProviderBase()
        {
            // BuildQuery is abstract and runs from the base constructor, so a derived override
            // executes before the derived constructor body; it must not rely on derived fields set
            // there.
            m_query = BuildQuery();
        }
        #endregion
        //------------------------------------------
        // Public Methods
        //------------------------------------------

        #region Abtract Methods

        /// <summary>
        /// Build the query.
        /// </summary>
        /// <returns>The query.</returns>
        protected abstract EntityPageQuery BuildQuery();

        #endregion

        #region Protected Methods

        /// <summary>
        /// Method called when an entity query completes.
        /// </summary>
        /// <param name="sender">The proxy sender.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnProxyEntityQueryCompleted(object sender, EntityQueryCompletedEventArgs e)
        {
            // The proxy raises this event for every entity query it runs, including prefetches and
            // other providers' queries; only the completion matching the id of this provider's
            // query is handled.
            if (e.UniqueId == m_searchUniqueId)
            {
                // Clearing the id makes a repeated completion with the same id fall through, so
                // the results are applied only once.
                m_searchUniqueId = 0;
                m_searchCount++;
                // Detached as soon as the matching result arrives; the next LaunchQuery attaches
                // again.
                UnsubscribeProxy();
                // Results is set on the proxy's calling thread, before the table is rebuilt on the
                // dispatcher, so for a short time Results is newer than ResultsView.
                Results = e.Result;

                // The table rebuild runs on the UI dispatcher because ResultsView wraps
                // m_resultsTable for WPF binding. Order matters: the Guid column is rebuilt first,
                // then renamed, then the name, description, creation time, role and custom field
                // columns are filled from that Guid column.
                Action searchTask = () =>
                {
                    // Subscribers are called before the table is rebuilt, so a handler that reads
                    // ResultsView at this point still sees the previous contents.
                    if (SearchCompleted != null)
                    {
                        SearchCompleted(sender, e);
                    }
                    PopulateResultTable(e.Result);
                    RenameColumns();
                    MergeAssociatedColumns();
                    // Cleared only after the table is filled; until then LaunchQuery does nothing,
                    // so a second launch during a search is dropped rather than queued.
                    m_searchActivated = false;
                };

                // BeginInvoke queues the work and returns at once; Application.Current must exist,
                // so this handler requires a running WPF application.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(searchTask);
            }
        }
        #endregion

        #region Implement IEntitySearchProvider

        /// <summary>
        /// Adds a search criterion to the search list.
        /// </summary>
        /// <param name="searchCriteria">ISearchCriteria to add to the search list.</param>
        public void AddSearchFields(ISearchCriteria searchCriteria)
        {
            if (!m_dicSearchFields.ContainsKey(searchCriteria.FieldName))
            {
                m_dicSearchFields.Add(searchCriteria.FieldName, searchCriteria);
            }
        }

        /// <summary>
        /// Adds a search criteria list to the search list.
        /// </summary>
        /// <param name="searchFields">List of ISearchCriteria to add to the search list.</param>
        public void AddSearchFields(List<ISearchCriteria> searchFields)
        {
            foreach (var criterion in searchFields)
            {
                AddSearchFields(criterion);
            }
        }

        /// <summary>
        /// Clear all the search fields.
        /// </summary>
        public void ClearSearchFields()
        {
            // The field is never set to null in this class; the null branch only matters if a
            // derived class replaces it through a path not shown here.
            if (m_dicSearchFields == null)
            {
                m_dicSearchFields = new Dictionary<string, ISearchCriteria>();
            }
            else
            {
                m_dicSearchFields.Clear();
            }
        }

        /// <summary>
        /// Clear all the values of the specified filters.
        /// </summary>
        /// <param name="filters">List of filters to clear.</param>
        public virtual void ClearSearchFilterValues(List<FilterBase> filters)
        {
            foreach (var filter in filters)
            {
                SearchFilters.ClearFilterValue(filter);
            }
        }

        /// <summary>
        /// Create the field based on the name in parameter.
        /// </summary>
        /// <param name="fieldName">The name if the field.</param>
        /// <returns>The field or null.</returns>
        public virtual IField CreateField(string fieldName)
        {
            return BuildField(Workspace, fieldName);
        }

        /// <summary>
        /// Fill the entity query with the information from the search criteria list.
        /// </summary>
        public virtual void FillQuery()
        {
            // fill general information in query not related to any specific field
            m_query.ExternalSystemMasterOnly = false;
            // "EntityName" is the criterion key; the query field it fills is Name. The value must
            // be a StringCriteria with a non-null Value, otherwise the cast or the Trim call
            // throws.
            if (SearchFields.ContainsKey("EntityName"))
            {
                var nameCriteria = (StringCriteria)SearchFields["EntityName"].Value;

                // A blank or whitespace-only name adds no name filter, but a non-blank value is
                // sent untrimmed.
                if (!string.IsNullOrEmpty(nameCriteria.Value.Trim()))
                {
                    m_query.NameSearchMode = nameCriteria.SearchMode;
                    m_query.Name = nameCriteria.Value;
                }
            }

            if (SearchFields.ContainsKey(FieldDescription))
            {
                // Same contract as the name criterion: the value must be a StringCriteria whose
                // Value is not null.
                var descCriteria = (StringCriteria)SearchFields[FieldDescription].Value;

                if (!string.IsNullOrEmpty(descCriteria.Value.Trim()))
                {
                    m_query.DescriptionSearchMode = descCriteria.SearchMode;
                    m_query.Description = descCriteria.Value;
                }
            }

            // If no entity type is selected, the default list of entity types (EntityTypes) is used
            if (SearchFields.ContainsKey("EntityType"))
            {
                // The selected types replace the query's list; an empty or null selection falls
                // back to EntityTypes, so the query never goes out with a cleared type list unless
                // EntityTypes itself is empty.
                var etype = (List<EntityType>)SearchFields["EntityType"].Value;

                m_query.EntityTypes.Clear();
                if (etype != null && etype.Count > 0)
                {
                    m_query.EntityTypes.AddRange(etype);
                }
                else
                {
                    // AddRange throws if EntityTypes is null, so EntityTypes must be set before
                    // FillQuery.
                    m_query.EntityTypes.AddRange(EntityTypes);
                }
            }
            else
            {
                m_query.EntityTypes.Clear();
                m_query.EntityTypes.AddRange(EntityTypes);
            }

            if (SearchFields.ContainsKey("PartitionName"))
            {
                // A hard cast, so a "PartitionName" criterion must hold an EntityCriteria.
                // Included partitions are copied into a new list; excluded ones are passed as the
                // same list instance.
                var partitionCriteria = (EntityCriteria)SearchFields["PartitionName"].Value;
                m_query.Partition = new List<Guid>(partitionCriteria.IncludedEntities);
                m_query.ExcludedPartitions = partitionCriteria.ExcludedEntities;
                m_query.ExpandPartitions = true;
            }

            if (SearchFields.ContainsKey("RoleName"))
            {
                var roleCriteria = SearchFields["RoleName"].Value as EntityCriteria;
                // The role filter applies only when exactly one role is selected; with zero or
                // several roles no owner restriction is set and ExternalSystemMasterOnly stays
                // false.
                if (roleCriteria != null && roleCriteria.IncludedEntities.Count == 1)
                {
                    m_query.ExternalSystem = roleCriteria.IncludedEntities[0];
                    m_query.ExternalSystemMasterOnly = true;
                }
            }

            // Restrict the roles to the requested role types.
            if (m_query.EntityTypes.Contains(EntityType.Role) && RoleTypes != null)
            {
                foreach (var guid in RoleTypes)
                {
                    m_query.EntityTypes.Add(EntityType.Role, new byte[] { (byte)RoleGuids.GetExternalSystemType(guid) });
                }
            }

            // Null leaves the query's owner types untouched; a non-null list replaces them, so an
            // empty list clears them.
            if (EntityOwnerTypes != null)
            {
                m_query.EntityExternalSystemTypes.Clear();
                m_query.EntityExternalSystemTypes.AddRange(EntityOwnerTypes);
            }

            // Default filters
            if (SearchFields.ContainsKey("CustomFields"))
            {
                var customFieldCriteria = SearchFields["CustomFields"].Value as CustomFieldCriteria;
                if (customFieldCriteria != null)
                {
                    // Appends to the query's custom field list without clearing it, so calling
                    // FillQuery repeatedly on one query accumulates the same filters.
                    m_query.CustomFields.AddRange(customFieldCriteria.FilterValues);
                }
            }

            // Do not show offline roles, unless federation roles are searched.
            if (RoleTypes != null && RoleTypes.Count > 0 &&
                !RoleTypes.Contains(RoleGuids.SecurityCenterFederation) &&
                !RoleTypes.Contains(RoleGuids.OmnicastFederation)
                )
            {
                m_query.State.StateMustBeOff(States.Offline);
            }
        }

        /// <summary>
        /// Returns the date time criteria expanded to the subsequent day using the calendar time defined in the sql server
        /// if available, the criteria will be returned unchanged.
        /// </summary>
        /// <param name="criteria">The filter date time criteria.</param>
        /// <returns>The date time criteria expanded to the subsequent day using the calendar time defined in the sql server.</returns>
        public virtual DataRange<DateTime> FlattenTime(DateTimeCriteria criteria)
        {
            return DateTimeCriteria.FlattenTime(Proxy, criteria);
        }

        /// <summary>
        /// Gets the field associated to the string name in parameter.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <returns>The field associated to the string name in parameter.</returns>
        public virtual IField GetField(string fieldName)
        {
            IField result = null;
            // Throws if Fields or DefineFields has not yet created the field collection.
            if (m_fields.Contains(fieldName))
            {
                result = m_fields[fieldName];
            }

            return result;
        }

        /// <summary>
        /// Initialize the object.
        /// </summary>
        /// <param name="workspace">The reference to the current workspace.</param>
        public virtual void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                // Workspace and Proxy come only from here; most other members use Proxy and fail
                // if Initialize has not run.
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;

            // Resources must be loaded before fields are defined, because the Add...Field methods
            // read templates from m_resourceDictionary.
            InitializeResources();
        }

        /// <summary>
        /// Insert the field with the specified parameters.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <param name="isVisible">True to insert it visible, false otherwise.</param>
        public virtual void InsertField(string fieldName, bool? isVisible)
        {
            InsertField(fieldName, isVisible, null);
        }

        /// <summary>
        /// Insert the field with the specified parameters.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <param name="isVisible">True to insert it visible, false otherwise.</param>
        /// <param name="isImage">True to insert it as an image, false otherwise.</param>
        public virtual void InsertField(string fieldName, bool? isVisible, bool? isImage)
        {
            var field = GetField(fieldName);

            if (field == null)
            {
                field = CreateField(fieldName);
            }

            if (field != null)
            {
                // Visibility is changed only on fields marked displayable; a null isVisible leaves
                // it unchanged.
                if (isVisible.HasValue && field.IsDisplayable)
                {
                    field.IsVisible = isVisible.Value;
                }

                if (isImage.HasValue && field is Lantedor.Synergis.Windows.Data.Fields.Field)
                {
                    ((Lantedor.Synergis.Windows.Data.Fields.Field)field).IsImage = isImage.Value;
                }
                // Has no effect if a field with this name is already in the collection; the
                // changes above still apply to that existing field object.
                InsertField(field);
            }

            // The picture template is looked up under the key "CardholderPictureConverter". The
            // cast assumes the field is a Field; if no field could be found or built, this throws.
            if (fieldName == "CardholderPicture" && m_resourceDictionary.Contains("CardholderPictureConverter"))
            {
                (field as Lantedor.Synergis.Windows.Data.Fields.Field).DataTemplate = m_resourceDictionary["CardholderPictureConverter"] as DataTemplate;
            }
        }

        /// <summary>
        /// Insert the field and set it as invisible.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        public virtual void InsertField(string fieldName)
        {
            // A new field is inserted hidden; a field already present keeps its current
            // visibility.
            if (!m_fields.Contains(fieldName))
            {
                InsertField(fieldName, false);
            }
            else
            {
                InsertField(fieldName, null, null);
            }
        }

        /// <summary>
        /// Launch the query.
        /// </summary>
        public void LaunchQuery()
        {
            // Ignored while a search is in flight (see the completion handler).
            if (!m_searchActivated)
            {
                // The table is rebuilt from m_fields here and rebuilt again from the Guid column
                // when the result arrives, so Fields must have been defined before launching.
                InitializeResultsTable();
                // Paging values are copied into the query at launch, so changes to Page or
                // PageSize take effect on the next LaunchQuery.
                InitializeQueryParameters(m_query);
                BeginEntityQuery(m_query);
            }
        }

        /// <summary>
        /// Mask the entity type with entity subtypes.
        /// Only entities of the specified entity and subtypes will be returned in the search.
        /// Calling this method twice with the same type will merge the subtype lists.
        /// Calling this method twice with a different entity type will create two different filters;
        /// one for the first type-subtype combination and one for the second combination.
        /// </summary>
        /// <param name="type">The entity type.</param>
        /// <param name="subTypes">The list of subtypes.</param>
        public virtual void MaskEntityType(EntityType type, IList<byte> subTypes)
        {
            // A missing or null entry is replaced by an empty list before merging, so duplicate
            // subtypes are stored once. Example: masking {1,2} and then {2,3} for one type leaves
            // {1,2,3}.
            if (!m_entityTypeMaskList.ContainsKey(type))
            {
                m_entityTypeMaskList.Add(type, new List<byte>());
            }
            else if (m_entityTypeMaskList[type] == null)
            {
                m_entityTypeMaskList[type] = new List<byte>();
            }

            foreach (byte subType in subTypes)
            {
                if (!m_entityTypeMaskList[type].Contains(subType))
                {
                    m_entityTypeMaskList[type].Add(subType);
                }
            }
        }

        /// <summary>
        /// Send a request to fetch the information for all the entities in that list.
        /// This will be helpful to fetch the information if you know you will request the information after.
        /// </summary>
        /// <param name="entities">The list of the entities to load the information.</param>
        public virtual void PrefetchEntities(List<Guid> entities)
        {
            // The second prefetch looks entities up through the entity manager and skips those it
            // cannot find, so it relies on the first query having loaded them.
            PrefetchForEntityType(entities);
            PrefetchForExtraFlags(entities);
        }

        /// <summary>
        /// Reset the query to an empty query.
        /// </summary>
        public virtual void ResetQuery()
        {
            // Exact match must be default, this way, if empty string for name, results are empty instead of all.
            m_query = BuildQuery();
            // Strict results is set only here, not in the constructor, so a provider that was
            // never reset sends non-strict queries.
            m_query.StrictResults = true;
        }

        /// <summary>
        /// Returns the result view trimmed to page size.
        /// </summary>
        /// <returns>The results view trimmed to page size.</returns>
        public ICollectionView GetResultsViewTrimmedToPageSize()
        {
            var rowToRemove = new List<int>();

            // Build a list containing 1st out of bounds row to last row and reverse iterate it when removing.
            for (int i = m_resultsTable.Rows.Count - 1; i >= PageSize; i--)
            {
                rowToRemove.Add(i);
            }

            // This is the same table instance, not a copy: trimming permanently drops rows from
            // m_resultsTable and from every view over it.
            var refDataTable = m_resultsTable;

            // Remove out of bounds row.
            foreach (var rowIndex in rowToRemove)
            {
                refDataTable.Rows.RemoveAt(rowIndex);
            }

            return new ListCollectionView(refDataTable.DefaultView);
        }

        #endregion

        #region Implement IDiposable

        /// <summary>
        /// Dispose the object.
        /// </summary>
        public void Dispose()
        {
            // Only detaches the proxy handler; a completion already queued on the dispatcher still
            // runs afterwards.
            UnsubscribeProxy();
        }

        #endregion

        //------------------------------------------
        // Public Properties
        //------------------------------------------

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the AlreadySubscribeToSearchCompleted.
        /// </summary>
        /// <returns><c>true</c> if event is already subscubed to; otherwise, <c>false</c>.</returns>
        public bool AlreadySubscribeToSearchCompleted
        {
            get
            {
                return SearchCompleted != null;
            }
        }

        /// <summary>
        /// Gets or sets the available application types.
        /// </summary>
        /// <value>The available application types.</value>
        public IList<ApplicationType> AvailableApplicationTypes { get; set; }

        /// <summary>
        /// Gets or sets the entity sub-types to filter on.
        /// </summary>
        /// <value>The entity subtypes.</value>
        public IList<byte> EntitySubTypes { get; set; }

        /// <summary>
        /// Gets or sets the entity types to filter on.
        /// </summary>
        /// <value>The entity type.</value>
        public IList<EntityType> EntityTypes { get; set; }

        /// <summary>
        /// Gets or sets the entity owner types to filter on.
        /// </summary>
        /// <value>Entity owner type.</value>
        public IList<ExternalSystemType> EntityOwnerTypes { get; set; }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>The fields.</value>
        public IFieldCollection Fields
        {
            get
            {
                // An empty collection is treated as undefined, so fields are defined again on
                // every read while DefineFields yields none.
                if (m_fields == null || m_fields.Count == 0)
                {
                    DefineFields();
                }
                return m_fields;
            }
        }

        /// <summary>
        /// Gets or sets the page index.
        /// </summary>
        /// <value>The page index.</value>
        public int Page { get; set; }

        /// <summary>
        /// Gets or sets the number of results to get.
        /// </summary>
        /// <value>The number of results to get.</value>
        public int PageSize { get; set; }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <value>The query.</value>
        public IQuery Query { get { return m_query; } }

        /// <summary>
        /// Gets the Guids of the entities found by the last search.
        /// </summary>
        /// <value>The results.</value>
        public List<Guid> Results { get; private set; }


        /// <summary>
        /// Gets the view on the table containing the information about the entities in the result.
        /// </summary>
        /// <value>The results view.</value>
        public ICollectionView ResultsView
        {
            get
            {
                // A new view is created on each read, so sorting or filtering set on one returned
                // view does not carry over to the next.
                return new ListCollectionView(m_resultsTable.DefaultView);
            }
        }

        /// <summary>
        /// Gets or sets the role types.
        /// </summary>
        /// <value>The role types.</value>
        public List<Guid> RoleTypes { get; set; }

        /// <summary>
        /// Gets the search filter.
        /// </summary>
        /// <value>The search filter.</value>
        public virtual ISearchFilter SearchFilter
        {
            get
            {
                // A new filter is created and initialized on every read.
                var searchFilter = new DefaultSearchFilter();

                searchFilter.Initialize(Workspace);

                return searchFilter;
            }
        }

        /// <summary>
        /// Gets or sets the search mode.
        /// </summary>
        /// <value>The search mode.</value>
        public StringSearchMode SearchMode { get; set; }

        /// <summary>
        /// Gets the current workspace.
        /// </summary>
        /// <value>The current workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the search fields information.
        /// </summary>
        /// <value>The search fields.</value>
        protected IDictionary<string, ISearchCriteria> SearchFields
        {
            get { return m_dicSearchFields; }
        }

        /// <summary>
        /// Gets the id column.
        /// </summary>
        public virtual string IdColumnName
        {
            get
            {
                return FieldGuid;
            }
        }

        #endregion

        //------------------------------------------
        // Private Methods
        //------------------------------------------

        #region Private Methods

        /// <summary>
        /// Adds the entity subtype masks to the query.
        /// </summary>
        /// <param name="query">The query.</param>
        private void AddExtraEntitiesIfSomeFilterEntities(EntityPageQuery query)
        {
            // Masks are added only for types the query already contains; a mask for an unrequested
            // type is ignored rather than adding that type.
            if (m_entityTypeMaskList != null && m_entityTypeMaskList.Count > 0)
            {
                foreach (EntityType type in m_entityTypeMaskList.Keys)
                {
                    if (query.EntityTypes.Contains(type) && m_entityTypeMaskList[type] != null && m_entityTypeMaskList[type].Count > 0)
                    {
                        foreach (byte subTypes in m_entityTypeMaskList[type])
                        {
                            // Each subtype is added on its own for the entity type
                            query.EntityTypes.Add(type, new byte[] { subTypes });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extras the treats for application query.
        /// </summary>
        /// <param name="query">The query.</param>
        private void ExtraTreatmentforApplicationQuery(EntityPageQuery query)
        {
            // App types are added only when the query is an ApplicationPageQuery holding exactly
            // one entity type. AvailableApplicationTypes must not be null in that case, and
            // AppTypes is not cleared, so repeated launches on the same query repeat the entries.
            if (query.EntityTypes.Count == 1 && (query as ApplicationPageQuery) != null)
            {
                ApplicationPageQuery appQuery = query as ApplicationPageQuery;
                foreach (ApplicationType type in AvailableApplicationTypes)
                {
                    appQuery.AppTypes.Add(type);
                }
            }
        }

        /// <summary>
        /// Initializes the results table.
        /// </summary>
        private void InitializeResultsTable()
        {
            // The table is shaped from the field list here, but the completion handler clears it
            // and rebuilds from the Guid column, so this schema only lasts while the search is
            // running.
            m_resultsTable.Rows.Clear();
            m_resultsTable.Columns.Clear();
            foreach (IField field in m_fields)
            {
                m_resultsTable.Columns.Add(field.Name, field.Type);
            }
        }

        /// <summary>
        /// Merges the additional properties of each entity.
        /// </summary>
        private void MergeAssociatedColumns()
        {
            #region Add columns
            // The helper returns the column to write to; values below are set by ordinal, so this
            // works whether the helper reuses or adds the column.
            DataColumn dcName = InsertColumn(m_resultsTable, FieldName, typeof(string));
            DataColumn dcDescription = InsertColumn(m_resultsTable, FieldDescription, typeof(string));
            DataColumn dcCreationTime = InsertColumn(m_resultsTable, FieldCreationTime, typeof(DateTime));
            DataColumn dcRole = InsertColumn(m_resultsTable, FieldRole, typeof(string));
            #endregion

            foreach (DataRow dataRow in m_resultsTable.Rows)
            {
                // All rows share one table, so when the Guid column is missing the whole loop
                // stops at the first row.
                if (!dataRow.Table.Columns.Contains(FieldGuid))
                {
                    break;
                }

                object objEntityGuid = dataRow[FieldGuid];

                if (objEntityGuid is Guid)
                {
                    // Reads come from the entity manager's local cache; entities it cannot return
                    // leave their cells DBNull.
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>((Guid)objEntityGuid);

                    if (entity != null)
                    {
                        #region Set Values

                        dataRow[dcName.Ordinal] = entity.Name;
                        dataRow[dcDescription.Ordinal] = entity.Description;
                        dataRow[dcCreationTime.Ordinal] = entity.CreationTime;

                        #endregion

                        #region Get Roles

                        Guid masterRole = entity.Owners.MasterRole;
                        // No role name is written when the entity has no master role or the role
                        // cannot be loaded.
                        if (masterRole != Guid.Empty)
                        {
                            var role = Proxy.EntityManager.GetEntity<IBORole>(masterRole);

                            if (role != null)
                            {
                                dataRow[dcRole.Ordinal] = (role as IBOEntity).Name;
                            }
                        }

                        #endregion
                    }
                }
            }

            #region Call Merge Associated Columns
            // Each column returned by the helper goes through MergeAssociatedColumns; the base
            // class acts only on the Guid column and ignores the rest.
            IEnumerable<DataColumn> enumerator = SearchResultsHelper.GetColumnsEnumerator(m_resultsTable);
            foreach (DataColumn dataColumn in enumerator)
            {
                MergeAssociatedColumns(m_resultsTable, dataColumn);
            }
            #endregion
        }

        /// <summary>
        /// Puts the Guids in parameter in the table representing the results.
        /// </summary>
        /// <param name="results">The collection of entity Guids.</param>
        private void PopulateResultTable(IEnumerable<Guid> results)
        {
            // Any columns defined by InitializeResultsTable are dropped; only the Guid column
            // exists until the columns are merged back in.
            m_resultsTable.Rows.Clear();
            m_resultsTable.Columns.Clear();
            m_resultsTable.Columns.Add(FieldGuid, typeof(Guid));

            // Add the result Guids to the ResultTable in the Guid column
            foreach (Guid guid in results)
            {
                m_resultsTable.Rows.Add(guid);
            }
        }

        /// <summary>
        /// Renames the columns.
        /// </summary>
        private void RenameColumns()
        {
            foreach (DataColumn dataColumn in m_resultsTable.Columns)
            {
                RenameColumn(m_resultsTable, dataColumn);
            }
        }

        /// <summary>
        /// Subscribes the proxy.
        /// </summary>
        private void SubscribeProxy()
        {
            if (!m_subscribedProxy && Proxy != null)
            {
                // The flag is set before the event is attached, so a handler called during
                // attachment sees the subscription already recorded.
                m_subscribedProxy = true;
                Proxy.EntityManager.EntityQueryCompleted += OnProxyEntityQueryCompleted;
            }
        }

        /// <summary>
        /// Unsubscribes the proxy.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (m_subscribedProxy && Proxy != null)
            {
                Proxy.EntityManager.EntityQueryCompleted -= OnProxyEntityQueryCompleted;
                m_subscribedProxy = false;
            }
        }

        #endregion

        #region protected Methods

        /// <summary>
        /// Adds the custom fields related to the specified entity type.
        /// </summary>
        /// <param name="entityType">The entity type.</param>
        protected void AddCorrespondingCustomFields(EntityType entityType)
        {
            AddCorrespondingCustomFields(new List<EntityType> { entityType });
        }

        /// <summary>
        /// Adds the custom fields related to the specified entity types, as invisible fields.
        /// </summary>
        /// <param name="entityTypes">The entity types.</param>
        protected void AddCorrespondingCustomFields(IList<EntityType> entityTypes)
        {
            // Custom fields are filtered per current user; Proxy must be set by Initialize before
            // fields are defined.
            Guid currentUserGuid = Proxy.CurrentUserGuid;

            foreach (EntityType entityType in entityTypes)
            {
                IList<ICustomField> customFields = CustomFieldHelper.GetRelatedCustomFields(Proxy, entityType, true, currentUserGuid);

                foreach (ICustomField customField in customFields)
                {
                    if (customField.ShowInReports)
                    {
                        string columnName = SearchResultsHelper.GetCustomFieldUniqueColumnName(customField, entityType);
                        IField field = SearchResultsHelper.BuildCustomFieldField(Workspace, customField, columnName);
                        // Custom field columns start hidden; InsertField(string, bool?) can show
                        // them later.
                        field.IsVisible = false;
                        InsertField(field);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the creation time field.
        /// </summary>
        protected void AddCreationTimeField()
        {
            // The creation time field is declared as string, while MergeAssociatedColumns asks for
            // a DateTime column with the same name. The last argument is a value passed to the
            // Field constructor, given as a literal.
            var field = new Field(FieldCreationTime, typeof(string), true, 235);

            if (m_resourceDictionary.Contains("DateSearchField"))
            {
                field.DataTemplate = m_resourceDictionary["DateSearchField"] as DataTemplate;
            }

            AddField(field);
        }

        /// <summary>
        /// Adds the description field.
        /// </summary>
        protected void AddDescriptionField()
        {
            AddField(new Field(FieldDescription, typeof(string), true, 236));
        }

        /// <summary>
        /// Adds the field at the end of the fields.
        /// </summary>
        /// <param name="field">The field.</param>
        protected void AddField(Field field)
        {
            // Throws if ClearFields has not created the collection yet. Fields whose name is
            // already registered are skipped, so base fields cannot be added twice.
            AddField(field, m_fields.Count);
        }

        /// <summary>
        /// Adds the field at the specified index.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="index">The index.</param>
        protected void AddField(Field field, int index)
        {
            // m_fieldsNamesToFields is never cleared in this class, so after ClearFields a name
            // added earlier is still recorded and the field is not added again.
            if (field != null && !m_fieldsNamesToFields.ContainsKey(field.Name))
            {
                m_fields.Insert(index, field);
                m_fieldsNamesToFields.Add(field.Name, field);
            }
        }

        /// <summary>
        /// Adds the name field.
        /// </summary>
        protected virtual void AddNameField()
        {
            var field = new Field(FieldName, typeof(string), true, 239);

            if (m_resourceDictionary.Contains("NameSearchField"))
            {
                field.DataTemplate = m_resourceDictionary["NameSearchField"] as DataTemplate;
            }

            AddField(field);
        }

        /// <summary>
        /// Adds the role field.
        /// </summary>
        protected void AddRoleField()
        {
            AddField(new Field(FieldRole, typeof(string), true, 1451));
        }

        /// <summary>
        /// Applies the security to custom field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The guid.</param>
        /// <returns>The same guid if no security or if the user has access to the property, or an empty guid otherwise.</returns>
        protected Guid ApplySecurity(string fieldName, Guid value)
        {
            var field = GetField(fieldName);

            if (field != null)
            {
                // The access check applies only to fields with security set. If the current user
                // cannot be loaded the value is returned unchanged, and only an explicit denial
                // returns Guid.Empty.
                if (field.Security != FieldSecurity.None)
                {
                    IBOUser user = Proxy.EntityManager.GetEntity<IBOUser>(Workspace.Proxy.CurrentUserGuid);

                    if (user != null && user.HasAccess(value) == false)
                    {
                        return Guid.Empty;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Begins the entity query.
        /// </summary>
        /// <param name="query">The query.</param>
        protected virtual void BeginEntityQuery(EntityPageQuery query)
        {
            // Masks and app types are added to the query object itself, so launching again with
            // the same query adds them again.
            AddExtraEntitiesIfSomeFilterEntities(query);
            ExtraTreatmentforApplicationQuery(query);
            // The subscription is made before the query is sent so a fast completion is not
            // missed. The id is only known once BeginEntityQuery returns, so a completion raised
            // before then does not match and is ignored.
            m_searchActivated = true;
            m_searchCount = 0;
            SubscribeProxy();
            m_searchUniqueId = Proxy.EntityManager.BeginEntityQuery(query);
        }

        /// <summary>
        /// Builds the field.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>A reference to the field built or null.</returns>
        protected Lantedor.Synergis.Common.Interfaces.Reporting.IField BuildField(IWorkspace workspace, string fieldName)
        {
            Field field = null;

            // Only the two cardholder names are built here; any other name gives null, and
            // InsertField then inserts nothing.
            switch (fieldName)
            {
                case "CardholderGuid":
                    field =
                        new Lantedor.Synergis.Windows.Data.Fields.Field("CardholderGuid", typeof(Guid), false)
                        {
                            Security = FieldSecurity.Read
                        };
                    break;

                case "CardholderPicture":
                    var converter = new CardholderRowToImageConverter();
                    // Workspace must already be set by Initialize, because the converter is
                    // initialized with it.
                    converter.Initialize(Workspace);

                    field =
                        new Lantedor.Synergis.Windows.Data.Fields.Field(
                            "CardholderPicture",
                            typeof(Guid),
                            true,
                            1888,
                            "CardholderPictureDataTemplate")
                        {
                            PrintValueConverter = converter,
                            DisplayValueConverter = converter,
                            IsImage = true,
                            PrintedType = typeof(Byte[])
                        };
                    break;

                default:
                    break;
            }

            return field;
        }

        /// <summary>
        /// Clears the fields.
        /// </summary>
        protected void ClearFields()
        {
            if (m_fields == null)
            {
                m_fields = new FieldCollection();
            }
            else
            {
                // Clears the field list but not the name lookup; see AddField.
                m_fields.Clear();
            }
        }

        /// <summary>
        /// Whether the field is part of the 'fields' collection.
        /// </summary>
        /// <param name="field">The field to test the membership of.</param>
        /// <returns>True if the field is part of the 'fields' collection, false otherwise.</returns>
        protected bool ContainsField(string field)
        {
            return m_fields != null && m_fields.Contains(field);
        }

        /// <summary>
        /// Declares the fields.
        /// </summary>
        protected virtual void DefineFields()
        {
            //This method can be overriden if necessary to declare entity specific fields.
            ClearFields();
            InsertBaseFields();
            InsertCustomFields();
        }

        /// <summary>
        /// Method returning the searchcriteria associated to the filer if it exist.
        /// </summary>
        /// <typeparam name="T">The type associated to the search criteria.</typeparam>
        /// <param name="filterName">Name of the filter.</param>
        /// <returns>The value stored in the criteria of the parameter type.</returns>
        protected T GetCriteria<T>(string filterName) where T : class
        {
            ISearchCriteria criteria;
            // ContainsKey followed by TryGetValue repeats the lookup; a value of another type, or
            // a missing key, returns null.
            if (SearchFields != null && SearchFields.ContainsKey(filterName) && SearchFields.TryGetValue(filterName, out criteria))
            {
                return criteria.Value as T;
            }

            return default(T);
        }

        /// <summary>
        /// Gets the custom field value wrapper.
        /// </summary>
        /// <param name="customField">The custom field.</param>
        /// <param name="entityGuid">The entity guid.</param>
        /// <returns>The custom field value wrapper.</returns>
        protected virtual CustomFieldValueWrapper GetCustomFieldValueWrapper(ICustomField customField, Guid entityGuid)
        {
            var entityAP = Proxy.EntityManager.GetEntity<IBOAccessPoint>(entityGuid);

            // For an access point, the value is read from, and the wrapper keyed by, the Guid
            // returned by GetParentAPG instead of the access point itself.
            if (entityAP != null)
            {
                entityGuid = entityAP.GetParentAPG();
            }

            object value = CustomFieldHelper.GetCustomFieldValue(Proxy, customField, entityGuid, true, false);

            if (customField.ValueType == CustomFieldType.PictureImage && value != null)
            {
                // Picture values are scaled to fit 60 by 60 with the aspect ratio kept, for
                // example 120 by 60 becomes 60 by 30. The cast assumes the value is a
                // System.Drawing.Image.
                value = DrawUtil.SizeImageWithConstantAspectRatio((System.Drawing.Image)value, new System.Drawing.Size(60, 60));
            }

            return new CustomFieldValueWrapper(entityGuid, customField.Guid, value);
        }

        /// <summary>
        /// Code executed before sending the query to initialize specific parameters.
        /// </summary>
        /// <param name="query">The query.</param>
        protected virtual void InitializeQueryParameters(EntityPageQuery query)
        {
            query.Page = Page;
            query.PageSize = PageSize;

            // Deleted entities are always excluded, and custom field data is always requested,
            // whatever the derived query sets.
            query.State.StateMustBeOff(States.Deleted);
            // Added with OR so flags already set by BuildQuery are kept.
            query.ValidFlag |= ValidFlags.ValidCustomFields;
        }

        /// <summary>
        /// Inserts the base fields supported by all entities.
        /// </summary>
        protected void InsertBaseFields()
        {
            // Order sets column order: Name, Role, Description, CreationTime, then custom fields.
            AddNameField();
            AddRoleField();
            AddDescriptionField();
            AddCreationTimeField();
        }

        /// <summary>
        /// Insert column.
        /// </summary>
        /// <param name="dt">The data table.</param>
        /// <param name="fieldName">The field name.</param>
        /// <param name="type">The type.</param>
        /// <returns>The data column inserted.</returns>
        protected virtual DataColumn InsertColumn(DataTable dt, string fieldName, Type type)
        {
            return SearchResultsHelper.InsertColumn(dt, fieldName, type);
        }

        /// <summary>
        /// Inserts a column for the specified custom field in the specified entity type.
        /// </summary>
        /// <param name="dt">The result table.</param>
        /// <param name="customField">The custom field.</param>
        /// <param name="entityType">The custom field entity type.</param>
        /// <returns>The data column inserted.</returns>
        protected DataColumn InsertCustomFieldColumn(DataTable dt, ICustomField customField, EntityType entityType)
        {
            string columnName = SearchResultsHelper.GetCustomFieldUniqueColumnName(customField, entityType);
            return InsertColumn(dt, columnName, typeof(CustomFieldValueWrapper));
        }

        /// <summary>
        /// Insert the custom fields related to entity in table values.
        /// </summary>
        protected void InsertCustomFields()
        {
            AddCorrespondingCustomFields(EntityTypes);
        }

        /// <summary>
        /// Inserts the field.
        /// </summary>
        /// <param name="field">The field.</param>
        protected void InsertField(IField field)
        {
            if (field != null && !m_fieldsNamesToFields.ContainsKey(field.Name))
            {
                var index = m_fields.Count;

                // Appends at the end; the name lookup makes this a no-op for a name added before.
                m_fields.Insert(index, field);
                m_fieldsNamesToFields.Add(field.Name, field);
            }
        }

        /// <summary>
        /// Merges the associated columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column processed.</param>
        /// <returns>True if something changed, false otherwise.</returns>
        protected virtual bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            bool merged = MergeCustomFieldsColumns(dataTable, dataColumn);

            return merged;
        }

        /// <summary>
        /// Merges the custom fields columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dcColumn">The DC column.</param>
        /// <returns>True if the data column was the key, false otherwise.</returns>
        protected virtual bool MergeCustomFieldsColumns(DataTable dataTable, DataColumn dcColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            // dcColumn must not be null; the membership check uses the column name.
            if (!dataTable.Columns.Contains(dcColumn.ColumnName))
            {
                throw new Exception("The column is not part of the data table");
            }

            // Only the Guid column triggers the merge, so custom field columns are built once per
            // result set.
            if (dcColumn.ColumnName == FieldGuid)
            {
                foreach (EntityType entityType in EntityTypes)
                {
                    // Custom fields are looked up per entity type and per user; each type with
                    // reportable fields adds one column.
                    IList<ICustomField> listCustomFields = CustomFieldHelper.GetRelatedCustomFields(Proxy, entityType, true, Proxy.CurrentUserGuid);

                    foreach (ICustomField customField in listCustomFields)
                    {
                        // In case the entity query set a field to be in the results, but that field must not be displayed
                        // in the reporting framework, we must not perform a custom field query on it, for performances reason.
                        if (customField.ShowInReports)
                        {
                            DataColumn dcCustomField = InsertCustomFieldColumn(dataTable, customField, entityType);

                            // The batch query first loads custom field data for all matching rows
                            // in one round trip, so the per-row reads below can come from the
                            // cache; rows of other entity types are left out of the query.
                            EntityGuidQuery query = new EntityGuidQuery();
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                object objGuid = dataRow[dcColumn.Ordinal];

                                if (objGuid is Guid)
                                {
                                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>((Guid)objGuid);

                                    if (entity != null && entity.Type == entityType)
                                    {
                                        query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.ValidCustomFields);
                                    }
                                }
                            }

                            Proxy.EntityManager.EntityQuery(query);

                            // Every row with a Guid gets a wrapper, including rows of other entity
                            // types, so their value comes from the per-row read.
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                object objGuid = dataRow[dcColumn.Ordinal];

                                if (objGuid is Guid)
                                {
                                    dataRow[dcCustomField.Ordinal] =
                                       GetCustomFieldValueWrapper(customField, (Guid)objGuid);
                                }
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefetches for entity type.
        /// </summary>
        /// <param name="entities">The entities.</param>
        protected void PrefetchForEntityType(IEnumerable<Guid> entities)
        {
            var query = new EntityGuidQuery();
            foreach (Guid entity in entities)
            {
                // EntityType.None is passed because the types are not known before the first load.
                query.AddQuery(entity, EntityType.None, ValidFlags.System);
            }
            Proxy.EntityManager.EntityQuery(query);
        }

        /// <summary>
        /// Prefetches for extra flags.
        /// </summary>
        /// <param name="entities">The entities.</param>
        protected void PrefetchForExtraFlags(IEnumerable<Guid> entities)
        {
            var query = new EntityGuidQuery();
            foreach (Guid entity in entities)
            {
                IBOEntity entityToSend = Proxy.EntityManager.GetEntity<IBOEntity>(entity);
                if (entityToSend != null)
                {
                    query.AddQuery(entity, entityToSend.Type, ValidFlags.ValidCustomFields | ValidFlags.ValidExternalSystem | ValidFlags.ValidOwners | ValidFlags.ValidPartitions);
                }
            }
            Proxy.EntityManager.EntityQuery(query);
        }

        /// <summary>
        /// Renames the column.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        protected virtual void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
        }

        #endregion
    }
}
