// Written from its callers in 054 (CctvExternalKeyboard raises it and waits; CctvKeyboardService runs the command and
// says in ReturnValue whether it handled it).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>A PTZ command keyed in for a camera number, with its two arguments.</summary>
    public class KeyboardPtzCommandReceivedEventArgs : EventArgs
    {
        public KeyboardPtzCommandReceivedEventArgs(PtzCommandType ptzCommandType, int arg1, int arg2, int cameraNumber)
        {
            PtzCommandType = ptzCommandType;
            Arg1 = arg1;
            Arg2 = arg2;
            CameraNumber = cameraNumber;
        }

        public PtzCommandType PtzCommandType { get; }

        public int Arg1 { get; }

        public int Arg2 { get; }

        public int CameraNumber { get; }

        /// <summary>Set by the handler: true when it ran the command.</summary>
        public bool ReturnValue { get; set; }
    }
}
