/*
 * Prepares a credential request history result table for display. RenameColumn gives
 * activity-trail columns report names such as ActivityType and UserGuid. MergeAssociatedColumns
 * then reacts to those names by inserting readable string columns. It fills them from user
 * entities, localized activity names and the first parameter of each serialized description.
 * Columns it does not recognise in either method are passed to the base class.
 */
using Lantedor.Sentinel.Common.DataSet;
using System;
using Lantedor.Directory.Proxy.Helpers;
using System.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using IBOUser = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOUser;
using IBOPrivilegedEntity = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPrivilegedEntity;
using IBOEntity = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity;
using Lantedor.Sentinel.Common.Resources;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    ///     Report result for credential request history reports.
    /// </summary>
    public class CredentialRequestHistoryReportResult : ProxyReportResult
    {
        /// <summary>
        ///     Merges columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns>
        ///     True if the column should be removed, otherwise, false.
        /// </returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // Only the column is checked, so a null column throws before any new column is
            // inserted into the table.
            if (dataColumn == null) throw new ArgumentNullException("dataColumn");
            switch (dataColumn.ColumnName)
            {
                case "UserGuid":
                    // Both columns are inserted even when the table has no rows. Rows whose cell
                    // is not a Guid, such as DBNull, keep these cells empty, as do rows whose user
                    // cannot be resolved.
                    DataColumn userNameColumn = InsertColumn(dataTable, "UserName", typeof(String));
                    DataColumn userEmailColumn = InsertColumn(dataTable, "RequesterEmail", typeof(String));
                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (row[dataColumn.Ordinal] is Guid)
                        {
                            Guid guid = (Guid)row[dataColumn.Ordinal];
                            // The user entity is fetched once per row, with no reuse between rows
                            // that share the same GUID.
                            IBOUser user = base.Proxy.EntityManager.GetEntity<IBOUser>(guid);
                            if (user != null)
                            {
                                row[userEmailColumn.Ordinal] = user.EmailAddress;
                                row[userNameColumn.Ordinal] = user.Name;
                            }
                        }
                    }
                    break;
                // Unlike the UserGuid case, the row loop here is guarded by a row count, but the
                // ActivityTypeName column is still inserted for an empty table.
                case "ActivityType":
                    DataColumn activityNameColumn = InsertColumn(dataTable, "ActivityTypeName", typeof(String));
                    if (dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // Each cell is cast straight to ActivityType, so it must hold that
                            // enum value. When the value has no enumeration attribute, the name
                            // cell stays empty.
                            EnumerationAttribute enumAttrib = ((ActivityType)row[dataColumn.Ordinal]).GetEnumerationAttribute();
                            if (enumAttrib != null)
                            {
                                row[activityNameColumn.Ordinal] = TLanguage.GetString(enumAttrib.ResourceId);
                            }
                        }
                    }
                    break;
                case "Description":
                    DataColumn requestFieldColumn = InsertColumn(dataTable, "RequestField", typeof(String));
                    if (dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // The cell is cast to string and deserialized. Only the first
                            // parameter's value is copied to RequestField, and a missing
                            // description or an empty parameter list yields an empty string.
                            DescriptionHelper description = DescriptionHelper.Deserialize((string)row[dataColumn.Ordinal]);
                            if (description != null && description.Parameters != null && description.Parameters.Count > 0)
                            {
                                row[requestFieldColumn.Ordinal] = description.Parameters[0].ParameterValue;
                            }
                            else
                            {
                                row[requestFieldColumn.Ordinal] = string.Empty;
                            }
                        }
                    }
                    break;
                default:
                    // The base result is not used here.
                    base.MergeAssociatedColumns(dataTable, dataColumn);
                    break;
            }
            // False is returned for every column, so none of the columns handled here is dropped.
            return false;
        }

        /// <summary>
        ///     Renames the column.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            // Only the table is checked; a null column would fail when its ColumnName is read.
            if (dataTable == null) throw new ArgumentNullException("dataTable");
            // Tables of any other type skip the mapping below and are renamed wholly by the base
            // class.
            ActivityTrailDataSet.ActivityReportDataTable activityReportDataTable = dataTable as ActivityTrailDataSet.ActivityReportDataTable;
            if (activityReportDataTable == null)
            {
                base.RenameColumn(dataTable, dataColumn);
                return;
            }
            // Each match renames the column in place and returns, so matched columns never reach
            // the base rename. For example, the initiator entity id column becomes UserGuid, which
            // MergeAssociatedColumns then resolves to a user name and email.
            string columnName = dataColumn.ColumnName;
            if (columnName == activityReportDataTable.ActivityColumn.ColumnName)
            {
                dataColumn.ColumnName = "ActivityType";
                return;
            }
            if (columnName == activityReportDataTable.InitiatorEntityIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "UserGuid";
                return;
            }
            if (columnName == activityReportDataTable.ImpactedEntityIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "CardholderGuid";
                return;
            }
            if (columnName == activityReportDataTable.ImpactedEntityName2Column.ColumnName)
            {
                dataColumn.ColumnName = "CredentialName";
                return;
            }
            if (columnName == activityReportDataTable.TimestampUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "EventTimestamp";
                return;
            }
            // Activity-trail columns outside the five mapped ones, Description included, keep the
            // base naming.
            base.RenameColumn(dataTable, dataColumn);
        }
    }
}
