// Written from its callers in 049 (ConfigurationPage and the tile contents that workspace commands are routed to).
namespace Lantedor.Workspace.Commands
{
    /// <summary>Something workspace commands are routed to: it evaluates and runs the commands it handles.</summary>
    public interface ICommandThunk
    {
        /// <summary>Answers whether the command can run, setting Handled when this thunk handles it.</summary>
        void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args);

        /// <summary>Runs the command when this thunk handles it, setting Handled.</summary>
        void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args);
    }
}
