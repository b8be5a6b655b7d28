// Written from its callers in 054 (the PTZ command groups a joystick axis drives).
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    /// <summary>Input from a joystick axis: the signed speed it is pushed at.</summary>
    public class JoystickEventArgs : InputEventArgs
    {
        public JoystickEventArgs(InputDevice inputDevice, int timestamp)
            : base(inputDevice, timestamp)
        {
        }

        public int Speed { get; set; }
    }
}
