// Written from its caller (039's cardholder creator, "print a paper badge"): a paper badge is a credential of its own
// kind given to the cardholder, printed with the design and printer chosen.
using System;
using Lantedor.AccessControl.Windows.Controls.Badges;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    public class PrintPaperBadgeDlg : BadgePrintDialog
    {
        public PrintPaperBadgeDlg()
        {
            AddChoice("BadgeTemplate", Badges);
            AddChoice("Printer", Printers);
        }

        /// <summary>The cardholder (saved) the paper badge is given to.</summary>
        public CardholderModel Cardholder { get; set; }

        protected override void PrintAll()
        {
            var badge = Badges.SelectedValue is Guid guid ? guid : Guid.Empty;
            var manager = Workspace.Proxy.EntityManager;
            var cardholder = Cardholder == null ? null : manager.GetEntity<IBOCardholder>(Cardholder.Entity);
            if (cardholder == null || badge == Guid.Empty)
                return;
            var credential = manager.CreateEntity<IBOCredential>(EntityType.Credential);
            if (credential == null)
                return;
            credential.BeginEdit();
            credential.Name = cardholder.Name;
            credential.Cardholder = cardholder.EntityGuid;
            credential.CredentialType = CredentialType.PaperBadge;
            credential.AccessStatus = AccessStatus.Active;
            credential.LastSelectedBadgeTemplate = badge;
            credential.EndEdit();
            cardholder.AddCredential(credential.EntityGuid);
            manager.UpdateDS();
            PrintCredential(credential.EntityGuid, badge);
        }
    }
}
