/*
 * Builds and drives a modal dialog that edits one input device of an access control unit.
 * Initialize reads the input descriptor from the device XML through the device extension manager,
 * subscribes to entity invalidation on the proxy, creates the editor window with this presenter,
 * and fills the editor's specific-settings area. ShowDialog needs Initialize first; the window's
 * Cancel and Save buttons call CloseDlg and SaveConfiguration, which set the dialog result and
 * close the window. While subscribed, every invalidation reloads the extension descriptor from the
 * unit, and AlterInputDescriptor edits device XML through a descriptor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificInputSettings;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common;
using Lantedor.Platform.Common.Interfaces;
using Lantedor.Sdk.Entities;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;
using Lantedor.Synergis.XmlBusinessObjects.AccessControlUnit.SpecificXml.SMC;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using Lantedor.AccessControl.Extensions.Interfaces;
    using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs;
    using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificInputSettings;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Common;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
    using Lantedor.Sentinel.DeviceExtension;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;
    using Lantedor.Synergis.Windows.Data.Presentation.Common;
    using Lantedor.Synergis.XmlBusinessObjects.AccessControlUnit.SpecificXml.SMC;
    using Lantedor.Sdk.Entities;

    /// <summary>
    /// Presenter for the input editor.
    /// </summary>
    public class SMCInputEditorPresenter : BaseDevicePresenter
    {
        #region #0 - Private attributes
        /// <summary>
        /// Set in Initialize only when the extension manager returns a descriptor for the device
        /// XML; while null, LoadSpecificInputSettings uses the base settings control and
        /// Manufacturer and Description are not set.
        /// </summary>
        private IInput m_inputDescriptor;
        /// <summary>
        /// Created near the end of Initialize; while it is null, ShowDialog returns false and
        /// CloseDlg does not touch a window.
        /// </summary>
        private SMCInputEditor m_inputEditor;
        #endregion

        #region #6 - Event methods
        /// <summary>
        /// Method that is called when the proxy is invalidating an entity.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityInvalidatedEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "Cannot be null")]
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // The event data is not inspected, so an invalidation of any entity reloads the
            // descriptor.
            RefreshDescriptor();
        }
        #endregion

        #region #1 - Presenter pattern methods
        /// <summary>
        /// Closes the current dialog.
        /// </summary>
        /// <param name="result">The result of the input dialog.</param>
        public void CloseDlg(bool result = false)
        {
            // Unsubscribing first stops descriptor reloads while the window closes.
            UnsubscribeProxy();
            if (m_inputEditor != null)
            {
                // On a window shown with ShowDialog, setting DialogResult ends the modal loop and
                // becomes its return value; Cancel passes false and a completed save passes true.
                m_inputEditor.DialogResult = result;
                m_inputEditor.Close();
            }
        }
        #endregion

        #region #2 - Public methods
        /// <summary>
        /// Initializes the device presenter
        /// </summary>
        /// <see cref="BaseDevicePresenter.Initialize"/>
        public override void Initialize(IWorkspace workspace, IBODevice device, bool hasPrivilegeToEdit)
        {
            // Both guards throw before base initialization, so a null argument leaves the
            // presenter state unchanged.
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentNotNull(workspace, "workspace");

            base.Initialize(workspace, device, hasPrivilegeToEdit);

            if (AccessControlUnit != null)
            {
                // The descriptor is parsed from the device XML using the unit's extension type;
                // DeviceExtensionDescriptor is replaced only when this parse returns a result.
                var inputDescriptor = DeviceExtensionManager.Instance.GetInput(AccessControlUnit.ExtensionType, Device.XmlData);
                if (inputDescriptor != null)
                {
                    m_inputDescriptor = inputDescriptor;
                    DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);
                }

                // This subscribes even when no descriptor was found; CloseDlg and the end of
                // ShowDialog unsubscribe.
                SubscribeProxy();

                // Only a descriptor implementing ISMCDeviceDescriptor supplies Manufacturer and
                // Description; a null or other descriptor leaves them as they were.
                var mercuryDescriptor = m_inputDescriptor as ISMCDeviceDescriptor;
                if (mercuryDescriptor != null)
                {
                    Manufacturer = mercuryDescriptor.Manufacturer;
                    Description = mercuryDescriptor.Description;
                }

                IsDisabled = Device.IsDisabled;
            }

            // The window comes after base initialization because its constructor takes this
            // presenter.
            m_inputEditor = new SMCInputEditor(workspace, this) { Owner = Application.Current.MainWindow };

            // Must follow creation of the editor, since it writes into the editor's
            // m_specificUserControl.
            LoadSpecificInputSettings();

            InitializationCompleted = true;
        }

        /// <summary>
        /// Saves the configuration.
        /// </summary>
        public void SaveConfiguration()
        {
            // With no changes, the dialog closes with a false result and nothing is written.
            if (!IsDirty)
            {
                CloseDlg();
                return;
            }

            // SetLogicalId, SetDeviceName and SaveState each return false to abort; the dialog
            // then stays open and none of the later steps run.
            if (!SetLogicalId())
            {
                return;
            }

            if (!SetDeviceName())
            {
                return;
            }

            if (AccessControlUnit != null)
            {
                var extension = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);
                if (extension != null)
                {
                    // The control placed by LoadSpecificInputSettings writes its values into the
                    // device; content not implementing ISpecificSettings is skipped.
                    var specificSettings = m_inputEditor.m_specificUserControl.Content as ISpecificSettings;
                    if (specificSettings != null)
                    {
                        specificSettings.SaveData(extension, Device);
                    }
                }
            }

            // The device state is written only when the disabled flag changed, so SetDeviceState
            // is not called for an unchanged device.
            if (Device.IsDisabled != IsDisabled)
            {
                Device.IsDisabled = IsDisabled;
                Device.SetDeviceState(IsDisabled);
            }

            if (!SaveState())
            {
                return;
            }

            // The true result is what makes ShowDialog return true.
            CloseDlg(true);
        }

        /// <summary>
        /// Creates a dialog to edit the input configuration.
        /// </summary>
        /// <returns>True if the device configuration has changed, otherwise false.</returns>
        public bool ShowDialog()
        {
            if (m_inputEditor == null)
            {
                return false;
            }

            // The window is disposed when the modal loop returns, whatever the result.
            using (m_inputEditor)
            {
                bool? result = m_inputEditor.ShowDialog();
                // This covers a window closed from its title bar, where CloseDlg never ran.
                UnsubscribeProxy();
                // A null result (no DialogResult set) and a false result both give false.
                if (result.HasValue && result.Value)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region #3 - Private methods
        private void LoadSpecificInputSettings()
        {
            if (AccessControlUnit == null)
            {
                return;
            }

            // A dedicated control needs an SMC input descriptor, an interface module, an XML type
            // for that module's interface type and non-blank SpecificXmlInfo; only the Mercury
            // type has one. Any failed condition falls through to BaseInputSettings below.
            var inputDescriptor = m_inputDescriptor as ISMCInputDescriptor;
            if (inputDescriptor != null) // Check if the specific inputDescriptor exist
            {
                if (InterfaceModule != null)
                {
                    //Check if the descriptor has specific info
                    var specificType = inputDescriptor.GetXmlType(InterfaceModule.InterfaceType);

                    if (specificType != null && !string.IsNullOrWhiteSpace(inputDescriptor.SpecificXmlInfo))
                    {
                        ISpecificSettings userControl = null;

                        if (specificType == typeof(MercuryInputSpecificXml))
                        {
                            userControl = new MercuryInputSettings(inputDescriptor, this);
                        }

                        if (userControl != null)
                        {
                            userControl.RefreshData();
                            // Data is loaded before the control is placed in the editor.
                            m_inputEditor.m_specificUserControl.Content = userControl as UserControl;
                            return;
                        }
                    }
                }
            }

            // Fallback control used whenever no specific control was created.
            var dummyUserControl = new BaseInputSettings(this);
            dummyUserControl.RefreshData();
            m_inputEditor.m_specificUserControl.Content = dummyUserControl;
        }
        #endregion

        #region #4 - Public static methods
        /// <summary>
        /// Alters the input descriptor.
        /// </summary>
        /// <param name="extension">extension description</param>
        /// <param name="device">input entity</param>
        /// <param name="alter">alter action</param>
        public static void AlterInputDescriptor(IDeviceExtensionDescriptor extension, IBODevice device,
            Action<ISMCInputDescriptor> alter)
        {
            // An empty input from the extension is loaded with the device's current XML, changed
            // by alter, then written back. If the extension cannot produce an ISMCInputDescriptor,
            // alter is never called and the device is unchanged.
            var readerDescriptor = extension.CreateEmptyInput() as ISMCInputDescriptor;
            if (readerDescriptor == null)
            {
                return;
            }

            readerDescriptor.XmlData = device.XmlData;

            alter(readerDescriptor);

            SetInputDescriptor(device, readerDescriptor);
        }

        private static void SetInputDescriptor(IBODevice device, ISMCInputDescriptor inputDescriptor)
        {
            device.XmlData = inputDescriptor.XmlData;
        }

        /// <summary>
        /// Refreshes the descriptor.
        /// </summary>
        private void RefreshDescriptor()
        {
            // The unit is read again by its guid; a null result keeps the old descriptor.
            // AccessControlUnit is non-null here because SubscribeProxy only runs when it is set.
            var accessControlUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(AccessControlUnit.EntityGuid);

            if (accessControlUnit != null)
            {
                DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(
                    accessControlUnit.ExtensionType, accessControlUnit.SpecificExtensionXml);
            }
        }

        /// <summary>
        /// Subscribes to proxy events
        /// </summary>
        private void SubscribeProxy()
        {
            // Without a proxy no handler is attached, so invalidations are not seen.
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Unsubscribes from proxy events
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }
        #endregion
    }
}
