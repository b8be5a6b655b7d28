// Namespace DahuaUnitDriver.Discovery is not in the first commit. Its only callers
// (DahuaUnitDriverInfo.GetDriverDiscoveryGuid) use the two adapters' COM class GUIDs, so only the
// types and their GUIDs are declared here (GUIDs chosen for this build); the discovery itself
// (in the vendor NetSDK, whose search entry points 013 does not import) is not written from them.
using System.Runtime.InteropServices;

namespace DahuaUnitDriver.Discovery
{
    [ComVisible(true)]
    [Guid("5b0a1d3e-7c62-4f0e-9d1a-0d5a1e013001")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DahuaDiscoveryComAdapter
    {
    }

    [ComVisible(true)]
    [Guid("5b0a1d3e-7c62-4f0e-9d1a-0d5a1e013002")]
    [ClassInterface(ClassInterfaceType.None)]
    public class IntelbrasDiscoveryComAdapter
    {
    }
}
