// Written from its caller in 054 (the temporary video permission dialog adds the certificates picked here; the
// dialog's XAML is not in the checkout: this plainest form lists the user's personal certificates not chosen yet).
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.VideoSurveillance.Module.Granting
{
    public class SelectCertificateDlg : WorkspaceWindow
    {
        private readonly ListBox m_list = new ListBox { SelectionMode = SelectionMode.Extended, DisplayMemberPath = "Thumbprint" };

        public SelectCertificateDlg()
        {
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80 };
            ok.Click += (s, e) => DialogResult = true;
            var panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(m_list);
            Content = panel;
        }

        public IEnumerable<CertificateItem> SelectedCertificates => m_list.SelectedItems.Cast<CertificateItem>().ToList();

        /// <summary>Lists the certificates of the user's personal store, but those already chosen.</summary>
        public void Initialize(IWorkspace workspace, IEnumerable<CertificateItem> chosen)
        {
            Initialize(workspace);
            var taken = new HashSet<string>(chosen.Select(c => c.Thumbprint));
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                m_list.ItemsSource = store.Certificates.Cast<X509Certificate2>().Where(c => !taken.Contains(c.Thumbprint)).Select(c => new CertificateItem(c)).ToList();
            }
            finally
            {
                store.Close();
            }
        }
    }
}
