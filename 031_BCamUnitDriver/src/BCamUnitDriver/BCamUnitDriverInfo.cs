/*
 * Reports the driver's identity through COM: its name, version and path, its driver Guid, and null
 * for a discovery Guid.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;

namespace BCamUnitDriver
{
      [Guid("186e18c4-748c-4db8-9325-6b097cdc4461")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverInfo))]
    [Obfuscation (Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
    public class BCamUnitDriverInfo : AbstractUnitDriverInfo
    {
        public BCamUnitDriverInfo()
        {
            // Sets the inherited identity Guid.
            m_driverIdGuid = new Guid("{9DDD35F4-2A1F-4046-8626-7C30BDA84A06}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            // Delegates to the base class helper.
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // Reads the GuidAttribute of the COM adapter type and formats it with braces, as in
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            driverGuid = typeof(BCamUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            driverGuid = null;
        }
    }
}
