/*
 * For asset area presence results, the code adjusts column renaming and fills name columns from
 * GUID columns. RenameColumn rejects a null table and hands every column to the base renaming,
 * taking a separate path for asset presence tables and for their AssetGuid column.
 * MergeAssociatedColumns adds AssetName beside AssetGuid and AccessPointGroupName beside
 * AccessPointGroupGuid, looking each name up through Proxy.EntityManager. It then returns whatever
 * the base merge returns.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Directory.Proxy;
    using Lantedor.Platform.DataModel;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Reporting.AccessControl;
    using System;
    using System.Data;
    using System.Windows;
    using IBOEntity = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity;

    /// <summary>
    /// This class defines an Asset Inventory Report result.
    /// </summary>
    public class AssetInventoryReportResult : ProxyReportResult
    {
        /// <summary>
        /// Gets the name of the last access field.
        /// </summary>
        /// <value>The name of the last access field.</value>
        public const string LastAccessField = "LastAccess";

        /// <summary>
        /// Renames the column.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            // The table is checked before the cast so that a null table raises an argument error
            // instead of reaching the base renaming.
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            // The as-cast yields null for any table that is not the typed AssetsDataTable, and
            // such tables go straight to the base renaming.
            AssetAreaPresenceDataSet.AssetsDataTable assetDataTable = dataTable as AssetAreaPresenceDataSet.AssetsDataTable;
            if (assetDataTable == null)
            {
                base.RenameColumn(dataTable, dataColumn);
                return;
            }

            // The column is matched by name against the typed table's AssetGuid column; on a match
            // the base renames it and the method returns at once.
            if (dataColumn.ColumnName == assetDataTable.AssetGuidColumn.ColumnName)
            {
                base.RenameColumn(dataTable, dataColumn);
                return;
            }

            // Every other column of an asset presence table is renamed by the base as well.
            base.RenameColumn(dataTable, dataColumn);
        }

        /// <summary>
        /// Merges the associated columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns><c>true</c> if the association is done, otherwise <c>false</c>.</returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The column's name picks the case below and its ordinal reads every row, so a null
            // column is rejected first.
            if (dataColumn == null)
            {
                throw new ArgumentNullException("dataColumn");
            }

            string columnName = dataColumn.ColumnName;

            // Columns other than the two GUID columns below add nothing here and fall through to
            // the base merge.
            switch (columnName)
            {
                case AssetAreaPresenceDataSet.AssetGuid:
                    // Names are written at the returned column's ordinal, so each asset name stays
                    // in the same row as its GUID.
                    DataColumn assetName = InsertColumn(dataTable, AssetAreaPresenceDataSet.AssetName, typeof(string));
                    foreach (DataRow row in dataTable.Rows)
                    {
                        object value = row[dataColumn.Ordinal];
                        // A cell holding DBNull or any non-Guid value fails this test and its
                        // AssetName cell stays unset.
                        if (value is Guid)
                        {
                            Guid guid = (Guid)value;
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                            // A GUID the entity manager cannot resolve yields null, which leaves
                            // the name blank rather than failing the merge.
                            if (entity != null)
                            {
                                row[assetName.Ordinal] = entity.Name;
                            }
                        }
                    }
                    break;
                // The same per-row lookup fills AccessPointGroupName from AccessPointGroupGuid.
                case AssetAreaPresenceDataSet.AccessPointGroupGuid:
                    {
                        DataColumn name = InsertColumn(dataTable, AssetAreaPresenceDataSet.AccessPointGroupName, typeof(string));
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
            // This runs after the name column has been added, so the base merge works on the
            // widened table, and its result is returned for every column.
            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }
    }
}
