using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the events of assets over a time range.
namespace Lantedor.Sentinel.Common.DataSet.Asset
{
    public class AssetEventQuery : ReportQueryBase
    {
        public AssetEventQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.AssetActivity, convertUsingDeviceTimeZone)
        {
        }
    }
}
