/*
 * COM-visible object that describes the driver to a host. It gives a fixed driver id, the name,
 * version and path from the base class, and the class Guid of OfflineUnitDriverComAdapter. It
 * returns no discovery Guid.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace OfflineUnitDriver
{
    [ComVisible(true),
    Guid("24478301-db77-4cce-a465-c17c30b22aa3"),
    ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(IUnitDriverInfo)),
    System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class OfflineUnitDriverInfo : AbstractUnitDriverInfo
    {
        public OfflineUnitDriverInfo()
        {
            // Fixed identifier for this driver. It is separate from the adapter class Guid that
            // GetDriverGuid returns.
            m_driverIdGuid = new Guid("{D52C61F2-D63E-4DA7-849E-7B4DF38A4C7C}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            driverGuid = typeof(OfflineUnitDriverComAdapter).GUID.ToString("B"); // "B" format to add the brackets
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            driverGuid = null;
        }
    }
}
