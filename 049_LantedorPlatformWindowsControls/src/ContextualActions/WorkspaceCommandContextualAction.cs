namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Workspace.Commands;

    #endregion

    /// <summary>
    /// Defines a contextual action that executes a command.
    /// </summary>
    public abstract class WorkspaceCommandContextualAction : ContextualAction
    {
        #region Fields

        /// <summary>
        /// This is filled on first use and stays null while the workspace has no command with this
        /// id.
        /// </summary>
        private IWorkspaceCommand m_command;
        private readonly Guid m_commandId;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="WorkspaceCommandContextualAction"/>.
        /// </summary>
        /// <param name="commandId">The command id.</param>
        protected WorkspaceCommandContextualAction(Guid commandId)
        {
            m_commandId = commandId;
        }
        #endregion

        #region Operations

        /// <summary>
        /// Initializes the action.
        /// </summary>
        /// <param name="workspace">The workspace in which the action is going to be executed.</param>
        public override void Initialize(global::Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            // The command is fetched right away so Name and Icon are available before the menu is
            // built.
            EnsureCommandRetrieved();
        }

        /// <summary>
        /// Indicates whether the given context is supported, ie. does not have the right number of operands or operandes
        /// having the correct type.
        /// </summary>
        /// <param name="context">The context to evaluate.</param>
        /// <returns>true when the given context is supported; false otherwise.</returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            // The lookup is repeated here in case the command was not yet registered when
            // Initialize ran.
            EnsureCommandRetrieved();
            if (m_command != null)
            {
                // Tile contexts go through the tile's command thunk; configuration contexts call
                // the command directly.
                if (context is ITileContextualActionContext)
                {
                    ITileContextualActionContext tileContext = (ITileContextualActionContext)context;
                    var commandThunk = tileContext.State.Content;
                    if (commandThunk != null)
                    {
                        // The tile path passes a null context into the evaluation, so the command
                        // cannot see the selection.
                        var commandEventArgs = new EvaluateCommandEventArgs(null);

                        // Scopes other than Workspace and Current evaluate nothing and leave
                        // CanExecute at its default.
                        switch (m_command.Scope)
                        {
                            case CommandScope.Workspace:
                                commandThunk.EvaluateCommand(m_command, commandEventArgs);
                                break;
                            case CommandScope.Current:
                                // The current command thunk is responsible for handling the command.
                                // If the there is no current or the current is the group command thunk the command
                                // cannot be handled.
                                var tileContent = commandThunk.Current;
                                // Nothing is evaluated when the thunk has no current content.
                                if (tileContent != null)
                                    tileContent.EvaluateCommand(m_command, commandEventArgs);
                                break;
                        }

                        return commandEventArgs.CanExecute;
                    }
                }
                else if (context is IConfigurationContextualActionContext)
                {
                    // Unlike the tile path, the configuration context itself is passed to the
                    // command.
                    var commandEvtArgs = new EvaluateCommandEventArgs(context);
                    m_command.Evaluate(commandEvtArgs);
                    return commandEvtArgs.CanExecute;
                }
            }

            // Also reached for tile contexts with no content and for context types that are not
            // handled.
            return false;
        }

        /// <summary>
        /// Executes the contextual action.
        /// </summary>
        /// <param name="context">The context in which the action is going to be executed.</param>
        /// <returns><code>true</code> when the action has been completely executed; <code>false</code> otherwise.</returns>
        public override bool Execute(IContextualActionContext context)
        {
            EnsureCommandRetrieved();
            if (m_command != null)
            {
                if (context is ITileContextualActionContext)
                {
                    ITileContextualActionContext tileContext = (ITileContextualActionContext)context;
                    var commandThunk = tileContext.State.Content;
                    if (commandThunk != null)
                    {
                        var commandEventArgs = new ExecuteCommandEventArgs(null, null);

                        switch (m_command.Scope)
                        {
                            case CommandScope.Workspace:
                                commandThunk.ExecuteCommand(m_command, commandEventArgs);
                                break;
                            case CommandScope.Current:
                                // The current command thunk is responsible for handling the command.
                                // If the there is no current or the current is the group command thunk the command
                                // cannot be handled.
                                var tileContent = commandThunk.Current;
                                if (tileContent != null)
                                    tileContent.ExecuteCommand(m_command, commandEventArgs);
                                break;
                        }

                        // Success means a handler marked the command Handled; otherwise the action
                        // reports it was not executed.
                        return commandEventArgs.Handled;
                    }
                }
                else if (context is IConfigurationContextualActionContext)
                {
                    var configurationContext = (IConfigurationContextualActionContext)context;
                    // The command receives only the selected entity ids, not the page.
                    var executeCommandArgs = new ExecuteCommandEventArgs(configurationContext.SelectedEntities);
                    m_command.Execute(executeCommandArgs);
                    return executeCommandArgs.Handled;
                }
            }
            return false;
        }

        /// <summary>
        /// Workspace must be set by Initialize before this runs, or the lookup throws.
        /// </summary>
        private void EnsureCommandRetrieved()
        {
            if (m_command == null)
            {
                m_command = Workspace.CommandManager[m_commandId];
                if (m_command != null)
                {
                    // Name and Icon are copied once, on the first successful lookup, and not
                    // refreshed later.
                    Name = m_command.Name;
                    Icon = m_command.Icon;
                }
            }
        }

        #endregion
    }
}
