// Written from its callers in 054 (CctvKeyboardService connects a CCTV keyboard through one of these; the options
// page lists them, shows the chosen one's settings view and stores its settings as text under its identifier).
using System;
using Lantedor.Synergis.Common.Interfaces.Joystick;

namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
    /// <summary>The protocol of one model of CCTV keyboard: it turns the keyboard's data into workspace commands.</summary>
    public interface IKeyboardProtocol : IDisposable
    {
        Guid Identifier { get; }

        string Name { get; }

        bool IsConnected { get; }

        /// <summary>Gets the view that edits the protocol's settings, or null when it has none.</summary>
        KeyboardProtocolSettingsView SettingsView { get; }

        event EventHandler IsConnectedChanged;

        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        void Connect(ICctvKeyboard keyboard);

        void Disconnect();

        void LoadSettings(string settings);

        string GetSettings();

        /// <summary>Shows the last settings loaded in the settings view again (its changes are dropped).</summary>
        void ReloadSettingsView();
    }
}
