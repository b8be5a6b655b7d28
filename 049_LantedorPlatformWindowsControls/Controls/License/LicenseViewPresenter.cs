using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.License;
using Microsoft.Win32;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Presenter of the licence view: fills its pages from the licence the Directory reports, shows the
    /// pages that hold something, and runs the view's buttons through the workspace's licensing service
    /// (the validation key comes from it, a licence file goes to it and the Directory validates it). With no
    /// licensing service the buttons do nothing; nothing here makes or changes a licence.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseViewPresenter : DependencyObject
    {
        private const string ValidationKeyFilter = "Validation key (*.vk)|*.vk|All files (*.*)|*.*";
        private const string LicenseFilter = "License (*.lic)|*.lic|All files (*.*)|*.*";

        private LicenseView m_view;

        /// <summary>Attaches the view; its pages are filled each time it is loaded.</summary>
        public void InitializeView(LicenseView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (m_view != null)
            {
                m_view.Loaded -= OnViewLoaded;
            }

            m_view = view;
            m_view.Loaded += OnViewLoaded;
        }

        /// <summary>Copies the system's validation key to the clipboard.</summary>
        public void CopyValidationKey()
        {
            string key = GetValidationKey();
            if (!string.IsNullOrEmpty(key))
            {
                Clipboard.SetText(key);
            }
        }

        /// <summary>Saves the system's validation key to the file the user chooses.</summary>
        public void SaveValidationKey()
        {
            string key = GetValidationKey();
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            var dialog = new SaveFileDialog { Filter = ValidationKeyFilter, DefaultExt = ".vk", AddExtension = true };
            if (dialog.ShowDialog() == true)
            {
                File.WriteAllText(dialog.FileName, key);
            }
        }

        /// <summary>Gives the licence file the user chooses to the Directory, then shows the licence again.</summary>
        public void OpenLicense()
        {
            ILicensingService service = GetLicensingService();
            if (service == null)
            {
                return;
            }

            var dialog = new OpenFileDialog { Filter = LicenseFilter, CheckFileExists = true };
            if (dialog.ShowDialog() == true)
            {
                ApplyLicense(service, File.ReadAllText(dialog.FileName));
            }
        }

        /// <summary>Gives the licence text on the clipboard to the Directory, then shows the licence again.</summary>
        public void PasteLicense()
        {
            ILicensingService service = GetLicensingService();
            if (service == null || !Clipboard.ContainsText())
            {
                return;
            }

            ApplyLicense(service, Clipboard.GetText());
        }

        /// <summary>
        /// Reads the licence again: the overview and purchase order pages from the system configuration's
        /// licence, the product pages by themselves; then lists the pages worth showing.
        /// </summary>
        public void Refresh()
        {
            if (m_view == null)
            {
                return;
            }

            TLicenseInfo license = GetLicense();
            if (license != null)
            {
                m_view.LicenseOverviewPage.Presenter.UpdateLicense(license);
                m_view.LicensePurchaseOrderPage.Presenter.UpdateLicense(license);
            }

            foreach (OptionsLicensePage page in GetProductPages())
            {
                page.Refresh();
            }

            UpdateTabs();
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void ApplyLicense(ILicensingService service, string license)
        {
            if (string.IsNullOrWhiteSpace(license))
            {
                return;
            }

            if (service.ApplyLicense(license))
            {
                Refresh();
            }
        }

        private IEnumerable<OptionsLicensePage> GetProductPages()
        {
            yield return m_view.LicenseSecurityCenterPage;
            yield return m_view.LicenseOmnicastPage;
            yield return m_view.LicenseSynergisPage;
            yield return m_view.LicenseAutoVuPage;
            yield return m_view.LicensePlanManagerPage;
            yield return m_view.LicenseMissionControlPage;
            yield return m_view.LicenseMobilePage;
        }

        /// <summary>The overview first, then each product page holding a licensed item, then the purchase order when there is one.</summary>
        private void UpdateTabs()
        {
            TabControl tabs = m_view.m_segmentControl;
            if (tabs == null)
            {
                return;
            }

            int selectedIndex = tabs.SelectedIndex;
            tabs.Items.Clear();

            AddTab(tabs, m_view.LicenseOverviewPage.Presenter.Name, m_view.LicenseOverviewPage);
            foreach (OptionsLicensePage page in GetProductPages())
            {
                if (page.Presenter != null && page.Presenter.IsContainingSupportedLicenses)
                {
                    AddTab(tabs, page.Presenter.Name, page);
                }
            }

            LicensePurshaseOrderPagePresenter purchaseOrder = m_view.LicensePurchaseOrderPage.Presenter;
            if (purchaseOrder.WebContent != null && !string.IsNullOrEmpty(purchaseOrder.WebContent.Html))
            {
                AddTab(tabs, purchaseOrder.Name, m_view.LicensePurchaseOrderPage);
            }

            tabs.SelectedIndex = selectedIndex >= 0 && selectedIndex < tabs.Items.Count ? selectedIndex : 0;
        }

        private static void AddTab(TabControl tabs, string header, UIElement page)
        {
            // A page is shown by one tab at a time; detach it from the tab that showed it before.
            var oldTab = LogicalTreeHelper.GetParent(page) as TabItem;
            if (oldTab != null)
            {
                oldTab.Content = null;
            }

            tabs.Items.Add(new TabItem { Header = header, Content = page });
        }

        private TLicenseInfo GetLicense()
        {
            IDatastoreProxy proxy = m_view.Workspace == null ? null : m_view.Workspace.Proxy;
            if (proxy == null || !proxy.IsLoggedOn)
            {
                return null;
            }

            IBOSystemConfiguration config = proxy.EntityManager.SystemConfiguration;
            return config == null ? null : config.License;
        }

        private ILicensingService GetLicensingService()
        {
            if (m_view == null || m_view.Workspace == null || m_view.Workspace.Services == null)
            {
                return null;
            }

            return m_view.Workspace.Services.Get<ILicensingService>();
        }

        private string GetValidationKey()
        {
            ILicensingService service = GetLicensingService();
            return service == null ? null : service.GetValidationKey();
        }
    }
}
