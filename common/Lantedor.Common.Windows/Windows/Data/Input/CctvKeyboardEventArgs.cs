// Written from its callers in 054 (the CCTV keyboard service raises it, the PTZ command groups take it).
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    /// <summary>A button of a CCTV keyboard pressed or released, with its argument.</summary>
    public class CctvKeyboardEventArgs : InputEventArgs
    {
        public CctvKeyboardEventArgs(InputDevice inputDevice, int timestamp)
            : base(inputDevice, timestamp)
        {
        }

        public KeyTransition KeyTransition { get; set; }

        public int ButtonNumber { get; set; }

        public int Argument { get; set; }
    }
}
