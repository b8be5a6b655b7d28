/*
 * Window with three tabs: authorized cardholders, authorized locations and access diagnostics. The
 * constructor creates the pages, adds them as tabs and subscribes to proxy log-off so the window
 * closes when the session ends. The RunDiagnostics overloads select the diagnostic tab, load each
 * page with the same time and access point data, then run the diagnostic query.
 * SwitchToDiagnosticPage loads and runs only the diagnostic page. Dispose removes the log-off
 * handler, clears the tabs and disposes the pages.
 */
using Lantedor.AccessControl.Resources.Images;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Controls.CustomWindow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Lantedor.AccessControl.Module.Dialogs
{
    /// <summary>
    /// Interaction logic for TroubleshooterWindow.xaml
    /// </summary>
    public partial class TroubleshooterWindow : CustomWindow
    {
        private AccessDiagnosticPage m_accessDiagnosticPage;
        private AuthorizedCardholdersPage m_authorizedCardholdersPage;
        private AuthorizedLocationsPage m_authorizedLocationsPage;

        #region Properties

        private IDatastoreProxy Proxy { get; set; }

        private IWorkspace Workspace { get; set; }

        #endregion

        /// <summary>
        /// Initialize runs inside the constructor, so the pages exist before any public method is
        /// called. Workspace and Proxy must be set before it because the pages and the subscription
        /// use them.
        /// </summary>
        public TroubleshooterWindow(IWorkspace workspace)
        {
            InitializeComponent();

            Workspace = workspace;
            Proxy = workspace.Proxy;

            Initialize();
            FlowDirection = TLanguage.CultureFlowDirection;
        }


        /// <summary>
        /// Clean up any resources used by the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This object is being Disposed

                // Unhook from proxy events
                UnsubscribeProxy();
                // UnsubscribeProxy must run before Proxy is nulled; it checks Proxy, and reversing
                // the order would leave the log-off handler attached.
                Proxy = null;

                // Tab items are removed before their pages are disposed. The null checks and
                // nulling make a second Dispose(true) skip the page disposal.
                m_tab.Items.Clear();
                if (m_authorizedCardholdersPage != null)
                {
                    m_authorizedCardholdersPage.Dispose();
                    m_authorizedCardholdersPage = null;
                }

                if (m_authorizedLocationsPage != null)
                {
                    m_authorizedLocationsPage.Dispose();
                    m_authorizedLocationsPage = null;
                }

                if (m_accessDiagnosticPage != null)
                {
                    m_accessDiagnosticPage.Dispose();
                    m_accessDiagnosticPage = null;
                }
            }

            // Call base class
            base.Dispose(disposing);
        }

        private void OnProxyLogOff(object sender, LoggedOffEventArgs e)
        {
            Close();
        }

        public void RunDiagnostics(Guid cardholderGuid, DateTime dateTime, Guid accessPointGuid)
        {
            SelectTab(m_accessDiagnosticPage);
            m_accessDiagnosticPage.Load(cardholderGuid, dateTime, accessPointGuid);
            m_authorizedCardholdersPage.Load(dateTime, accessPointGuid);
            m_authorizedLocationsPage.Load(cardholderGuid, dateTime);

            // We have all information we need, automatically run the diagnostics
            m_accessDiagnosticPage.PerformQuery();
        }

        /// <summary>
        /// Like the first overload, but keyed by two credential Guids. The first credential also
        /// feeds the locations page, and actualResult goes to the query.
        /// </summary>
        public void RunDiagnostics(Guid credential1, Guid credential2, Guid accesspoint, DateTime dateTime, bool actualResult)
        {
            SelectTab(m_accessDiagnosticPage);
            m_accessDiagnosticPage.Load(credential1, credential2, accesspoint, dateTime);
            m_authorizedCardholdersPage.Load(dateTime, accesspoint);
            m_authorizedLocationsPage.Load(credential1, dateTime);
            m_accessDiagnosticPage.PerformQuery(actualResult);
        }

        /// <summary>
        /// Only the diagnostic page is loaded here; the other two tabs keep whatever they last
        /// showed.
        /// </summary>
        public void SwitchToDiagnosticPage(Guid cardholderGuid, DateTime dateTime, Guid accessPointGuid)
        {
            SelectTab(m_accessDiagnosticPage);
            m_accessDiagnosticPage.Load(cardholderGuid, dateTime, accessPointGuid);

            // We have all information we need, automatically run the diagnostics
            m_accessDiagnosticPage.PerformQuery();
        }

        /// <summary>
        /// Tabs appear in insertion order, and the cardholders page is also given this window. The
        /// subscription is made last, once all pages exist.
        /// </summary>
        private void Initialize()
        {
            m_authorizedCardholdersPage = new AuthorizedCardholdersPage(Workspace, this);
            InsertTabItem(m_authorizedCardholdersPage, 1841, Images.SmallImage.Person);

            m_authorizedLocationsPage = new AuthorizedLocationsPage(Workspace);
            InsertTabItem(m_authorizedLocationsPage, 1996, SmallImage.CredentialCard);

            m_accessDiagnosticPage = new AccessDiagnosticPage(Workspace);
            InsertTabItem(m_accessDiagnosticPage, 1842, SmallImage.Browse);

            Title = TLanguage.GetString(4176);

            SubscribeProxy();
        }

        /// <summary>
        /// Builds a header of a 16-pixel icon and localized text side by side, with the page itself
        /// as the tab content.
        /// </summary>
        private void InsertTabItem(UserControl content, int textId, Enum smallimage)
        {
            // Create header icon
            Image image = new Image();
            image.Height = 16;
            image.SnapsToDevicePixels = true;
            image.Source = ImageProvider.GetImageSource(smallimage);

            // Create header text
            TextBlock text = new TextBlock();
            text.Text = TLanguage.GetString(textId);
            text.Foreground = Brushes.White;
            text.Margin = new Thickness(2, 0, 0, 0);

            // Create header
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Children.Add(image);
            stackPanel.Children.Add(text);

            TabItem item = new TabItem();
            item.Header = stackPanel;
            item.Content = content;
            m_tab.Items.Add(item);
        }

        /// <summary>
        /// Matches by reference on Content. If no tab holds the page, the selection is left
        /// unchanged.
        /// </summary>
        private void SelectTab(UserControl content)
        {
            foreach (TabItem item in m_tab.Items)
            {
                if (item.Content == content)
                {
                    m_tab.SelectedItem = item;
                    return;
                }
            }
        }

        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff += OnProxyLogOff;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff -= OnProxyLogOff;
            }
        }
    }
}
