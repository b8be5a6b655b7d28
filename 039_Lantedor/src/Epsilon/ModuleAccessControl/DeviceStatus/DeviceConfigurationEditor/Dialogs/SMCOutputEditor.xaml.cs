/*
 * Code-behind for the modal output editor window. It holds no logic of its own: both buttons go to
 * the SMCOutputEditorPresenter it is given, and that presenter creates this window, fills its
 * specific-settings area and decides when it closes.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Conventions;
using Lantedor.Platform.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificOutputSettings;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.AccessControl.Extensions.Interfaces;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    /// <summary>
    ///     Interaction logic for SMCOutputEditor.xaml
    /// </summary>
    public partial class SMCOutputEditor : WorkspaceWindow
    {
        /// <summary>
        /// Initialize and the Presenter assignment both run before InitializeComponent, so the
        /// workspace and presenter are already set when the markup loads. The title is two
        /// localized strings joined by a space.
        /// </summary>
        public SMCOutputEditor(IWorkspace workspace, SMCOutputEditorPresenter presenter)
        {
            Initialize(workspace);
            Presenter = presenter;
            InitializeComponent();
            Title = string.Format("{0} {1}", Sentinel.Resources.TLanguage.GetString(Enumerations.LID_DeviceConfigurationEditorDialogTitleCreate), Sentinel.Resources.TLanguage.GetString(1536));
        }

        #region Dependency properties

        /// <summary>
        /// The property is registered without default metadata, so it is null until the constructor
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(SMCOutputEditorPresenter), typeof(SMCOutputEditor));
        public SMCOutputEditorPresenter Presenter
        {
            get { return (SMCOutputEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }
        #endregion

        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            // Closes with DialogResult false, so the presenter's ShowDialog returns false.
            Presenter.CloseDlg();
        }

        private void OnButtonSaveClicked(object sender, RoutedEventArgs e)
        {
            // The window does not close itself here; the presenter closes it only after a
            // successful save or when nothing changed.
            Presenter.SaveConfiguration();
        }
    }
}
