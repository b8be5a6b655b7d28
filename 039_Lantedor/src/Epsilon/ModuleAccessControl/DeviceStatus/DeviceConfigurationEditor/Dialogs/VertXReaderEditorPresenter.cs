/*
 * Presenter behind the reader editor dialog. Initialize loads the unit's descriptor, copies the
 * device's reader type into the bindable ReaderType property and creates the dialog, which
 * ShowDialog then shows modally. Saving asks for synchronization confirmation, applies the logical
 * id and name, and copies ReaderType back to the device. It then persists through SaveState before
 * closing with a true result.
 */
using System.Windows;
using Lantedor.AccessControl.Business.Extension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    public class VertXReaderEditorPresenter : BaseDevicePresenter
    {
        #region Private Properties

        private IReader m_readerDescriptor;
        private VertXReaderEditor m_readerEditor;

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty ReaderTypeProperty = DependencyProperty.Register(
            nameof(ReaderType),
            typeof(DeviceReaderType),
            typeof(VertXReaderEditorPresenter),
            new PropertyMetadata(DeviceReaderType.Unknown, PropertyChangedCallback));

        #endregion

        #region Public Properties

        public DeviceReaderType ReaderType
        {
            get { return (DeviceReaderType)GetValue(ReaderTypeProperty); }
            set { SetValue(ReaderTypeProperty, value); }
        }
		#endregion

		#region Construction and Death
		#endregion

		#region Implementation of IDevicePresenter

		/// <summary>
		/// DialogResult can be set only while the window is shown modally; true is reserved for a
		/// completed save.
		/// </summary>
		public void CloseDlg(bool result = false)
        {
            if (m_readerEditor != null)
            {
                m_readerEditor.DialogResult = result;
                m_readerEditor.Close();
            }
        }

        public override void Initialize(IWorkspace workspace, IBODevice device, bool hasPrivilegeToEdit)
        {
            Guard.ArgumentNotNull(device, nameof(device));
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            base.Initialize(workspace, device, hasPrivilegeToEdit);

            // Without an access control unit, no descriptor or manufacturer is set, but the dialog
            // is still created and ReaderType still loaded.
            if (AccessControlUnit != null)
            {
                var reader = DeviceExtensionManager.Instance.GetReader(AccessControlUnit.ExtensionType, Device.XmlData);
                if (reader != null)
                {
                    m_readerDescriptor = reader;
                }

                //Descriptors for display
                DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);                
                Manufacturer = "HID";                
            }

            m_readerEditor = new VertXReaderEditor(workspace, this) { Owner = Application.Current.MainWindow };
            // Read from the device outside the unit check, so ReaderType reflects the device even
            // when no unit exists.
            ReaderType = Device.ReaderType;
            InitializationCompleted = true;
        }

        /// <summary>
        /// Each failed step returns with the dialog open. ReaderType reaches the device only after
        /// confirmation, logical id and name succeed, and the dialog closes with true only after
        /// SaveState succeeds.
        /// </summary>
        public void SaveConfiguration()
        {
            if (IsDirty == false)
            {
                CloseDlg();
                return;
            }

            if (!ValidateSynchronisation())
                return;

            if (!SetLogicalId())
                return;

            if (!SetDeviceName())
                return;

            Device.ReaderType = ReaderType;

            if (SaveState() == false)
                return;

            CloseDlg(true);
        }

        /// <summary>
        /// Returns true only for a dialog ended by CloseDlg(true). The editor is disposed on
        /// return, and only a new Initialize creates another.
        /// </summary>
        public bool ShowDialog()
        {
            if (m_readerEditor == null)
                return false;

            using (m_readerEditor)
            {
                bool? result = m_readerEditor.ShowDialog();

                if (result != null && (bool)result)
                {
                    return true;
                }
            }
            return false;
        }

        

        /// <summary>
        /// Returns true without asking when nothing changed; otherwise the user's answer decides,
        /// and false makes SaveConfiguration stop before anything is applied.
        /// </summary>
        private bool ValidateSynchronisation()
        {
            if (IsDirty == false)
                return true;

            return UnitSynchronizationHelper.AskUserConfirmation();
        }
        #endregion
    }
}
