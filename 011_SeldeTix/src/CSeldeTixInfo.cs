/*
 * Describes the driver to COM clients. The constructor sets the driver-id GUID, the driver GUID is
 * reported as SeldeTixComAdapter's COM GUID, and no discovery GUID is given.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace SeldeTix
{
    [ComVisible(true)]
    [Guid("C80F476C-EAE3-4965-9BD9-D7A4DD6D5F6C")]
    [ClassInterface(ClassInterfaceType.None)]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    public class CSeldeTixInfo : AbstractUnitDriverInfo
    {
        public CSeldeTixInfo() : base()
        {
            m_driverIdGuid = new System.Guid("{AEE80A51-7CDD-41BF-96B2-DAAAC63D6D28}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The "B" format gives the hyphenated GUID inside braces.
            driverGuid = typeof(SeldeTixComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            // Callers receive null here, not a GUID string.
            discoveryGuid = null;
        }
    }
}
