// Written from its callers in 054 (the PTZ widgets and the tile's PTZ commands): what a camera's PTZ can do, as
// the camera's capabilities XML (PTZCapabilitiesXml) holds it.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IPTZCapabilities
    {
        int NumberOfPresets { get; }
        int PresetBase { get; }
        int NumberOfPattern { get; }
        int PatternBase { get; }
        int NumberOfPresetTours { get; }
        int PresetTourBase { get; }
        int NumberOfAux { get; }
        int AuxBase { get; }
        bool PtzSpeedControlSupported { get; }

        bool IsSupportedCommand(PtzCommandType command);
    }
}
