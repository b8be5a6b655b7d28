using System;
using System.Data;

// Written from its callers (040's time and attendance report reads the TAReport table of an answer; the visitor
// activity report reads the event rows of its answer).
namespace Lantedor.Sentinel.Common.DataSet
{
    public class ReportDataSet : System.Data.DataSet
    {
        public ReportDataSet()
        {
            DataSetName = "ReportDataSet";
        }

        /// <summary>An event row of an event report's answer.</summary>
        public class SynergisEventsRow : DataRow
        {
            internal SynergisEventsRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }

        /// <summary>The time and attendance rows of the answer, or null when it has none.</summary>
        public DataTable TAReport
        {
            get { return Tables.Contains("TAReport") ? Tables["TAReport"] : null; }
        }
    }
}
