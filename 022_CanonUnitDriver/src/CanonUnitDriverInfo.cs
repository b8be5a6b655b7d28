/*
 * Describes the Canon driver to COM callers. The driver-id GUID is fixed in the constructor, and
 * the discovery and driver GUIDs are read from the Guid attributes of the COM adapter classes, so
 * those attributes have to stay in step with these lookups.
 */
using System;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace CanonUnitDriver
{
    [ComVisible(true)]
    [Guid("5b710278-7571-4d0c-a3fd-ac5997fedaa5")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CanonUnitDriverInfo : AbstractUnitDriverInfo
    {
        public CanonUnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{B4424A64-8508-4753-B856-3B37D8B4E48E}");
        }

        public override void GetDriverDiscoveryGuid(out String discoveryGuid)
        {
            // Format "B" returns the GUID in braces with hyphens.
            discoveryGuid = typeof(CanonDiscoveryComAdapter).GUID.ToString("B");
        }

        public override void GetDriverGuid(out String driverGuid)
        {
            driverGuid = (typeof(CanonUnitDriverComAdapter)).GUID.ToString("B");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            // Name, version and path come entirely from the base class.
            base.InternalGetDriverInfo(out driverName, out version, out path);
        }
    }
}
