using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the events of cardholders (and visitors) over a time range, or the
// access points they may pass.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class CardholderReportQuery : ReportQueryBase
    {
        public enum CardholderReportQueryType
        {
            CardholderAndVisitor,
            AccessiblePoints,
        }

        public CardholderReportQuery(CardholderReportQueryType queryType, bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.CardholderActivity, convertUsingDeviceTimeZone)
        {
            QueryType = queryType;
        }

        public CardholderReportQueryType QueryType { get; private set; }
    }
}
