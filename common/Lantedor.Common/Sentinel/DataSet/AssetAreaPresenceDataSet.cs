/*
 * Builds the asset presence data set: one Assets table whose columns are named by the constants
 * declared here, so rows can be read by those names.
 */
using System;
using System.Data;

// Written from its callers (040's asset inventory report): the asset presence report's answer and its columns.
namespace Lantedor.Sentinel.Common.DataSet
{
    public class AssetAreaPresenceDataSet : System.Data.DataSet
    {
        /// <summary>
        /// Column names; the table below adds its columns under these names, so a row's values can
        /// be read with the same constants.
        /// </summary>
        public const string AssetGuid = "AssetGuid";
        public const string AssetName = "AssetName";
        public const string AccessPointGroupGuid = "AccessPointGroupGuid";
        public const string AccessPointGroupName = "AccessPointGroupName";
        public const string EventTimestamp = "EventTimestamp";
        public const string SourceEntityGuid = "SourceEntityGuid";

        public AssetAreaPresenceDataSet()
        {
            DataSetName = "AssetAreaPresenceDataSet";
            // The table joins Tables at construction, so Assets and Tables["Assets"] are the same
            // object.
            Tables.Add(Assets = new AssetsDataTable());
        }

        public AssetsDataTable Assets { get; private set; }

        /// <summary>The assets and the area each was last seen in.</summary>
        public class AssetsDataTable : DataTable
        {
            public AssetsDataTable()
            {
                TableName = "Assets";
                // Only the asset id column is kept as a property; the other three are reached
                // through Columns by their name constants.
                AssetGuidColumn = Columns.Add(AssetGuid, typeof(Guid));
                Columns.Add(AccessPointGroupGuid, typeof(Guid));
                Columns.Add(SourceEntityGuid, typeof(Guid));
                Columns.Add(EventTimestamp, typeof(DateTime));
            }

            public DataColumn AssetGuidColumn { get; private set; }
        }
    }
}
