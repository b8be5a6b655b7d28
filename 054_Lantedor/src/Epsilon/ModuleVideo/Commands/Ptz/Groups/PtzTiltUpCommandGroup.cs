/*
 * Binds the Up arrow key to tilting a PTZ camera up, with availability tied to the
 * FeatureAvailability identifier on the class. The keyboard base class turns a press into
 * ExecuteKeyDownCommand, which dispatches tilt up at the speed from Settings. It turns a release
 * into ExecuteKeyUpCommand, which dispatches tilt stop. Both dispatches are skipped when the
 * workspace has no command manager.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups
{
    /// <summary>
    /// Command Group class when PTZ is tilted up
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class PtzTiltUpCommandGroup : WorkspaceKeyboardCommandGroup
    {
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Ptz; }
        }

        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Ptz_Datagrid_Up); }
        }

        public override Guid Id
        {
            get { return WorkspaceCommands.PtzTiltUpGroup; }
        }

        public override string Name
        {
            get { return TLanguage.GetString(3314); }
        }

        public PtzTiltUpCommandGroup(IWorkspace workspace) : base(workspace)
        {
            // Registers the default key; the base class matches keyboard events against this
            // collection by key and exact modifier state.
            InputGestures.Add(new SingleKeyGesture(Key.Up));
        }

        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        protected override void ExecuteKeyDownCommand()
        {
            var commandManager = Workspace.CommandManager;
            {
                // The speed is read from settings on each press, so a changed setting applies from
                // the next key-down.
                commandManager?.DispatchCommand(WorkspaceCommands.PtzTiltUp, Settings.Instance.PtzSpeed);
            }
        }

        protected override void ExecuteKeyUpCommand()
        {
            var commandManager = Workspace.CommandManager;
            {
                // Sends the tilt stop with no speed argument; it pairs with the key-down dispatch
                // above.
                commandManager?.DispatchCommand(WorkspaceCommands.PtzTiltStop, null);
            }
        }
    }
}
