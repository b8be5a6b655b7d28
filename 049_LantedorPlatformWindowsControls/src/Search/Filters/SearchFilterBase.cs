using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Utilities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Search.Filters
{
    /// <summary>
    /// Base class for search filters. No filters are declared in this base class.
    /// </summary>
    public abstract class SearchFilterBase : ISearchFilter
    {
        #region Private Members

        /// <summary>
        /// Stays null until the first read of Filters or ClearFilters; AddFilter throws if called
        /// before either, since it assumes the list exists.
        /// </summary>
        private List<FilterBase> m_filters;

        #endregion

        #region Public Properties

        /// <summary>
        /// The entity sub types which can be filtered with this search filter.
        /// <value>The list of EntitySubTypes.</value>
        /// </summary>
        public List<byte> EntitySubTypes { get; set; }

        /// <summary>
        /// List of entity that can be searched with this filter.
        /// A masked entity type can be used to specify sub types. This only works for some entity types.
        /// </summary>
        public System.Collections.Generic.Dictionary<EntityType, System.Collections.Generic.IList<byte>> EntityTypeMaskList { get; set; }

        /// <summary>
        /// List of entity that can be filtered with this search filter.
        /// <value>The list of EntityTypes.</value>
        /// </summary>
        public IList<EntityType> EntityTypes { get; private set; }

        /// <summary>
        /// Get the filters for this specific filter selection.
        /// </summary>
        public List<FilterBase> Filters
        {
            get
            {
                // An empty list counts as undefined, so a subclass whose DefineFilters adds
                // nothing gets DefineFilters rerun on every read of Filters.
                if (m_filters == null || m_filters.Count == 0)
                {
                    DefineFilters();
                }
                return m_filters;
            }
        }

        /// <summary>
        /// List of role types that can be searched with this filter.
        /// <value>The list of RoleTypes.</value>
        /// </summary>
        public IList<Guid> RoleTypes { get; private set; }

        /// <summary>
        /// Get the Proxy (Can be null, so use this instead of any possible workspace reference).
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Get the Workspace for this filter (can not be null after Initalization call).
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Default Constructor.
        /// </summary>
        protected SearchFilterBase()
        {
            EntityTypes = new List<EntityType>();
            EntitySubTypes = new List<byte>();
            RoleTypes = new List<Guid>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get the custom field filter name given an entity type.
        /// </summary>
        public static string GetCustomFieldFilterName(EntityType entityType)
        {
            // Yields names like "CustomFields_" followed by the enum member name, giving one
            // distinct filter name per entity type.
            return string.Format("{0}_{1}", "CustomFields", entityType);
        }

        /// <summary>
        /// Get Custom Field filter title
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public static string GetCustomFieldFilterTitle(EntityType entityType)
        {
            // The resource string is a format pattern whose {0} receives the entity type's
            // localized name, which is empty when the enum value has no enumeration attribute.
            return string.Format(TLanguage.GetString(1822), GetEntityTypeName(entityType));
        }

        /// <summary>
        /// Initialize the filter with this workspace
        /// </summary>
        /// <param name="workspace">Workspace</param>
        public virtual void Initialize(IWorkspace workspace)
        {
            // Every filter factory receives Workspace, so filters built before Initialize get a
            // null workspace.
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            this.Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Add a search filter to the available filter list.
        /// </summary>
        /// <param name="filter">Filter to show</param>
        protected void AddFilter(FilterBase filter)
        {
            m_filters.Add(filter);
        }

        /// <summary>
        /// Clear all filters
        /// </summary>
        protected void ClearFilters()
        {
            if (m_filters == null)
            {
                m_filters = new List<FilterBase>();
            }
            else
            {
                m_filters.Clear();
            }
        }

        /// <summary>
        /// Define all filters possible with this filter container.
        /// <remarks>Normally, we want to redefine in inherited class only EntityTypes property and let filters being added.</remarks>
        /// </summary>
        protected virtual void DefineFilters()
        {
            // Clearing first makes DefineFilters repeatable and guarantees m_filters is non-null
            // before any AddFilter call.
            ClearFilters();

            InsertBaseFilters();
            // Custom field filters always come after the base filters, so they appear last in the
            // list.
            InsertCustomFieldsFilters();
        }

        /// <summary>
        /// Adds name, description, optional type and partition filters, then the role filter,
        /// always in this order.
        /// </summary>
        protected void InsertBaseFilters()
        {
            AddFilter(SearchFilters.GetNameFilter(this.Workspace));
            AddFilter(SearchFilters.GetDescriptionFilter(this.Workspace));

            // With zero or one entity type there is nothing to choose between, so the type filter
            // is left out.
            if (EntityTypes.Count > 1)
            {
                AddFilter(SearchFilters.GetEntityTypesFilter(EntityTypes, EntityTypeMaskList, Workspace));
            }

            // The partition filter is offered only when this feature is reported available.
            if (FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
            {
                AddFilter(SearchFilters.GetPartitionFilter(this.Workspace));
            }

            InsertRoleFilter();
        }

        /// <summary>
        /// Insert custom fields filters
        /// </summary>
        protected void InsertCustomFieldsFilters()
        {
            // Returns one filter per entity type that has related custom fields, so nothing is
            // added when no type has any.
            var filters = SearchFilters.GetCustomFieldFilters(EntityTypes, Workspace);
            foreach (var filter in filters)
            {
                AddFilter(filter);
            }
        }

        /// <summary>
        /// Insert role filter
        /// </summary>
        protected void InsertRoleFilter()
        {
            AddFilter(SearchFilters.GetRoleFilter(RoleTypes, Workspace));
        }

        #endregion

        #region Static 

        /// <summary>
        /// Get entity type name from enum
        /// </summary>
        private static string GetEntityTypeName(Enum enumValue)
        {
            EnumerationAttribute enumAttibute = enumValue.GetEnumerationAttribute();
            // Enum values without an enumeration attribute produce an empty name rather than an
            // error.
            if (enumAttibute != null)
            {
                return TLanguage.GetString(enumAttibute.ResourceId);
            }
            return string.Empty;
        }

        #endregion
    }
}
