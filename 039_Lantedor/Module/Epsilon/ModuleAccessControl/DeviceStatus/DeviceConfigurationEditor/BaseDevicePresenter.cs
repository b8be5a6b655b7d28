using System.Linq;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor
{
    /// <summary>
    /// The base of the presenters of the device editors (VertX and SMC inputs, outputs and readers): the device edited,
    /// the interface module and access-control unit it hangs under (read through its parents), the unit extension's
    /// descriptor, whether the user may edit, and whether anything changed. Written from its six subclasses.
    /// </summary>
    public abstract class BaseDevicePresenter : DependencyObject
    {
        public IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy => Workspace?.Proxy;

        public IBODevice Device { get; private set; }

        /// <summary>The interface module the device is on; null for a device of the unit itself.</summary>
        public IBOInterfaceModule InterfaceModule { get; protected set; }

        /// <summary>The access-control unit the device (or its interface module) belongs to.</summary>
        public IBOAccessControlUnit AccessControlUnit { get; protected set; }

        /// <summary>The unit extension's description of the unit, which the editors read their limits from.</summary>
        public IDeviceExtensionDescriptor DeviceExtensionDescriptor { get; protected set; }

        public bool HasPrivilegeToEdit { get; private set; }

        /// <summary>True once a value of the editor changed; the editor saves only then.</summary>
        public bool IsDirty { get; set; }

        /// <summary>The maker of the device, as the unit extension's descriptor names it.</summary>
        public string Manufacturer { get; set; }

        /// <summary>The device's description, as the unit extension's descriptor gives it.</summary>
        public string Description { get; set; }

        /// <summary>Set once the editor is filled; changes made before do not count as the user's edits.</summary>
        public bool InitializationCompleted { get; set; }

        /// <summary>Whether the device is disabled: read from the device, written back to it when the editor saves.</summary>
        public bool IsDisabled { get; set; }

        public virtual void Initialize(IWorkspace workspace, IBODevice device, bool hasPrivilegeToEdit)
        {
            Workspace = workspace;
            Device = device;
            DeviceName = device?.Name;
            HasPrivilegeToEdit = hasPrivilegeToEdit;
            var manager = Proxy?.EntityManager;
            if (manager == null || device == null)
                return;
            InterfaceModule = device.Parents.Select(p => manager.GetEntity<IBOInterfaceModule>(p)).FirstOrDefault(m => m != null);
            IBOEntity owner = (IBOEntity)InterfaceModule ?? device;
            AccessControlUnit = owner.Parents.Select(p => manager.GetEntity<IBOAccessControlUnit>(p)).FirstOrDefault(u => u != null);
        }

        /// <summary>The name the device is saved under; the device's own until changed.</summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// The logical id step of the save. The editors show no logical id field (their XAML names none) and the
        /// Directory gives a device's logical id to read only here, so the device keeps its own.
        /// </summary>
        protected bool SetLogicalId()
        {
            return Device != null;
        }

        /// <summary>The name step of the save: a blank name is refused and the dialog stays open; a changed one is put on the device.</summary>
        protected bool SetDeviceName()
        {
            if (Device == null || string.IsNullOrWhiteSpace(DeviceName))
                return false;
            if (Device.Name != DeviceName)
                Device.Name = DeviceName;
            return true;
        }

        /// <summary>The values are on the device: the proxy sends them to the Directory; false when they were not written.</summary>
        protected bool SaveState()
        {
            var manager = Proxy?.EntityManager;
            return manager != null && manager.UpdateDS();
        }

        /// <summary>The change callback of the editors' dependency properties: a changed value marks the editor as changed.</summary>
        protected static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseDevicePresenter)d).OnPropertyChanged();
        }

        /// <summary>Marks the editor as changed.</summary>
        public void OnPropertyChanged()
        {
            if (InitializationCompleted)
                IsDirty = true;
        }
    }
}
