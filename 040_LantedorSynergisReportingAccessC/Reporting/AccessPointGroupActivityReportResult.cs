// Written from its callers: the results of 040's door, elevator and area activity reports.
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The result of an access point group activity report.</summary>
    public abstract class AccessPointGroupActivityReportResult : ActivityReportResultBase
    {
        // The columns the door and elevator reports rename and add: the access point of an event, its group, its side
        // and its type.
        public static class AccessPointDataSet
        {
            public const string NameOfColumn = "AccessPointName";
            public static readonly System.Data.DataColumn GuidColumn = new System.Data.DataColumn("AccessPointGuid", typeof(System.Guid));
        }

        public static class AccessPointGroupDataSet
        {
            public static readonly System.Data.DataColumn GuidColumn = new System.Data.DataColumn("AccessPointGroupGuid", typeof(System.Guid));
        }

        public static class AccessPointSideDataSet
        {
            public const string NameOfColumn = "AccessPointSide";
        }

        public static class AccessPointTypeDataSet
        {
            public const string NameOfColumn = "AccessPointType";
        }
    }
}
