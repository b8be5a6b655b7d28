/*
 * Binds the minus keys to zooming a PTZ camera out, with availability tied to the
 * FeatureAvailability identifier on the class. The keyboard base class turns a press into
 * ExecuteKeyDownCommand, which dispatches zoom out at the speed from Settings. It turns a release
 * into ExecuteKeyUpCommand, which dispatches stop zoom. Both dispatches are skipped when the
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
    /// Command Group class when PTZ zoom out
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class PtzZoomOutCommandGroup : WorkspaceKeyboardCommandGroup
    {
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Ptz; }
        }

        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Ptz_ZoomOut); }
        }

        public override Guid Id
        {
            get { return WorkspaceCommands.PtzZoomOutGroup; }
        }

        public override string Name
        {
            get { return TLanguage.GetString(3317); }
        }

        public PtzZoomOutCommandGroup(IWorkspace workspace) : base(workspace)
        {
            // Two gestures, the main-keyboard minus key and the numeric keypad subtract key, so
            // either key starts the zoom; each must be pressed without modifiers to match.
            InputGestures.Add(new SingleKeyGesture(Key.OemMinus));
            InputGestures.Add(new SingleKeyGesture(Key.Subtract));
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
                commandManager?.DispatchCommand(WorkspaceCommands.PtzZoomOut, Settings.Instance.PtzSpeed);
            }
        }

        protected override void ExecuteKeyUpCommand()
        {
            var commandManager = Workspace.CommandManager;
            {
                // Stop zoom is sent on release of either key, with no speed argument.
                commandManager?.DispatchCommand(WorkspaceCommands.PtzStopZoom, null);
            }
        }
    }
}
