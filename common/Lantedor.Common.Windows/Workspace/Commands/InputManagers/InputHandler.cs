// Written from its callers in 054 (the CCTV keyboard service raises its input with it; the keyboard's input listener
// takes it).
namespace Lantedor.Workspace.Commands.InputManagers
{
    public delegate void InputHandler(object sender, System.Windows.Input.InputEventArgs e);
}
