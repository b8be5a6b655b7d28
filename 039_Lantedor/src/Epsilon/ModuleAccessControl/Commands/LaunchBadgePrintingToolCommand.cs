using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.AccessControl.Windows.Controls.Badges;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Core;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    /// <summary>
    /// This command is used to launch the batch badge printing dialog.
    /// </summary>
    public sealed class LaunchBadgePrintingToolCommand : WorkspaceCommand
    {
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.LargeImage.BadgePrinting);

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => WorkspaceCommands.LaunchBadgePrintingTool;

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => TLanguage.GetString(3351);

        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 6;


        /// <summary>
        /// Unlike the other door commands here, this one carries no feature or application-type
        /// attributes. It is gated only by the PrintBadges privilege.
        /// </summary>
        public LaunchBadgePrintingToolCommand(IWorkspace workspace) : base(workspace)
        {
        }

        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            var workspace = Workspace;
            // When there is no workspace or no logged-on proxy, args is left untouched so the
            // framework's default evaluation applies.
            if (workspace?.Proxy?.IsLoggedOn == true)
            {
                var canPrintBadges = workspace.Privileges.HasPrivilege(Privilege.PrintBadges);

                args.CanExecute = canPrintBadges;
                // Marking the event handled stops any further evaluation from overriding the
                // privilege result.
                args.Handled = true;
            }
        }

        public override void Execute(ExecuteCommandEventArgs args)
        {
            var workspace = Workspace;
            if (workspace != null)
            {
                // The dialog is disposed once ShowDialog returns, after the modal session ends.
                using (var dlg = new BatchBadgePrintingDlg())
                {
                    dlg.Initialize(workspace);
                    dlg.ShowDialog();
                    args.Handled = true;
                }
            }
        }
    }
}
