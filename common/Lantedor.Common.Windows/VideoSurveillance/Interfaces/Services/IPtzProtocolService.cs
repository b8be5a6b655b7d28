// Written from its implementation and callers in 054 (PtzProtocolService; the PTZ specific-command dialog and the
// hardware tab list the analog PTZ protocols and their commands through it).
using System.Collections.Generic;
using Lantedor.VideoSurveillance.Interfaces.Ptz;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>The PTZ protocols the client knows: the protocol builders, and the commands a legacy analog protocol supports.</summary>
    public interface IPtzProtocolService : Lantedor.Workspace.Services.IService
    {
        IList<IPtzProtocolBuilder> GetBuilders();

        /// <summary>The commands the legacy protocol supports, as its library lists them (empty when unknown).</summary>
        string GetSupportedCommandsEx(int legacyId);
    }
}
