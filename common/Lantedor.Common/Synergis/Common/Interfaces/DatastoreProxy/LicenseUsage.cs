// Written from its caller in 049 (License/OptionsLicensePagePresenter, which shows each licence item's usage
// against its maximum).
using Lantedor.Sentinel.Common.Interfaces.License;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOSystemConfiguration
    {
        /// <summary>How many of the licence item the system uses, as the Directory reports it; -1 when it reports none.</summary>
        int GetLicenseItemUsage(TLicenseInfo.LicenseItem item);

        /// <summary>The most of the licence item the licence allows; -1 for unlimited.</summary>
        int GetLicenseItemMaxUsage(TLicenseInfo.LicenseItem item);
    }
}
