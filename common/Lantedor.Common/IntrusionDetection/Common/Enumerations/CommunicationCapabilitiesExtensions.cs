/*
 * Tests on CommunicationCapabilities flags: SupportsMultipleCommunicationTypes needs both Ip and
 * Serial set, while the two only-tests need an exact match, so Ip plus any other flag passes
 * neither only-test.
 */
using System;

namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>The rules on a unit model's communication capabilities.</summary>
    public static class CommunicationCapabilitiesExtensions
    {
        public static bool SupportsMultipleCommunicationTypes(this CommunicationCapabilities caps)
        {
            return caps.HasFlag(CommunicationCapabilities.Ip) && caps.HasFlag(CommunicationCapabilities.Serial);
        }

        public static bool SupportsOnlyIP(this CommunicationCapabilities caps)
        {
            return caps == CommunicationCapabilities.Ip;
        }

        public static bool SupportsOnlySerial(this CommunicationCapabilities caps)
        {
            return caps == CommunicationCapabilities.Serial;
        }
    }
}
