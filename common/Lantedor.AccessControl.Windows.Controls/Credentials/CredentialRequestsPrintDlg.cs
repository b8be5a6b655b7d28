// Written from its caller (039's card requests dialog): prints the badges of the requested credentials with the
// printer the user picked, each with the design its request names (else the credential's last one).
using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.AccessControl.Windows.Controls.Badges;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    public class CredentialRequestsPrintDlg : BadgePrintDialog
    {
        private readonly IBadgePrinter m_printer;
        private List<Guid> m_credentials = new List<Guid>();

        public CredentialRequestsPrintDlg(IBadgePrinter printer)
        {
            m_printer = printer;
        }

        public void Initialize(IWorkspace workspace, List<Guid> credentials)
        {
            Initialize(workspace);
            m_credentials = credentials;
        }

        protected override IBadgePrinter Printer => m_printer;

        protected override void PrintAll()
        {
            foreach (Guid guid in m_credentials)
            {
                var credential = Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(guid);
                if (credential == null)
                    continue;
                var request = credential.GetCredentialRequest();
                PrintCredential(guid, request != null && request.BadgeTemplate != Guid.Empty ? request.BadgeTemplate : credential.LastSelectedBadgeTemplate);
            }
        }
    }
}
