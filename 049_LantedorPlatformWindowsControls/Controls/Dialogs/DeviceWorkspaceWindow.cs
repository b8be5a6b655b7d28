// Written from its callers in 043 and 054 (the settings dialogs of one device or of several: the peripherals pages
// hand them the devices, the dialogs read them in RefreshData and write them in SaveData).
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Dialogs
{
    /// <summary>A dialog that edits one device (Device) or several at once (Devices).</summary>
    public class DeviceWorkspaceWindow : WorkspaceWindow
    {
        private IBODevice m_device;
        private IBODevice[] m_devices;

        public DeviceWorkspaceWindow()
        {
        }

        public DeviceWorkspaceWindow(IWorkspace workspace)
        {
            Initialize(workspace);
        }

        /// <summary>The one device edited; setting it reads the device into the dialog.</summary>
        public IBODevice Device
        {
            get { return m_device; }
            set
            {
                m_device = value;
                m_devices = null;
                LoadData();
            }
        }

        /// <summary>The devices edited together; setting them reads them into the dialog.</summary>
        public IBODevice[] Devices
        {
            get { return m_devices; }
            set
            {
                m_devices = value;
                m_device = null;
                LoadData();
            }
        }

        /// <summary>True once the user changed a setting that SaveData has not written yet.</summary>
        public bool HasChanges { get; set; }

        /// <summary>True while RefreshData reads the devices (changes made then are not the user's).</summary>
        protected bool IsLoading { get; set; }

        /// <summary>Writes the dialog's settings to the devices.</summary>
        public virtual void SaveData()
        {
            HasChanges = false;
        }

        /// <summary>The dialog's Close button: the dialog is accepted, and its caller saves the settings.</summary>
        protected void OnButtonCloseClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>Reads the devices into the dialog.</summary>
        protected virtual void RefreshData()
        {
        }

        private void LoadData()
        {
            IsLoading = true;
            try
            {
                RefreshData();
            }
            finally
            {
                IsLoading = false;
            }
            HasChanges = false;
        }

        /// <summary>The change callback of a dialog's dependency properties (054's output device dialog): a value
        /// changed while the devices are not being read is the user's change.</summary>
        protected static void OnPropertyValueChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var window = d as DeviceWorkspaceWindow;
            if (window != null && !window.IsLoading)
                window.HasChanges = true;
        }
    }
}
