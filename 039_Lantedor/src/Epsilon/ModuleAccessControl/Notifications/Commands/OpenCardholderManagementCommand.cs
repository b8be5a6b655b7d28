/*
 * A card-reader command that opens the cardholder editor for the entity passed at construction.
 * CanExecute needs the ChangeWorkspace privilege, a task descriptor for the cardholder management
 * page, and a page service that allows that task. Execute reuses a cardholder management page
 * already open on the active monitor, or creates one, initializes it and adds it to the monitor.
 * It then makes that page active and shows the editor for the entity.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands
{
    using System;

    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Tasks;
    using Lantedor.Synergis.Windows.Data.Tasks;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace.Pages;
    using CommonImages = Lantedor.Sentinel.Common.Enumerations.Images;

    internal class OpenCardholderManagementCommand : CardReaderCommand
    {
        public OpenCardholderManagementCommand(IWorkspace workspace, Guid entity)
            : base(workspace, entity)
        {
            ImageSource = ImageProvider.GetImageSource(CommonImages.SmallImage.TbIconBadgeSearch);
            Text = "Open in cardholder manager";
        }

        public override bool CanExecute()
        {
            // Starts as false, so a missing privilege, descriptor or page service disables the
            // command.
            var canExecute = false;

            if (Workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace))
            {
                var descriptor = TaskProvider.GetTaskDescriptor(typeof(CardholderManagementPage));
                if (descriptor != null && PageService != null)
                {
                    // PageService is checked here as well, since Execute checks it only after
                    // CanExecute has run.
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

            CardholderManagementPage page = null;

            // The editor receives a list that holds only this entity.
            var entities = new System.Collections.Generic.List<Guid> { Entity };

            // The loop does not break, so if several cardholder management pages are open, the
            // last one found is used.
            foreach (var element in this.Workspace.ActiveMonitor.Pages)
            {
                var candidate = element as CardholderManagementPage;
                if (candidate != null)
                {
                    page = candidate;
                }
            }

            if (page == null)
            {
                page = new CardholderManagementPage();
                // A new page is initialized with the workspace before it is added to the monitor's
                // pages.
                page.Initialize(this.Workspace);
                this.Workspace.ActiveMonitor.Pages.Add(page);
            }

            this.Workspace.ActiveMonitor.ActivePage = page;
            page.CurrentView.ShowCardholderEditor(Entity, entities);
        }
    }
}
