/*
 * Modal editor window for a device output. It stores its presenter in a dependency property and
 * forwards the cancel and save clicks to it without logic of its own. The constructor sets the
 * presenter before the XAML content is built, and the title joins two localized strings with a
 * space.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    /// <summary>
    /// Interaction logic for VertXOutputEditor.xaml
    /// </summary>
    public partial class VertXOutputEditor : WorkspaceWindow
    {
        #region Dependency Properties

        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(
            nameof(Presenter),
            typeof(VertXOutputEditorPresenter),
            typeof(VertXOutputEditor),
            new PropertyMetadata(default(VertXOutputEditorPresenter)));

        #endregion

        #region Private Properties

       

        #endregion

        #region Private Vars

        #endregion

        #region Internal Controls

        #endregion

        #region Public Properties

        public VertXOutputEditorPresenter Presenter
        {
            get { return (VertXOutputEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        #endregion

        #region Construction and Death

        public VertXOutputEditor(IWorkspace workspace, VertXOutputEditorPresenter presenter)
        {
            Initialize(workspace);

            Presenter = presenter;

            // Comes after Presenter is set, so the XAML-defined content is created with the
            // presenter already available.
            InitializeComponent();

            Title = $"{TLanguage.GetString(1577)} {TLanguage.GetString(1536)}";
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Cancels through the presenter, which sets the dialog result and closes this window.
        /// </summary>
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            Presenter.CloseDlg();
        }

        /// <summary>
        /// The presenter validates and persists the changes and closes this window only when saving
        /// succeeds.
        /// </summary>
        private void OnButtonSaveClicked(object sender, RoutedEventArgs e)
        {
            Presenter.SaveConfiguration();
        }

        #endregion

        #region Helpers

        #endregion
    }
}
