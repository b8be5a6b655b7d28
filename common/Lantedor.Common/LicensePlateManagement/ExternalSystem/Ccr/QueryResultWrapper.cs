// Written from its callers in 045 (the answer of the LPR role to a report query).
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.LicensePlateManagement.ExternalSystem.Ccr
{
    public class QueryResultWrapper
    {
        public System.Data.DataSet DataSet { get; set; }
        public ReportError ReportError { get; set; }
        /// <summary>The resource number of the error's text; 0: none.</summary>
        public int ErrorDetailId { get; set; }
        public Severity ErrorSeverity { get; set; }
    }
}
