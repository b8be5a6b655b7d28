// Written from its callers in 054 and 039 (commands say which kinds of input may start them).
namespace Lantedor.Workspace.Commands
{
    /// <summary>The kinds of input that start a command; commands test them as flags.</summary>
    [System.Flags]
    public enum CommandGesturesType
    {
        None = 0,
        Keyboard = 1 << 0,
        KeyboardKey = 1 << 1,
        KeyboardShortcut = 1 << 2,
        KeyUp = 1 << 3,
        Joystick = 1 << 4,
        CCTV = 1 << 5,
        Remote = 1 << 6,
    }
}
