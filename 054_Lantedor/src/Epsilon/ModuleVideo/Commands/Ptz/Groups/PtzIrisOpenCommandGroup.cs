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
    /// Represents a workspace group PtzIrisOpen command.
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class PtzIrisOpenCommandGroup : WorkspaceKeyboardCommandGroup
    {
        /// <summary>
        /// Gets the group of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Ptz;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.PtzIrisOpen);

        /// <summary>
        /// Gets the ID of the command.
        /// </summary>
        public override Guid Id => WorkspaceCommands.PtzIrisOpenGroup;

        /// <summary>
        /// Gets the display name of the command.
        /// </summary>
        public override string Name => TLanguage.GetString(3322);

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzIrisOpenCommandGroup"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PtzIrisOpenCommandGroup(IWorkspace workspace)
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
            // Pressing the key starts opening the iris at the configured speed until the key up
            // handler sends a stop.
            var commandManager = Workspace.CommandManager;

            if (commandManager != null)
            {
                // The speed comes from the shared settings, the same value used by the other
                // keyboard PTZ groups.
                commandManager.DispatchCommand(WorkspaceCommands.PtzIrisOpen, Settings.Instance.PtzSpeed);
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
                // Releasing the key sends the iris stop shared with iris close, so either release
                // halts iris motion.
                commandManager.DispatchCommand(WorkspaceCommands.PtzStopIris, null);
            }
        }
    }
}
