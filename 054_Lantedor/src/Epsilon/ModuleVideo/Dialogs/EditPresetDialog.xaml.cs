/*
 * Hosts a PTZ preset selector inside a workspace dialog and exposes the selector's preset id as
 * its own. Initialize must run before PresetId means anything: it disposes any earlier selector,
 * creates a new one, places it in m_host, initializes it with the workspace and camera, and then
 * shows the cancel button only if the selector reports it is editable. The OK button sets a true
 * dialog result and closes the window. Disposal tears down the selector through the same unload
 * routine that Initialize uses.
 */
using Lantedor.Epsilon.Common.Interfaces.UI;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    /// <summary>
    /// Interaction logic for EditPresetDialog.xaml
    /// </summary>
    public partial class EditPresetDialog : WorkspaceWindow
    {
        /// <summary>
        /// Preset Id to default after initalization.
        /// </summary>
        public int PresetId
        {
            get
            {
                if (m_ptzSelector != null)
                {
                    return m_ptzSelector.PresetId;
                }

                // With no selector, whether before Initialize or after unloading, -1 is returned
                // in place of a preset id.
                return -1;
            }
            set
            {
                if (m_ptzSelector != null)
                {
                    // A value assigned before Initialize is dropped without error, so callers
                    // should set PresetId only after Initialize.
                    m_ptzSelector.PresetId = value;
                }
            }
        }

        /// <summary>
        ///   Constructor.
        /// </summary>
        public EditPresetDialog()
        {
            InitializeComponent();
            FlowDirection = Sentinel.Resources.TLanguage.CultureFlowDirection;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                UnloadComponent();
            }
        }
        
        private void OnButtonOkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        public void Initialize(IWorkspace workspace, IBOCamera camera)
        {
            Initialize(workspace);

            // A second call to Initialize first disposes the previous selector, so only one
            // selector is ever hosted.
            UnloadComponent();

            m_ptzSelector = new PtzPresetSelector();
            m_host.Content = m_ptzSelector;

            // Initialize after creating UI components.
            m_ptzSelector.Initialize(workspace, camera);
            // Hidden, unlike Collapsed, keeps the button's layout space reserved.
            m_btnCancel.Visibility = m_ptzSelector.IsEditable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Once the field is null, later calls do nothing, so this can run from both Initialize and
        /// Dispose.
        /// </summary>
        private void UnloadComponent()
        {
            if (m_ptzSelector != null)
            {
                m_ptzSelector.Dispose();
                m_host.Content = null;
                m_ptzSelector = null;
            }
        }
        
        private PtzPresetSelector m_ptzSelector;
    }
}
