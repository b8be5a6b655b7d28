/*
 * For asset event results, each merged GUID column that identifies an asset or an access point
 * group gets a companion text column holding that entity's name, resolved row by row through
 * Proxy.EntityManager. Three GUID columns are handled this way, and every call then hands the same
 * table and column to the base merge, whose return value becomes this method's result.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Directory.Proxy;
    using Lantedor.Platform.DataModel;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Synergis.Reporting;
    using System;
    using System.Data;
    using IBOEntity = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity;

    /// <summary>
    /// This class defines an Asset Activity Report result.
    /// </summary>
    public class AssetActivityReportResult : ActivityReportResultBase
    {
        /// <summary>
        /// Merges the associated columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns><c>true</c> if the association is done, otherwise <c>false</c>.</returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The column's name selects the case and its ordinal reads every row, so a null column
            // is rejected before anything is inserted.
            if (dataColumn == null)
            {
                throw new ArgumentNullException("dataColumn");
            }

            string columnName = dataColumn.ColumnName;

            // Any column other than the three GUID columns below adds nothing here and goes
            // straight to the base merge.
            switch (columnName)
            {
                case AssetEventDataSet.AssetGuid:
                    // The returned column's ordinal indexes each row, so each name lands in the
                    // same row as the GUID it was resolved from.
                    DataColumn assetName = InsertColumn(dataTable, AssetEventDataSet.AssetName, typeof(string));
                    foreach (DataRow row in dataTable.Rows)
                    {
                        object value = row[dataColumn.Ordinal];
                        // Cells that do not hold a boxed Guid, such as DBNull for a missing value,
                        // are skipped and their name cell stays unset.
                        if (value is Guid)
                        {
                            Guid guid = (Guid)value;
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                            // When the entity manager yields no entity for the GUID, the name cell
                            // is left blank instead of failing the row.
                            if (entity != null)
                            {
                                row[assetName.Ordinal] = entity.Name;
                            }
                        }
                    }
                    break;
                // This is the same lookup as for assets, filling AccessPointGroupName from the
                // values in AccessPointGroupGuid.
                case AssetEventDataSet.AccessPointGroupGuid:
                    {
                        DataColumn name = InsertColumn(dataTable, AssetEventDataSet.AccessPointGroupName, typeof(string));
                        foreach (DataRow row in dataTable.Rows)
                        {
                            object value = row[dataColumn.Ordinal];
                            if (value is Guid)
                            {
                                Guid guid = (Guid)value;
                                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                                if (entity != null)
                                {
                                    row[name.Ordinal] = entity.Name;
                                }
                            }
                        }

                        break;
                    }
                // AccessPointGroupGuidFrom gets its own name column, AccessPointGroupNameFrom, so
                // each of the two group GUIDs keeps a separate name.
                case AssetEventDataSet.AccessPointGroupGuidFrom:
                    {
                        DataColumn name = InsertColumn(dataTable, AssetEventDataSet.AccessPointGroupNameFrom, typeof(string));
                        foreach (DataRow row in dataTable.Rows)
                        {
                            object value = row[dataColumn.Ordinal];
                            if (value is Guid)
                            {
                                Guid guid = (Guid)value;
                                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                                if (entity != null)
                                {
                                    row[name.Ordinal] = entity.Name;
                                }
                            }
                        }

                        break;
                    }
            }
            // This runs after any name column has been inserted and filled, so the base merge sees
            // the table with that column added.
            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }
    }
}
