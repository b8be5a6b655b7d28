using System;
using System.Linq;
using System.Collections.Generic;
using Lantedor.Common.Controls.Converters;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.ConfigFilters;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;


namespace Lantedor.Platform.Windows.Controls.Search.Filters
{
    /// <summary>
    /// Describes filter used by various search filters.
    /// </summary>
    public class SearchFilters
    {
        #region Public Methods

        /// <summary>
        /// Clear the value of the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public static void ClearFilterValue(FilterBase filter)
        {
            // Filter types other than string, entity and enumeration are left untouched, including
            // date, custom field and entity type filters.
            if (filter is StringFilter)
            {
                ClearStringFilterValue((StringFilter)filter);
            }
            else if (filter is EntityFilter)
            {
                ClearEntityFilterValue((EntityFilter)filter);
            }
            else if (filter is EnumerationFilter)
            {
                ClearEnumerationFilterValue((EnumerationFilter)filter);
            }
        }

        /// <summary>
        /// Get a Cardholder Type filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetCardholderTypeFilter(IWorkspace workspace)
        {
            // Passing no accepted values offers every value of the enumeration.
            return GetEnumerationFilter(TLanguage.GetString(1805), "CardholderType", typeof(SearchCardholderTypes), workspace);
        }

        /// <summary>
        /// Get a Credential Assignments filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetCredentialAssignmentsFilter(IWorkspace workspace)
        {
            return GetEnumerationFilter(TLanguage.GetString(11509), "CredentialAssigned", typeof(SearchAssignments), workspace);
        }

        /// <summary>
        /// Get a list of custom field filter based on supported entity types
        /// </summary>
        public static IList<CustomFieldFilter> GetCustomFieldFilters(IList<EntityType> entityTypes, IWorkspace workspace)
        {
            List<CustomFieldFilter> filters = new List<CustomFieldFilter>();

            // Each entity type triggers a custom field lookup through the workspace proxy, so
            // workspace must be non-null.
            foreach (EntityType entityType in entityTypes)
            {
                var customFields = CustomFieldHelper.GetRelatedCustomFields(workspace.Proxy, entityType);
                if (customFields.Count > 0)
                {
                    // While more than one filter may exist, the entity type is appended to the
                    // title to tell them apart; all share the name "CustomFields".
                    CustomFieldFilter filter = GetCustomFieldFilter(entityType, workspace, "CustomFields", TLanguage.GetString(1823) + " (" + EnumToTextConverter.ConvertEnumToText(entityType) + ")");
                    filters.Add(filter);
                }
            }

            //Set title more specifically - no entity type is available
            if (filters.Count == 1)
            {
                // With exactly one filter the type suffix is dropped, since there is nothing to
                // distinguish it from.
                filters[0].Title = TLanguage.GetString(1823);
            }

            return filters;
        }

        /// <summary>   
        /// Get a Custom Fields filter with a name and title specified.
        /// </summary> 
        /// <param name="entityType">The entity type to get data for.</param>
        /// <param name="workspace">The associated workspace.</param>
        /// <param name="name">The name of the filter.</param>
        /// <param name="title">The title of the filter.</param>
        /// <returns></returns>
        public static CustomFieldFilter GetCustomFieldFilter(EntityType entityType, IWorkspace workspace, string name, string title)
        {
            CustomFieldFilter filter = new CustomFieldFilter();
            // Title, name and parameters are set between BeginSetup and EndSetup, so they are
            // applied together as one setup.
            filter.BeginSetup();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.IsApplied = false;
            filter.FilterName = name;
            filter.SetParameters(entityType);
            filter.EndSetup();

            return filter;
        }

        /// <summary>   
        /// Get a Custom Fields filter.
        /// </summary> 
        /// <param name="entityType">The entity type to get data for.</param>
        /// <param name="workspace">The associated workspace.</param>
        /// <param name="name">The name of the filter.</param>
        /// <returns></returns>
        public static CustomFieldFilter GetCustomFieldFilter(EntityType entityType, IWorkspace workspace, string name)
        {
            return GetCustomFieldFilter(entityType, workspace, name, TLanguage.GetString(1823));
        }

        /// <summary>
        /// Get a datetime filter.
        /// </summary>
        /// <param name="title">Title of the filter.</param>
        /// <param name="name">Name of the filter.</param>
        /// <returns>The instance of the filter.</returns>
        /// <param name="allowTime">Named by 039's visitor search (false there): the filter picks whole days either way.</param>
        public static DateTimeFilter GetDateTimeFilter(string title, string name, IWorkspace workspace, bool isDateTimeInFuture = false, bool allowTime = false)
        {
            DateTimeFilter filter = new DateTimeFilter();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.IsApplied = false;
            filter.FilterName = name;
            // When true, the filter is for dates in the future.
            filter.IsDateTimeInFuture = isDateTimeInFuture;

            return filter;
        }

        /// <summary>
        /// Get a Description filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetDescriptionFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(118), "Description", workspace);
        }

