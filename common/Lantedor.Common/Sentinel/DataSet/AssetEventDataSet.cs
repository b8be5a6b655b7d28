// Written from its callers (040's asset activity report): the columns of the asset event report.
namespace Lantedor.Sentinel.Common.DataSet
{
    public static class AssetEventDataSet
    {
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
    }
}
