/*
 * Hosts the license overview page and owns its presenter. The constructor creates the presenter
 * before InitializeComponent, so markup bindings to Presenter find an instance when they load.
 * Initialize must then be called with a workspace. The workspace is stored here and passed to the
 * presenter, whose UpdateLicense reads it.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.License
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseOverviewPage : UserControl
    {
        public LicenseOverviewPagePresenter Presenter
        {
            get { return (LicenseOverviewPagePresenter) GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register(
                "Presenter",
                typeof (LicenseOverviewPagePresenter),
                typeof (LicenseOverviewPage));

        public IWorkspace Workspace { get; private set; }

        public LicenseOverviewPage()
        {
            Presenter = new LicenseOverviewPagePresenter();
            InitializeComponent();
        }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            Presenter.Initialize(Workspace);
        }
    }
}
