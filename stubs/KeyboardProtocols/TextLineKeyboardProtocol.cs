// Stand-in for a CCTV keyboard protocol driver: the text line keyboard's. Connect opens its port (TextLineKeyboardPort,
// a TCP port of 127.0.0.1; its setting: the CCTV_KEYBOARD_PORT environment variable, else 8052, and the settings text
// 054's options page keeps for the protocol is that port) for the keyboard it connects (054's bridge); the keyboard
// built for it (TextLineKeyboard) reads the keys. It has no settings view: 054's options page shows it as the module
// builds it.
using System;
using System.Globalization;
using Lantedor.Synergis.Common.Interfaces.Joystick;
using Lantedor.VideoSurveillance.Interfaces.Cctv;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>The protocol of a keyboard whose keys come as text lines on a TCP port of 127.0.0.1.</summary>
    public sealed class TextLineKeyboardProtocol : IKeyboardProtocol
    {
        private int m_portNumber;
        private TextLineKeyboardPort m_port;

        public TextLineKeyboardProtocol()
        {
            int port;
            m_portNumber = int.TryParse(Environment.GetEnvironmentVariable("CCTV_KEYBOARD_PORT"), out port) ? port : 8052;
        }

        public Guid Identifier { get { return TextLineKeyboard.ProtocolId; } }

        public string Name { get { return "Text line keyboard (TCP)"; } }

        /// <summary>True while its port is listened on.</summary>
        public bool IsConnected { get { return m_port != null; } }

        /// <summary>None: the port is set by the environment or the settings text.</summary>
        public KeyboardProtocolSettingsView SettingsView { get { return null; } }

        public event EventHandler IsConnectedChanged;

        /// <summary>The protocol needs nothing of the workspace: the keys go to the keyboard.</summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
        }

        /// <summary>Opens the port for the keyboard; stays disconnected when the port cannot be listened on.</summary>
        public void Connect(ICctvKeyboard keyboard)
        {
            var port = new TextLineKeyboardPort(m_portNumber);
            if (m_port != null || !port.Open(keyboard))
                return;
            m_port = port;
            IsConnectedChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Disconnect()
        {
            if (m_port == null)
                return;
            m_port.Close();
            m_port = null;
            IsConnectedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Takes the port from the settings text (listened on from the next connection).</summary>
        public void LoadSettings(string settings)
        {
            int port;
            if (int.TryParse(settings, NumberStyles.None, CultureInfo.InvariantCulture, out port))
                m_portNumber = port;
        }

        /// <summary>The settings text: the port.</summary>
        public string GetSettings()
        {
            return m_portNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>There is no settings view to show the settings in again.</summary>
        public void ReloadSettingsView()
        {
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
