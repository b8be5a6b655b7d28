// Written from its callers in 054 (the analog monitor controller): a part that runs the workspace's commands it
// is added for (ICommandManager.AddCommandHandler) and keeps the command context up to date.
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Interfaces.Commands
{
    public interface ICommandManagerHandler
    {
        /// <summary>Runs the command when it is the handler's; a handler that ran it sets Handled.</summary>
        void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args);

        /// <summary>Sets what the commands act on (its entity, its monitor) in the context.</summary>
        void UpdateCommandContext(ICommandManagerContext context);
    }
}
