/*
 * Describes the Cisco driver to COM clients: its ID GUID, its name, version and path, the
 * adapter's COM class GUID, and a null discovery GUID.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriversInterfaces;
using UnitDriverBase;

namespace CiscoUnitDriver
{
    [Guid("20BF0CEB-A8A4-4374-A486-1EC0EA210BE5")]
    [ComVisible(true)]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    public class CiscoUnitDriverInfo : AbstractUnitDriverInfo
    {
        public CiscoUnitDriverInfo()
        {
            // This driver ID is distinct from both COM class GUIDs in this driver.
            m_driverIdGuid = new Guid("{A2A9088E-310D-47AC-83D6-1137417BD2E5}");
        }

        public override void GetDriverInfo(out String driverName, out String version, out String path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // Reads the Guid attribute of CiscoUnitDriverComAdapter. The "B" format gives a
            // lowercase string in braces, e.g. {33265bed-e181-40ca-beaf-1b032b3022f9}.
            driverGuid = typeof(CiscoUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            // Callers receive null here rather than a GUID string.
            discoveryGuid = null;
        }
    }
}
