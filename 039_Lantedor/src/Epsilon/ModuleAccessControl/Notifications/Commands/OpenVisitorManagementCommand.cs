/*
 * A card-reader command that brings the visitor management page to the front. The base gets
 * Guid.Empty, so no entity is involved. CanExecute needs the ChangeWorkspace privilege, a task
 * descriptor for the page, and a page service that allows that task. Execute reuses the page if it
 * is open on the active monitor, otherwise creates, initializes and adds one, then only activates
 * it and opens no editor.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands
{
    using System;

    using CommonImages = Lantedor.Sentinel.Common.Enumerations.Images;

    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor.Management;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Tasks;
    using Lantedor.Synergis.Windows.Data.Tasks;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace.Pages;

    internal class OpenVisitorManagementCommand : CardReaderCommand
    {
        public OpenVisitorManagementCommand(IWorkspace workspace)
            : base(workspace, Guid.Empty)
        {
            ImageSource = ImageProvider.GetImageSource(CommonImages.SmallImage.TbIconVisitorManagement);
            Text = "Open visitor manager";
        }

        public override bool CanExecute()
        {
            // Starts as false, so a missing privilege, descriptor or page service disables the
            // command.
            var canExecute = false;

            if (Workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace))
            {
                var descriptor = TaskProvider.GetTaskDescriptor(typeof(VisitorManagementPage));
                if (descriptor != null && PageService != null)
                {
                    canExecute = PageService.CanExecuteTask(descriptor.Identifier);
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

            VisitorManagementPage page = null;

            // The loop does not break, so the last visitor management page found is the one
            // activated.
            foreach (var element in this.Workspace.ActiveMonitor.Pages)
            {
                var candidate = element as VisitorManagementPage;
                if (candidate != null)
                {
                    page = candidate;
                }
            }

            if (page == null)
            {
                // A new page is initialized with the workspace before it joins the monitor's
                // pages.
                page = new VisitorManagementPage();
                page.Initialize(this.Workspace);
                this.Workspace.ActiveMonitor.Pages.Add(page);
            }

            if (page != null)
            {
                this.Workspace.ActiveMonitor.ActivePage = page;
            }
        }
    }
}
