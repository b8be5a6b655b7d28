/*
 * Opens the access troubleshooter as a modal window from the workspace. Evaluate enables the
 * command only when the workspace's proxy is logged on and the user holds the
 * AccessTroubleshooterReport privilege. Execute builds a TroubleshooterWindow over the same
 * workspace, gives it the active monitor's window as owner, and waits until it closes. Icon, Id,
 * Name and Priority are fixed values that the command host reads.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.AccessControl.Module.Dialogs;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Workspace.Commands;
using Lantedor.AccessControl.Resources.Images;

namespace Lantedor.AccessControl.Module.Commands
{
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public sealed class LaunchAccessTroubleshooterTool : WorkspaceCommand
    {
        /// <summary>
        /// Gets the image used by the command.
        /// </summary>
        public override System.Windows.Media.ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(LargeImage.AccessTroubleshooter);
            }
        }

        /// <summary>
        /// Gets the Unique Id of the command.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.LaunchAccessTroubleshooterTool;
            }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(4177);
            }
        }

        /// <summary>
        /// Gets the priority of the command.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 6;
            }
        }

        /// <summary>
        /// LaunchAccessTroubleshooterTool ctor.
        /// </summary>
        /// <param name="workspace"></param>
        public LaunchAccessTroubleshooterTool(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Evaluate
        /// </summary>
        /// <param name="args"></param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            var epsilonWorkspace = Workspace;

            // With no workspace, or a proxy that is not logged on, args is left untouched, so
            // neither CanExecute nor Handled is set here.
            if (epsilonWorkspace != null && epsilonWorkspace.Proxy.IsLoggedOn)
            {
                // Once logged on, availability depends only on this one privilege.
                var hasPrivilege = epsilonWorkspace.Privileges.HasPrivilege(Privilege.AccessTroubleshooterReport);
                args.CanExecute = hasPrivilege;
                // Handled is set whether the privilege check passed or failed, so a denied check
                // is also a final answer.
                args.Handled = true;
            }
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="args"></param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            var epsilonWorkspace = Workspace;

            if (epsilonWorkspace != null)
            {
                // The using block disposes the window once ShowDialog returns.
                using (var window = new TroubleshooterWindow(epsilonWorkspace))
                {
                    // The owner window keeps the dialog tied to the active monitor rather than
                    // appearing as a free top-level window.
                    window.Owner = Workspace.ActiveMonitor.Window;
                    // ShowDialog blocks until the user closes the window, so Handled is only set
                    // after the dialog is done.
                    window.ShowDialog();
                    args.Handled = true;
                }
            }
        }
    }
}
