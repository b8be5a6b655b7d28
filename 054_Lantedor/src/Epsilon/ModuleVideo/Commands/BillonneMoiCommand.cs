using System;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Routables;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Show video from a camera on maps.
    /// </summary>
    public sealed class BillonneMoiCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the group of the command.
        /// </summary>
        /// <value>
        /// The group.
        /// </value>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

        /// <summary>
        /// Gets the command's unique identifier.
        /// </summary>
        /// <value>
        /// A unique identifier.
        /// </value>
        public override Guid Id => WorkspaceCommands.BillonneMoi;

        /// <summary>
        /// Gets the boolean value that tells if the command can be executed from a cloud workspace.
        /// </summary>
        public override bool IsLocalOnly => false;

        /// <summary>
        /// Gets the value indicating if the command is visible or not.
        /// </summary>
        /// <value>True if the command is visible, false otherwise.</value>
        public override bool IsVisible => false;

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public override string Name => "Shows something special on a video tile.";

        /// <summary>
        /// Gets the priority of the command.
        /// </summary>
        public override int Priority => 100;

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <value>
        /// The scope.
        /// </value>
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Record;

        /// <summary>
        /// Initializes a new instance of the <see cref="BillonneMoiCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public BillonneMoiCommand(IWorkspace workspace)
            : base(workspace)
        {
            // Ctrl+Alt+Shift+B is the only way to reach this command, since IsVisible is false and
            // it never shows in a menu.
            InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift));
        }
    }
}
