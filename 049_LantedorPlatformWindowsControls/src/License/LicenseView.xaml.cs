/*
 * Provides the WPF code-behind for the licensing user control. It creates one instance of each
 * license page and a LicenseViewPresenter through property initializers, then hands the view to
 * the presenter before InitializeComponent loads the markup. The four button handlers forward
 * straight to the presenter. A host must call Initialize with a workspace, which stores it and
 * passes it to the pages. SelectedIndex proxies the tab selection of the segment control. Disposal
 * only records a flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Gui = Lantedor.Windows.Controls;
using System.Windows.Markup;

namespace Lantedor.Platform.Windows.Controls.License
{
    using System.Reflection;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.Platform.Shared;
    using Lantedor.Platform.Windows.Controls.LPR;

    /// <summary>
    /// License view for Security Center
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseView : UserControl, ICompositeLicenceView, IDisposable
    {
        #region Class variables

        /// <summary>
        /// Dispose(bool) sets this to true, and nothing in this class resets it.
        /// </summary>
        private bool m_disposed = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the selected tab
        /// </summary>
        public int SelectedIndex
        {
            // m_segmentControl is assigned by InitializeComponent, so the property only works once
            // the constructor has finished that call.
            get { return m_segmentControl.SelectedIndex; }
            set { m_segmentControl.SelectedIndex = value; }
        }

        /// <summary>
        /// Workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Licence view pages
        /// </summary>
        public LicenseAutoVuPage LicenseAutoVuPage { get; } = new LicenseAutoVuPage();
        public LicenseCertificates LicenseCertificatesPage { get; } = new LicenseCertificates();
        public LicenseMobile LicenseMobilePage { get; } = new LicenseMobile();
        public LicenseOmnicastPage LicenseOmnicastPage { get; } = new LicenseOmnicastPage();
        public LicenseOverviewPage LicenseOverviewPage { get; } = new LicenseOverviewPage();
        public LicensePurchaseOrderPage LicensePurchaseOrderPage { get; } = new LicensePurchaseOrderPage();
        public LicenseSecurityCenterPage LicenseSecurityCenterPage { get; } = new LicenseSecurityCenterPage();
        public LicensePlanManagerPage LicensePlanManagerPage { get; } = new LicensePlanManagerPage();
        public LicenseSynergisPage LicenseSynergisPage { get; } = new LicenseSynergisPage();
        public LicenseMissionControlPage LicenseMissionControlPage { get; } = new LicenseMissionControlPage();

        public LicenseViewPresenter Presenter { get; } = new LicenseViewPresenter();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseView()
        {
            // Auto-property initializers run before this body, so the presenter already sees every
            // page instance. However, XAML-named elements such as m_segmentControl are not
            // assigned yet at this point.
            Presenter.InitializeView(this);
            // This loads the markup for the partial class and assigns its named elements.
            InitializeComponent();
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Perform un-managed code cleaning
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) only sets m_disposed, so calling it more than once has no further
            // effect.
            Dispose(true);
            // Use SupressFinalize in case a subclass 
            // of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Inherit.
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            // The disposing argument is not consulted, so both paths just set the flag.
            m_disposed = true;
        }

        #endregion

        #region Events

        /// <summary>
        /// Button copy validation key click
        /// </summary>
        private void OnButtonCopyValidationKey(object sender, RoutedEventArgs e)
        {
            // Each click handler ignores its sender and event args and delegates to the matching
            // presenter method.
            Presenter.CopyValidationKey();
        }

        /// <summary>
        /// Button open license click
        /// </summary>
        private void OnButtonOpenLicense(object sender, RoutedEventArgs e)
        {
            Presenter.OpenLicense();
        }

        /// <summary>
        /// Button paste license click
        /// </summary>
        private void OnButtonPasteLicense(object sender, RoutedEventArgs e)
        {
            Presenter.PasteLicense();
        }

        /// <summary>
        /// Button save validation key click
        /// </summary>
        private void OnButtonSaveValidationKey(object sender, RoutedEventArgs e)
        {
            Presenter.SaveValidationKey();
        }
        #endregion

        #region ICompositeLicenceView

        /// <summary>
        /// Initialize the license view
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            // The workspace is stored before the pages run, so each page receives the same
            // instance that this view exposes through Workspace.
            Workspace = workspace;

            //Initialize license view sub plugins:
            LicenseAutoVuPage.Initialize(Workspace);
            LicenseOmnicastPage.Initialize(Workspace);
            LicenseOverviewPage.Initialize(Workspace);
            LicenseSecurityCenterPage.Initialize(Workspace);
            LicensePlanManagerPage.Initialize(Workspace);
            LicenseSynergisPage.Initialize(Workspace);
            LicenseMissionControlPage.Initialize(Workspace);
            LicenseMobilePage.Initialize(Workspace);
        }

        #endregion
    }
}
