/*
 * Drives a staging screen where the user builds intrusion unit configurations, picks a target
 * intrusion detection role, and deploys, exports, imports, duplicates or removes them. The
 * constructor wires the commands, resolves the intrusion panel enroller, loads manufacturers right
 * away and roles in the background, and subscribes to entity events that keep the role list
 * current. The view reports its multi-selection through SelectedUnits and then
 * OnSelectedUnitsChanged. That sets SelectedUnit, which swaps in the unit's settings controls;
 * their Modified events write valid settings back onto the unit. Deploy turns each unit into
 * enrollment requests carrying an XML payload.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Interfaces;
using Lantedor.IntrusionDetection.Module.Converters;
using Lantedor.IntrusionDetection.Module.Dialogs;
using Lantedor.IntrusionDetection.Module.Extensions;
using Lantedor.IntrusionDetection.Module.Staging.Converters;
using Lantedor.IntrusionDetection.Module.Staging.Data;
using Lantedor.IntrusionDetection.Module.Staging.Utilities;
using Lantedor.IntrusionDetection.Module.ViewModels;
using Lantedor.IntrusionDetection.UnitExtensions;
using Lantedor.Platform.Interfaces;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sdk.Intrusion;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Serializers.Deserializers;
using Lantedor.Serializers.Serializers;
using Lantedor.Synergis.Common.DirectoryAPI;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Synergis.Routables.Actions.Unit;
using Lantedor.Synergis.Routables.Common.LantedorServer;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Routables.Util.UnitEnrollment;
using Lantedor.Threading.Tasks;
using Lantedor.Windows.Controls;
using IntrusionDetection.UnitDiscovery;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Application = System.Windows.Application;
using AddIntrusionUnitInfo = Lantedor.Synergis.Routables.Actions.Unit.AddIntrusionUnitInfo;

namespace Lantedor.IntrusionDetection.Module.Staging.ViewModels
{
    /// <summary>
    /// IDisposable is used only to detach the entity manager handlers; the workspace and enroller
    /// are not disposed here.
    /// </summary>
    internal class StagingViewModel : BindableBase, IDisposable
    {
        private readonly DelegateCommand m_addIntrusionUnitConfigCommand;
        private readonly DelegateCommand m_deployIntrusionUnitConfigCommand;
        private readonly DelegateCommand m_duplicateIntrusionUnitConfigCommand;
        /// <summary>
        /// Enroller for intrusion detection panels, taken from the enrollment service and
        /// initialized in the constructor; deploy hands it the built unit infos.
        /// </summary>
        private readonly IntrusionUnitEnroller m_enroller;
        private readonly DelegateCommand m_exportIntrusionUnitConfigCommand;
        private readonly DelegateCommand m_importIntrusionUnitConfigCommand;
        private readonly DelegateCommand m_removeIntrusionUnitConfigCommand;
        private readonly IWorkspace m_workspace;

        /// <summary>
        /// Roles offered as deployment targets. They are filled by SetIntrusionManagers and then
        /// kept in step by OnEntityAdded and OnEntityRemoved.
        /// </summary>
        private ObservableCollection<EntityItem> m_intrusionManagers;

        private ObservableCollection<StagedUnitViewModel> m_stagedUnits;

        private EntityItem m_selectedIntrusionManager;

        /// <summary>
        /// Settings editors supplied by the selected unit. They are replaced on selection or
        /// product change and set to null when nothing is selected.
        /// </summary>
        private IXSettingsControl m_stagingControl;

        private IXSettingsControl m_enrollmentControl;

        /// <summary>
        /// Set once by Dispose. Dispatcher callbacks queued earlier check it, so they stop touching
        /// the collections after disposal.
        /// </summary>
        private bool m_isDisposed;

        private StagedUnitViewModel m_selectedUnit;

        private ManufacturerItem m_defaultManufacturer;

        #region Commands

        public ICommand AddIntrusionUnitConfigCommand => m_addIntrusionUnitConfigCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Manufacturer given to units created by AddStagedUnit. It defaults to the first
        /// manufacturer, and adding does nothing while it is null.
        /// </summary>
        public ManufacturerItem DefaultManufacturer
        {
            get => m_defaultManufacturer;
            set => SetProperty(ref m_defaultManufacturer, value);
        }

        public ObservableCollection<EntityItem> IntrusionManagers
        {
            get => m_intrusionManagers;
            set => SetProperty(ref m_intrusionManagers, value);
        }

        public ObservableCollection<StagedUnitViewModel> StagedUnits
        {
            get => m_stagedUnits;
            set => SetProperty(ref m_stagedUnits, value);
        }

        /// <summary>
        /// Assigned in the constructor by SetManufacturers; it raises no change notification.
        /// </summary>
        public ObservableCollection<ManufacturerItem> Manufacturers { get; set; }

        /// <summary>
        /// Role that deployment targets by Guid. It defaults to the first role found and is filled
        /// again by entity events whenever it is null.
        /// </summary>
        public EntityItem SelectedIntrusionManager
        {
            get => m_selectedIntrusionManager;
            set => SetProperty(ref m_selectedIntrusionManager, value);
        }

        /// <summary>
        /// Primary selected unit, set by OnSelectedUnitsChanged. Only the current unit has a
        /// PropertyChanged handler attached, so only it can trigger control reloads.
        /// </summary>
        public StagedUnitViewModel SelectedUnit
        {
            get => m_selectedUnit;
            set
            {
                // Captured before SetProperty overwrites the field, so the handler on the previous
                // unit can still be removed.
                var oldUnit = m_selectedUnit;
                // SetProperty returns false for the same instance, so re-selecting a unit neither
                // reloads controls nor attaches a second handler.
                if (SetProperty(ref m_selectedUnit, value))
                {
                    if (oldUnit != null) oldUnit.PropertyChanged -= OnSelectedUnitSubPropertyChanged;

                    if (m_selectedUnit != null)
                    {
                        // The reload reads m_selectedUnit, which already holds the new unit at
                        // this point.
                        ReloadUnitControls();
                        m_selectedUnit.PropertyChanged += OnSelectedUnitSubPropertyChanged;
                    }
                    else
                    {
                        EnrollmentControl = null;
                        StagingControl = null;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces both editors with fresh ones from the selected unit and requires m_selectedUnit
        /// to be non-null. Handlers are detached from the outgoing controls first, so a stale
        /// control cannot write its settings into whichever unit is selected now.
        /// </summary>
        private void ReloadUnitControls()
        {
            if (EnrollmentControl != null) EnrollmentControl.Modified -= OnEnrollmentCtlModified;

            if (StagingControl != null) StagingControl.Modified -= OnStagingCtlModified;

            // The unit picks the controls for its current product. Either control may be null,
            // which the checks below allow.
            m_selectedUnit.GetSpecificControls(out var enrollmentCtrl, out var stagingCtrl);
            EnrollmentControl = enrollmentCtrl;
            StagingControl = stagingCtrl;

            if (EnrollmentControl != null) EnrollmentControl.Modified += OnEnrollmentCtlModified;

            if (StagingControl != null) StagingControl.Modified += OnStagingCtlModified;
        }

        private void OnStagingCtlModified(object sender, EventArgs e)
        {
            // Settings are copied onto the unit only while the editor reports valid input, so an
            // invalid edit leaves the last valid settings on the unit.
            if (StagingControl?.IsValid == true)
                m_selectedUnit.StagingSettings = StagingControl.Settings;
        }

        private void OnEnrollmentCtlModified(object sender, EventArgs e)
        {
            if (EnrollmentControl?.IsValid == true)
                m_selectedUnit.EnrollmentSettings = EnrollmentControl.Settings;
        }

        /// <summary>
        /// A different product means different settings controls, so the editors are rebuilt; other
        /// property changes are ignored.
        /// </summary>
        private void OnSelectedUnitSubPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(StagedUnitViewModel.Product))
                ReloadUnitControls();
        }

        public IXSettingsControl EnrollmentControl
        {
            get => m_enrollmentControl;
            set => SetProperty(ref m_enrollmentControl, value);
        }

        public IXSettingsControl StagingControl
        {
            get => m_stagingControl;
            set => SetProperty(ref m_stagingControl, value);
        }

        public ICommand DeployIntrusionUnitConfigCommand => m_deployIntrusionUnitConfigCommand;

        public ICommand DuplicateIntrusionUnitConfigCommand => m_duplicateIntrusionUnitConfigCommand;

        public ICommand ExportIntrusionUnitConfigCommand => m_exportIntrusionUnitConfigCommand;

        public ICommand ImportIntrusionUnitConfigCommand => m_importIntrusionUnitConfigCommand;

        public ICommand RemoveIntrusionUnitConfigCommand => m_removeIntrusionUnitConfigCommand;

        /// <summary>
        /// Filled by the view with the current multi-selection. Call OnSelectedUnitsChanged after
        /// each change so that command states and SelectedUnit follow it.
        /// </summary>
        public List<StagedUnitViewModel> SelectedUnits { get; } = new List<StagedUnitViewModel>();

        #endregion

        #region Constructor

        /// <summary>
        /// The collections are created before the commands whose predicates read them. The enroller
        /// is resolved before anything can deploy.
        /// </summary>
        public StagingViewModel(IWorkspace workspace)
        {
            StagedUnits = new ObservableCollection<StagedUnitViewModel>();
            IntrusionManagers = new ObservableCollection<EntityItem>();

            m_addIntrusionUnitConfigCommand = new DelegateCommand(AddStagedUnit);
            m_removeIntrusionUnitConfigCommand = new DelegateCommand(RemoveIntrusionUnitConfig, CanRemoveUnit);
            m_duplicateIntrusionUnitConfigCommand = new DelegateCommand(DuplicateIntrusionUnitConfig, CanDuplicate);
            m_exportIntrusionUnitConfigCommand = new DelegateCommand(ExportIntrusionUnitConfig, HasStagedUnits);
            m_importIntrusionUnitConfigCommand = new DelegateCommand(ImportIntrusionUnitConfig);
            m_deployIntrusionUnitConfigCommand = new DelegateCommand(DeployIntrusionUnitConfig, HasStagedUnits);

            m_workspace = workspace;

            // First throws if no enroller is registered for intrusion detection panels, and the
            // cast throws if the enroller is not an IntrusionUnitEnroller.
            m_enroller = (IntrusionUnitEnroller)m_workspace.Services.Get<IUnitEnrollmentService>()
                                                           .UnitEnrollers.First(p => p.UnitType ==
                                                                                     UnitType.IntrusionDetectionPanel);
            m_enroller.Initialize(m_workspace);

            // Role loading is not awaited, so IntrusionManagers and SelectedIntrusionManager may
            // still be empty when the constructor returns. Manufacturers, by contrast, are ready
            // at once.
            TaskEx.FireAndForget(SetIntrusionManagers());
            SetManufacturers();

            // Both subscriptions are removed by Dispose(bool) on the disposing path.
            m_workspace.Proxy.EntityManager.EntityAdded += OnEntityAdded;
            m_workspace.Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
        }

        #endregion

        #region Dispose

        public virtual bool IsDisposed => m_isDisposed;

        
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Calls after the first return at once. The flag is set even when disposing is false, but
        /// only the disposing path unsubscribes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                m_workspace.Proxy.EntityManager.EntityAdded -= OnEntityAdded;
                m_workspace.Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
            }

            m_isDisposed = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only updates for role entities that resolve to an intrusion detection role are kept.
        /// Other entity types, other role types and roles the entity manager cannot return are
        /// dropped. Filtering runs on the calling thread, and the collection change is posted to
        /// the application dispatcher.
        /// </summary>
        private void OnEntityAdded(object sender, EntityAddedEventArgs e)
        {
            // Try to update server list (if new data concerns role)
            List<IBORole> roles = e.Updates.Where(u => u.EntityType == EntityType.Role).Select(u => m_workspace.Proxy.EntityManager.GetEntity<IBORole>(u.EntityGuid)).Where(r => r != null && r.RoleType == RoleGuids.IntrusionDetecion).ToList();

            if (roles.Count > 0)
            {
                // BeginInvoke returns at once and the lambda runs later, so it checks disposal
                // again before touching any state.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (m_isDisposed)
                    {
                        return;
                    }

                    // Append added entities
                    foreach (IBORole boRole in roles)
                    {
                        // Roles already listed are skipped, so a repeated event or an overlap with
                        // the initial query adds no duplicate.
                        if (IntrusionManagers.All(a => a.Guid != boRole.EntityGuid))
                        {
                            IntrusionManagers.Add(new EntityItem(m_workspace.Proxy, boRole));
                        }
                    }

                    // Select first
                    if (SelectedIntrusionManager == null)
                    {
                        // An existing choice is never replaced here; a role is picked only when
                        // the selection is empty.
                        SelectedIntrusionManager = IntrusionManagers.FirstOrDefault();
                    }
                }));
            }
        }

        /// <summary>
        /// Unlike the add handler, this does not check the role type. Any removed role whose Guid
        /// matches a listed item is dropped, and unmatched Guids are ignored.
        /// </summary>
        private void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Try to update server list (if removed data concerns role)
            List<EventInsertData> updates = e.Updates.Where(u => u.EntityType == EntityType.Role).ToList();

            if (updates.Count > 0)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (m_isDisposed)
                    {
                        return;
                    }

                    // Remove removed entities
                    foreach (EventInsertData update in updates)
                    {
                        EntityItem item = IntrusionManagers.FirstOrDefault(r => r.Guid == update.EntityGuid);

                        if (item != null)
                        {
                            IntrusionManagers.Remove(item);
                        }
                    }

                    // Select first
                    if (SelectedIntrusionManager == null)
                    {
                        // With an empty list, FirstOrDefault leaves the selection null.
                        SelectedIntrusionManager = IntrusionManagers.FirstOrDefault();
                    }
                }));
            }
        }

        /// <summary>
        /// Asks the SDK extension named by unitInfo.Extension to produce the name, after wrapping
        /// the info in the SDK's own AddIntrusionUnitInfo type. When no extension is found, the
        /// fixed name "Unit" is returned.
        /// </summary>
        internal static string GenerateUnitName(AddIntrusionUnitInfo unitInfo)
        {
            IntrusionExtension extension = SdkExtensionLoader.FindExtension(unitInfo.Extension);
            if (extension == null)
            {
                return "Unit";
            }

            return extension.GenerateUnitName(new Lantedor.Sdk.Intrusion.AddIntrusionUnitInfo(unitInfo));

        }

        /// <summary>
        /// Adds an Unreferenced Staging Unit
        /// </summary>
        private void AddStagedUnit()
        {
            // With no manufacturer available there is nothing to base a unit on, so the command
            // silently does nothing. The product may still be null if the manufacturer lists none.
            if (DefaultManufacturer == null)
                return;
            var defaultProduct = DefaultManufacturer.Products.FirstOrDefault();
            // The name uses the count before adding plus one, so with two units the new one is
            // "Config 3". After removing one of two units, adding produces "Config 2" again.
            var unit = new StagedUnitViewModel(string.Format("Config {0}", StagedUnits.Count + 1), DefaultManufacturer, defaultProduct);
            StagedUnits.Add(unit);

            // Export and deploy are gated by HasStagedUnits, so they must re-query after the count
            // changes.
            m_exportIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
            m_deployIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
        }

        private bool CanDuplicate()
        {
            // Duplication copies a single unit, so exactly one must be selected.
            return SelectedUnits.Count == 1;
        }

        private bool CanRemoveUnit()
        {
            return SelectedUnits.Count > 0;
        }

        private bool HasStagedUnits() => StagedUnits.Count > 0;

        /// <summary>
        /// Deploys all intrusion unit configuration to the server
        /// </summary>
        private void DeployIntrusionUnitConfig()
        {
            // A single try wraps the whole loop. An exception from any configuration stops the
            // remaining ones and is shown to the user; configurations already passed to the
            // enroller are not undone here.
            try
            {
                StagedUnits.ForEach(c =>
                        {
                            List<AddIntrusionUnitInfo> unitInfos = null;
                            // The endpoint settings, given the product's extension, produce the
                            // units to add for this configuration. A configuration that yields
                            // none is skipped.
                            unitInfos = c.UnitEndPointSettings.GetAddUnitInfos(c.Product.Extension).ToList();

                            if (!unitInfos.Any())
                                return;

                            // Enrollment and staging settings are sent together under one Root
                            // element. Either part is left out when null, so a configuration with
                            // neither sends an empty <Root />.
                            XElement settingsElement = new XElement("Root");
                            if (c.EnrollmentSettings != null)
                                settingsElement.Add(c.EnrollmentSettings);
                            if (c.StagingSettings != null)
                                settingsElement.Add(c.StagingSettings);

                            String payload = settingsElement.ToString();

                            // Every info from one configuration gets the same payload, product,
                            // manufacturer and unconnected flag.
                            foreach (AddIntrusionUnitInfo unitInfo in unitInfos)
                            {
                                unitInfo.CreateEvenWhenUnconnected = c.CreateUnconnected;
                                // Write down information set by the configurator
                                unitInfo.Settings = payload;
                                unitInfo.Product = c.Product.ProductName;
                                unitInfo.Manufacturer = c.Manufacturer.Name;
                                // A port or IP range can produce several units from one
                                // configuration. Each then gets a name generated by the extension
                                // instead of all sharing the configured UnitName.
                                unitInfo.AlarmPanelName = c.UnitEndPointSettings.IsPortRangeEnabled ||
                                                          c.UnitEndPointSettings.IsIpRangeEnabled
                                                              ? GenerateUnitName(unitInfo)
                                                              : c.UnitName;
                            }

                            if (unitInfos.Count > 0)
                                m_enroller.AddUnits(unitInfos, SelectedIntrusionManager.Guid, true);
                        });
            }
            catch (Exception ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// Duplicate an Intrusion Unit Configuration
        /// </summary>
        private void DuplicateIntrusionUnitConfig()
        {
            // Duplication reuses the serialization path. The selected unit is converted to
            // settings, rebuilt against the current manufacturer list, and the first rebuilt unit
            // is appended.
            List<StagedUnitSettings> stagedUnitList = new List<StagedUnitSettings>
            {
                ModelConverter.Convert(SelectedUnits[0])
            };

            StagedUnits.Add(ModelConverter.BuildIntrusionUnitConfigList(stagedUnitList, Manufacturers.ToList()).FirstOrDefault());
        }

        /// <summary>
        /// Replaces the staged list with units read from XML in the format GetSerializedState
        /// writes. Deserializing and rebuilding happen before Clear, so if parsing throws, the
        /// current list is left as it was.
        /// </summary>
        internal void LoadSerializedState(String data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<StagedUnitSettings>));
            var stagedUnitList = ModelConverter.BuildIntrusionUnitConfigList(serializer.Deserialize(new StringReader(data)) as List<StagedUnitSettings>, Manufacturers.ToList());
            StagedUnits.Clear();
            stagedUnitList.ForEach((p) => StagedUnits.Add(p));
            m_deployIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
            m_exportIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Each unit goes through ModelConverter.Convert, and the resulting
        /// List&lt;StagedUnitSettings&gt; is written as one XML document. This is the form
        /// LoadSerializedState and the import command read back.
        /// </summary>
        internal String GetSerializedState()
        {
            var myList = StagedUnits.Select(ModelConverter.Convert).ToList();

            XmlSerializer serializer = new XmlSerializer(typeof(List<StagedUnitSettings>));
            StringBuilder sb = new StringBuilder();

            using (StringWriter outStream = new StringWriter(sb))
            {
                serializer.Serialize(outStream, myList);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Exports staged intrusion unit configuration to a file
        /// </summary>
        private void ExportIntrusionUnitConfig()
        {
            try
            {
                // The file gets a .txt extension by default, but its content is the XML from
                // GetSerializedState. Dialog and write errors are reported to the user instead of
                // thrown.
                SaveFileDialog dlg = new SaveFileDialog { DefaultExt = "txt", AddExtension = true };
                if (dlg.ShowDialog() == true)
                {
                    File.WriteAllText(dlg.FileName, GetSerializedState());
                }
            }
            catch (Exception ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// Imports staged intrusion unit configuration from a file
        /// </summary>
        private void ImportIntrusionUnitConfig()
        {
            // The dialog is shown outside the try, so only read and load errors are reported.
            // Cancelling leaves the list unchanged.
            OpenFileDialog dlg = new OpenFileDialog { Title = "Select a Staging File to import" };
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    String filename = dlg.FileName;
                    LoadSerializedState(File.ReadAllText(filename));
                }
                catch (Exception ex)
                {
                    EmoMessageBox.ShowException(ex);
                }
            }
        }

        /// <summary>
        /// Removes an Intrusion Unit Configuration from the user interface
        /// </summary>
        private void RemoveIntrusionUnitConfig()
        {
            // The original collection in changed so we clone it.
            var selectedUnits = SelectedUnits.ToList();

            // Remove selected elements
            foreach (var stagedUnit in selectedUnits)
            {
                // Remove ignores units that are no longer in the list.
                StagedUnits.Remove(stagedUnit);
            }

            // Removing may empty the list, which must disable export and deploy.
            m_exportIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
            m_deployIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Retrieves all intrusion detection roles from the directory
        /// </summary>
        private async Task SetIntrusionManagers()
        {
            // Queries all role entities and keeps only intrusion detection roles. Guids that
            // GetEntity cannot resolve to an IBORole are skipped.
            EntityTypeQuery query = new EntityTypeQuery();
            query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.Role));
            WFEntityQueryResult result = await m_workspace.Proxy.EntityManager.EntityQueryAsync(query);

            foreach (Guid entity in result.Results)
            {
                IBORole role = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(entity);
                if (role != null && role.RoleType == RoleGuids.IntrusionDetecion)
                    IntrusionManagers.Add(new EntityItem(m_workspace.Proxy, role));
            }

            // Assigns the first role found, overwriting any selection an entity event made while
            // the query was running. The selection is null when no role matched.
            SelectedIntrusionManager = IntrusionManagers.FirstOrDefault();
        }

        /// <summary>
        /// Retrieves a list of Manufacturer items from the IUnitEnrollmentService
        /// </summary>
        private void SetManufacturers()
        {
            // Get all non-legacy intrusion unit extensions
            IEnumerable<IIntrusionUnitExtension> ulExtensions = m_workspace.Services
                .Get<IUnitEnrollmentService>().GetExtensions<IIntrusionUnitExtension>(UnitType.IntrusionDetectionPanel).Where(e => !e.IsLegacyExtension);
            // Legacy extensions are excluded. One ManufacturerItem is built per extension, so two
            // extensions reporting the same manufacturer give two items.
            Manufacturers = new ObservableCollection<ManufacturerItem>(
                ulExtensions.Select(e => new ManufacturerItem(e.Manufacturer)));
            // With no extensions, DefaultManufacturer is null and AddStagedUnit does nothing.
            DefaultManufacturer = Manufacturers.FirstOrDefault();
        }

        /// <summary>
        /// Called whenever the selection of staged units changes.
        /// </summary>
        public void OnSelectedUnitsChanged()
        {
            // Remove needs at least one selected unit and duplicate exactly one, so both are
            // re-evaluated. SelectedUnit then becomes the first selected unit, or null when
            // nothing is selected.
            m_removeIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
            m_duplicateIntrusionUnitConfigCommand.RaiseCanExecuteChanged();
            SelectedUnit = SelectedUnits.FirstOrDefault();
        }
        #endregion
    }
}
