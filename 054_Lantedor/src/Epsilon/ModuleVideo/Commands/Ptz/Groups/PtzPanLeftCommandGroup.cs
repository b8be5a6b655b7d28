/*
 * Binds the Left arrow key to panning a PTZ camera left. The keyboard base class turns a press
 * into ExecuteKeyDownCommand, which dispatches pan left at the speed from Settings. It turns a
 * release into ExecuteKeyUpCommand, which dispatches pan stop. Both dispatches are skipped when
 * the workspace has no command manager.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups
{
    /// <summary>
    /// Command Group class when PTZ is panned left
    /// </summary>
    public sealed class PtzPanLeftCommandGroup : WorkspaceKeyboardCommandGroup
    {
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Ptz; }
        }

        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Ptz_Datagrid_Left); }
        }

        public override Guid Id
        {
            get { return WorkspaceCommands.PtzPanLeftGroup; }
        }

        public override string Name
        {
            get { return TLanguage.GetString(3312); }
        }

        public PtzPanLeftCommandGroup(IWorkspace workspace) : base(workspace)
        {
            // Registers the default key; the base class matches keyboard events against this
            // collection by key and exact modifier state.
            InputGestures.Add(new SingleKeyGesture(Key.Left));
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
                commandManager?.DispatchCommand(WorkspaceCommands.PtzPanLeft, Settings.Instance.PtzSpeed);
            }
        }

        protected override void ExecuteKeyUpCommand()
        {
            var commandManager = Workspace.CommandManager;
            {
                // Sends the stop with no speed argument; it pairs with the key-down dispatch
                // above.
                commandManager?.DispatchCommand(WorkspaceCommands.PtzPanStop, null);
            }
        }
    }
}
