/*
 * Supplies driver metadata to COM callers. It provides a fixed driver id GUID set in the
 * constructor, plus name, version and path from the base class. The driver GUID is taken from
 * JalroToComAdapter's COM class GUID, and the discovery GUID is null.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriversInterfaces;
using UnitDriverBase;

namespace JalroTo
{
    [ComVisible(true), Guid("f2a1268f-c983-4861-8e8f-17d550109781"),
        ClassInterface(ClassInterfaceType.None),
        ComDefaultInterface(typeof (IUnitDriverInfo)),
        Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CJalroToInfo : AbstractUnitDriverInfo
    {
        public CJalroToInfo()
        {
            m_driverIdGuid = new System.Guid("{A8801960-3817-465c-9948-FBD77CE18459}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            base.InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // Reads the adapter type's GuidAttribute, so the reported driver GUID always equals
            // the COM class GUID.
            driverGuid = typeof(JalroToComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            //There is currently no discovery unit for Siqura-like product
            discoveryGuid = null;
        }
    }
}
