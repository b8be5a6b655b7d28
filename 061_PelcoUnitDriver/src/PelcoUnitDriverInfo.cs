/*
 * Describes the driver to COM callers: a fixed driver-ID GUID, the COM GUIDs of the discovery and
 * driver adapters, and a name, version and path supplied by the base class.
 */
namespace PelcoUnitDriver
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using UnitDriverBase;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverInfo))]
    [Guid("04FA0B5B-5370-450B-A940-417FBA065A00")]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class PelcoUnitDriverInfo : AbstractUnitDriverInfo
    {
        public PelcoUnitDriverInfo()
        {
            // This driver ID is separate from both adapter GUIDs returned below.
            m_driverIdGuid = new Guid("3C5A2F6D-60CE-4CD1-A604-3082691779EA");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            // Type.GUID returns the value of the adapter's Guid attribute, and format "B" puts it
            // in braces, for example {1EE9DB40-A946-433B-909D-4BBC8D1B240B}.
            discoveryGuid = typeof(PelcoDiscoveryComAdapter).GUID.ToString("B");
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            driverGuid = typeof(PelcoUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }
    }
}
