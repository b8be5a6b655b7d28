using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace NordaDex
{
    /// <summary>
    /// The COM-visible entry point through which the host finds this driver and its discovery.
    /// The part holds no Info class: its COM GUID and driver id are ours (made up, not the vendor's).
    /// </summary>
    [ComVisible(true)]
    [Guid("6f0b7d52-3c1e-4a8f-9d27-5b4e1c0a7e31")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class NordaDexUnitDriverInfo : AbstractUnitDriverInfo
    {
        public NordaDexUnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{A3D5F0C2-8B64-4E1D-9F3A-27C6B1E4D805}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            driverGuid = typeof(NordaDexComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            discoveryGuid = typeof(NormetorDiscoveryComAdapter).GUID.ToString("B");
        }
    }
}
