/*
 * COM-visible info class that reports the Basler driver's name, version and path. It gives the COM
 * adapter's type GUID as the driver guid and no discovery guid.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriversInterfaces;
using UnitDriverBase;

namespace BaslerUnitDriver
{
    [ComVisible(true)]
    [Guid("bbc567bd-9265-4626-bfa7-fad7922df634")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CBaslerUnitDriverInfo : AbstractUnitDriverInfo
    {
        public CBaslerUnitDriverInfo()
            : base()
        {
            // The driver id is fixed in the base class field and differs from the guid returned by
            // GetDriverGuid.
            m_driverIdGuid = new Guid("{AF5A5FE3-05CA-4032-B03F-639281216C09}");
        }
        
        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The "B" format gives the GUID in braces, read from BaslerUnitDriverComAdapter's
            // type.
            driverGuid = typeof(BaslerUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            // This driver returns no discovery guid.
            discoveryGuid = null;
        }
    }
}
