using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the assets last seen in areas.
namespace Lantedor.Sentinel.Common.DataSet.Asset
{
    public class AssetAreaPresenceQuery : ReportQueryBase
    {
        public AssetAreaPresenceQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.AssetAreaPresence, convertUsingDeviceTimeZone)
        {
        }
    }
}
