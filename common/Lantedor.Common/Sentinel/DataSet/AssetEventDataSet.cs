/*
 * Builds a DataSet named AssetEventDataSet with one untyped AssetEvents table and exposes column
 * names as public constants, so callers index rows by those strings instead of literals. The
 * constructor creates seven columns from the constants with the types shown. Rows are plain
 * DataRow objects, read through the constants.
 */
using System;
using System.Data;

// Written from its callers (040's asset activity report): the asset event report's answer and the names of its columns.
namespace Lantedor.Sentinel.Common.DataSet
{
    public class AssetEventDataSet : System.Data.DataSet
    {
        /// <summary>
        /// These are compile-time constants, so callers embed the strings; changing a value here
        /// means the callers must be rebuilt.
        /// </summary>
        public const string EventID = "EventID";
        public const string EventType = "EventType";
        public const string EventName = "EventName";
        public const string EventTimestamp = "EventTimestamp";
        public const string AssetGuid = "AssetGuid";
        public const string AssetName = "AssetName";
        public const string AccessPointGroupGuid = "AccessPointGroupGuid";
        public const string AccessPointGroupName = "AccessPointGroupName";
        public const string AccessPointGroupGuidFrom = "AccessPointGroupGuidFrom";
        public const string AccessPointGroupNameFrom = "AccessPointGroupNameFrom";
        public const string AccessPointGroupGuidTo = "AccessPointGroupGuidTo";

        public AssetEventDataSet()
        {
            DataSetName = "AssetEventDataSet";
            // The table is reachable both through AssetEvents and by name in Tables.
            AssetEvents = new DataTable("AssetEvents");
            AssetEvents.Columns.Add(EventID, typeof(int));
            AssetEvents.Columns.Add(EventType, typeof(int));
            AssetEvents.Columns.Add(EventTimestamp, typeof(DateTime));
            AssetEvents.Columns.Add(AssetGuid, typeof(Guid));
            AssetEvents.Columns.Add(AccessPointGroupGuid, typeof(Guid));
            AssetEvents.Columns.Add(AccessPointGroupGuidFrom, typeof(Guid));
            AssetEvents.Columns.Add(AccessPointGroupGuidTo, typeof(Guid));
            Tables.Add(AssetEvents);
        }

        public DataTable AssetEvents { get; private set; }
    }
}
