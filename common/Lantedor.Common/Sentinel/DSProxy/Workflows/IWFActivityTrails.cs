// Written from its callers (040's credential request history report).
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common;

namespace Lantedor.Sentinel.DSProxy.Workflows
{
    /// <summary>Queries the activity trails (who requested and printed credentials); the answer comes with the cookie.</summary>
    public interface IWFActivityTrails
    {
        int BeginActivityTrailsQuery(CardRequestReportQuery query);

        event VoidDelegate<int, bool, ActivityTrailDataSet.ActivityReportDataTable, SystemError> EventActivityTrailsQueryCompleted;
    }
}
