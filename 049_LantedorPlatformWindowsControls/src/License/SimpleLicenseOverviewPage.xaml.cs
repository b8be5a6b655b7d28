/*
 * Hosts a license overview page as a user control. The constructor creates its presenter before
 * InitializeComponent, so XAML bindings find it when the markup loads. Initialize stores the
 * workspace and forwards it to that presenter, so it must be called before the presenter has a
 * workspace to work with.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// This class presents the ACM workspace overview page.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class SimpleLicenseOverviewPage : UserControl
    {
        #region Properties & Fields

        /// <summary>
        /// Registered with a null default; the constructor replaces it with a new presenter before
        /// the XAML is loaded.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(LicenseOverviewPagePresenter), typeof(SimpleLicenseOverviewPage), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the presenter.
        /// </summary>
        /// <value>The presenter.</value>
        public LicenseOverviewPagePresenter Presenter
        {
            get { return (LicenseOverviewPagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleLicenseOverviewPage()
        {
            // Assigned before InitializeComponent so bindings to Presenter resolve as the markup
            // loads.
            Presenter = new LicenseOverviewPagePresenter();
            InitializeComponent();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Stores the workspace first so the presenter is initialized with the same instance
            // this page exposes.
            Workspace = workspace;
            Presenter.Initialize(Workspace);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null until Initialize is called; only Initialize can set it.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion
    }
}
