using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Workspace.Commands;
using Lantedor.VideoSurveillance.Resources;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups
{
    /// <summary>
    /// Represents a workspace group PtzFocusFar command.
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class PtzFocusFarCommandGroup : WorkspaceKeyboardCommandGroup
    {
        /// <summary>
        /// Gets the group of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Ptz;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.PtzFocusFar);

        /// <summary>
        /// Gets the ID of the command.
        /// </summary>
        public override Guid Id => WorkspaceCommands.PtzFocusFarGroup;

        /// <summary>
        /// Gets the display name of the command.
        /// </summary>
        public override string Name => TLanguage.GetString(3321);

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzFocusFarCommandGroup"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PtzFocusFarCommandGroup(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Evaluates with the specified arguments.
        /// </summary>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // Always executable and marked handled, so key presses reach the key down and key up
            // handlers whatever the camera state.
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// Executes the key down command.
        /// </summary>
        protected override void ExecuteKeyDownCommand()
        {
            // Pressing the key starts focusing far at the configured speed; movement continues
            // until the key up handler sends a stop.
            var commandManager = Workspace.CommandManager;

            if (commandManager != null)
            {
                // The speed comes from the shared settings, so every keyboard PTZ action moves at
                // the same rate.
                commandManager.DispatchCommand(WorkspaceCommands.PtzFocusFar, Settings.Instance.PtzSpeed);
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
                // Releasing the key must send a stop, otherwise the focus keeps moving after the
                // key is let go.
                commandManager.DispatchCommand(WorkspaceCommands.PtzStopFocus, null);
            }
        }
    }
}