        /// <summary>
        /// Get a Device Type filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetDeviceFilter(IWorkspace workspace)
        {
            return GetEnumerationFilter(TLanguage.GetString(119), "DeviceType", typeof(SearchDeviceTypes), workspace);
        }

        /// <summary>
        /// Get a device type filter for a custom device types.
        /// </summary>
        /// <param name="acceptedTypes">List of accepted device type.</param>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetDeviceTypeFilter(IList<DeviceType> acceptedTypes, IWorkspace workspace)
        {
            return GetEnumerationFilter<DeviceType>(TLanguage.GetString(119), "DeviceType", typeof(DeviceType), acceptedTypes, workspace);
        }

        /// <summary>
        /// Get a filter for entity specifying the type of ConfigFilter
        /// </summary>
        public static EntityFilter GetEntityFilter<TEntityFilterConfigType>(string title, string name, IWorkspace workspace)
            where TEntityFilterConfigType : EntityFilterConfig
        {
            EntityFilter filter = new EntityFilter();
            filter.Initialize(workspace);
            filter.FilterName = name;
            filter.Title = title;
            filter.IsApplied = false;
            // The filter is its own report filter. SettingParameters is raised only while
            // SetParameters runs and lowered right after.
            filter.ReportFilter = filter;
            filter.SettingParameters = true;
            filter.SetParameters(typeof(TEntityFilterConfigType));
            filter.SettingParameters = false;

            return filter;
        }

        /// <summary>
        /// Get a filter for entity with specific entity types.
        /// </summary>
        public static EnumerationFilter GetEntityFilter(string title, string name, IEnumerable<EntityType> entityTypes, IWorkspace workspace)
        {
            return GetEnumerationFilter<EntityType>(title, name, typeof(EntityType), entityTypes, workspace);
        }

        /// <summary>
        /// Get a filter for entity given a specific entity type.
        /// </summary>
        public static EntityFilter GetEntityFilter(string title, string name, EntityType entityType, IWorkspace workspace)
        {
            EntityFilter filter = new EntityFilter();
            filter.Initialize(workspace);
            // Here SetParameters runs before the name and title are set, unlike the other
            // factories, which set parameters last.
            filter.SetParameters(entityType);
            filter.FilterName = name;
            filter.Title = title;
            filter.IsApplied = false;
            
            return filter;
        }

        /// <summary>
        /// Get a EntityType filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetEntityTypesFilter(List<EntityType> entityTypes, IWorkspace workspace)
        {
            // This overload passes no mask list and uses title 1861 and the EnumerationFilter,
            // while the three-argument overload builds an EntityTypeFilter titled 352.
            return GetEntityFilter(TLanguage.GetString(1861), "EntityType", entityTypes.AsEnumerable(), workspace);
        }

        /// <summary>
        /// Get a filter for entity given a list of entity types and a possible list of Entity type and submask entity types
        /// </summary>
        /// <param name="types">The types.</param>
        /// <param name="entityTypeMaskList">The list of authorized sub masks for each entity type for the given workspace.</param>
        /// <param name="workspace">The workspace.</param>
        /// <returns></returns>
        public static FilterBase GetEntityTypesFilter(IEnumerable<EntityType> types, System.Collections.Generic.Dictionary<EntityType, IList<byte>> entityTypeMaskList, IWorkspace workspace)
        {
            EntityTypeFilter filter = new EntityTypeFilter();
            filter.Initialize(workspace);

            // With null or empty types the filter is returned without parameters, and any mask
            // list is ignored.
            if (types != null && types.Count() > 0)
            {
                // If entity type mask list is not null, set the exlusion list for each entities.
                if (entityTypeMaskList != null)
                {
                    // Masks must be set before SetParameters so the sub type restrictions are in
                    // place when the types are applied.
                    foreach (var type in entityTypeMaskList.Keys)
                    {
                        filter.SetEntityTypeMask(type, entityTypeMaskList[type]);
                    }
                }

                filter.SetParameters(types.ToArray());
            }

            filter.FilterName = "EntityType";
            filter.Title = TLanguage.GetString(352);
            filter.IsApplied = false;

            return filter;
        }

        /// <summary>
        /// Get an enumeration filter given a list of possible values for this filter.
        /// </summary>
        public static EnumerationFilter GetEnumerationFilter<T>(string title, string name, Type enumeration, IEnumerable<T> acceptedValuesFilter, IWorkspace workspace)
        {
            // Multi-selection is on by default for this overload.
            return GetEnumerationFilter<T>(title, name, enumeration, acceptedValuesFilter, workspace, true);
        }

        /// <summary>
        /// Get a enumeration filter. Accepted values will be the default values for the specified enumeration type.
        /// </summary>
        /// <param name="title">Title of the filter.</param>
        /// <param name="name">Name of the filter.</param>
        /// <param name="enumeration">Enumeration type.</param>
        /// <returns>The instance of the filter.</returns>
        public static EnumerationFilter GetEnumerationFilter(string title, string name, Type enumeration, IWorkspace workspace)
        {
            // Enum serves as T only to satisfy the generic signature; with null accepted values
            // every enum value is offered.
            return GetEnumerationFilter<Enum>(title, name, enumeration, null, workspace);
        }
        
