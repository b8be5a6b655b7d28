/*
 * Runs the import tool wizard in a modal dialog. Evaluate enables the command only for a logged-on
 * administrator. Execute wraps an ImportToolWizardStateMachine in a WizardDialog, sets the dialog
 * up and shows it modally. Both objects are disposed when the dialog returns. The attributes limit
 * the command to the desktop application type and tie it to a feature identifier.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Extensions;
using Lantedor.Sentinel.Resources;
using Lantedor.AccessControl.Windows.Controls.ImportTool;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.AccessControl.Module.Commands
{
    [SupportedApplicationType(ApplicationType.Desktop)]
    [FeatureAvailability("17D35945-6AD7-48B1-9F35-FDC7918773FF")]
    public sealed class LaunchImportToolCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the image used by the command.
        /// </summary>
        public override System.Windows.Media.ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.LargeImage.ImportTool);
            }
        }

        /// <summary>
        /// Gets the Unique Id of the command.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.LaunchImportTool;
            }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(1969);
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

        public LaunchImportToolCommand(IWorkspace workspace)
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

            // The proxy is null-checked before IsLoggedOn is read. If any condition fails, args is
            // left unchanged and Handled stays unset.
            if (epsilonWorkspace != null && epsilonWorkspace.Proxy != null && epsilonWorkspace.Proxy.IsLoggedOn)
            {
                // Administrator status alone decides whether the command is enabled; no privilege
                // is checked here.
                args.CanExecute = epsilonWorkspace.Proxy.IsAdministrator;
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
                // The two usings are nested, so the dialog is disposed first and the wizard it
                // wraps second.
                using (var wizard = new ImportToolWizardStateMachine(epsilonWorkspace))
                using (var dialog = new WizardDialog(wizard))
                {
                    // Initialize runs before the other dialog properties are set and before the
                    // dialog is shown.
                    dialog.Initialize(epsilonWorkspace);
                    dialog.Icon = ImageProvider.GetImageSource(Images.LargeImage.AppIcon);
                    dialog.CreationPageButtonText = TLanguage.GetString(19);
                    dialog.CancelClosesForm = false;
                    // This call blocks until the wizard dialog closes. Handled is set only
                    // afterwards, while both objects are still alive.
                    dialog.ShowDialog();
                    args.Handled = true;
                }
            }
        }
    }
}
