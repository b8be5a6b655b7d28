// Written from its callers in 054 (the PTZ command groups run for another workstation).
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    /// <summary>Input sent by another workstation: a key pressed (down) or released, the command's parameter carrying the rest.</summary>
    public class RemoteCommandEventArgs : InputEventArgs
    {
        public RemoteCommandEventArgs(InputDevice inputDevice, int timestamp)
            : base(inputDevice, timestamp)
        {
        }

        public bool IsTransitionDown { get; set; }
    }
}
