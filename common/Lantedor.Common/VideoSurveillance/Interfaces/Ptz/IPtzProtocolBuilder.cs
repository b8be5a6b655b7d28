// Written from its callers in 054 (the hardware page lists the analog PTZ protocols of the protocol library and
// reads one's capabilities).
using System.Collections.Generic;
using Lantedor.VideoSurveillance.Interfaces.ManagementProxy;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    public interface IPtzProtocolBuilder
    {
        /// <summary>The protocols the builder drives.</summary>
        List<SupportedProtocol> GetSupportedPtzProtocols();

        /// <summary>The PTZ capabilities XML of the protocol with this legacy id.</summary>
        string GetPtzCapabilities(int legacyProtocolId);
    }
}
