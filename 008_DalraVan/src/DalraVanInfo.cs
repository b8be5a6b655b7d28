/*
 * A COM-visible info object for the driver. Its constructor sets the driver id GUID, and driver
 * name, version and path come from the base helper. The reported driver GUID is the COM adapter
 * type's GUID, and no discovery GUID is given.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace DalraVan
{
    [ComVisible(true)]
    [Guid("c714ca6a-ecba-4522-9a4f-4a5bccc40462")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class DalraVanInfo : AbstractUnitDriverInfo
    {
        public DalraVanInfo()
        {
            m_driverIdGuid = new System.Guid("{F356CAC3-55AB-4F7B-B589-ED6084A9225A}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The "B" format gives the GUID in braces, for example
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            driverGuid = typeof(DalraVanComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            driverGuid = null;
        }
    }
}
