// The workspace's commands, written from their callers in 049 (contextual actions, task menus, configuration pages).
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Commands;
using System.Windows.Media;

namespace Lantedor.Workspace.Commands
{
    /// <summary>Where a command is handled: by the workspace itself or by the current content of the target.</summary>
    public enum CommandScope
    {
        /// <summary>The workspace, or the content group a tile shows, handles the command.</summary>
        Workspace = 0,
        /// <summary>The current content of the target handles the command.</summary>
        Current,
        /// <summary>The command runs in the monitoring application (043's area commands); its contents handle it.</summary>
        SecurityDesk,
        /// <summary>The command is evaluated again each time the selection changes (043's area commands).</summary>
        SelectionChanged,
        /// <summary>The command runs on this workstation only (047).</summary>
        LocalOnly,
        /// <summary>The menu item that shows the command handles it (047).</summary>
        MenuItem,
        // Named by 054.
        Active = 1000,
        ActivePage,
        ActiveTile,
        AllTiles,
        Application,
        Area,
        ContextMenu,
        Entities,
        Entity,
        Global,
        Local,
        Monitor,
        MonitorAndTiles,
        None,
        Parameter,
        Record,
        Remote,
        Ribbon,
        SelectedEntities,
        SelectedTile,
        ShortCut,
        Tile,
        Wall,
        // Named by 039 (its door commands: any target handles them, or the command is never offered from a scope).
        Generic,
        Never,
    }

    /// <summary>A command of the workspace, known by its id, that menus, toolbars and contextual actions run.</summary>
    public interface IWorkspaceCommand
    {
        /// <summary>Gets the unique identifier of the command.</summary>
        Guid Id { get; }

        /// <summary>Gets the display name of the command.</summary>
        string Name { get; }

        /// <summary>Gets the command icon, or null.</summary>
        ImageSource Icon { get; }

        /// <summary>Gets who handles the command.</summary>
        CommandScope Scope { get; }

        /// <summary>Asks the command's handlers whether it can run; the answer is left in <paramref name="args"/>.</summary>
        void Evaluate(EvaluateCommandEventArgs args);

        /// <summary>Runs the command through its handlers; a handler that ran it sets Handled.</summary>
        void Execute(ExecuteCommandEventArgs args);

        /// <summary>The gestures (keys, keyboard buttons) that run the command (054's CCTV keyboard keeps its buttons').</summary>
        System.Collections.Generic.List<System.Windows.Input.InputGesture> InputGestures { get; }
    }

    /// <summary>The workspace's commands, by id.</summary>
    public interface ICommandManager
    {
        /// <summary>Gets the command with the given id, or null when the workspace has none.</summary>
        IWorkspaceCommand this[Guid commandId] { get; }

        /// <summary>Runs the command with the given id.</summary>
        /// <param name="commandId">The command id.</param>
        /// <param name="parameter">The command parameter, or null.</param>
        void ExecuteCommand(Guid commandId, object parameter = null);

        /// <summary>Tells whoever shows the command that its state must be evaluated again.</summary>
        /// <param name="commandId">The command id.</param>
        /// <param name="parameter">The parameter the command is evaluated for, or null for any.</param>
        void InvalidateCommand(Guid commandId, object parameter = null);

        /// <summary>Gets where the commands run (this workstation or a remote one) and what they act on.</summary>
        ICommandManagerContext Context { get; }

        /// <summary>Adds a command that a module found.</summary>
        void Register(IWorkspaceCommand command);

        /// <summary>The menus the host defines ("Tile": the commands a tile's menu shows), by name.</summary>
        CommandMenuCollection Menus { get; }

        /// <summary>Raised by InvalidateCommand.</summary>
        event EventHandler<CommandInvalidatedEventArgs> CommandInvalidated;

        /// <summary>Runs the command with the given id for the targets the scope names (054's playback controls).</summary>
        void ExecuteCommand(Guid commandId, object parameter, CommandScope scope);

        /// <summary>Runs the command for the given data (a tile's content), which its handlers get as the context.</summary>
        void ExecuteCommand(Guid commandId, object parameter, object context);

        /// <summary>Asks the command's handlers whether it can run; the answer is in the arguments returned.</summary>
        EvaluateCommandEventArgs EvaluateCommand(Guid commandId, object parameter, object context = null);

        /// <summary>The registered commands by id (the first of each id).</summary>
        IReadOnlyDictionary<Guid, IWorkspaceCommand> Commands { get; }

        /// <summary>Adds a part that runs the commands no registered command ran and keeps the context up to date.</summary>
        void AddCommandHandler(ICommandManagerHandler handler);

        void RemoveCommandHandler(ICommandManagerHandler handler);

        /// <summary>Adds an input (a CCTV keyboard) whose gestures run commands.</summary>
        void RegisterInputManager(object inputManager);

        void UnregisterInputManager(object inputManager);
    }

    /// <summary>Data of the ICommandManager.CommandInvalidated event.</summary>
    public class CommandInvalidatedEventArgs : EventArgs
    {
        public CommandInvalidatedEventArgs(Guid commandId, object parameter)
        {
            CommandId = commandId;
            Parameter = parameter;
        }

        /// <summary>Gets the id of the command to evaluate again.</summary>
        public Guid CommandId { get; private set; }

        /// <summary>Gets the parameter the command is evaluated for, or null for any.</summary>
        public object Parameter { get; private set; }
    }

    /// <summary>Asks whether a command can run; a handler that answers sets Handled.</summary>
    public class EvaluateCommandEventArgs : EventArgs
    {
        /// <summary>Creates the arguments of an evaluation.</summary>
        /// <param name="parameter">The command parameter (a selection, a contextual action context), or null.</param>
        public EvaluateCommandEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        /// <summary>Gets the command parameter.</summary>
        public object Parameter { get; private set; }

        /// <summary>Gets or sets whether the command can run; false until a handler says otherwise.</summary>
        public bool CanExecute { get; set; }

        /// <summary>Gets or sets whether a handler has answered.</summary>
        public bool Handled { get; set; }

        /// <summary>Gets or sets the name to show for the command in this state, or null for its own.</summary>
        public string OverridenName { get; set; }

        /// <summary>Gets or sets the icon to show for the command in this state, or null for its own.</summary>
        public ImageSource OverridenIcon { get; set; }
    }

    /// <summary>Runs a command; the handler that ran it sets Handled.</summary>
    public class ExecuteCommandEventArgs : EventArgs
    {
        /// <summary>Creates the arguments of a run.</summary>
        /// <param name="parameter">The command parameter (a selection, a content), or null.</param>
        public ExecuteCommandEventArgs(object parameter)
            : this(parameter, null)
        {
        }

        /// <summary>Creates the arguments of a run.</summary>
        /// <param name="parameter">The command parameter, or null.</param>
        /// <param name="context">What the command runs for (a contextual action context, an element), or null.</param>
        public ExecuteCommandEventArgs(object parameter, object context)
        {
            Parameter = parameter;
            Context = context;
        }

        /// <summary>Gets the command parameter.</summary>
        public object Parameter { get; private set; }

        /// <summary>Gets what the command runs for.</summary>
        public object Context { get; private set; }

        /// <summary>Gets or sets whether a handler has run the command.</summary>
        public bool Handled { get; set; }

        /// <summary>Gets or sets what the command gave back, or null.</summary>
        public object Result { get; set; }

        /// <summary>Gets or sets the input that ran the command (a key, a joystick or a remote command), or null.</summary>
        public EventArgs InputEvent { get; set; }
    }
}
