/*
 * Adds access point columns to door activity results and supplies door custom field values. After
 * the base merge, the access point Guid column gets name, side and type columns filled per row,
 * and that case reports a successful merge. The custom field merge handles the access point group
 * Guid column with door custom fields and passes every other column to the base.
 */
using System;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using System.Data;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    #region DoorActivityReportResult

    /// <summary>
    /// Represents the result of a <see cref="DoorActivityReport"/>.
    /// </summary>
    public class DoorActivityReportResult : AccessPointGroupActivityReportResult
    {
        /// <summary>
        /// Merges the associated columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns></returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The base merge runs first, and its result is kept for columns that do not match
            // below.
            bool isMerged = base.MergeAssociatedColumns(dataTable, dataColumn);
            String columnName = dataColumn.ColumnName;
            if (columnName == AccessPointDataSet.GuidColumn.ColumnName)
            {
                DataColumn accessPointInfo = InsertColumn(dataTable, AccessPointDataSet.NameOfColumn, typeof(string));
                DataColumn accessPointSide = InsertColumn(dataTable, AccessPointSideDataSet.NameOfColumn, typeof(string));
                DataColumn accessPointTypeInfo = InsertColumn(dataTable, AccessPointTypeDataSet.NameOfColumn, typeof(string));
                foreach (DataRow row in dataTable.Rows)
                {
                    object dataTableValue = row[dataColumn.Ordinal];
                    if (dataTableValue is Guid)
                    {
                        Guid accessPointGuid = (Guid)dataTableValue;
                        var accessPoint = Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAccessPoint>(accessPointGuid);
                        if (accessPoint != null)
                        {
                            // Name and side are filled only for In or Out access points. Other
                            // sides leave those two cells empty.
                            if (accessPoint.AccessPointSide == AccessPointSide.In || accessPoint.AccessPointSide == AccessPointSide.Out)
                            {
                                row[accessPointInfo.Ordinal] = EventHelper.GetAccessPointInfo(Proxy, accessPointGuid);
                                row[accessPointSide.Ordinal] = accessPoint.AccessPointSide;
                            }
                            var accessPointType = GlobalTypes.GetAccessPointDefinition(accessPoint.AccessPointType);
                            // The type name is written for every access point that resolves,
                            // whatever its side, using the definition's resource id.
                            row[accessPointTypeInfo.Ordinal] = TLanguage.GetString(accessPointType.NameResourceID);
                        }
                    }
                }
                // The merge is reported as done for this column even when no row held a Guid.
                isMerged = true;
            }

            return isMerged;
        }

        protected override bool MergeCustomFieldsColumns(DataTable dataTable, DataColumn dcColumn)
        {
            // Only the access point group Guid column gets door custom fields. It is checked
            // against the table before insertion.
            if (dcColumn.ColumnName == DoorActivityReportResult.AccessPointGroupDataSet.GuidColumn.ColumnName)
            {
                #region Sanity Checks
                if (dataTable == null)
                {
                    throw new ArgumentNullException("dataTable");
                }

                if (!dataTable.Columns.Contains(dcColumn.ColumnName))
                {
                    throw new System.Exception("The column is not part of the data table");
                }
                #endregion
                // Values are inserted for EntityType.Door, matching the custom field filter on the
                // door report filter.
                return InsertCustomFieldsValues(dataTable, dcColumn, EntityType.Door);
            }
            else
            {
                return base.MergeCustomFieldsColumns(dataTable, dcColumn);
            }
        }
    }
    #endregion
}
