// Written from its implementation and callers in 054 (CctvKeyboardService; the CCTV keyboard options page lists the
// protocols and connects or disconnects the keyboard through it).
using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
    /// <summary>The workstation's CCTV keyboard: its protocols, and connecting it (which takes a licence seat).</summary>
    public interface ICctvKeyboardService
    {
        bool IsConnected { get; }

        IList<IKeyboardProtocol> KeyboardProtocols { get; }

        string LastCmdReceived { get; set; }

        void ConnectKeyboard(Guid keyboardProtocolGuid);

        void DisconnectKeyboard();

        bool SendDataToProtocol(string dataInHexa);
    }
}
