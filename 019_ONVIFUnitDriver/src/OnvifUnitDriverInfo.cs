/*
 * Exposes a COM-visible description of the ONVIF unit driver. It sets a fixed driver identifier
 * when built, passes name, version and path requests to the base class, and reports the COM class
 * GUIDs of the driver and discovery adapters.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ONVIFUnitDriver.Discovery;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace ONVIFUnitDriver
{
    [ComVisible(true)]
    [Guid("0cf1625c-191d-4ffe-afb8-44e8d25bf1b9")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class OnvifUnitDriverInfo : AbstractUnitDriverInfo
    {
        public OnvifUnitDriverInfo()
        {
            // The inherited field gets this driver's fixed identifier once, at construction.
            m_driverIdGuid = new Guid("{4996BBE6-07F5-4537-86CD-6A8473540BD6}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The "B" format yields braces around the hyphenated digits, like the constructor's
            // literal.
            driverGuid = typeof(OnvifUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            // Uses the same braced format as the driver GUID, but for the discovery adapter type.
            discoveryGuid = typeof(OnvifDiscoveryComAdapter).GUID.ToString("B");
        }
    }
}
