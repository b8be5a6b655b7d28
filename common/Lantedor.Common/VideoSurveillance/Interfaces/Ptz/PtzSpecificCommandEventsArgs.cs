// Written from its callers in 054 (the PTZ widget sends the specific command chosen in the PTZ specific dialog, with
// its two arguments, to the camera).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    /// <summary>A protocol-specific PTZ command chosen by the user, with its two arguments.</summary>
    public class PtzSpecificCommandEventsArgs : EventArgs
    {
        public PtzSpecificCommandEventsArgs(int arg1, int arg2)
        {
            Arg1 = arg1;
            Arg2 = arg2;
        }

        public int Arg1 { get; }

        public int Arg2 { get; }
    }
}
