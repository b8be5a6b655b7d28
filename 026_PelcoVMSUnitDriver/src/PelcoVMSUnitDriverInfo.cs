/*
 * Describes this driver to COM callers. The constructor fixes the driver id, and name, version and
 * path come from the base class. The driver and discovery identifiers are read from the Guid
 * attributes of the two adapter types, so changing either attribute changes what is reported here.
 */
namespace PelcoVMSUnitDriver
{
    using System.Reflection;
    using System.Runtime.InteropServices;
    using UnitDriverBase;
    using UnitDriverCommon;
    using UnitDriversInterfaces;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
#pragma warning disable 618
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
#pragma warning restore 618
    [Guid("4b86c8b9-419c-40da-993f-67cf95e505cd")]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class PelcoVMSUnitDriverInfo : AbstractUnitDriverInfo
    {
        /// <summary>
        /// Initializes a new instance of the DriverInfo class
        /// </summary>
        public PelcoVMSUnitDriverInfo()
        {
            // The field is inherited, and the value is a constant, so every instance reports the
            // same id.
            this.m_driverIdGuid = new System.Guid("{369c6782-294f-4fc6-9401-3aef702318b7}");
        }

        public override void GetDriverInfo(out System.String driverName, out System.String version, out System.String path)
        {
            base.InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out System.String driverGuid)
        {
            // The "B" format writes hyphenated hex digits inside braces, the same shape as the
            // literal in the constructor.
            driverGuid = typeof(PelcoVMSUnitDriverComAdapter).GUID.ToString("B");
        }

        /// <summary>
        /// Gets a GUID that identifies the discovery component of this driver
        /// </summary>
        /// <param name="driverGuid"></param>
        public override void GetDriverDiscoveryGuid(out System.String driverGuid)
        {
            driverGuid = typeof(PelcoVMSUnitDriver.Discovery.PelcoVMSDiscoveryComAdapter).GUID.ToString("B");

        }
    }
}
