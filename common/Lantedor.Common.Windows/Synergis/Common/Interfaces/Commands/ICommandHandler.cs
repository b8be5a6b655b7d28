using System;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Common.Interfaces.Commands
{
    /// <summary>Handles one workspace command: whether it can run, and running it.</summary>
    public interface ICommandHandler
    {
        Guid CommandId { get; }
        void Evaluate(IWorkspaceCommand command, EvaluateCommandEventArgs args);
        void Execute(IWorkspaceCommand command, ExecuteCommandEventArgs args);
    }
}
