using System;

namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>How the client reaches an intrusion unit: over IP or a serial port.</summary>
    public enum CommunicationType
    {
        Ip,
        Serial,
    }
}
