/*
 * Reports the driver's identity through COM: the constructor fixes the driver id GUID, the base
 * class helper supplies name, version and path, and the reported driver GUID is that of the COM
 * adapter class, not of this info class.
 */
using System;
using System.Runtime.InteropServices;

namespace SanyoUnitDriver
{
    [ComVisible(true)]
    [Guid("cd7f01f7-78ea-404a-a21a-a0e639852854")]
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverInfo))]
    [global::System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
    public class SanyoUnitDriverInfo : UnitDriverBase.AbstractUnitDriverInfo
    {
        public SanyoUnitDriverInfo()
            : base()
        {
            m_driverIdGuid = new Guid("{EF6D39BB-2452-4E85-A1AE-C2F2EB64A667}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The "B" format gives the lowercase 32-digit form in braces, read from the adapter's
            // Guid attribute.
            driverGuid = typeof(SanyoUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            discoveryGuid = null;
        }
    }
}
