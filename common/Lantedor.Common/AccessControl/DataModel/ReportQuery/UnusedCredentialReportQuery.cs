using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the credentials not used over a time range.
namespace Lantedor.AccessControl.DataModel.ReportQuery
{
    public class UnusedCredentialReportQuery : ReportQueryBase
    {
        public UnusedCredentialReportQuery(bool excludeProcessed)
            : base(ReportQueryType.UnusedCredentials, false)
        {
            ExcludeProcessed = excludeProcessed;
        }

        /// <summary>True to leave out what was already processed.</summary>
        public bool ExcludeProcessed { get; private set; }
    }
}
