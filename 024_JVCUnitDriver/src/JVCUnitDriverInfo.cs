/*
 * Describes the JVC driver to a COM host. It sets a fixed driver-id GUID in the constructor and
 * reports the name, version and path through the base helper. The driver GUID it reports is the
 * GUID of the JVCUnitDriverComAdapter type, and it reports no discovery GUID.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;


namespace JVCUnitDriver
{
    [ComVisible(true)]
    [Guid("de52e49f-9b4a-4ef3-8231-a8ce50a0814b")]
    [ClassInterface(ClassInterfaceType.None)]
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = true)]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverInfo))]
    public class CJVCUnitDriverInfo : AbstractUnitDriverInfo
    {
        public CJVCUnitDriverInfo()
        {
            m_driverIdGuid = new System.Guid("{77F583E7-8A48-493b-A4B8-FEE6B8D66BE9}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out String driverGuid)
        {
            // Format "B" yields the hyphenated 32 hex digits enclosed in braces.
            driverGuid = typeof(JVCUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out String discoveryGuid)
        {
            // This driver always reports null here.
            discoveryGuid = null;
        }
    }
}
