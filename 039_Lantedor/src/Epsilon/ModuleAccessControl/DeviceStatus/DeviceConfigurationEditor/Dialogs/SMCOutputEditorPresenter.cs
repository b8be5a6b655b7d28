/*
 * Drives the output editor dialog. Initialize builds the SMCOutputEditor window, reads the output
 * descriptor from the device XML and the unit's firmware version, and places a
 * MercuryOutputSettings control in the window for Mercury interface types on firmware 10.4 or
 * later. ShowDialog runs the window modally and reports whether it closed through a successful
 * save. SaveConfiguration is called from the window's Save button: it validates the logical ID and
 * name, lets the specific control write into the device, saves, and then applies any
 * enabled/disabled change. Initialize must run before ShowDialog, because the window exists only
 * after it.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificOutputSettings;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.AccessControl.Extensions.Interfaces;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    public class SMCOutputEditorPresenter : BaseDevicePresenter
    {
        #region Fields
        /// <summary>
        /// Overwritten only when the extension manager returns an output for the device XML;
        /// otherwise it keeps its earlier value, which is null on the first Initialize.
        /// </summary>
        private IOutput m_outputDescriptor;
        private SMCOutputEditor m_outputEditor;
        /// <summary>
        /// Set only for Synergis units whose firmware string parses as a Version. While it is null,
        /// the 10.4 check in LoadMercuryOutputSettings fails.
        /// </summary>
        private Version m_unitVersion;
        #endregion

        #region Dependency Properties
        /// <summary>Backing dependency property for SupportsContactType property.</summary>
        public static readonly DependencyProperty SupportsContactTypeProperty = DependencyProperty.Register
        (
            "SupportsContactType",
            typeof(bool),
            typeof(SMCOutputEditorPresenter),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Becomes true only when LoadMercuryOutputSettings installs the Mercury control, and
        /// SaveConfiguration checks it before asking that control to save.
        /// </summary>
        public bool SupportsContactType
        {
            get { return (bool)GetValue(SupportsContactTypeProperty); }
            set { SetValue(SupportsContactTypeProperty, value); }
        }
        #endregion

        /// <summary>
        /// Does nothing if Initialize never created the window. The result passed here is what
        /// ShowDialog reports, and the default false is the cancel path.
        /// </summary>
        public void CloseDlg(bool result = false)
        {
            if (m_outputEditor != null)
            {
                m_outputEditor.DialogResult = result;
                m_outputEditor.Close();
            }
        }

        public override void Initialize(IWorkspace workspace, IBODevice device, bool hasPrivilegeToEdit)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentNotNull(workspace, "workspace");
            // base.Initialize runs before anything below reads Device, AccessControlUnit or
            // InterfaceModule.
            base.Initialize(workspace, device, hasPrivilegeToEdit);
            // The window must exist before LoadMercuryOutputSettings, which writes into its
            // specific-settings area. The application's main window is set as its owner.
            m_outputEditor = new SMCOutputEditor(workspace, this) { Owner = Application.Current.MainWindow };

            // Must come before LoadMercuryOutputSettings, because the firmware check there reads
            // m_unitVersion.
            GetUnitVersion();

            if (AccessControlUnit != null)
            {
                var descriptor = DeviceExtensionManager.Instance.GetOutput(AccessControlUnit.ExtensionType, Device.XmlData);
                if (descriptor != null)
                {
                    m_outputDescriptor = descriptor;
                }

                DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);
                // Manufacturer, Description and IsDisabled are copied only when the output
                // descriptor is also an ISMCDeviceDescriptor; otherwise they keep their current
                // values.
                var smcDescriptor = (m_outputDescriptor as ISMCDeviceDescriptor);
                if (smcDescriptor != null)
                {
                    Manufacturer = smcDescriptor.Manufacturer;
                    Description = smcDescriptor.Description;

                    IsDisabled = Device.IsDisabled;
                }

                LoadMercuryOutputSettings();
            }
            InitializationCompleted = true;
        }

        /// <summary>
        /// When nothing is dirty, the dialog closes with false as if cancelled. If the logical-ID
        /// or name check fails, the method returns and leaves the dialog open so the entry can be
        /// corrected.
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
                var descriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);
                // The flag guards this call because the control in the settings area is the
                // Mercury one only when SupportsContactType was set during loading.
                if ((descriptor != null) && SupportsContactType)
                {
                    var control = (m_outputEditor.m_specificUserControl.Content as ISpecificSettings);

                    if (control != null)
                    {
                        // The control writes its settings into Device before SaveState persists
                        // it.
                        control.SaveData(descriptor, Device);
                    }
                }
            }

          
            // If saving fails, the dialog stays open and the enabled state is not applied.
            if (!SaveState())
            {
                return;
            }
            // The disabled state is pushed only after a successful save, and only when the user
            // changed the flag.
            if (Device.IsDisabled != IsDisabled)
            {
                Device.SetDeviceState(IsDisabled);
            }
            CloseDlg(true);
        }

        /// <summary>
        /// Returns true only when the window closed through CloseDlg(true), which means after a
        /// successful save. Cancel, the no-change close and any other close return false. The
        /// window is disposed on the way out.
        /// </summary>
        public bool ShowDialog()
        {
            if (m_outputEditor == null)
            {
                // should never happen
                return false;
            }

            using (m_outputEditor)
            {
                var result = m_outputEditor.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    return true;
                }
            }
            return false;
        }
        #region Private Methods

        /// <summary>
        /// Example: a Synergis unit reporting "10.4.2" yields Version 10.4.2, which passes the 10.4
        /// check. An unparsable string, a non-Synergis unit or a unit the entity manager does not
        /// return all leave the version null.
        /// </summary>
        private void GetUnitVersion()
        {
            m_unitVersion = null;
            // No lookup is made when there is no unit or its Guid is empty.
            if (AccessControlUnit == null || AccessControlUnit.EntityGuid == Guid.Empty)
            {
                return;
            }

            var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(AccessControlUnit.EntityGuid);
            Version version;
            if (unit != null && unit.AccessControlUnitType == AccessControlUnitType.Synergis && Version.TryParse(unit.FirmwareVersion, out version))
            {
                m_unitVersion = version;
            }
        }

        /// <summary>
        /// Installs the Mercury control only when every condition holds: an output descriptor and
        /// an interface module exist, the descriptor maps the interface type to
        /// MercuryOutputSpecificXml, the interface type is a Mercury one, and the firmware is at
        /// least 10.4. Otherwise SupportsContactType stays false and the settings area is left as
        /// it was.
        /// </summary>
        private void LoadMercuryOutputSettings()
        {
            var descriptor = m_outputDescriptor;
            if (descriptor != null && InterfaceModule != null)
            {
                var type = descriptor.GetXmlType(InterfaceModule.InterfaceType);
                if (type != null)
                {
                    if (type == typeof(MercuryOutputSpecificXml) && AccessControlInterfaceTypeHelper.MercuryInterfaceTypes.Contains(InterfaceModule.InterfaceType))
                    {
                        // 10.4 specifics
                        if (m_unitVersion != null && m_unitVersion >= new Version(10, 4))
                        {
                            SupportsContactType = true;
                            ISpecificSettings control = null;

                            control = new MercuryOutputSettings(descriptor, this);

                            // RefreshData runs before the control is placed in the window.
                            control.RefreshData();

                            m_outputEditor.m_specificUserControl.Content = (control as UserControl);
                        }
                    }
                }
            }
        }

        #endregion

        #region Static private Methods

        /// <summary>
        /// Round-trips the device XML. An empty output from the extension takes the device's
        /// current XML, the alter callback edits it, and the result is written back to
        /// device.XmlData. If the extension returns no empty output, the device is left unchanged.
        /// The output must implement IDeviceSpecificXMLFormatter, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public static void AlterOutputDescriptor(IDeviceExtensionDescriptor extension, IBODevice device, Action<IOutput> alter)
        {
            var push = extension.CreateEmptyOutput();
            if (push != null)
            {
                ((IDeviceSpecificXMLFormatter)push).XmlData = device.XmlData;
                alter(push);
                SetOutputDescriptor(device, push);
            }
        }

        /// <summary>
        /// Replaces the device's XML with the formatter's current XML.
        /// </summary>
        static void SetOutputDescriptor(IBODevice device, IDeviceSpecificXMLFormatter outputDescriptor)
        {
            device.XmlData = outputDescriptor.XmlData;
        }
        #endregion

    }
}
