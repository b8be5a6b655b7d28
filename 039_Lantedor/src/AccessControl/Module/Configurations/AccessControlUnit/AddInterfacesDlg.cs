/*
 * Hosts a dialog where the user picks an interface module descriptor for an access control unit,
 * and shows that descriptor's own editing control inside m_host. Initialize(workspace) gathers
 * descriptors from every access control manufacturer offered by the unit extension service. The
 * two overloads call it first, record the unit, then preselect a descriptor: the one matching an
 * existing module in edit mode, or a name-based default in creation mode. Setting
 * SelectedInterface rebuilds the hosted control through the dependency property callback, and OK
 * asks the descriptor to validate that control before closing with a true DialogResult.
 */
using System.Linq;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using Lantedor.AccessControl.Interfaces.UnitDiscovery;

using Lantedor.Platform.DataModel;
using Lantedor.Platform.DataModel.Queries;
using Lantedor.Sdk.Entities;
using Lantedor.Platform.Common.Exceptions;
using Lantedor.Platform.ReportControls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Data;

using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// Interaction logic for AddInterfacesDlg.xaml
    /// </summary>
    public partial class AddInterfacesDlg : WorkspaceWindow
    {
        /// <summary>
        /// Defaults to true, so a dialog set up only through the base Initialize reports creation
        /// mode; only the existing-module overload sets it false.
        /// </summary>
        public static readonly DependencyProperty IsCreationModeProperty = DependencyProperty.Register("IsCreationMode",
            typeof(bool), typeof(AddInterfacesDlg), new PropertyMetadata(true));
        /// <summary>
        /// Every change to SelectedInterface, including those made by the Initialize overloads,
        /// reaches OnPropertySelectedInterfaceChanged, which swaps the hosted control.
        /// </summary>
        public static readonly DependencyProperty SelectedInterfaceProperty = DependencyProperty.Register("SelectedInterface",
                typeof(IInterfaceModuleDescriptor), typeof(AddInterfacesDlg), new PropertyMetadata(null, OnPropertySelectedInterfaceChanged));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(AddInterfacesDlg), new PropertyMetadata(false));

        /// <summary>
        /// Manufacturers collected in Initialize(workspace) that implement
        /// IAccessControlManufacturer, in service order.
        /// </summary>
        private readonly List<IAccessControlManufacturer> m_manufacturers = new List<IAccessControlManufacturer>();
        /// <summary>
        /// Descriptors from all collected manufacturers, appended in manufacturer order; both
        /// preselection rules search this collection and Interfaces exposes it.
        /// </summary>
        private readonly ObservableCollection<IInterfaceModuleDescriptor> m_interfaces = new ObservableCollection<IInterfaceModuleDescriptor>();
        /// <summary>
        /// In edit mode this is resolved from the module's Unit reference rather than passed in.
        /// </summary>
        private IBOAccessControlUnit m_unit;
        /// <summary>
        /// Assigned only by the existing-module overload; in creation mode it stays null and is
        /// passed as null to GetManualAddUnitCtl.
        /// </summary>
        private IBOInterfaceModule m_interfaceModule;

        /// <summary>
        /// Returns null when no descriptor is selected or the host holds no UIElement; otherwise
        /// the descriptor reads the configuration from the control it created, so the result
        /// reflects what the user entered.
        /// </summary>
        public IInterfaceModuleConfiguration InterfaceConfiguration
        {
            get
            {
                IInterfaceModuleConfiguration result = null;
                var content = m_host.Content as UIElement;
                var descriptor = SelectedInterface;
                if (descriptor != null && content != null)
                {
                    result = descriptor.GetInterfaceConfiguration(content);
                }

                return result;
            }
        }

        /// <summary>
        /// Builds a new read-only wrapper on each get; callers see later additions to the backing
        /// collection but cannot change it.
        /// </summary>
        public IList<IInterfaceModuleDescriptor> Interfaces { get { return new ReadOnlyObservableCollection<IInterfaceModuleDescriptor>(m_interfaces); } }

        public bool IsCreationMode { get { return (bool)this.GetValue(IsCreationModeProperty); } private set { this.SetValue(IsCreationModeProperty, value); } }

        public IInterfaceModuleDescriptor SelectedInterface { get { return (IInterfaceModuleDescriptor)this.GetValue(SelectedInterfaceProperty); } set { this.SetValue(SelectedInterfaceProperty, value); } }

        public bool IsReadOnly { get { return (bool)this.GetValue(IsReadOnlyProperty); } set { this.SetValue(IsReadOnlyProperty, value); } }

        public AddInterfacesDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edit-mode entry point. It selects the first descriptor whose InterfaceTypes contain the
        /// module's interface type; if none matches, SelectedInterface keeps its prior value (null
        /// by default) and the host stays empty.
        /// </summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IBOInterfaceModule interfaceModule)
        {
            Initialize(workspace);

            m_interfaceModule = interfaceModule;
            m_unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(interfaceModule.Unit);

            var proInterfaceType = m_interfaceModule.InterfaceType;
            foreach (var descriptor in m_interfaces)
            {
                if (descriptor.InterfaceTypes.Contains(proInterfaceType))
                {
                    SelectedInterface = descriptor;
                    break;
                }
            }

            IsCreationMode = false;
        }

        /// <summary>
        /// Creation-mode entry point; m_unit is assigned before the selection so the control built
        /// for the default descriptor receives the unit.
        /// </summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IBOAccessControlUnit unit)
        {
            Initialize(workspace);
            m_unit = unit;

            // for the moment, we want to *by default* select the "Mercury" interface for the user during the unit
            // creation phase.
            SelectedInterface = m_interfaces.FirstOrDefault((IInterfaceModuleDescriptor x) => x.Name.ToLowerInvariant().Contains("mercury"));
            IsCreationMode = true;
        }

        /// <summary>
        /// Must run before any selection step, since both overloads search m_interfaces, which is
        /// empty until this loop fills it. The workspace must also be a
        /// Lantedor.Workspace.IWorkspace, or the cast throws. Without an IUnitExtensionService
        /// nothing is loaded and no descriptor can be selected.
        /// </summary>
        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);

            // Load up the manufacturers/modules.
            var unitExtensionSvc = ((Lantedor.Workspace.IWorkspace)workspace).Services.Get<IUnitExtensionService>();
            if (unitExtensionSvc != null)
            {
                foreach (var mfg in unitExtensionSvc.Manufacturers)
                {
                    // Skip the manufacturers that are not of type IAccessControlManufacturer.
                    if (!(mfg is Lantedor.AccessControl.Interfaces.UnitDiscovery.IAccessControlManufacturer))
                        continue;

                    var accessControlMfg = (Lantedor.AccessControl.Interfaces.UnitDiscovery.IAccessControlManufacturer)(mfg);
                    m_manufacturers.Add(accessControlMfg);
                    // A manufacturer that returns null still stays in m_manufacturers but
                    // contributes no descriptors.
                    var interfaces = accessControlMfg.GetInterfaceModules();
                    if (interfaces != null)
                    {
                        foreach (var descriptor in interfaces)
                        {
                            m_interfaces.Add(descriptor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the selected descriptor for a fresh control bound to the current unit and module; a
        /// null selection clears the host.
        /// </summary>
        private void OnSelectedInterfaceChanged()
        {
            UIElement element = null;
            var descriptor = SelectedInterface;
            if (descriptor != null)
            {
                element = descriptor.GetManualAddUnitCtl(Workspace, m_unit, m_interfaceModule);
            }

            m_host.Content = element;
        }

        /// <summary>
        /// Static dependency property callback; it forwards to the instance so the host content
        /// follows the property value.
        /// </summary>
        private static void OnPropertySelectedInterfaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as AddInterfacesDlg;
            if (that != null)
            {
                that.OnSelectedInterfaceChanged();
            }
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// With no descriptor or no hosted control, valid stays true and the dialog closes as
        /// accepted. A failed validation keeps the dialog open so the user can correct the input.
        /// </summary>
        private void OnButtonOkClick(object sender, RoutedEventArgs e)
        {
            bool valid = true;
            var content = m_host.Content as UIElement;
            var descriptor = SelectedInterface;
            if (descriptor != null && content != null)
            {
                valid = descriptor.Validate(content);
            }

            if (valid)
            {
                DialogResult = true;
                Close();
            }
        }
    }
}
