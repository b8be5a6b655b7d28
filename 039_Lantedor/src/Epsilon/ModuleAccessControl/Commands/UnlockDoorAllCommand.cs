using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Contents;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Core;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    /// <summary>
    /// Unlock all doors command
    /// </summary>
    [SupportedApplicationType(ApplicationType.Sentinel)]
    [FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class UnlockDoorAllCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the category of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Doors;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.Unlock);

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => WorkspaceCommands.UnlockDoorAll;

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => TLanguage.GetString(11883);

        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 1;

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope => CommandScope.Never;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnlockDoorAllCommand" /> class.
        /// </summary>
        /// <param name="workspace">.The workspace.</param>
        public UnlockDoorAllCommand(IWorkspace workspace)
            : base(workspace)
        {
            // Ctrl+Shift+U runs the command; input is still filtered by the feature checks below.
            InputGestures.Add(new KeyGesture(Key.U, ModifierKeys.Control | ModifierKeys.Shift));
        }

        /// <summary>
        /// Evaluates the command.
        /// </summary>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // The command is enabled when at least one door content displayed in the layout can
            // execute. With no door contents it stays disabled.
            bool commandSuccess = false;

            TileLayoutHelper.ForeachContent<DoorContent>(Workspace, doorContent =>
            {
                doorContent.EvaluateCommand(this, args);
                // The same args instance is passed to every door, so each door's evaluation sees
                // what the previous ones wrote. The result is OR-ed into commandSuccess before the
                // next door overwrites it.
                commandSuccess |= args.CanExecute;
            });

            // This overwrites whatever the last door evaluated, leaving only the combined result.
            args.CanExecute = commandSuccess;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The instance containing the event data.</param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            TileLayoutHelper.ForeachContent<DoorContent>(Workspace, doorContent =>
            {
                // Each door gets fresh evaluation args so that one door's result cannot enable or
                // disable execution on another.
                var dummyArgs = new EvaluateCommandEventArgs(null);
                doorContent.EvaluateCommand(this, dummyArgs);

                if (dummyArgs.CanExecute)
                {
                    doorContent.ExecuteCommand(this, args);
                }
            });

            // The event is marked handled even when no door was eligible, so nothing else acts on
            // it.
            args.Handled = true;
        }

        /// <summary>
        /// Determines if the given input gesture type is supported by this command.
        /// </summary>
        /// <param name="gestureType">Gesture type.</param>
        /// <returns></returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            return base.IsInputGestureTypeSupported(gestureType) && FeatureAvailabilityManager.Instance.IsAvailable(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" });
        }

        /// <summary>
        /// Determines if the given input event type is supported by this command.
        /// </summary>
        /// <param name="args">Input arguments.</param>
        /// <returns></returns>
        public override bool IsInputSupported(InputEventArgs args)
        {
            return base.IsInputSupported(args) && FeatureAvailabilityManager.Instance.IsAvailable(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" });
        }
    }
}
