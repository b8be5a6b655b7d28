namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Platform.Windows.Controls;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SMCInputEditor.
    /// </summary>
    public partial class SMCInputEditor : WorkspaceWindow
    {
        #region #2 - Dependency properties

        /// <summary>
        /// Specifies the presenter used by the view.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(SMCInputEditorPresenter), typeof(SMCInputEditor));

        #endregion

        #region #3 - Properties

        /// <summary>
        /// Gets or sets the input presenter.
        /// </summary>
        public SMCInputEditorPresenter Presenter
        {
            get { return (SMCInputEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        #endregion

        #region #5 - Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SMCInputEditor"/> class.
        /// </summary>
        /// <param name="workspace">the workspace.</param>
        /// <param name="presenter">an input presenter.</param>
        public SMCInputEditor(IWorkspace workspace, SMCInputEditorPresenter presenter)
        {
            // Initialize runs before the presenter is assigned and before InitializeComponent, so
            // the workspace is already set when the XAML loads and the Presenter bindings find a
            // value on first load.
            Initialize(workspace);
            Presenter = presenter;
            InitializeComponent();

            // The title joins two localized strings with a single space between them, in the order
            // shown.
            Title = string.Format("{0} {1}", TLanguage.GetString(1577), TLanguage.GetString(1535));
        }
        #endregion

        #region #6 - Event methods
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            // Cancel closes with a false dialog result, so ShowDialog on the presenter returns
            // false.
            Presenter.CloseDlg();
        }

        private void OnButtonSaveClicked(object sender, RoutedEventArgs e)
        {
            // Saving can leave the dialog open when a validation or save step fails; the presenter
            // decides whether to close.
            Presenter.SaveConfiguration();
        }
        #endregion
    }
}
