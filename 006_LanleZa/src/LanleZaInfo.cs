/*
 * Provides the driver's COM-visible identity: a fixed driver id GUID, no discovery GUID, the
 * adapter's COM class GUID as the driver GUID, and name, version and path taken from the base
 * class.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;

namespace LanleZa
{
    [ComVisible(true),
     Guid("FF330CEA-0451-4220-A38B-31682e9e22f2"),
     ClassInterface(ClassInterfaceType.None),
     ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverInfo)),
     System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
     public class LanleZaInfo : AbstractUnitDriverInfo
    {
        public LanleZaInfo()
        {
            // A fixed id, distinct from the COM class GUIDs declared on this type and on the
            // adapter.
            m_driverIdGuid = new Guid("{D14B9FF5-B2F2-4750-90C2-B4E3EA21271D}");
        }

        public override void GetDriverDiscoveryGuid(out String driverGuid)
        {
            // Null is returned on every call, so no discovery GUID is reported.
            driverGuid = null;
        }

        public override void GetDriverGuid(out String driverGuid)
        {
            // The driver GUID is the COM class GUID of LanleZaComAdapter in braced "B" format, so
            // it matches the registered COM adapter.
            driverGuid = typeof(LanleZaComAdapter).GUID.ToString("B");
        }

        public override void GetDriverInfo(out String driverName, out String version, out String path)
        {
            base.InternalGetDriverInfo(out driverName, out version, out path);
        }
    }
}
