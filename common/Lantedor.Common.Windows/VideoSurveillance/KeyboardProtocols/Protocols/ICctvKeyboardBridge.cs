// Written from its callers in 054: CctvKeyboardService drives the keyboard through this bridge, which
// CctvExternalKeyboard implements in its own service domain ("KeyboardService"); a keyboard protocol's keyboard
// (stubs/KeyboardProtocols) reports to it through its keyboard callbacks.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Joystick;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>The CCTV keyboard of the workspace: the protocol built for it, and what the protocol reports.</summary>
    public interface ICctvKeyboardBridge : ICctvKeyboard
    {
        event EventHandler<KeyboardDataEventArgs> BadMatrixCommandReceived;

        event EventHandler<KeyboardDataEventArgs> BadPtzCommandReceived;

        event EventHandler Disconnected;

        event EventHandler<KeyboardIdValidationEventArgs> IdValidationRequested;

        event EventHandler<KeyboardMatrixCommandReceivedEventArgs> MatrixCommandReceived;

        event EventHandler<KeyboardPtzCommandReceivedEventArgs> PtzCommandReceived;

        /// <summary>The joystick of a USB keyboard, or Guid.Empty.</summary>
        Guid LinkedJoystick { get; }

        /// <summary>Connects to the workspace's keyboard client service at this address.</summary>
        void Initialize(string cctvKeyboardClientServiceHost);

        /// <summary>Builds the protocol of that identifier for the keyboard.</summary>
        void BuildKeyboardProtocol(Guid protocolGuidToBuild);

        void SetJoystick(IJoystick joystick);

        /// <summary>Called by the protocol's keyboard for a matrix command keyed in: raises MatrixCommandReceived.</summary>
        void OnMatrixCommand(MatrixCommand commandCode, int arg1, int arg2);

        /// <summary>Called by the protocol's keyboard for a PTZ command keyed in: raises PtzCommandReceived.</summary>
        void OnPTZCommand(PtzCommandType commandTypeCode, int arg1, int arg2, int cameraNumber);

        /// <summary>Called by the protocol's keyboard for data it did not understand: raises BadMatrixCommandReceived.</summary>
        bool OnBadMatrixCommand(ref byte[] data, uint dataSize);
    }
}
