/*
 * Binds the Right arrow key to panning a PTZ camera right, with availability tied to the
 * FeatureAvailability identifier on the class. The keyboard base class turns a press into
 * ExecuteKeyDownCommand, which dispatches pan right at the speed from Settings. It turns a release
 * into ExecuteKeyUpCommand, which dispatches pan stop. Both dispatches are skipped when the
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
    /// Command Group class when PTZ is panned right
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class PtzPanRightCommandGroup : WorkspaceKeyboardCommandGroup
    {
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Ptz; }
        }

        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Ptz_Datagrid_Right); }
        }

        public override Guid Id
        {
            get { return WorkspaceCommands.PtzPanRightGroup; }
        }

        public override string Name
        {
            get { return TLanguage.GetString(3313); }
        }

        public PtzPanRightCommandGroup(IWorkspace workspace) : base(workspace)
        {
            // Registers the default key; the base class matches keyboard events against this
            // collection by key and exact modifier state.
            InputGestures.Add(new SingleKeyGesture(Key.Right));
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
                commandManager?.DispatchCommand(WorkspaceCommands.PtzPanRight, Settings.Instance.PtzSpeed);
            }
        }

        protected override void ExecuteKeyUpCommand()
        {
            var commandManager = Workspace.CommandManager;
            {
                // Sends the same pan stop as the left-pan group, with no speed argument.
                commandManager?.DispatchCommand(WorkspaceCommands.PtzPanStop, null);
            }
        }
    }
}
