/*
 * Reports the Sunapi driver's identity to COM clients: a fixed driver id GUID, plus the COM type
 * GUIDs of the driver and discovery adapters in braced form.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace SunapiUnitDriver
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [ComVisible(true)]
    [Guid("ea00941c-c705-43bc-b075-f66d4500fabc")]
    [Obfuscation(Exclude=true, ApplyToMembers=true, StripAfterObfuscation=true)]
    public class SunapiUnitDriverInfo : AbstractUnitDriverInfo
    {
        public SunapiUnitDriverInfo(): base()
        {
            m_driverIdGuid = new Guid("{945B0752-5471-46F0-9B75-6ED519898D51}");
        }
        
        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // Format "B" wraps the GUID in braces and takes the value from the adapter type's COM
            // GUID.
            driverGuid = typeof(SunapiUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            // For the discovery adapter this returns "{d9a4aed9-2d6a-4e17-8cc9-9a0047480215}", the
            // value of its Guid attribute.
            driverGuid = typeof(SunapiUnitDriverDiscoveryComAdapter).GUID.ToString("B");
        }
    }
}
