using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// The licence viewer's page bases and the per-product pages that LicenseView creates. Display only:
// they show what the system's TLicenseInfo holds and turn nothing on.
namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>What a licence page shows: a title and icon, and the licence it is filled from.</summary>
    public abstract class LicensePagePresenter : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(LicensePagePresenter), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(LicensePagePresenter));

        public static readonly DependencyProperty IsContainingSupportedLicensesProperty =
            DependencyProperty.Register("IsContainingSupportedLicenses", typeof(bool), typeof(LicensePagePresenter), new PropertyMetadata(false));

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>True when at least one item of the page is part of the licence (the page is then worth showing).</summary>
        public bool IsContainingSupportedLicenses
        {
            get { return (bool)GetValue(IsContainingSupportedLicensesProperty); }
            set { SetValue(IsContainingSupportedLicensesProperty, value); }
        }

        /// <summary>Fills the page from the licence.</summary>
        public abstract void UpdateLicense(TLicenseInfo licenseInfo);

        /// <summary>Shows how much of each licensed item the system uses; nothing by default.</summary>
        public virtual void UpdateLicenseUsage(IBOSystemConfiguration config)
        {
        }
    }

    /// <summary>
    /// A licence page listing licence items (OptionsLicensePagePresenter.LicenseList). Once initialized it
    /// is filled from the system configuration's licence and usage; with no licence it stays empty.
    /// </summary>
    public class OptionsLicensePage : UserControl
    {
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(OptionsLicensePagePresenter), typeof(OptionsLicensePage));

        public OptionsLicensePagePresenter Presenter
        {
            get { return (OptionsLicensePagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        public IWorkspace Workspace { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            Refresh();
        }

        /// <summary>Reads the licence again from the Directory the workspace is logged on to.</summary>
        public void Refresh()
        {
            IDatastoreProxy proxy = Workspace == null ? null : Workspace.Proxy;
            if (Presenter == null || proxy == null || !proxy.IsLoggedOn)
                return;
            IBOSystemConfiguration config = proxy.EntityManager.SystemConfiguration;
            if (config == null || config.License == null)
                return;
            Presenter.UpdateLicense(config.License);
            Presenter.UpdateLicenseUsage(config);
        }
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseOmnicastPage : OptionsLicensePage
    {
        public LicenseOmnicastPage()
        {
            Presenter = new LicenseOmnicastPagePresenter();
            InitializeComponent();
        }
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseSecurityCenterPage : OptionsLicensePage
    {
        public LicenseSecurityCenterPage()
        {
            Presenter = new LicenseSecurityCenterPagePresenter();
            InitializeComponent();
        }
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseSynergisPage : OptionsLicensePage
    {
        public LicenseSynergisPage()
        {
            Presenter = new LicenseSynergisPagePresenter();
            InitializeComponent();
        }
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseMobile : OptionsLicensePage
    {
        public LicenseMobile()
        {
            Presenter = new LicenseMobilePresenter();
            InitializeComponent();
        }
    }

    /// <summary>
    /// The certificates page of the licence view. The licence the Directory reports (TLicenseInfo) lists
    /// no certificates here, so the page has nothing of its own to fill; the view never gives it a workspace.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseCertificates : UserControl
    {
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicensePlanManagerPage : OptionsLicensePage
    {
        public LicensePlanManagerPage()
        {
            Presenter = new LicensePlanManagerPagePresenter();
            InitializeComponent();
        }
    }
}
