// Written from its callers in 040 (the credential request history report): the activity trail report data set,
// a typed DataSet whose activity table holds the columns the report renames and reads.
using System;
using System.Data;

namespace Lantedor.Sentinel.Common.DataSet
{
    public class ActivityTrailDataSet : System.Data.DataSet
    {
        public ActivityTrailDataSet()
        {
            DataSetName = "ActivityTrailDataSet";
            Tables.Add(ActivityReport = new ActivityReportDataTable());
        }

        public ActivityReportDataTable ActivityReport { get; private set; }

        /// <summary>One activity a row: what was done, by whom, to which entities and when.</summary>
        public class ActivityReportDataTable : DataTable
        {
            public ActivityReportDataTable()
            {
                TableName = "ActivityReport";
                ActivityColumn = Columns.Add("Activity", typeof(int));
                InitiatorEntityIdColumn = Columns.Add("InitiatorEntityId", typeof(Guid));
                ImpactedEntityIdColumn = Columns.Add("ImpactedEntityId", typeof(Guid));
                ImpactedEntityName2Column = Columns.Add("ImpactedEntityName2", typeof(string));
                TimestampUtcColumn = Columns.Add("TimestampUtc", typeof(DateTime));
            }

            public DataColumn ActivityColumn { get; private set; }
            public DataColumn InitiatorEntityIdColumn { get; private set; }
            public DataColumn ImpactedEntityIdColumn { get; private set; }
            public DataColumn ImpactedEntityName2Column { get; private set; }
            public DataColumn TimestampUtcColumn { get; private set; }
        }
    }
}
