using System;

namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>The ways an intrusion unit's model can be reached.</summary>
    [Flags]
    public enum CommunicationCapabilities
    {
        None = 0,
        Ip = 1,
        Serial = 2,
    }
}
