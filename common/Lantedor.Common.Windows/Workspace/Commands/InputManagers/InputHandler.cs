// Written from its callers in 054.
namespace Lantedor.Workspace.Commands.InputManagers
{
    public delegate void InputHandler(object sender, System.EventArgs e);
}
