/*
 * A card-reader command that opens the credential editor for the entity passed at construction.
 * CanExecute needs the ChangeWorkspace privilege, a task descriptor for the credential management
 * page, and a page service that allows that task. Execute finds a credential management page on
 * the active monitor or creates, initializes and adds one, makes it active, and opens the editor
 * for the entity.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands
{
    using System;

    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Tasks;
    using Lantedor.Synergis.Windows.Data.Tasks;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace.Pages;
    using CommonImages = Lantedor.Sentinel.Common.Enumerations.Images;

    internal class OpenCredentialManagementCommand : CardReaderCommand
    {
        public OpenCredentialManagementCommand(IWorkspace workspace, Guid entity)
            : base(workspace, entity)
        {
            ImageSource = ImageProvider.GetImageSource(CommonImages.SmallImage.CtlocCardholderManagement);
            Text = "Open in credential manager";
        }

        public override bool CanExecute()
        {
            // Starts as false, so a missing privilege or task descriptor disables the command.
            var canExecute = false;

            if (Workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace))
            {
                var descriptor = TaskProvider.GetTaskDescriptor(typeof(CredentialManagementPage));
                if (descriptor != null)
                {
                    // A missing page service means the task cannot be executed.
                    canExecute = PageService != null && PageService.CanExecuteTask(descriptor.Identifier);
                }
            }

            return canExecute;
        }

        public override void Execute()
        {
            if (!CanExecute() || PageService == null)
            {
                return;
            }

            CredentialManagementPage page = null;

            // Without a break, the last credential management page found on the monitor is the one
            // reused.
            foreach (var element in this.Workspace.ActiveMonitor.Pages)
            {
                var candidate = element as CredentialManagementPage;
                if (candidate != null)
                {
                    page = candidate;
                }
            }

            if (page == null)
            {
                // When none is open, a new page is created, initialized with the workspace and
                // added before it is activated.
                page = new CredentialManagementPage();
                page.Initialize(this.Workspace);
                this.Workspace.ActiveMonitor.Pages.Add(page);
            }

            if (page != null)
            {
                this.Workspace.ActiveMonitor.ActivePage = page;
                // The editor opens only after the page is active, and it shows only this one
                // entity.
                page.CurrentView.ShowEditor(Entity);
            }
        }
    }
}
