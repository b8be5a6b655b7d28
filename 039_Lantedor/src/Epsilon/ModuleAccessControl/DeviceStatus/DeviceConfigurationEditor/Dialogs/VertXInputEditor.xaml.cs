/*
 * Modal editor window for a device input. It holds its presenter in a dependency property and
 * passes each button click (cancel, refresh, save) straight to that presenter. It keeps no data or
 * logic of its own. The constructor assigns the presenter before building the XAML content, and
 * the title joins two localized strings with a space.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    /// <summary>
    /// Interaction logic for VertXInputEditor.xaml
    /// </summary>
    public partial class VertXInputEditor : WorkspaceWindow
    {
        #region Dependency Properties

        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(
            nameof(Presenter),
            typeof(VertXInputEditorPresenter),
            typeof(VertXInputEditor),
            new PropertyMetadata(default(VertXInputEditorPresenter)));

        #endregion

        #region Private Properties

     

        #endregion

        #region Private Vars

        #endregion

        #region Internal Controls

        #endregion

        #region Public Properties

        public VertXInputEditorPresenter Presenter
        {
            get { return (VertXInputEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        #endregion
        #region Construction and Death

        public VertXInputEditor(IWorkspace workspace, VertXInputEditorPresenter presenter)
        {
            Initialize(workspace);

            Presenter = presenter;

            // Runs after Presenter is assigned, so the presenter is already in place when the
            // XAML-defined content is created.
            InitializeComponent();

            Title = $"{TLanguage.GetString(1577)} {TLanguage.GetString(1535)}";
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Cancelling is left to the presenter, which owns how the window ends.
        /// </summary>
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            Presenter.CloseDlg();
        }
        
        /// <summary>
        /// The refresh request goes straight to the presenter; the window holds no values to update
        /// itself.
        /// </summary>
        private void OnButtonRefreshClicked(object sender, RoutedEventArgs e)
        {
            Presenter.RefreshADValuesClicked();
        }

        /// <summary>
        /// Saving, and any decision to close afterwards, is handled by the presenter.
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
