using System;
using System.Linq;
using Lantedor.AccessControl.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor
{
    /// <summary>
    /// Opens the editor of one device of an access-control unit (written from its caller, the unit's peripherals page):
    /// the VertX editors for a device of a VertX unit (the extension types the peripherals page reads as VertX), the SMC
    /// editors for the others; the input, output or reader editor by the device's type.
    /// </summary>
    public class DeviceConfigurationManager
    {
        private readonly IWorkspace m_workspace;
        private readonly Guid m_device;

        public DeviceConfigurationManager(IWorkspace workspace, Guid device)
        {
            m_workspace = workspace;
            m_device = device;
        }

        /// <summary>Shows the device's editor; true when the user saved it, false when it was closed or the device has no editor.</summary>
        public bool OpenConfigurationEditor(bool hasPrivilegeToEdit)
        {
            var manager = m_workspace?.Proxy?.EntityManager;
            var device = manager?.GetEntity<IBODevice>(m_device);
            if (device == null)
                return false;
            IBOEntity owner = device.Parents.Select(p => manager.GetEntity<IBOInterfaceModule>(p)).FirstOrDefault(m => m != null) ?? (IBOEntity)device;
            var unit = owner.Parents.Select(p => manager.GetEntity<IBOAccessControlUnit>(p)).FirstOrDefault(u => u != null);
            var vertx = unit != null && (unit.ExtensionType == (byte)AccessControlExtensionsType.Vertx || unit.ExtensionType == (byte)AccessControlExtensionsType.VertxV1000
                || unit.ExtensionType == (byte)AccessControlExtensionsType.VertxV2000);
            switch (device.DeviceType)
            {
                case DeviceType.Input:
                    if (vertx)
                    {
                        var vertxInput = new VertXInputEditorPresenter();
                        vertxInput.Initialize(m_workspace, device, hasPrivilegeToEdit);
                        return vertxInput.ShowDialog();
                    }
                    var input = new SMCInputEditorPresenter();
                    input.Initialize(m_workspace, device, hasPrivilegeToEdit);
                    return input.ShowDialog();
                case DeviceType.Output:
                    if (vertx)
                    {
                        var vertxOutput = new VertXOutputEditorPresenter();
                        vertxOutput.Initialize(m_workspace, device, hasPrivilegeToEdit);
                        return vertxOutput.ShowDialog();
                    }
                    var output = new SMCOutputEditorPresenter();
                    output.Initialize(m_workspace, device, hasPrivilegeToEdit);
                    return output.ShowDialog();
                case DeviceType.Reader:
                    if (vertx)
                    {
                        var vertxReader = new VertXReaderEditorPresenter();
                        vertxReader.Initialize(m_workspace, device, hasPrivilegeToEdit);
                        return vertxReader.ShowDialog();
                    }
                    var reader = new SMCReaderEditorPresenter();
                    reader.Initialize(m_workspace, device, hasPrivilegeToEdit);
                    return reader.ShowDialog();
                default:
                    return false;
            }
        }
    }
}
