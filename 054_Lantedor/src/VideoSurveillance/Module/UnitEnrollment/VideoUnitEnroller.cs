/*
 * Enrolls video units by sending add-unit actions through the workspace proxy to an archiver role,
 * then reports the results back to listeners. Initialize stores the workspace, loads the known
 * archivers, subscribes to proxy entity and routable events and looks up the enrollment and
 * extension services, and it must run before the other members are used. Units are added either
 * from discovery data, where the target role comes from SelectRole, or from manual entries made
 * through a reused dialog. Add-unit result actions arrive as proxy events and are buffered under a
 * lock and debounced by a 250 ms timer. They are then turned into status objects on the UI
 * dispatcher and raised through AddUnitStatusChanged, while entity added and removed events keep
 * the archiver list current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Interfaces.Services.UnitEnrollment;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Unit;
using Lantedor.Synergis.Routables.Events;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.UnitDiscovery;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Interfaces;
using IUnitEnrollmentService = Lantedor.Platform.Interfaces.Services.IUnitEnrollmentService;

namespace Lantedor.VideoSurveillance.Module.UnitEnrollment
{
    /// <summary>
    /// Unit enroller for video units.
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    [PrivilegeSecurity("{511683a9-927f-497e-a55a-02f47856dcf7}")]
    public sealed class VideoUnitEnroller : IUnitEnroller
    {
        #region Fields

        /// <summary>UI dispatcher.</summary>
        private readonly Dispatcher m_dispatcher;

        /// <summary>The add unit dialog.</summary>
        private ManualAddUnitDialog m_addUnitDialog;

        /// <summary>
        /// Guards m_accumulatedAddUnitResultsActions between proxy event callbacks and the batch
        /// run on the dispatcher; because it is static, every enroller instance shares this one
        /// lock.
        /// </summary>
        private static readonly object AccumulatedAddUnitsLock = new object();
        /// <summary>
        /// Result actions received since the last timer flush; OnProxyEvent fills it and the
        /// dispatcher batch empties it.
        /// </summary>
        private readonly IList<AddUnitResultsAction> m_accumulatedAddUnitResultsActions = new List<AddUnitResultsAction>();
        /// <summary>
        /// Guids of the archiver roles this enroller knows about, filled by PrefetchArchivers and
        /// kept current by the entity added and removed handlers; SelectRole skips its dialog when
        /// exactly one is held.
        /// </summary>
        private readonly List<Guid> m_archivers = new List<Guid>();

        /// <summary>The proxy event timer.</summary>
        private readonly System.Timers.Timer m_proxyEventTimer = new System.Timers.Timer();

        /// <summary>The unit enrollment service.</summary>
        private IUnitEnrollmentService m_unitEnrollmentService;

        /// <summary>The unit extension type service.</summary>
        private IUnitExtensionService m_unitExtensionService;

        /// <summary>The workspace.</summary>
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoUnitEnroller"/> class.
        /// </summary>
        public VideoUnitEnroller()
        {
            // Captures the current WPF application's dispatcher, so the enroller must be
            // constructed while Application.Current is set; timer batches are marshalled back
            // through it.
            m_dispatcher = Application.Current.Dispatcher;
            // This is the 250 ms quiet period: OnProxyEvent restarts the timer for each result, so
            // a burst of results is flushed once, 250 ms after the last one arrives.
            m_proxyEventTimer.Interval = 250;
            m_proxyEventTimer.Elapsed += OnProxyEventTimerElapsed;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating whether this unit enroll supports auto enroll.
        /// </summary>
        public bool IsAutoEnrollSupported => true;

        /// <summary>
        ///     Gets the type of unit handled by this enroller.
        /// </summary>
        public UnitType UnitType => UnitType.Video;

        /// <summary>Manual add unit dialog.</summary>
        private ManualAddUnitDialog ManualAddUnitDialog
        {
            get
            {
                // The dialog is created on first use and reused afterwards, and it is bound to the
                // workspace only then, so Initialize(workspace) must have run before the first
                // manual add.
                if (m_addUnitDialog == null)
                {
                    m_addUnitDialog = new ManualAddUnitDialog();
                    m_addUnitDialog.Initialize(m_workspace, this);
                }

                return m_addUnitDialog;
            }
        }

        #endregion

        #region Events

        /// <summary>
        ///     Occurs when add unit action result received.
        /// </summary>
        public event EventHandler<IList<IUnitAddStatus>> AddUnitStatusChanged;

        #endregion

        /// <summary>
        /// Called when [proxy entity added].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
        {
            // Keeps only archiver entries from the update that are not already tracked, so no guid
            // is added to m_archivers twice.
            var newArchivers = new List<Guid>();
            foreach (var insertData in e.Updates)
            {
                if (insertData.EntityType == EntityType.Archiver && !m_archivers.Contains(insertData.EntityGuid))
                    newArchivers.Add(insertData.EntityGuid);
            }

            if (newArchivers.Count > 0)
            {
                // The query returns only the new archivers that are valid for both partition and
                // ownership; the others in the update are dropped.
                var query = new EntityGuidQuery();
                foreach (Guid guid in newArchivers)
                    query.AddQuery(guid, EntityType.Archiver, ValidFlags.PartitionValidAndOwnershipValid);

                foreach (var guid in m_workspace.Proxy.EntityManager.ExecuteEntityQuery(query).Results)
                {
                    IBORole arch = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(guid);
                    // Each returned guid is kept only if it resolves to a role whose role type is
                    // the archiver role.
                    if (arch != null && arch.RoleType == RoleGuids.Archiver)
                        m_archivers.Add(guid);
                }
            }
        }

        /// <summary>
        /// Called when [proxy entity removed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Removes any deleted entity that is a tracked archiver; removals of other entities
            // leave the list unchanged.
            foreach (var deleteData in e.Updates)
            {
                if (m_archivers.Contains(deleteData.EntityGuid))
                    m_archivers.Remove(deleteData.EntityGuid);
            }
        }

        /// <summary>
        /// Called when [proxy event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.RoutableReceivedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEvent(object sender, RoutableReceivedEventArgs e)
        {
            // Only add-unit results for video units are buffered; other routables and other unit
            // types are ignored.
            var resultAction = e.Routable as AddUnitResultsAction;
            if (resultAction != null && resultAction.UnitAddResult.Type == EntityType.VideoUnit)
            {
                lock (AccumulatedAddUnitsLock)
                {
                    m_accumulatedAddUnitResultsActions.Add(resultAction);
                }

                // Calling Stop and then Start restarts the full interval, so the flush waits until
                // 250 ms pass without a new result.
                m_proxyEventTimer.Stop();
                m_proxyEventTimer.Start();
            }
        }

        /// <summary>
        /// Called when [proxy event timer elapsed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEventTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the batch is queued to the UI dispatcher
            // and AddUnitStatusChanged subscribers run on that thread.
            System.Action process = () =>
            {
                lock (AccumulatedAddUnitsLock)
                {
                    // A copy of the buffer is processed and the buffer is cleared under the same
                    // lock, so results arriving meanwhile block, then land in the emptied buffer
                    // for the next flush.
                    ProcessUnitResultAction(new List<AddUnitResultsAction>(m_accumulatedAddUnitResultsActions));
                    m_accumulatedAddUnitResultsActions.Clear();
                }
            };
            m_dispatcher.BeginInvoke(DispatcherPriority.Normal, process);
            // A System.Timers.Timer repeats by default, so it is stopped here and fires once per
            // burst until OnProxyEvent starts it again.
            m_proxyEventTimer.Stop();
        }

        /// <summary>
        ///     Add the unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        public void AddUnit(DiscoveredUnit unit)
        {
            // Wraps the single unit in a list; the role is then chosen through SelectRole, which
            // may show a dialog.
            AddUnits(new List<DiscoveredUnit> { unit });
        }

        /// <summary>
        ///     Add the unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="roleGuid">The role guid.</param>
        public void AddUnit(DiscoveredUnit unit, Guid roleGuid)
        {
            // Works like AddUnit(unit) but takes the target role from the caller, so no role
            // selection dialog appears.
            AddUnits(new List<DiscoveredUnit> { unit }, roleGuid);
        }

        /// <summary>
        ///     Add units.
        /// </summary>
        /// <param name="units">Units.</param>
        public void AddUnits(IEnumerable<DiscoveredUnit> units)
        {
            // SelectRole returns Guid.Empty when the user cancels, and the overload below then
            // sends nothing.
            Guid roleGuid = SelectRole();
            AddUnits(units, roleGuid);
        }

        /// <summary>
        ///     Add units.
        /// </summary>
        /// <param name="units">The units.</param>
        /// <param name="roleGuid">The role guid.</param>
        public void AddUnits(IEnumerable<DiscoveredUnit> units, Guid roleGuid)
        {
            // Nothing is sent, and no warning is shown, when no role was chosen, the workspace or
            // proxy is missing, or the guid does not resolve to a role.
            if (roleGuid != Guid.Empty && m_workspace != null && m_workspace.Proxy != null)
            {
                var role = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(roleGuid);

                if (role != null)
                {
                    var failedUnits = new List<AddVideoUnitInfo>();
                    foreach (DiscoveredUnit unit in units)
                    {
                        // Builds the add request from the discovered unit's address, ports and
                        // credentials; default credentials are not used, and the secure command
                        // port is cast to int.
                        AddVideoUnitInfo addUnitInfo = new AddVideoUnitInfo()
                        {
                            Address = unit.Ip.ToString(),
                            ExtensionId = unit.ExtensionId,
                            UserName = unit.Username,
                            Password = unit.Password,
                            UseDefaultCredentials = false,
                            Port = unit.CommandPort,
                            SecureHttpPort = (int)unit.SecureCommandPort,
                            DiscoveryPort = unit.DiscoveryPort,
                            XmlConfiguration = unit.XmlConfiguration,
                            UseSsl = unit.IsUsingSSL
                        };

                        // Passes the discovered unit's Id as the unit guid and marks the add as
                        // not manual; a false return means no action could be built for this unit.
                        if (!ThrowAddUnitAction(role, addUnitInfo, unit.Id, Guid.Empty, false))
                        {
                            failedUnits.Add(addUnitInfo);
                        }
                    }

                    // Display a message to warn the user that some units failed to enroll
                    if (failedUnits.Count > 0)
                    {
                        // Lists each failed unit as address:port and prefers the discovery port;
                        // for example, discovery port 0 with command port 80 gives address:80.
                        StringBuilder sb = new StringBuilder();
                        foreach (var failedUnit in failedUnits)
                        {
                            int port = failedUnit.DiscoveryPort > 0 ? failedUnit.DiscoveryPort : failedUnit.Port;
                            sb.AppendLine($"{failedUnit.Address}:{port}");
                        }

                        // A single warning lists every failure; units whose actions were sent are
                        // not reported here, because their outcome arrives later through
                        // AddUnitStatusChanged.
                        EmoMessageBox.Show(TLanguage.GetString(TID.EnrollmentMessageUnitsFailed), sb.ToString(), TLanguage.GetString(TID.Warning), EmoMessageBoxImage.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        ///     Add units.
        /// </summary>
        /// <param name="addUnitInfos">The add unit infos.</param>
        /// <param name="archiverGuid">The archiver guid.</param>
        /// <param name="areaGuid">The area guid.</param>
        public void AddUnits(List<AddVideoUnitInfo> addUnitInfos, Guid archiverGuid, Guid areaGuid)
        {
            // Used for manual entries, with the archiver and area supplied by the caller; it
            // requires an initialized workspace with a proxy.
            IBORole role = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(archiverGuid);

            if (role != null)
            {
                var failedUnits = new List<AddVideoUnitInfo>();
                foreach (AddVideoUnitInfo addUnitInfo in addUnitInfos)
                {
                    // Each unit is sent with an empty unit guid and marked as manual; a non-empty
                    // areaGuid is used in place of the role's auto-discover area.
                    if (!ThrowAddUnitAction(role, addUnitInfo, Guid.Empty, areaGuid, true))
                    {
                        failedUnits.Add(addUnitInfo);
                    }
                }

                // Display a message to warn the user that some units failed to enroll
                if (failedUnits.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var failedUnit in failedUnits)
                    {
                        // Uses the same address:port formatting as the discovery overload, with
                        // the discovery port preferred when it is above zero.
                        int port = failedUnit.DiscoveryPort > 0 ? failedUnit.DiscoveryPort : failedUnit.Port;
                        sb.AppendLine($"{failedUnit.Address}:{port}");
                    }

                    EmoMessageBox.Show(TLanguage.GetString(TID.EnrollmentMessageUnitsFailed), sb.ToString(), TLanguage.GetString(TID.Warning), EmoMessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        ///     Builds the unit add status.
        /// </summary>
        /// <param name="addUnitInfo">The add unit information.</param>
        /// <returns></returns>
        public IUnitAddStatus BuildUnitAddStatus(AddUnitInfo addUnitInfo)
        {
            // Returns null for infos that are not video unit infos, or when no workspace proxy is
            // available.
            AddVideoUnitInfo addVideoUnitInfo = addUnitInfo as AddVideoUnitInfo;
            if (addVideoUnitInfo == null || m_workspace == null || m_workspace.Proxy == null)
            {
                return null;
            }

            // The status is built from a new AddVideoUnitInfo constructed from the input rather
            // than from the input object itself.
            AddVideoUnitInfo copyOfUnit = new AddVideoUnitInfo(addVideoUnitInfo);
            // UnitPort prefers the discovery port and falls back to the command port, cast to
            // ushort; for example, discovery 0 with port 554 gives 554. The status starts in the
            // Running state with the generic adding image.
            VideoUnitAddStatus unitAddStatus = new VideoUnitAddStatus(m_workspace.Proxy)
            {
                UnitInfo = copyOfUnit,
                UnitAddress = copyOfUnit.Address,
                EndPointType = UnitEndPointType.Ip,
                UnitPort = (ushort)(copyOfUnit.DiscoveryPort != 0 ? copyOfUnit.DiscoveryPort : copyOfUnit.Port),
                Image = ImageProvider.GetImageSource(Images.LargeImage.DeviceAddingLarge),
                ProgressState = ManualUnitEnrollmentState.Running
            };

            if (m_unitExtensionService != null)
            {
                // When the extension service is present, its icon for the manufacturer replaces
                // the generic adding image.
                unitAddStatus.Image = m_unitExtensionService.GetIcon(addVideoUnitInfo.ManufacturerName);
            }

            return unitAddStatus;
        }

        /// <summary>
        ///     Gets a list of units already enrolled
        /// </summary>
        /// <returns></returns>
        public IList<DiscoveredUnit> GetEnrolledUnits()
        {
            // Returns an empty list, not null, when the workspace or proxy is missing.
            IList<DiscoveredUnit> result = new List<DiscoveredUnit>();

            if (m_workspace != null && m_workspace.Proxy != null)
            {
                IEnumerable<Guid> units = m_workspace.Proxy.EntityManager.GetEntityList(EntityType.VideoUnit);
                foreach (Guid unitGuid in units)
                {
                    // Guids that do not resolve to an IBOVideoUnit make FillInfo return null, and
                    // those units are skipped.
                    DiscoveredUnit encoderDeviceInfo = FillInfo(unitGuid);
                    if (encoderDeviceInfo != null)
                    {
                        result.Add(encoderDeviceInfo);
                    }
                }
            }
            return result;
        }

        /// <summary>
        ///     Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // The order matters: archivers are loaded before subscribing so that entity events
            // update a populated list, and PrefetchArchivers needs the proxy to be set.
            m_workspace = workspace;
            PrefetchArchivers();
            SubscribeProxy();
            // Either service may be absent; ThrowAddUnitAction, BuildUnitAddStatus and FillInfo
            // check for null before using them.
            m_unitEnrollmentService = ((IWorkspace)m_workspace).Services.Get<IUnitEnrollmentService>();
            m_unitExtensionService = ((IWorkspace)m_workspace).Services.Get<IUnitExtensionService>();
        }

        /// <summary>
        ///     Manually adds a unit.
        /// </summary>
        public void ManuallyAddUnit()
        {
            ManuallyAddUnit(new AddVideoUnitConfig());
        }

        /// <summary>
        ///     Manually add a unit.
        /// </summary>
        /// <param name="addUnitConfig">The add unit config.</param>
        public void ManuallyAddUnit(AddUnitConfig addUnitConfig)
        {
            // Configs of any other type are ignored, and no dialog appears.
            AddVideoUnitConfig addVideoUnitConfig = addUnitConfig as AddVideoUnitConfig;
            if (addVideoUnitConfig != null)
            {
                // The dialog is shown through the UI dispatcher, so this method returns before the
                // dialog appears and can be called from a non-UI thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    ManualAddUnitDialog dialog = ManualAddUnitDialog;
                    // The reused dialog is re-initialized with this config's values on each call,
                    // then PopulateFields receives ForceSpecificUnitConfig.
                    dialog.Initialize(addVideoUnitConfig.ManufacturerName, addVideoUnitConfig.IpAddress, addVideoUnitConfig.DiscoveryPort, addVideoUnitConfig.CommandPort, addVideoUnitConfig.Role, addVideoUnitConfig.Area);
                    dialog.PopulateFields(addVideoUnitConfig.ForceSpecificUnitConfig);
                    dialog.Show();
                    dialog.Activate();
                }));
            }
        }

        /// <summary>
        /// Manually add a unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        public void ManuallyAddUnit(DiscoveredUnit unit)
        {
            if (unit != null)
            {
                // A missing manufacturer name falls back to the literal "None" so the dialog
                // always receives a name.
                string manufacturerName = unit.ManufacturerName ?? "None";

                // Prefills the manual dialog with the discovered unit's address and ports, with
                // ForceSpecificUnitConfig set to true.
                AddVideoUnitConfig addUnitConfig = new AddVideoUnitConfig
                {
                    ManufacturerName = manufacturerName,
                    IpAddress = unit.Ip,
                    DiscoveryPort = unit.DiscoveryPort,
                    CommandPort = unit.CommandPort,
                    ForceSpecificUnitConfig = true
                };
                ManuallyAddUnit(addUnitConfig);
            }
            else
            {
                // A null unit opens the dialog with an empty AddVideoUnitConfig.
                ManuallyAddUnit();
            }
        }

        /// <summary>
        ///     Fills the info.
        /// </summary>
        /// <param name="unitGuid">The encoder device unique identifier.</param>
        /// <returns><see cref="DiscoveredUnit" />.</returns>
        private DiscoveredUnit FillInfo(Guid unitGuid)
        {
            // Stays null when the workspace or proxy is missing or the guid does not resolve to a
            // video unit.
            DiscoveredUnit discoveredUnit = null;

            if (m_workspace != null && m_workspace.Proxy != null)
            {
                IBOVideoUnit unit = m_workspace.Proxy.EntityManager.GetEntity<IBOVideoUnit>(unitGuid);
                if (unit != null)
                {
                    discoveredUnit = new DiscoveredUnit(unit.EntityGuid, UnitType.Video);

                    VideoUnitCapabilities capabilities = unit.VideoUnitCapabilities;

                    // Each modify-type capability needs both its VideoUnitCapabilities flag,
                    // tested by masking, and the ModifyVideoUnits privilege; AddUnitSupported
                    // depends only on the AddVideoUnits privilege.
                    discoveredUnit.AddUnitSupported = m_workspace.Privileges.HasPrivilege(Privilege.AddVideoUnits);
                    discoveredUnit.ChangeCommandPortSupported = ((capabilities & VideoUnitCapabilities.ChangingCommandPortSupported) == VideoUnitCapabilities.ChangingCommandPortSupported &&
                        m_workspace.Privileges.HasPrivilege(Privilege.ModifyVideoUnits));
                    discoveredUnit.ChangeDiscoveryPortSupported = ((capabilities & VideoUnitCapabilities.ChangingDiscoveryPortSupported) == VideoUnitCapabilities.ChangingDiscoveryPortSupported &&
                        m_workspace.Privileges.HasPrivilege(Privilege.ModifyVideoUnits));
                    discoveredUnit.ChangeIPSupported = (capabilities & VideoUnitCapabilities.ChangingIPAddressSupported) == VideoUnitCapabilities.ChangingIPAddressSupported &&
                        m_workspace.Privileges.HasPrivilege(Privilege.ModifyVideoUnits);

                    discoveredUnit.CommandPort = (ushort)unit.CommandPort;
                    discoveredUnit.DiscoveryPort = (ushort)unit.DiscoveryPort;
                    // Identification depends on the capability flag alone, with no privilege
                    // check.
                    discoveredUnit.IdentifySupported = (capabilities & VideoUnitCapabilities.SupportsIdentification) == VideoUnitCapabilities.SupportsIdentification;

                    IPAddress address;
                    // A failed parse leaves address null, so Ip is null when the stored address is
                    // not a valid IP.
                    IPAddress.TryParse(unit.IPAddress, out address);

                    discoveredUnit.Ip = address;
                    discoveredUnit.Name = unit.Name;
                    // A null password becomes an empty string.
                    discoveredUnit.Password = unit.Password?.ToUnsecureString() ?? string.Empty;
                    discoveredUnit.ProductType = unit.Model;
                    discoveredUnit.FirmwareUpgradeSupported = (capabilities & VideoUnitCapabilities.SupportsFirmwareUpgrade) == VideoUnitCapabilities.SupportsFirmwareUpgrade &&
                        m_workspace.Privileges.HasPrivilege(Privilege.ModifyVideoUnits);
                    discoveredUnit.RebootSupported = (capabilities & VideoUnitCapabilities.SupportsReboot) == VideoUnitCapabilities.SupportsReboot &&
                        m_workspace.Privileges.HasPrivilege(Privilege.ModifyVideoUnits);
                    discoveredUnit.SerialNumber = unit.SerialNumber;
                    discoveredUnit.SoftwareVersion = unit.FirmwareVersion;
                    discoveredUnit.Username = unit.Username;
                    discoveredUnit.IsUnitInSystem = true;
                    discoveredUnit.ExtensionId = unit.ExtensionId;
                    // The hardware version is not read from the unit: "--" is always shown, and
                    // minimum authentication is always reported as supported.
                    discoveredUnit.HardwareVersion = "--";
                    discoveredUnit.UnitSupportMinAuthentication = true;
                    discoveredUnit.MacAddress = unit.PhysicalAddress.ToString();

                    if (m_unitExtensionService != null)
                    {
                        discoveredUnit.Icon = m_unitExtensionService.GetIcon(unit.Manufacturer);
                    }

                    discoveredUnit.ManufacturerName = unit.Manufacturer;
                    discoveredUnit.SupportsAudio = unit.SupportsAudio;
                    // SSL support becomes a localized Enabled or Disabled string for display.
                    discoveredUnit.SSLSupport = TLanguage.GetString(unit.SupportsSSL ? TID.Enabled : TID.Disabled);
                }

            }

            return discoveredUnit;
        }

        /// <summary>
        /// Get the auto discover parent area of the specified role.
        /// </summary>
        /// <param name="role">The role.</param>
        /// <returns>The guid of the parent area of role.</returns>
        private Guid GetAutoDiscoverParentArea(IBORole role)
        {
            // Falls back to the system configuration area when there is no role, workspace or
            // proxy; otherwise the area is read from the role's archiver XML.
            if( role != null && m_workspace != null && m_workspace.Proxy != null)
            {
                return XmlArchiverRole.Deserialize(role.SpecificXml).AutodiscoverArea;
            }

            return Guids.SystemConfiguration;
        }

        /// <summary>
        ///     Prefetches the archivers.
        /// </summary>
        private void PrefetchArchivers()
        {
            // Rebuilds the list from scratch using archiver external systems that are valid for
            // partition and ownership; m_workspace.Proxy must be set.
            m_archivers.Clear();
            var archiversQuery = new ExternalSystemPageQuery();
            archiversQuery.ExternalSystemTypes.Add(ExternalSystemType.Archiver);
            archiversQuery.ValidFlag = ValidFlags.PartitionValidAndOwnershipValid;

            var result = m_workspace.Proxy.EntityManager.ExecuteEntityQuery(archiversQuery);

            m_archivers.AddRange(result.Results);
        }

        /// <summary>
        ///     Processes the unit result action.
        /// </summary>
        /// <param name="addUnitActions">The add unit actions.</param>
        private void ProcessUnitResultAction(IList<AddUnitResultsAction> addUnitActions)
        {
            // Returns without raising the event when the workspace is missing.
            if (m_workspace == null)
            {
                return;
            }

            List<IUnitAddStatus> unitAddStatuses = new List<IUnitAddStatus>();

            foreach (AddUnitResultsAction addUnitResultsAction in addUnitActions)
            {
                UnitAddStatus unitAddStatus = new VideoUnitAddStatus(m_workspace.Proxy);
                unitAddStatus.EndPointType = UnitEndPointType.Ip;

                EntityAddResult entityAddResult = addUnitResultsAction.UnitAddResult;
                unitAddStatus.DifferentOwner = entityAddResult.DifferentOwner;
                unitAddStatus.Guid = entityAddResult.Guid;
                unitAddStatus.UnitAddress = addUnitResultsAction.UnitAddress;
                unitAddStatus.UnitPort = addUnitResultsAction.UnitPort;
                unitAddStatus.UnitId = addUnitResultsAction.UnitId;
                unitAddStatus.Result = entityAddResult.Result;
                unitAddStatus.Type = entityAddResult.Type;
                unitAddStatus.ChildrenAddResults = addUnitResultsAction.ChildrenAddResults;

                // Only UnknownFailure leaves a status unfinished; every other result, whether
                // success or a specific failure, counts as finished.
                unitAddStatus.IsFinished = unitAddStatus.Result != AddUnitResultsAction.AddResult.UnknownFailure;
                unitAddStatus.IsSuccess = unitAddStatus.Result == AddUnitResultsAction.AddResult.Success;
                // Even a successful unit gets a warning when any of its child results is not
                // Success.
                unitAddStatus.HasWarning = unitAddStatus.ChildrenAddResults.Any(x => x.Result != AddUnitResultsAction.AddResult.Success);
                EnumerationAttribute enumerationAttribute = entityAddResult.Result.GetEnumerationAttribute();
                // The status text is localized from the result's enumeration attribute; a missing
                // attribute or a resource id of -1 gives an empty string.
                if (enumerationAttribute != null && enumerationAttribute.ResourceId != -1)
                {
                    unitAddStatus.Status = TLanguage.GetString(enumerationAttribute.ResourceId);
                }
                else
                {
                    unitAddStatus.Status = string.Empty;
                }

                if (unitAddStatus.IsSuccess)
                {
                    // The entity name is copied only for successful adds.
                    unitAddStatus.Name = entityAddResult.Name;
                }

                unitAddStatus.UpdateDescription();
                unitAddStatuses.Add(unitAddStatus);
            }

            // The whole batch is raised in one event call, on the dispatcher thread.
            if (AddUnitStatusChanged != null)
            {
                AddUnitStatusChanged(this, unitAddStatuses);
            }
        }

        /// <summary>
        ///     Selects the role.
        /// </summary>
        /// <returns>Guid of selected role.</returns>
        private Guid SelectRole()
        {
            Guid roleGuid = Guid.Empty;
            // With exactly one known archiver that one is used directly; with none or several, the
            // user picks one in a browser dialog.
            if (m_archivers.Count == 1)
            {
                roleGuid = m_archivers[0];
            }
            else
            {
                using (var entityBrowserDlg = new EntityBrowserDlg())
                {
                    entityBrowserDlg.Initialize(m_workspace);
                    entityBrowserDlg.Title = string.Format(TLanguage.GetString(TID.SelectDialogTitle),
                        TLanguage.GetString(GlobalTypes
                            .GetExternalSystemDefinition(ExternalSystemType.Archiver)
                            .NameResourceID));
                    // The dialog opens at its minimum size, owned by the active monitor's window,
                    // and lists only archiver roles.
                    entityBrowserDlg.Width = entityBrowserDlg.MinWidth;
                    entityBrowserDlg.Height = entityBrowserDlg.MinHeight;
                    entityBrowserDlg.Owner = ((IWorkspace)m_workspace).ActiveMonitor.Window;
                    entityBrowserDlg.EntityTypes.Clear();
                    entityBrowserDlg.EntityTypes.Add(EntityType.Archiver);
                    entityBrowserDlg.RoleTypes.Add(RoleGuids.Archiver);
                    bool? result = entityBrowserDlg.ShowDialog();

                    // Cancelling leaves Guid.Empty; otherwise the first selected entity is used,
                    // or Guid.Empty if nothing was selected.
                    if (result == true)
                    {
                        roleGuid = entityBrowserDlg.SelectedEntities.FirstOrDefault();
                    }
                }
            }
            return roleGuid;
        }

        /// <summary>
        ///     Subscribes the proxy.
        /// </summary>
        private void SubscribeProxy()
        {
            // Skipped when there is no proxy, and then neither the archiver list nor the result
            // batching receives any events.
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                m_workspace.Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
                m_workspace.Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
                m_workspace.Proxy.RoutableReceived += OnProxyEvent;
            }
        }

        /// <summary>
        /// Throws the add unit action.
        /// </summary>
        /// <param name="role">The role.</param>
        /// <param name="unitInfo">The unit info.</param>
        /// <param name="unitGuid">The unit unique identifier.</param>
        /// <param name="areaGuid">The area unique identifier.</param>
        /// <param name="isManual">if set to <c>true</c> [is manual].</param>
        /// <returns></returns>
        private bool ThrowAddUnitAction(IBORole role, AddUnitInfo unitInfo, Guid unitGuid, Guid areaGuid, bool isManual)
        {
            // An empty area is replaced by the role's auto-discover area, or by the system
            // configuration area if that cannot be read.
            if (areaGuid == Guid.Empty)
                areaGuid = GetAutoDiscoverParentArea(role);

            Lantedor.Synergis.Routables.Actions.Action action = ActionHelper.CreateActionAddUnit(m_workspace.Proxy, role,
                                                             unitInfo, Guids.RootPartition, areaGuid, unitGuid);

            // A null action means the add request could not be built, and the caller records the
            // unit as failed.
            if (action != null)
            {
                // The enrollment service is notified before the action is sent, but only when both
                // the service and the unit info are present.
                if (m_unitEnrollmentService != null && unitInfo != null)
                {
                    m_unitEnrollmentService.NotifyAddUnitAction(role, unitInfo, Guids.RootPartition, areaGuid, unitGuid, isManual);
                }

                // The action is sent in its own event transaction of begin, add and end. Returning
                // true means it was sent, not that the unit was added; the outcome arrives later
                // as an AddUnitResultsAction.
                int transactionId = m_workspace.Proxy.EventManager.BeginEventTransaction();
                m_workspace.Proxy.EventManager.AddRoutable(transactionId, action);
                m_workspace.Proxy.EventManager.EndEventTransaction(transactionId);

                return true;
            }

            return false;
        }

        /// <summary>
        ///     Unsubscribes the proxy.
        /// </summary>
        private void UnsubscribeProxy()
        {
            // Removes the same three handlers that SubscribeProxy adds, under the same proxy
            // check.
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                m_workspace.Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                m_workspace.Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
                m_workspace.Proxy.RoutableReceived -= OnProxyEvent;
            }
        }
    }
}
