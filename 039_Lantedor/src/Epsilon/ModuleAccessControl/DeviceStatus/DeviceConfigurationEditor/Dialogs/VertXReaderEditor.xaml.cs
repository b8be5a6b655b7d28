/*
 * Modal editor window for a device reader. It keeps its presenter in a dependency property and
 * relays the cancel and save clicks to it, holding no logic of its own. The presenter is set
 * before the XAML content is built, and the title joins two localized strings with a space.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    /// <summary>
    /// Interaction logic for VertXReaderEditor.xaml
    /// </summary>
    public partial class VertXReaderEditor : WorkspaceWindow
    {
        #region Dependency Properties

        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(
            nameof(Presenter),
            typeof(VertXReaderEditorPresenter),
            typeof(VertXReaderEditor),
            new PropertyMetadata(default(VertXReaderEditorPresenter)));

        #endregion

        #region Private Properties

        

        #endregion

        #region Private Vars

        #endregion

        #region Internal Controls

        #endregion

        #region Public Properties

        public VertXReaderEditorPresenter Presenter
        {
            get { return (VertXReaderEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        #endregion
        #region Construction and Death

        public VertXReaderEditor(IWorkspace workspace, VertXReaderEditorPresenter presenter)
        {
            Initialize(workspace);

            Presenter = presenter;

            // Runs after Presenter is set, so the XAML-defined content is built with the presenter
            // already present.
            InitializeComponent();

            Title = $"{TLanguage.GetString(1577)} {TLanguage.GetString(572)}";

        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Cancelling goes through the presenter, which sets the dialog result and closes this
        /// window.
        /// </summary>
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            Presenter.CloseDlg();
        }

        /// <summary>
        /// The presenter confirms, validates and persists the changes, closing this window only
        /// when the save succeeds.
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
