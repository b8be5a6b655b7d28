using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups
{
    /// <summary>
    /// Represents a workspace group PtzTiltDown command.
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class PtzTiltDownCommandGroup : WorkspaceKeyboardCommandGroup
    {
        /// <summary>
        /// Gets the group of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Ptz;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.PtzTiltDown);

        /// <summary>
        /// Gets the ID of the command.
        /// </summary>
        public override Guid Id => WorkspaceCommands.PtzTiltDownGroup;

        /// <summary>
        /// Gets the display name of the command.
        /// </summary>
        public override string Name => TLanguage.GetString(3315);

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzTiltDownCommandGroup"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PtzTiltDownCommandGroup(IWorkspace workspace)
            : base(workspace)
        {
            // The Down arrow key is bound by default, so holding it tilts down without any user
            // configuration.
            InputGestures.Add(new SingleKeyGesture(Key.Down));
        }

        /// <summary>
        /// Evaluates with the specified arguments.
        /// </summary>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // Always executable and marked handled, so the Down key press reaches the key down and
            // key up handlers whatever the camera state.
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// Executes the key down command.
        /// </summary>
        protected override void ExecuteKeyDownCommand()
        {
            // Pressing the key starts tilting down at the configured speed until the key up
            // handler sends a stop.
            var commandManager = Workspace.CommandManager;

            if (commandManager != null)
            {
                // Keyboard tilt uses the one configured speed, not a variable speed as joystick
                // input does.
                commandManager.DispatchCommand(WorkspaceCommands.PtzTiltDown, Settings.Instance.PtzSpeed);
            }
        }

        /// <summary>
        /// Executes the key up command.
        /// </summary>
        protected override void ExecuteKeyUpCommand()
        {
            var commandManager = Workspace.CommandManager;

            if (commandManager != null)
            {
                // Releasing the key sends the same tilt stop the joystick group sends at zero
                // speed, so tilting halts on release.
                commandManager.DispatchCommand(WorkspaceCommands.PtzTiltStop, null);
            }
        }
    }
}
