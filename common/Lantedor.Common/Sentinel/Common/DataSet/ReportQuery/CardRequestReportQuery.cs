using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the credential requests and printings over a time range.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class CardRequestReportQuery : ReportQueryBase
    {
        public CardRequestReportQuery()
            : base(ReportQueryType.CardRequest, false)
        {
        }
    }
}
