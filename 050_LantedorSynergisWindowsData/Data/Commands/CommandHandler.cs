/*
 * Adapts two delegates and a command id to ICommandHandler: Evaluate and Execute pass their
 * arguments straight to the matching delegate, and a null delegate makes that call do nothing.
 */
using System;
using Lantedor.Workspace.Commands;
using Lantedor.Synergis.Common.Interfaces.Commands;

namespace Lantedor.Synergis.Windows.Data.Commands
{
    /// <summary>A command handler made of its command's id and two delegates.</summary>
    public sealed class CommandHandler : ICommandHandler
    {
        private readonly Action<IWorkspaceCommand, EvaluateCommandEventArgs> m_evaluate;
        private readonly Action<IWorkspaceCommand, ExecuteCommandEventArgs> m_execute;

        public CommandHandler(Guid commandId, Action<IWorkspaceCommand, EvaluateCommandEventArgs> evaluate, Action<IWorkspaceCommand, ExecuteCommandEventArgs> execute)
        {
            CommandId = commandId;
            m_evaluate = evaluate;
            m_execute = execute;
        }

        /// <summary>
        /// Only the constructor sets the id, so a handler stays tied to one command.
        /// </summary>
        public Guid CommandId { get; private set; }

        public void Evaluate(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            m_evaluate?.Invoke(command, args);
        }

        public void Execute(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_execute?.Invoke(command, args);
        }
    }
}
