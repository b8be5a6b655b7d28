// Written from its callers in 054 (the video content raises it for a PTZ or digital PTZ command; the viewers run it).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A PTZ command and its two arguments.</summary>
    public class PTZCommandEventArgs : System.EventArgs
    {
        public PTZCommandEventArgs(VideoPTZCommand command, int arg1, int arg2)
        {
            PTZCommand = command;
            Arg1 = arg1;
            Arg2 = arg2;
        }

        public VideoPTZCommand PTZCommand { get; }

        public int Arg1 { get; }

        public int Arg2 { get; }
    }
}
