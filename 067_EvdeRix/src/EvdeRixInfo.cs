/*
 * Describes the Dallabex driver to COM clients by supplying its name, version and path. It also
 * supplies the COM class ids of its driver and discovery adapters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;
using EvdeRix.Discovery;

namespace EvdeRix
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1e320e40-6129-4506-a841-d1d800274313")]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class EvdeRixInfo : AbstractUnitDriverInfo
    {
        public EvdeRixInfo()
        {
            // This id is set on each new instance and kept in the base class field.
            m_driverIdGuid = new Guid("{2C728EFA-9C1C-40D3-B6BC-10E285669EFC}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The GUID is read from the type's Guid attribute. The "B" format puts the hyphenated
            // 32-digit value inside braces.
            driverGuid = typeof (EvdeRixComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            // This returns the discovery adapter's declared class id in the same braced form as
            // the driver GUID.
            driverGuid = typeof (EvdeRixDiscoveryComAdapter).GUID.ToString("B");
        }
    }
}
