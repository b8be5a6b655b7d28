/*
 * Reports the Dahua driver's identity to COM callers: its name, version and path, the COM class
 * guid of the driver adapter, and the discovery adapter guid, which depends on the manufacturer
 * when one is given.
 */
namespace DahuaUnitDriver
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using global::DahuaUnitDriver.Discovery;

    using UnitDriverBase;
    using UnitDriversInterfaces;

    [ComVisible(true)]
    [Guid("a8658fc0-5c52-42c9-9d3a-f7154938a567")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    [SuppressMessage("Microsoft.Reliability", "CA2002:DoNotLockOnObjectsWithWeakIdentity"), SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
    public class DahuaUnitDriverInfo : AbstractUnitDriverInfo
    {
        public DahuaUnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{66F43FA8-EA78-486A-A751-91A759B2D4DD}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // Format "B" gives the guid inside braces, so callers receive the adapter's COM class
            // guid in that form.
            driverGuid = typeof(DahuaUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            discoveryGuid = typeof(DahuaDiscoveryComAdapter).GUID.ToString("B");
        }

        /// <summary>
        /// Only Intelbras selects IntelbrasDiscoveryComAdapter; every other parsed manufacturer
        /// falls back to the default Dahua discovery guid.
        /// </summary>
        public override void GetDriverDiscoveryGuid(out string discoveryGuid, string manufacturer)
        {
            DahuaManufacturer manufacturerEnum;
            // The parse is case-sensitive and its bool result is ignored; on failure
            // manufacturerEnum holds the enum's zero value, so the comparison below then depends
            // on which member has that value.
            Enum.TryParse(manufacturer, out manufacturerEnum);

            if (manufacturerEnum == DahuaManufacturer.Intelbras)
            {
                discoveryGuid = typeof(IntelbrasDiscoveryComAdapter).GUID.ToString("B");
            }
            else
            {
                GetDriverDiscoveryGuid(out discoveryGuid);
            }
        }
    }
}
