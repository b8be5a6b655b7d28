// Written from its callers in 054 and 039 (commands say which kinds of input may start them).
namespace Lantedor.Workspace.Commands
{
    /// <summary>The kinds of input that start a command.</summary>
    public enum CommandGesturesType
    {
        Keyboard,
        KeyboardKey,
        KeyboardShortcut,
        KeyUp,
        Joystick,
        CCTV,
        Remote,
    }
}
