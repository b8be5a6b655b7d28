// Written from its callers in 039 (the default badge printer, the print badge action, the credential management page
// and the assign card dialog ask the workspace for it): the workspace's badge printing, a service the module registers
// (ModuleBase.Load creates every IService of the module). It prints through the module's badge service on the printer
// the user picks in a print dialog; a credential is printed with the badge design last chosen for it.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Workspace.Services;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleAccessControl.Services
{
    public sealed class PrintService : IService, IPrintService
    {
        private IWorkspace m_workspace;

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = (IWorkspace)workspace;
        }

        /// <summary>Prints the credentials' badges, a cardholder's being all its credentials'; one print dialog for them all.</summary>
        public void PrintBadge(IEnumerable<Guid> entities)
        {
            var manager = m_workspace.Proxy.EntityManager;
            var credentials = new List<IBOCredential>();
            foreach (Guid guid in entities)
            {
                var credential = manager.GetEntity<IBOCredential>(guid);
                if (credential != null)
                {
                    credentials.Add(credential);
                    continue;
                }
                var cardholder = manager.GetEntity<IBOCardholder>(guid);
                if (cardholder != null)
                    foreach (Guid owned in cardholder.Credentials)
                    {
                        credential = manager.GetEntity<IBOCredential>(owned);
                        if (credential != null)
                            credentials.Add(credential);
                    }
            }
            credentials.RemoveAll(credential => credential.LastSelectedBadgeTemplate == Guid.Empty);
            if (credentials.Count == 0)
                return;

            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return;
            foreach (var credential in credentials)
                Print(credential.EntityGuid, credential.LastSelectedBadgeTemplate, dialog);
        }

        public bool PrintBadge(Guid credential, Guid badge)
        {
            if (badge == Guid.Empty)
                return false;
            var dialog = new PrintDialog();
            return dialog.ShowDialog() == true && Print(credential, badge, dialog);
        }

        private bool Print(Guid credential, Guid badge, PrintDialog dialog)
        {
            var badgeService = m_workspace.Services.Get<IBadgeService>();
            if (badgeService == null)
                return false;
            try
            {
                IAsyncResult result = badgeService.BeginPrint(badge, credential, dialog, null, null);
                badgeService.EndPrint(result);
                // The badge service keeps the error printing ended with in its result.
                (result as Lantedor.AsyncResult)?.EndInvoke();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
