// Written from its caller (039's badge printing tool command): prints the badges of the credentials checked, all with
// the design and printer chosen.
using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Windows.Controls.Badges
{
    public class BatchBadgePrintingDlg : BadgePrintDialog
    {
        private readonly ListBox m_credentials = new ListBox { MinHeight = 120, MaxHeight = 400 };

        public BatchBadgePrintingDlg()
        {
            AddChoice("Credentials", m_credentials);
            AddChoice("BadgeTemplate", Badges);
            AddChoice("Printer", Printers);
        }

        /// <summary>Lists the credentials, each with a box to check.</summary>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            var manager = workspace.Proxy.EntityManager;
            m_credentials.Items.Clear();
            foreach (Guid guid in manager.GetEntityList(EntityType.Credential))
            {
                var credential = manager.GetEntity<IBOEntity>(guid);
                if (credential != null)
                    m_credentials.Items.Add(new CheckBox { Content = credential.Name, Tag = guid });
            }
        }

        protected override void PrintAll()
        {
            var badge = Badges.SelectedValue is Guid guid ? guid : Guid.Empty;
            foreach (var box in m_credentials.Items.OfType<CheckBox>().Where(box => box.IsChecked == true))
                PrintCredential((Guid)box.Tag, badge);
        }
    }
}
