using System;
using System.Data;

// Written from its callers (040's asset inventory report): the columns of the asset presence report, and its table.
namespace Lantedor.Sentinel.Common.DataSet
{
    public static class AssetAreaPresenceDataSet
    {
        public const string AssetGuid = "AssetGuid";
        public const string AssetName = "AssetName";
        public const string AccessPointGroupGuid = "AccessPointGroupGuid";
        public const string AccessPointGroupName = "AccessPointGroupName";
        public const string EventTimestamp = "EventTimestamp";
        public const string SourceEntityGuid = "SourceEntityGuid";

        /// <summary>The assets and the area each was last seen in.</summary>
        public class AssetsDataTable : DataTable
        {
            public AssetsDataTable()
            {
                TableName = "Assets";
                Columns.Add(AssetGuid, typeof(Guid));
                Columns.Add(AccessPointGroupGuid, typeof(Guid));
                Columns.Add(SourceEntityGuid, typeof(Guid));
                Columns.Add(EventTimestamp, typeof(DateTime));
            }
        }
    }
}
