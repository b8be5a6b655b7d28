/*
 * Drives the reader editor dialog. Initialize builds the SMCReaderEditor window, looks up the
 * reader descriptor from the device XML, picks a reader settings control by interface type, and
 * records whether the user holds the maintenance-mode privilege. ShowDialog runs the window
 * modally and returns true only after a successful save. SaveConfiguration validates the logical
 * ID and name, lets whichever control is in the settings area write into the device, applies any
 * enabled/disabled change, and then saves. AlterReaderDescriptor is a static helper that edits
 * device XML through a reader formatter.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;
using System;
using System.Windows;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.AccessControl.Extensions.Interfaces;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    public class SMCReaderEditorPresenter : BaseDevicePresenter
    {
        #region Fields
        public bool m_refreshing;
        private SMCReaderEditor m_readerEditor;
        /// <summary>
        /// Null when there is no unit or the extension manager finds no reader in the device XML;
        /// LoadSpecificReaderSettings then installs nothing.
        /// </summary>
        private IReader m_readerDescriptor;
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Filled in Initialize from the MaintenanceMode privilege, and false by default.
        /// </summary>
        public static readonly DependencyProperty PrivilegeGrantedToShuntProperty = DependencyProperty.Register("PrivilegeGrantedToShunt", typeof(bool), typeof(SMCReaderEditorPresenter), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets if the user have the privilege to activate the Shunt mode.
        /// </summary>
        /// <value>
        ///  If <b>true</b>, the user is granted the privilege; otherwise, the user is not granted the privilege.
        /// </value>
        public bool PrivilegeGrantedToShunt
        {
            get { return (bool)GetValue(PrivilegeGrantedToShuntProperty); }
            set { SetValue(PrivilegeGrantedToShuntProperty, value); }
        }
        #endregion

        /// <summary>
        /// Does nothing if Initialize has not created the window. The result given here is what
        /// ShowDialog reports.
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
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentNotNull(workspace, "workspace");
            base.Initialize(workspace, device, hasPrivilegeToEdit);

            // Created before LoadSpecificReaderSettings, which places its control inside this
            // window.
            m_readerEditor = new SMCReaderEditor(workspace, this) { Owner = Application.Current.MainWindow };

            if (AccessControlUnit != null)
            {
                m_readerDescriptor = DeviceExtensionManager.Instance.GetReader(AccessControlUnit.ExtensionType, Device.XmlData);
                DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);

                if (m_readerDescriptor != null)
                {
                    var smcDescriptor = (m_readerDescriptor as ISMCDeviceDescriptor);
                    if (smcDescriptor != null)
                    {
                        Manufacturer = smcDescriptor.Manufacturer;
                        Description = smcDescriptor.Description;
                    }
                }
                // Unlike Manufacturer and Description, this is copied whenever a unit exists, even
                // when there is no reader descriptor.
                IsDisabled = Device.IsDisabled;
            }

            // Runs even when there is no unit, and returns at once if the descriptor or interface
            // module is missing.
            LoadSpecificReaderSettings();

            PrivilegeGrantedToShunt = workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.MaintenanceMode);
            InitializationCompleted = true;
        }

        /// <summary>
        /// With no changes, the dialog closes with false. If the logical-ID or name check fails,
        /// the method returns with the dialog still open.
        /// </summary>
        public void SaveConfiguration()
        {
            // Check if anything changed
            if (!IsDirty)
            {
                CloseDlg();
                return;
            }

            if (!SetLogicalId())
            {
                return;
            }
            if (!SetDeviceName())
            {
                return;
            }

            if ((AccessControlUnit != null))
            {
                IDeviceExtensionDescriptor descriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);
                // Any control in the settings area that implements ISpecificSettings saves here,
                // which includes the Mercury, STid and basic controls.
                if (descriptor != null)
                {
                    var control = m_readerEditor.m_specificUserControl.Content as ISpecificSettings;

                    if (control != null)
                    {
                        control.SaveData(descriptor, Device);
                    }
                }
            }

            // The state change is written to Device before SaveState, so it becomes part of what
            // gets saved. If saving then fails, the dialog stays open but Device already carries
            // the new flag.
            if (Device.IsDisabled != IsDisabled)
            {
                Device.IsDisabled = IsDisabled;
                Device.SetDeviceState(IsDisabled);
            }

            if (!SaveState())
            {
                return;
            }

            CloseDlg(true);
        }

        /// <summary>
        /// True only when the window closed through CloseDlg(true). Cancel, the no-change close or
        /// any other close gives false. The window is disposed when this returns.
        /// </summary>
        public bool ShowDialog()
        {
            if (m_readerEditor == null)
            {
                // should never happen
                return false;
            }

            using (m_readerEditor)
            {
                var result = m_readerEditor.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    return true;
                }
            }
            return false;
        }
        #region Private Methods
        /// <summary>
        /// Copies the device XML into an empty reader from the extension, lets alter change it,
        /// then writes the reader's XML back to the device. Nothing happens when the extension
        /// gives no empty reader.
        /// </summary>
        public static void AlterReaderDescriptor(IDeviceExtensionDescriptor extension, IBODevice device, Action<IDeviceSpecificXMLFormatter> alter)
        {
            var push = extension.CreateEmptyReader();
            if (push != null)
            {
                push.XmlData = device.XmlData;
                alter(push);
                SetReaderDescriptor(device, push);
            }
        }

        static void SetReaderDescriptor(IBODevice device, IDeviceSpecificXMLFormatter readerDescriptor)
        {
            device.XmlData = readerDescriptor.XmlData;
        }

        /// <summary>
        /// Chooses the settings control. When the descriptor maps the interface type to an XML
        /// type, a Mercury control is used only for MercuryReaderSpecificXml with non-blank
        /// specific XML, and any other mapped type leaves the area unchanged. When no XML type is
        /// mapped, the two STid interface types get the STid control and every other type gets the
        /// basic control.
        /// </summary>
        private void LoadSpecificReaderSettings()
        {
            if (m_readerDescriptor == null || InterfaceModule == null)
            {
                return;
            }

            ISpecificSettings control = null;
            var type = m_readerDescriptor.GetXmlType(InterfaceModule.InterfaceType);
            if (type != null)
            {
                // Blank specific XML means no control is installed, even for Mercury readers.
                if (!String.IsNullOrWhiteSpace(m_readerDescriptor.SpecificXmlInfo))
                {
                    if (type == typeof(MercuryReaderSpecificXml))
                    {
                        control = new MercuryReaderSettings(m_readerDescriptor, this);
                    }

                    if (control != null)
                    {
                        control.RefreshData();
                        m_readerEditor.m_specificUserControl.Content = (control as UserControl);
                    }
                }
            }
            else if (InterfaceModule.InterfaceType == AccessControlInterfaceType.STid1223_0 || InterfaceModule.InterfaceType == AccessControlInterfaceType.STid1223_1)
            {
                control = new STidReaderSettings(m_readerDescriptor, this);

                if (control != null)
                {
                    control.RefreshData();
                    m_readerEditor.m_specificUserControl.Content = (control as UserControl);
                }
            }
            else
            {
                // The basic control takes only the presenter, not the reader descriptor.
                var basicReaderSettings = new BasicReaderSettings(this);
                ((ISpecificSettings)basicReaderSettings).RefreshData();
                m_readerEditor.m_specificUserControl.Content = basicReaderSettings;
            }
        }

        #endregion
    }
}
