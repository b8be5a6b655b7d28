// Written from its callers: the results of 040's reports, whose readable columns come from the merge methods the
// report libraries register (ReportInitializer.Load), and 039's management pages.
using System.Data;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>The result of a <see cref="ProxyReport"/>.</summary>
    public abstract class ProxyReportResult : ReportResultBase
    {
        /// <summary>Runs the merge method registered for the column's name, if any.</summary>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            return ReportMergingMethods.Merge(Proxy, Report, dataTable, dataColumn);
        }
    }
}
