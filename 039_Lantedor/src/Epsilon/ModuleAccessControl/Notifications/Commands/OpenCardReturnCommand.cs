/*
 * A card-reader command that opens the dialog for returning a temporary card, for the cardholder
 * and card given at construction. The base gets Guid.Empty, so the command targets no entity.
 * CanExecute starts from the base result. When the user holds the ChangeWorkspace privilege, the
 * cardholder management page carries exactly one TaskAttribute, and a page service exists, that
 * result is replaced by whether the page service allows the task. Execute checks again and then
 * shows the dialog modally, owned by the active monitor's window.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands
{
    using System;

    using Lantedor.AccessControl.Resources;
    using Lantedor.AccessControl.Windows.Controls.Credentials;
    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Epsilon.Common.Interfaces.Tasks;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Controls;
    using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Windows.Controls;
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    internal class OpenCardReturnCommand : CardReaderCommand
    {
        private readonly CardholderModel m_cardholder;
        private readonly CredentialModel m_credential;
        public OpenCardReturnCommand(IWorkspace workspace, CardholderModel cardholder, CredentialModel credential)
            :
            base(workspace, Guid.Empty)
        {
            m_cardholder = cardholder;
            m_credential = credential;
            ImageSource = ImageProvider.GetImageSource(Images.SmallImage.TbIconBadgeOut);
            Text = "Return temporary Card";
        }
        public override bool CanExecute()
        {
            // The base result stands when the privilege is missing, the attribute count is not
            // exactly one, or no page service is available.
            var canExecute = base.CanExecute();

            if (Workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace))
            {
                // Passing true makes inherited TaskAttributes count, so the length check covers
                // the whole class hierarchy.
                var att = typeof(CardholderManagementPage).GetCustomAttributes(typeof(TaskAttribute), true);
                if (att.Length == 1)
                {
                    var taskService = att[0] as TaskAttribute;

                    if (taskService != null && PageService != null)
                    {
                        canExecute = PageService.CanExecuteTask(taskService.Id);
                    }
                }
            }

            return canExecute;
        }
        public override void Execute()
        {
            if (CanExecute())
            {
                // ShowDialog blocks until the dialog closes, and the using block then disposes it.
                using (var returnCardDialog = new ReturnCardDlg(Workspace))
                {
                    returnCardDialog.Owner = Workspace.ActiveMonitor.Window;
                    returnCardDialog.Cardholder = m_cardholder;
                    returnCardDialog.TemporaryCard = m_credential;
                    returnCardDialog.ShowDialog();
                }
            }
        }
    }
}