        /// <summary>
        /// Get an enumeration filter given a list of possible values for this filter.
        /// </summary>
        public static EnumerationFilter GetEnumerationFilter<T>(string title, string name, Type enumeration, IEnumerable<T> acceptedValuesFilter, IWorkspace workspace, bool isMultiSelection)
        {
            // Rejected before any filter is created; the enumeration cannot be a non-enum type.
            if (!enumeration.IsEnum)
            {
                throw new ArgumentException("enumeration parameter must be an enum type");
            }

            EnumerationFilter filter = new EnumerationFilter();
            filter.Initialize(workspace);

            if (acceptedValuesFilter != null)
            {
                // With an empty, non-null sequence, SetParameters is still called with an empty
                // array and not the enum-only overload.
                filter.SetParameters(enumeration, acceptedValuesFilter.ToArray());
            }
            else
            {
                filter.SetParameters(enumeration);
            }

            filter.Title = title;
            filter.IsApplied = false;
            filter.FilterName = name;
            filter.EnableMultiSelection = isMultiSelection;
            return filter;
        }

        /// <summary>
        /// Get a First Name filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetFirstNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(1886), "FirstName", workspace);
        }

        /// <summary>
        /// Get a Last Name filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetLastNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(1887), "LastName", workspace);
        }

        /// <summary>
        /// Get a Name filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetNameFilter(IWorkspace workspace)
        {
            var filter = GetStringFilter(TLanguage.GetString(159), "EntityName", workspace);
            // Unlike every other factory here, the name filter starts applied.
            filter.IsApplied = true;

            return filter;
        }

        /// <summary>
        /// Get a Partition filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetPartitionFilter(IWorkspace workspace)
        {
            return GetEntityFilter<PartitionFilterConfig>(TLanguage.GetString(100), "PartitionName", workspace);
        }


        /// <summary>
        /// Get a Physical Name filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetPhysicalNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(2134), "PhysicalName", workspace);
        }

        /// <summary>
        /// Get a Role filter given a list of acceptable role Types
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetRoleFilter(IList<Guid> roleTypes, IWorkspace workspace)
        {
            var filter = GetEntityFilter<RoleFilterConfig>(TLanguage.GetString(4918), "RoleName", workspace);

            // With no role types the browser keeps its default settings; otherwise Role is added
            // once as a type, with an empty sub type mask, and the role types are appended.
            if (roleTypes.Count > 0)
            {
                // Checked first so the Add cannot throw for a duplicate Role key.
                if (!filter.m_entityBrowser.EntityTypes.Contains(EntityType.Role))
                {
                    filter.m_entityBrowser.EntityTypes.Add(EntityType.Role, new byte[] { });
                }

                filter.m_entityBrowser.RoleTypes.AddRange(roleTypes);
            }

            return filter;
        }

        /// <summary>
        /// Get a string filter.
        /// </summary>
        /// <param name="title">Title of the filter.</param>
        /// <returns>The instance of the filter.</returns>
        public static StringFilter GetStringFilter(string title, IWorkspace workspace)
        {
            StringFilter filter = new StringFilter();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.IsApplied = false;

            return filter;
        }

        /// <summary>
        /// Get a string filter.
        /// </summary>
        /// <param name="title">Title of the filter.</param>
        /// <param name="name">The name of the filter.</param>
        /// <returns>The instance of the filter.</returns>
        public static StringFilter GetStringFilter(string title, string name, IWorkspace workspace)
        {
            StringFilter filter = new StringFilter();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.FilterName = name;
            filter.IsApplied = false;

            return filter;
        }

        /// <summary>
        /// Get a Unit Name filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetUnitNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(1794), "UnitName", workspace);
        }

        /// <summary>
        /// Get a Interface Module Name filter.
        /// </summary>
        /// <returns>The instance of the filter.</returns>
        public static FilterBase GetInterfaceModuleNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(10545), "InterfaceModuleName", workspace);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clear the entity filter value.
        /// </summary>
        /// <param name="entityFilter">The filter.</param>
        private static void ClearEntityFilterValue(EntityFilter entityFilter)
        {
            entityFilter.Reset();
            entityFilter.IsApplied = false;
        }

        /// <summary>
        /// Clear the enumeration filter value.
        /// </summary>
        /// <param name="enumerationFilter">The filter.</param>
        private static void ClearEnumerationFilterValue(EnumerationFilter enumerationFilter)
        {
            enumerationFilter.Reset();
            enumerationFilter.IsApplied = false;
        }

        /// <summary>
        /// Clear the string filter value.
        /// </summary>
        /// <param name="stringFilter">The filter.</param>
        private static void ClearStringFilterValue(StringFilter stringFilter)
        {
            stringFilter.TextSearch = string.Empty;
            stringFilter.IsApplied = false;
        }
        #endregion
    }
}
