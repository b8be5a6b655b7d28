// Written from its subclasses in 054 (the PTZ keyboard and joystick command groups).
namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
    /// <summary>A command started by a group of gestures (keys, joystick axes) rather than from a menu.</summary>
    public abstract class WorkspaceCommandGroup : WorkspaceCommand
    {
        protected WorkspaceCommandGroup(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
