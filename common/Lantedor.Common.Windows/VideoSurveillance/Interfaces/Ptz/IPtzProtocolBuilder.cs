// Written from its callers in 054: a builder of an analog PTZ protocol, which the PTZ protocol service loads from the
// protocols' assembly (not in the checkout). It gives the dialog of the commands specific to a protocol and model;
// the hardware page lists the analog PTZ protocols of the protocol library and reads one's capabilities.
using System.Collections.Generic;
using Lantedor.VideoSurveillance.Interfaces.ManagementProxy;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    public interface IPtzProtocolBuilder
    {
        /// <summary>The dialog of the specific commands of the protocol (its legacy id) for the model (the capabilities' product code); null when it has none.</summary>
        IPtzSpecificDialog GetSpecificDlg(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, int legacyProtocolId, int capabilityProductCode);

        /// <summary>The protocols the builder drives.</summary>
        List<SupportedProtocol> GetSupportedPtzProtocols();

        /// <summary>The PTZ capabilities XML of the protocol with this legacy id.</summary>
        string GetPtzCapabilities(int legacyProtocolId);
    }
}
