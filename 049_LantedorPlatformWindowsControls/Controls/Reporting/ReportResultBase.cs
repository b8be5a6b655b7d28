// Written from its callers: the report results of 040 (MergeResult with its per-column merge, rename and custom
// field steps, InsertColumn, InsertCustomFieldsValues, the default sort) and 039's management pages (Data).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Search;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>The rows a report has received, each batch merged in after its readable columns were added.</summary>
    public abstract class ReportResultBase
    {
        protected ReportResultBase()
        {
            Data = new DataTable();
            SortDescriptions = new SortDescriptionCollection();
        }

        /// <summary>The rows received so far.</summary>
        public DataTable Data { get; private set; }

        /// <summary>The view the rows are shown through (the one a list bound to the rows moves its current row in).</summary>
        public ICollectionView DataView
        {
            get { return System.Windows.Data.CollectionViewSource.GetDefaultView(Data.DefaultView); }
        }

        /// <summary>The number of rows received so far.</summary>
        public int Count
        {
            get { return Data.Rows.Count; }
        }

        /// <summary>The order the rows are shown in.</summary>
        public SortDescriptionCollection SortDescriptions { get; private set; }

        /// <summary>The Directory connection the merge steps read entities through (set by the report).</summary>
        public IDatastoreProxy Proxy { get; set; }

        /// <summary>The report this result belongs to (set by the report).</summary>
        public IReport Report { get; set; }

        /// <summary>The user the report reads entities for; Guid.Empty for the logged-on user.</summary>
        public Guid UserToImpersonate
        {
            get { return Report is ProxyReport report ? report.UserToImpersonate : Guid.Empty; }
        }

        /// <summary>The entity as the report's user sees it: null when that user cannot reach it.</summary>
        protected T GetSecureEntity<T>(Guid entityId) where T : class, IBOEntity
        {
            return Proxy.GetSecureEntity<T>(entityId, UserToImpersonate == Guid.Empty ? Proxy.CurrentUserGuid : UserToImpersonate);
        }

        /// <summary>The id when the report's user may read that entity, else Guid.Empty (the column's value is then hidden).</summary>
        protected Guid ApplySecurity(string columnName, Guid entityId)
        {
            return entityId != Guid.Empty && GetSecureEntity<IBOEntity>(entityId) != null ? entityId : Guid.Empty;
        }

        /// <summary>
        /// Merges a received table: each of its columns is renamed, given its associated readable columns and its
        /// custom field columns, then the rows are added to <see cref="Data"/>. False for an empty or missing table.
        /// </summary>
        public virtual bool MergeResult(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Columns.Count == 0)
            {
                return false;
            }

            foreach (DataColumn dataColumn in new List<DataColumn>(EnumerateColumns(dataTable)))
            {
                RenameColumn(dataTable, dataColumn);
                MergeAssociatedColumns(dataTable, dataColumn);
                MergeCustomFieldsColumns(dataTable, dataColumn);
            }

            Data.Merge(dataTable, false, MissingSchemaAction.Add);
            ApplySorting();
            return true;
        }

        /// <summary>Shows the rows in the order of <see cref="SortDescriptions"/>.</summary>
        public virtual void ApplySorting()
        {
            var sort = new List<string>();
            foreach (SortDescription description in SortDescriptions)
            {
                if (Data.Columns.Contains(description.PropertyName))
                {
                    sort.Add(description.PropertyName + (description.Direction == ListSortDirection.Descending ? " DESC" : " ASC"));
                }
            }

            Data.DefaultView.Sort = string.Join(", ", sort);
        }

        /// <summary>Adds the readable columns that go with a received column. True when some were added.</summary>
        protected virtual bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            return false;
        }

        /// <summary>Gives a received column the name its field has.</summary>
        protected virtual void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
        }

        /// <summary>Adds the custom field columns that go with a received column. True when some were added.</summary>
        protected virtual bool MergeCustomFieldsColumns(DataTable dataTable, DataColumn dcColumn)
        {
            return false;
        }

        /// <summary>The column of that name, added with that type if the table has none.</summary>
        protected DataColumn InsertColumn(DataTable dataTable, string columnName, Type type)
        {
            return ReportMergingMethods.InsertColumn(dataTable, columnName, type);
        }

        /// <summary>
        /// Adds one column per custom field of the entity type shown in reports, holding the value of the entity
        /// whose guid the given column holds. True when the entity type has such custom fields.
        /// </summary>
        protected bool InsertCustomFieldsValues(DataTable dataTable, DataColumn dataColumn, EntityType entityType)
        {
            bool inserted = false;
            foreach (ICustomField customField in CustomFieldHelper.GetRelatedCustomFields(Proxy, entityType, true, Proxy.CurrentUserGuid))
            {
                if (!customField.ShowInReports)
                {
                    continue;
                }

                DataColumn column = InsertColumn(dataTable, SearchResultsHelper.GetCustomFieldUniqueColumnName(customField, entityType), typeof(CustomFieldValueWrapper));
                foreach (DataRow row in dataTable.Rows)
                {
                    if (row[dataColumn.Ordinal] is Guid)
                    {
                        var entityGuid = (Guid)row[dataColumn.Ordinal];
                        row[column.Ordinal] = new CustomFieldValueWrapper(entityGuid, customField.Guid, CustomFieldHelper.GetCustomFieldValue(Proxy, customField, entityGuid, true, false));
                    }
                }

                inserted = true;
            }

            return inserted;
        }

        /// <summary>The column of a custom field of the entity type (040's visitor reports fill it row by row).</summary>
        protected DataColumn InsertCustomFieldColumn(DataTable dataTable, ICustomField customField, EntityType entityType)
        {
            return InsertColumn(dataTable, SearchResultsHelper.GetCustomFieldUniqueColumnName(customField, entityType), typeof(CustomFieldValueWrapper));
        }

        /// <summary>The value of the entity's custom field, as the custom field columns hold it.</summary>
        protected CustomFieldValueWrapper GetCustomFieldValueWrapper(ICustomField customField, Guid entityGuid)
        {
            return new CustomFieldValueWrapper(entityGuid, customField.Guid, CustomFieldHelper.GetCustomFieldValue(Proxy, customField, entityGuid, true, false));
        }

        private static IEnumerable<DataColumn> EnumerateColumns(DataTable dataTable)
        {
            foreach (DataColumn column in dataTable.Columns)
            {
                yield return column;
            }
        }
    }
}
