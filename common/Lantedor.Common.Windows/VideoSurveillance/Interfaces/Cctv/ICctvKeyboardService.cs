// Written from its implementation and callers in 054 (CctvKeyboardService; the CCTV keyboard options page lists the
// protocols and connects or disconnects the keyboard through it).
using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
    /// <summary>The workstation's CCTV keyboard: its protocols, and connecting it (which takes a licence seat). A workspace
    /// service: the video module creates and registers it (ModuleBase.Load), as its callers find it there.</summary>
    public interface ICctvKeyboardService : Lantedor.Workspace.Services.IService
    {
        bool IsConnected { get; }

        IList<IKeyboardProtocol> KeyboardProtocols { get; }

        string LastCmdReceived { get; set; }

        void ConnectKeyboard(Guid keyboardProtocolGuid);

        void DisconnectKeyboard();

        bool SendDataToProtocol(string dataInHexa);

        /// <summary>Takes what the tile of a monitor shows (a workstation's current tile context) as the keyboard's context.</summary>
        void UpdateTileContext(Guid applicationGuid, int monitorId, int tileId, int contentId, Lantedor.Synergis.Common.Enumerations.EntityType contentEntityType, int numberOfTiles, Lantedor.Sentinel.Common.Config.Enumerations.VideoMode videoMode);
    }
}
