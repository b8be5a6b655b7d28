/*
 * Describes the driver to COM clients. The constructor sets a fixed driver-id GUID, and name,
 * version and path come from the base helper. The driver GUID is read from the COM adapter class's
 * Guid attribute. No discovery GUID is supplied, because GetDriverDiscoveryGuid returns null.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

using UnitDriversInterfaces;
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    [
        ComVisible(true),
        Guid("1c9a049b-be51-40e7-a018-0e38470a6290"),
        ClassInterface(ClassInterfaceType.None),
        ComDefaultInterface(typeof(IUnitDriverInfo)),
        Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)
    ]
    public class CBoschDivar700UnitDriverInfo : AbstractUnitDriverInfo
    {
        public CBoschDivar700UnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{AE1945E7-6D0D-46F1-9B8F-18B304F54F50}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The "B" format gives the braced, hyphenated form of the adapter's class GUID.
            driverGuid = typeof(BoschDivar700UnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            driverGuid = null;
        }
    }
}
