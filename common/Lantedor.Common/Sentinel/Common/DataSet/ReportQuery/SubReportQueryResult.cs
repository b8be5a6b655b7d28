using System;
using Lantedor.Sentinel.Common.Config.Enumerations;

// Written from its callers (040's reports pass them on in their errors): how one role answered a report query.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class SubReportQueryResult
    {
        public Guid Source { get; set; }

        public bool Successful { get; set; }

        public ReportError Error { get; set; }
    }
}
