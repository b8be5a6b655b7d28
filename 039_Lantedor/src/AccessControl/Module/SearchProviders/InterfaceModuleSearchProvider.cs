/*
 * Supplies the search page for interface-module entities: it builds the filter panel, turns a
 * unit-name criterion into a list of unit Guids on the page query, and adds a column with each
 * module's parent unit. FillQuery finds the matching units through a separate entity query.
 * MergeAssociatedColumns fills the unit column from each row's module entity, and PrefetchEntities
 * hands those same parent units to the base prefetch helpers. The column stores Guids, which
 * EntityGuidToNameConverter turns into names for display.
 */
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Synergis.Windows.Data.Search;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Lantedor.AccessControl.Module.SearchProviders
{
    [EntitySearchProvider(EntityType.InterfaceModule)]
    public sealed class InterfaceModuleSearchProvider : SearchProvider<InterfaceModulePageQuery>
    {
        /// <summary>
        /// Used by both DefineFields and MergeAssociatedColumns, so the defined field and the
        /// column filled per row share one name.
        /// </summary>
        private const string UnitNameField = "PhysicalParent";

        /// <summary>
        /// Gets the search filter.
        /// </summary>
        /// <value>
        /// The search filter.
        /// </value>
        public override ISearchFilter SearchFilter
        {
            get
            {
                // A new filter is built and initialized with the workspace on every read of this
                // property, so separate reads never share one filter instance.
                var result = new InterfaceModuleSearchFilter();
                result.Initialize(Workspace);
                return result;
            }
        }

        /// <summary>
        /// Fills the query.
        /// </summary>
        public override void FillQuery()
        {
            base.FillQuery();
            var query = (InterfaceModulePageQuery)Query;

            // The filter key "UnitName" differs from the column key; this branch runs only when
            // that filter is present and its text is not blank after trimming.
            if (SearchFields.ContainsKey("UnitName"))
            {
                var criteria = (Lantedor.Platform.Windows.Controls.Filters.StringCriteria)SearchFields["UnitName"].Value;
                if (!string.IsNullOrEmpty(criteria.Value.Trim()))
                {
                    EntityPageQuery unitQuery = new EntityPageQuery();
                    unitQuery.Name = criteria.Value;
                    unitQuery.NameSearchMode = criteria.SearchMode;
                    if (!unitQuery.EntityTypes.Contains(EntityType.Unit))
                        unitQuery.EntityTypes.Add(EntityType.Unit);
                    // The unit lookup is restricted to the Unit entity type and reuses the
                    // criterion's own search mode, so partial or exact matching follows the user's
                    // choice.
                    var reply = Workspace.Proxy.EntityManager.ExecuteEntityQuery(unitQuery);
                    if (reply.Successful)
                    {
                        // When no unit matches, Units becomes a one-item list of Guid.Empty
                        // instead of an empty list; for example, 0 results give one item, while 3
                        // results give those 3 Guids. A failed reply leaves Units unchanged.
                        query.Units = reply.Results.Count <= 0 ? new List<Guid>() { Guid.Empty } : (new List<Guid>(reply.Results.ToArray()));
                    }
                }
            }
        }

        /// <summary>
        /// Prefetches the specified entities.
        /// </summary>
        /// <param name="entities">The entities.</param>
        public override void PrefetchEntities(List<Guid> entities)
        {
            base.PrefetchEntities(entities);
            List<Guid> childUnits = new List<Guid>();
            foreach (Guid entity in entities)
            {
                // Modules that cannot be fetched are skipped, so childUnits can be shorter than
                // entities, and a unit shared by several modules appears once per module.
                var interfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(entity);
                if (interfaceModule != null)
                    childUnits.Add(interfaceModule.Unit);
            }
            PrefetchForEntityType(childUnits);
            PrefetchForExtraFlags(childUnits);
        }

        /// <summary>
        /// Defines the fields.
        /// </summary>
        protected override void DefineFields()
        {
            base.DefineFields();

            // The field carries the raw unit Guid; the converter attached below supplies its
            // displayed value.
            Field unitNameField = new Field(UnitNameField, typeof(Guid), true, 1895);
            var unitNameConverter = new EntityGuidToNameConverter();
            unitNameConverter.Initialize(Workspace);
            unitNameField.DisplayValueConverter = unitNameConverter;

            AddField(unitNameField, 1);
        }

        /// <summary>
        /// Merges the Child Entity columns with the datatable.
        /// </summary>
        /// <param name="dataTable">The datatable.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns></returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The column is inserted before any row is filled. Rows whose "Guid" cell is not a
            // Guid, or whose module cannot be fetched, keep the new cell unset.
            var unitColumn = InsertColumn(dataTable, UnitNameField, typeof(Guid));

            foreach (DataRow row in dataTable.Rows)
            {
                var guid = row["Guid"];
                if (guid is Guid)
                {
                    var interfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>((Guid)guid);
                    if (interfaceModule != null)
                    {
                        row[unitColumn.Ordinal] = interfaceModule.Unit;
                    }
                }
            }
            // The base merge runs only after the unit column has been filled.
            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }
    }

    /// <summary>
    /// Wraps an EntityToNameConverter: Initialize passes the workspace to both the base and the
    /// inner converter, and Convert delegates to the inner one unchanged.
    /// </summary>
    class EntityGuidToNameConverter : FieldConverter
    {
        /// <summary>
        /// Converts the value from the query to something usable by the search result columns.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return m_converter.Convert(value, targetType, parameter, culture);
        }

        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_converter.Initialize(workspace);
        }

        readonly EntityToNameConverter m_converter = new EntityToNameConverter();
    }
}
