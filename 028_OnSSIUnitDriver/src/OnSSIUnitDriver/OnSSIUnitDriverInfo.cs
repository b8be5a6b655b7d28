/*
 * Describes the OnSSI driver to a COM host: it sets the driver's ID GUID, reports name, version
 * and path through the base helper, and gives the COM GUID of OnSSIUnitDriverComAdapter as the
 * driver GUID.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace OnSSIUnitDriver
{
    [ComVisible(true)]
    [Guid("dfbd302e-a162-48d3-bb91-d39151e4f43f")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class OnSSIUnitDriverInfo : AbstractUnitDriverInfo
    {
        public OnSSIUnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{39D31F42-79F5-4AC3-A711-31D24A25D492}");              
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out String driverGuid)
        {
            // Format B writes the GUID in braces, as {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            driverGuid = typeof(OnSSIUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            // The part holds no discovery; null tells the host there is none (no Discovery.OnSSIDiscoveryComAdapter exists).
            driverGuid = null;
        }
    }
}
