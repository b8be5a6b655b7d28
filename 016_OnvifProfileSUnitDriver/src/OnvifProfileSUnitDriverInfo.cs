/*
 * Reports identity information for the ONVIF Profile S driver over COM: a fixed driver id GUID set
 * at construction, plus name, version and path taken from the base class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;

namespace OnvifProfileSUnitDriver {
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true),
    ComVisible(true),
    Guid("40ed529c-d53c-4c68-ad4d-53c306648834"),
    ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverInfo))]
    public class OnvifProfileSUnitDriverInfo : AbstractUnitDriverInfo {
        public OnvifProfileSUnitDriverInfo() {
            m_driverIdGuid = new Guid(0x542B93F5, 0xE149, 0x4CA2, 0xBD, 0x7D, 0xF5, 0xDA, 0xB3, 0xEB, 0x0E, 0x92);
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path) {
            base.InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid) {
            // The "B" format gives the braced, hyphenated form of the Guid attribute on the COM
            // adapter class.
            driverGuid = typeof(OnvifProfileSUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid) {
            // No discovery GUID is reported; callers receive null.
            discoveryGuid = null;
        }
    }
}
