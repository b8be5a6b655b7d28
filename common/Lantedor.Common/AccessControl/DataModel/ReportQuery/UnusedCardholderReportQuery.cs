using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the cardholders who used no credential over a time range.
namespace Lantedor.AccessControl.DataModel.ReportQuery
{
    public class UnusedCardholderReportQuery : ReportQueryBase
    {
        public UnusedCardholderReportQuery(bool excludeProcessed)
            : base(ReportQueryType.UnusedCardholders, false)
        {
            ExcludeProcessed = excludeProcessed;
        }

        /// <summary>True to leave out what was already processed.</summary>
        public bool ExcludeProcessed { get; private set; }
    }
}
