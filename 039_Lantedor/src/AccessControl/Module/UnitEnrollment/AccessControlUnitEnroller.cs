/*
 * Enrolls access control units found on the network by sending enrollment actions to an access
 * manager role, and reports their progress back as lists of status rows. Initialize stores the
 * workspace, seeds the list of usable access manager roles, and then subscribes to proxy entity
 * and routable events; these events keep that list current and bring progress reports in. AddUnits
 * takes a role, or asks for one, builds one enrollment action per unit inside a single event
 * transaction, and records each request id and unit info. Progress actions from the proxy are
 * buffered under a lock, debounced by a 250 ms timer and handed to the UI dispatcher, where they
 * are matched to the recorded requests and AddUnitStatusChanged is raised. GetEnrolledUnits goes
 * the other way, turning unit entities already in the system into DiscoveredUnit records.
 */
namespace Lantedor.AccessControl.Module.UnitEnrollment
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.Common.Interfaces.Workspace.Services;
    using Lantedor.Platform.DataModel;
    using Lantedor.Platform.Interfaces.Services;
    using Lantedor.Platform.Interfaces.Services.UnitEnrollment;
    using Lantedor.Platform.Interfaces.Unit;
    using Lantedor.Platform.Interfaces.UnitDiscovery;
    using Lantedor.Platform.UnitDiscovery;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Wizards;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Extensions;
    using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
    using Lantedor.Sentinel.DeviceExtension;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Unit;
    using Lantedor.Synergis.Routables.Actions;
    using Lantedor.Synergis.Routables.Actions.Unit;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Windows.Data.Interfaces;

    /// <summary>
    /// Enroller for access control units. Its feature and privilege attributes carry identifiers
    /// that are kept as they stand.
    /// </summary>
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [Lantedor.Synergis.Common.Enumerations.PrivilegeSecurity("{81658baa-eb21-4eb8-b8ff-0703fb636053}")]
    public sealed class AccessControlUnitEnroller : IUnitEnroller
    {
        /// <summary>
        /// Extension type codes compared against AddUnitInfo.UnitType and
        /// AddUnitProgressAction.UnitType. A progress action carrying NoExtensionType gets its type
        /// filled in from the matching recorded unit info.
        /// </summary>
        private const byte NoExtensionType = 0;
        private const byte AccessControlUnitExtensionType = 3;
        private const byte VertXV1000ExtensionType = 8;
        private const byte SaltoSpaceExtensionType = 10;

        /// <summary>
        /// Static, so every instance of the enroller shares this one lock. It guards the buffered
        /// progress actions between the proxy event thread and the dispatcher callback.
        /// </summary>
        private static readonly object AddUnitProgressLock = new object();
        /// <summary>
        /// Role guids of access managers that units may be enrolled into. It is seeded by
        /// PrefetchAccessManagers and then kept current by the entity added and removed handlers.
        /// SelectRole reads it to decide whether a dialog is needed.
        /// </summary>
        private readonly List<Guid> m_accessManagers = new List<Guid>();
        /// <summary>
        /// Progress actions received since the last flush. They are appended under
        /// AddUnitProgressLock and copied and cleared in one locked step on the dispatcher.
        /// </summary>
        private readonly IList<AddUnitProgressAction> m_accumulatedAddUnitProgressActions = new List<AddUnitProgressAction>();
        /// <summary>
        /// Request ids of enrollment actions sent by this instance. A progress action whose
        /// RequestId is in this list is reported even when its endpoint matches no recorded unit
        /// info. An id is removed once its request ends in Success or Fail.
        /// </summary>
        private readonly IList<Guid> m_creationRequestIds = new List<Guid>();
        /// <summary>
        /// Unit infos of pending enrollments. Progress actions are matched to them by comparing the
        /// address with EndPointDescription. An entry is removed on Success or Fail, like the
        /// request ids.
        /// </summary>
        private readonly IList<AddUnitInfo> m_creationAddUnitInfos = new List<AddUnitInfo>();
        /// <summary>
        /// Debounce timer. Each progress action restarts it, so one flush happens 250 ms after the
        /// last action of a burst rather than once per action.
        /// </summary>
        private readonly Timer m_proxyEventTimer = new Timer();
        /// <summary>
        /// Captured at construction so that timer callbacks, which run off the UI thread, can
        /// marshal progress processing back onto the application's dispatcher. The constructor
        /// therefore needs Application.Current to exist.
        /// </summary>
        private readonly Dispatcher m_dispatcher;
        private IUnitEnrollmentService m_unitEnrollmentService;
        private IUnitExtensionService m_unitExtensionService;
        private IWorkspace m_workspace;

        public AccessControlUnitEnroller()
        {
            m_dispatcher = Application.Current.Dispatcher;
            m_proxyEventTimer.Interval = 250; //ms
            // AutoReset false makes the timer fire once per Start, which is what the
            // stop-and-restart debounce in OnProxyEvent relies on.
            m_proxyEventTimer.AutoReset = false;
            m_proxyEventTimer.Elapsed += OnProxyEventTimerElapsed;
        }

        public bool IsAutoEnrollSupported { get { return true; } }
        public UnitType UnitType { get { return UnitType.AccessControlUnit; } }

        /// <summary>
        /// Raised from ProcessUnitProgressAction on the dispatcher thread, once per flushed batch.
        /// The list can be empty when no action in the batch belonged to this enroller.
        /// </summary>
        public event EventHandler<IList<IUnitAddStatus>> AddUnitStatusChanged;

        /// <summary>
        /// Adds newly created access manager roles to m_accessManagers. Roles already known are
        /// skipped. The rest are queried for name, id and enabled state, passed through
        /// GetValidAccessManagers, and kept only if the role entity resolves with the access
        /// manager role type.
        /// </summary>
        private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
        {
            var roleGuids = new List<Guid>();
            foreach (var eventData in e.Updates)
            {
                if (eventData.EntityType == EntityType.Role && !m_accessManagers.Contains(eventData.EntityGuid))
                {
                    roleGuids.Add(eventData.EntityGuid);
                }
            }

            // Nothing is queried when the update holds no new roles, so entity events for other
            // types cost no round trip.
            if (roleGuids.Count > 0)
            {
                var entityQuery = new EntityGuidQuery();
                foreach (var roleGuid in roleGuids)
                {
                    entityQuery.AddQuery(roleGuid, EntityType.Role, ValidFlags.Name | ValidFlags.Id | ValidFlags.Enabled);
                }

                var result = m_workspace.Proxy.EntityManager.ExecuteEntityQuery(entityQuery);
                foreach (var accessManagerRoleGuid in GetValidAccessManagers(result.Results))
                {
                    var accessMgrRole = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(accessManagerRoleGuid);
                    // GetValidAccessManagers keeps roles that fail to resolve, so the role type is
                    // checked again here. This stops non-access-manager roles from entering the
                    // list.
                    if (accessMgrRole != null && accessMgrRole.RoleType == RoleGuids.AccessManager)
                    {
                        m_accessManagers.Add(accessManagerRoleGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Drops any removed entity from the access manager list. Guids that are not in the list
        /// are ignored, whatever their entity type.
        /// </summary>
        private void OnProxyEntityRemoved(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs e)
        {
            foreach (var eventData in e.Updates)
            {
                if (m_accessManagers.Contains(eventData.EntityGuid))
                {
                    m_accessManagers.Remove(eventData.EntityGuid);
                }
            }
        }

        /// <summary>
        /// Buffers only AddUnitProgressAction routables; every other routable is ignored. Stop
        /// followed by Start restarts the 250 ms countdown, so a steady stream of actions postpones
        /// the flush until the stream pauses.
        /// </summary>
        private void OnProxyEvent(object sender, RoutableReceivedEventArgs e)
        {
            var progressAction = e.Routable as AddUnitProgressAction;
            if (progressAction != null)
            {
                lock (AddUnitProgressLock)
                {
                    m_accumulatedAddUnitProgressActions.Add(progressAction);
                }
                m_proxyEventTimer.Stop();
                m_proxyEventTimer.Start();
            }
        }

        /// <summary>
        /// Runs on a timer thread. When actions are buffered, it queues a dispatcher task that
        /// snapshots the buffer and clears it under the same lock, so actions arriving meanwhile
        /// are either in this snapshot or in the next one.
        /// </summary>
        private void OnProxyEventTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (m_accumulatedAddUnitProgressActions.Count > 0)
            {
                System.Action actualTask = () =>
                {
                    lock (AddUnitProgressLock)
                    {
                        // A copy is passed because the shared list is cleared right after
                        // processing.
                        ProcessUnitProgressAction(new List<AddUnitProgressAction>(m_accumulatedAddUnitProgressActions));
                        m_accumulatedAddUnitProgressActions.Clear();
                    }
                };
                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, actualTask);
            }
            m_proxyEventTimer.Stop();
        }

        /// <summary>
        /// Initialize the specified action for be sent to server.
        /// </summary>
        /// <param name="objAction">The Action to be initialized.</param>
        /// <param name="guidApp">The application guid</param>
        /// <param name="guidUser">The user guid.</param>
        public static void InitializeManualAction(Synergis.Routables.Actions.Action objAction, Guid guidApp, Guid guidUser)
        {
            Event devCreationEvent = EventBuilder.Build(EventType.SoftwareEvent, true);
            devCreationEvent.SourceApplication = guidApp;
            devCreationEvent.SourceEntity = guidUser;
            devCreationEvent.Timestamp = objAction.Timestamp;
            objAction.SourceEvent = devCreationEvent;

            objAction.Schedule = Guids.AlwaysSchedule;

            if (objAction.HandleByServer == false)
            {
                objAction.HandledByClient = true;
            }
        }

        /// <summary>
        /// Single-unit forms wrap the unit in a one-element list and go through the batch path, so
        /// role selection and transaction handling stay in one place.
        /// </summary>
        public void AddUnit(DiscoveredUnit unit)
        {
            AddUnits(new List<DiscoveredUnit>() { unit });
        }

        public void AddUnit(DiscoveredUnit unit, Guid roleGuid)
        {
            AddUnits(new List<DiscoveredUnit>() { unit }, roleGuid);
        }

        /// <summary>
        /// Asks for a role first. Guid.Empty means the picker was cancelled or nothing was chosen,
        /// and then nothing is sent.
        /// </summary>
        public void AddUnits(IEnumerable<DiscoveredUnit> units)
        {
            // ask the user to select a role
            var roleGuid = SelectRole();

            if (roleGuid != Guid.Empty)
            {
                AddUnits(units, roleGuid);
            }
        }

        /// <summary>
        /// Sends one EnrollUnitAction per unit to the role's master application, all in one event
        /// transaction. A unit whose AddUnitInfo cannot be built, because no descriptor exists for
        /// its extension, is skipped silently. An empty role guid, or a role that does not resolve,
        /// sends nothing.
        /// </summary>
        public void AddUnits(IEnumerable<DiscoveredUnit> units, Guid roleGuid)
        {
            if (roleGuid != Guid.Empty)
            {
                var accessMgr = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(roleGuid);
                if (accessMgr != null)
                {
                    var applicationGuid = accessMgr.Owners.MasterApplication;
                    var transactionId = m_workspace.Proxy.EventManager.BeginEventTransaction();

                    var guidReferences = new Dictionary<Guid, AddUnitInfo>();

                    foreach (var unit in units)
                    {
                        var unitInfo = BuildAddUnitInfo(unit);
                        if (unitInfo != null)
                        {
                            // Keyed by discovered unit id, so two units with the same Id make
                            // Dictionary.Add throw.
                            guidReferences.Add(unit.Id, unitInfo);

                            var action = BuildAddUnitAction(applicationGuid, roleGuid, Guids.RootPartition, Guid.Empty, unitInfo);
                            m_workspace.Proxy.EventManager.AddRoutable(transactionId, action);
                            // The request id and unit info are recorded before any progress can be
                            // processed, so the first progress report for this unit can already be
                            // matched.
                            m_creationRequestIds.Add(action.RequestId);
                            m_creationAddUnitInfos.Add(unitInfo);
                        }
                    }

                    // The transaction is ended only after every action has been added, so the
                    // whole batch goes out together.
                    m_workspace.Proxy.EventManager.EndEventTransaction(transactionId);

                    // The enrollment service is looked up on each call and may be absent; then
                    // only the actions are sent. When it is present, it is told about each unit
                    // with empty partition and area.
                    var service = m_workspace.Services.Get<IUnitEnrollmentService>();
                    // call the services
                    if (service != null)
                    {
                        foreach(var reference in guidReferences)
                        {
                            service.NotifyAddUnitAction(accessMgr, reference.Value, Guid.Empty/*partition*/, Guid.Empty/*area*/, reference.Key, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the initial Pending status row for a unit about to be enrolled. Null comes back
        /// when there is no workspace or proxy, the info is null, or its type is none of the three
        /// supported extension types.
        /// </summary>
        public IUnitAddStatus BuildUnitAddStatus(AddUnitInfo addUnitInfo)
        {
            var supportedAddUnits = addUnitInfo != null && (addUnitInfo.UnitType == AccessControlUnitExtensionType || addUnitInfo.UnitType == VertXV1000ExtensionType || addUnitInfo.UnitType == SaltoSpaceExtensionType);
            switch (m_workspace != null && m_workspace.Proxy != null && addUnitInfo != null && supportedAddUnits)
            {
            case true:
                var unitAddress = addUnitInfo.UnitType == AccessControlUnitExtensionType ?
                    $"{addUnitInfo.Address}:{addUnitInfo.Port}" :
                    $"https://{addUnitInfo.Address}/";

                var item = new UnitAddStatus(m_workspace.Proxy)
                {
                    UnitInfo = addUnitInfo,
                    UnitAddress = unitAddress,
                    UnitPort = (ushort)addUnitInfo.Port,
                    Image = ImageProvider.GetImageSource(Images.LargeImage.Grid32CtrlPanel32),
                    ProgressState = ManualUnitEnrollmentState.Pending,
                    EndPointType = UnitEndPointType.IpEndPoint
                };
                // The generic control panel image is the fallback. It is replaced by the
                // extension's own icon when the extension service knows the extension mapped from
                // the unit type.
                if (m_unitExtensionService != null)
                {
                    var unitExtension = m_unitExtensionService.GetExtension(AccessControlExtensionGuids.GetGuid(addUnitInfo.UnitType));
                    if (unitExtension != null)
                    {
                        item.Image = m_unitExtensionService.GetIcon(unitExtension.Name);
                    }
                }

                return item;

            default:
                return null;
            }
        }

        /// <summary>
        /// Converts every unit entity in the directory into a DiscoveredUnit. Units that FillInfo
        /// cannot describe are left out. The result is an empty list when there is no workspace or
        /// proxy.
        /// </summary>
        public IList<DiscoveredUnit> GetEnrolledUnits()
        {
            var unitList = new List<DiscoveredUnit>();
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                var guidList = m_workspace.Proxy.EntityManager.GetEntityList(EntityType.Unit);
                foreach (var guid in guidList)
                {
                    var item = FillInfo(guid);
                    if (item != null)
                    {
                        unitList.Add(item);
                    }
                }
            }

            return unitList;
        }

        /// <summary>
        /// Order matters here. The workspace must be stored before PrefetchAccessManagers uses its
        /// proxy. Seeding the list before subscribing means the add and remove handlers only ever
        /// adjust a list that is already filled.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            m_unitEnrollmentService = workspace.Services.Get<IUnitEnrollmentService>();
            m_unitExtensionService = workspace.Services.Get<IUnitExtensionService>();
            PrefetchAccessManagers();
            SubscribeProxy();
        }

        /// <summary>
        /// Opens the configuration service's unit creation wizard modally. Nothing happens when
        /// that service is not available.
        /// </summary>
        public void ManuallyAddUnit()
        {
            var configService = m_workspace.Services.Get<IConfigurationService>();
            if (configService != null)
            {
                using (var wizard = new WizardDialog(configService.CreateEntityWizard(EntityType.Unit)))
                {
                    wizard.Initialize(m_workspace);
                    wizard.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Both overloads open the same generic wizard and pass nothing from their argument to it.
        /// </summary>
        public void ManuallyAddUnit(AddUnitConfig addUnitConfig)
        {
            ManuallyAddUnit();
        }

        public void ManuallyAddUnit(DiscoveredUnit unit)
        {
            ManuallyAddUnit();
        }

        /// <summary>
        /// Builds an enrollment action addressed to the role, which is used as both recipient and
        /// external system, and destined for the given application. The RequestId comes from a
        /// fresh Guid.NewGuid(), and ProcessUnitProgressAction later uses it to recognise replies
        /// to this request.
        /// </summary>
        private EnrollUnitAction BuildAddUnitAction(Guid applicationGuid, Guid roleGuid, Guid partition, Guid area,
            AddUnitInfo unitInfo)
        {
            var addUnitAct = (EnrollUnitAction)ActionBuilder.Build(ActionType.EnrollUnitAction);
            addUnitAct.SourceApplication = m_workspace.Proxy.ApplicationGuid;
            addUnitAct.Recipient = roleGuid;
            addUnitAct.Timestamp = DateTime.UtcNow;
            addUnitAct.DestinationApplications.Add(applicationGuid);
            addUnitAct.Partition = partition;
            addUnitAct.Area = area;
            addUnitAct.ExternalSystem = roleGuid;
            addUnitAct.RequestId = Guid.NewGuid();
            addUnitAct.UnitInfo = unitInfo;
            InitializeManualAction(addUnitAct, m_workspace.Proxy.ApplicationGuid, m_workspace.Proxy.CurrentUserGuid);
            return addUnitAct;
        }

        /// <summary>
        /// Maps the unit's extension id to an extension type and asks that type's descriptor for an
        /// AddUnitInfo built from IP, username and password. Null is returned when there is no
        /// descriptor, and AddUnits then skips the unit.
        /// </summary>
        private AddUnitInfo BuildAddUnitInfo(DiscoveredUnit unit)
        {
            AddUnitInfo addUnitInfo = null;

            // set the identity of the custom unit
            var type = AccessControlExtensionGuids.GetType(unit.ExtensionId);

            // retrieve the manager that will instantiate the respective AddUnitInfo impl
            IDeviceExtensionDescriptor descriptor = DeviceExtensionManager.Instance.GetUnitDescriptor(type);
            if (descriptor != null)
            {
                // ask it to return an AddUnitInfo based on the ip, username, password
                AddUnitInfo info = descriptor.GetAddUnitInfo(unit.Ip, unit.Username, unit.Password);

                // The unit's XML configuration can refine the info further; see
                // AddExtraInformation.
                addUnitInfo = this.AddExtraInformation(info, unit.XmlConfiguration);
            }

            return addUnitInfo;
        }

        /// <summary>
        /// Adds more info to the addUnitInfo
        /// </summary>
        /// <param name="addUnitInfo">The existing add unit info.</param>
        /// <param name="conf">The new information xml.</param>
        /// <returns>The newly created add unit info.</returns>
        private AddUnitInfo AddExtraInformation(AddUnitInfo addUnitInfo, string conf)
        {
            // Only VertX add-unit infos with a non-empty configuration are rebuilt; any other info
            // is returned unchanged. XDocument.Parse throws on malformed XML, so a bad
            // configuration string stops the enrollment call.
            AddUnitInfo ret;

            var unitInfo = addUnitInfo as Lantedor.AccessControl.Extensions.HID.VertX.DataModel.VertXInfo.VertXAddUnitInfo;

            // if it is not a VertX general unit
            if (unitInfo == null || string.IsNullOrEmpty(conf))
            {
                ret = addUnitInfo;
            }
            else
            {
                // for the VertX unit, get the extra informations about the unit
                var isSecureMode = false;
                // Reads every child element under any VertXSettings element, at whatever depth.
                // For SecureMode, each value that bool.TryParse accepts overwrites the previous
                // one, so the last valid value wins. For example, "True" gives true, while "yes"
                // is ignored and leaves the default of false.
                var doc = XDocument.Parse(conf);

                foreach (var element in doc.Descendants("VertXSettings").Elements())
                {
                    if (element.Name == "SecureMode")
                    {
                        bool res;
                        if (bool.TryParse(element.Value, out res))
                        {
                            isSecureMode = res;
                        }
                    }
                }

                // A new VertX info is built because the secure mode flag is only taken through the
                // constructor. All other fields are copied from the existing info.
                ret = new Lantedor.AccessControl.Extensions.HID.VertX.DataModel.VertXInfo.VertXAddUnitInfo(unitInfo.UnitEndpoint, unitInfo.MacAddress, unitInfo.Username, unitInfo.Password, unitInfo.SharedSeed, unitInfo.TranslatedHostIP, isSecureMode);
            }

            return ret;
        }

        /// <summary>
        /// Describes an enrolled access control unit as a DiscoveredUnit. Null is returned when the
        /// guid is not an access control unit entity or no descriptor matches its extension type
        /// and XML.
        /// </summary>
        private DiscoveredUnit FillInfo(Guid unitGuid)
        {
            DiscoveredUnit item = null;
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                var unitDetails = m_workspace.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitGuid);
                if (unitDetails != null)
                {
                    var extension = DeviceExtensionManager.Instance.GetDescriptor(unitDetails.ExtensionType, unitDetails.SpecificExtensionXml);
                    if (extension != null)
                    {
                        IPAddress add;
                        // When the stored address does not parse, add stays null. UniqueId then
                        // renders as just ":port", because interpolating null yields an empty
                        // string.
                        IPAddress.TryParse(unitDetails.IPAddress, out add);
                        item = new DiscoveredUnit(unitDetails.EntityGuid, UnitType.AccessControlUnit)
                        {
                            AddUnitSupported = m_workspace.Privileges.HasPrivilege(Privilege.AddAccessControlUnits),
                            UnitSupportMinAuthentication = true,
                            ChangeCommandPortSupported = false,
                            ChangeDiscoveryPortSupported = false,
                            ChangeIPSupported = false,
                            CommandPort = (ushort)extension.ControlPort,
                            DiscoveryPort = (ushort)extension.DiscoveryPort,
                            IdentifySupported = false,
                            Ip = add,
                            Name = unitDetails.Name,
                            Password = extension.Password,
                            ProductType = unitDetails.Model,
                            RebootSupported = false,
                            SerialNumber = unitDetails.SerialNumber,
                            SoftwareVersion = unitDetails.FirmwareVersion,
                            Username = extension.Username,
                            IsUnitInSystem = true,
                            ExtensionId = AccessControlExtensionGuids.GetGuid(extension.ExtensionType),
                            SupportsAudio = false,
                            HardwareVersion = "--",
                            Icon = ImageProvider.GetImageSource(Images.LargeImage.Grid32CtrlPanel32),
                            ManufacturerName = extension.ExtensionName,
                            UniqueId = $"{add}:{extension.DiscoveryPort}",
                            ShowUnit = true
                        };
                    }
                }
            }

            return item;
        }

        private Guid GetAccessiblePartition(EntityType entityType, Guid partition)
        {
            if (GlobalTypes.HierarchichalEntityTypes.Contains(entityType))
            {
                return Guids.SystemConfiguration;
            }

            var accessiblePartitions = m_workspace.Proxy.SecurityManager.GetAllPartitions(EntityAccessLevel.ReadWriteDelete, entityType);

            if (!accessiblePartitions.Any())
            {
                return Guid.Empty;
            }
            if (accessiblePartitions.Contains(partition))
            {
                return partition;
            }
            if (accessiblePartitions.Contains(Guids.RootPartition))
            {
                return Guids.RootPartition;
            }
            return accessiblePartitions.First();
        }

        /// <summary>
        /// Returns the input guids, in order, minus those whose role resolves and whose current
        /// server resolves and is in backward compatibility mode. Roles or servers that do not
        /// resolve are kept. For example, for roles R1 and R2 where only R2's server is in that
        /// mode, the result is [R1].
        /// </summary>
        private IList<Guid> GetValidAccessManagers(IEnumerable<Guid> accessManagers)
        {
            var targets = new List<Guid>(accessManagers);

            var results =
                targets.Select(accessMgrRoleGuid => new { accessMgrRoleGuid, accessMgrRole = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(accessMgrRoleGuid) })
                    .Where(c => c.accessMgrRole != null)
                    .Select(c => new { c.accessMgrRoleGuid, c.accessMgrRole, accessMgrServer = m_workspace.Proxy.EntityManager.GetEntity<IBOServer>(c.accessMgrRole.CurrentServer) })
                    .Where(c => c.accessMgrServer != null)
                    .Where(c => c.accessMgrServer.IsInBackwardCompatibilityMode)
                    .Select(c => c.accessMgrRoleGuid)
                    .ToList();
            // remove access managers hosted by a server in backward compatibility mode
            if (results.Any())
            {
                targets.RemoveAll(results.Contains);
            }

            return targets;
        }

        /// <summary>
        /// Rebuilds the access manager list from scratch with a query on external systems of type
        /// AccessManager, then filters it through GetValidAccessManagers.
        /// </summary>
        private void PrefetchAccessManagers()
        {
            m_accessManagers.Clear();
            var query = new ExternalSystemPageQuery();
            query.ExternalSystemTypes.Add(ExternalSystemType.AccessManager);
            query.ValidFlag = ValidFlags.Name | ValidFlags.Id | ValidFlags.Enabled;
            var result = m_workspace.Proxy.EntityManager.ExecuteEntityQuery(query);
            m_accessManagers.AddRange(GetValidAccessManagers(result.Results));
        }

        /// <summary>
        /// Turns a batch of progress actions into status rows. It runs on the dispatcher while
        /// AddUnitProgressLock is held. An action is reported only when it carries a recorded
        /// request id or its endpoint matches a recorded unit info, so progress from other clients'
        /// enrollments is dropped.
        /// </summary>
        private void ProcessUnitProgressAction(IList<AddUnitProgressAction> addUnitActions)
        {
            if (m_workspace == null)
            {
                return;
            }

            var addUnitStatusReport = new List<IUnitAddStatus>();
            foreach (var progressAction in addUnitActions)
            {
                AddUnitInfo addUnitInfo = null;
                bool triggeredByUs = m_creationRequestIds.Contains(progressAction.RequestId);

                // The first recorded info whose Address equals the endpoint description wins. An
                // action without an endpoint description can only be reported through its request
                // id.
                foreach (var creatingAddUnitInfo in m_creationAddUnitInfos)
                {
                    if (progressAction.EndPointDescription != null && creatingAddUnitInfo.Address.Equals(progressAction.EndPointDescription))
                    {
                        addUnitInfo = creatingAddUnitInfo;
                        break;
                    }
                }

                if (addUnitInfo != null || triggeredByUs)
                {
                    // Now that we know, replace by the right ID
                    if (progressAction.UnitType == NoExtensionType && addUnitInfo != null)
                    {
                        progressAction.UnitType = addUnitInfo.UnitType;
                    }

                    var item = new UnitAddStatus(m_workspace.Proxy);

                    item.UnitAddress = progressAction.EndPointDescription;
                    item.EndPointType = UnitEndPointType.IpEndPoint;
                    item.Type = EntityType.Unit;
                    item.ProgressState = progressAction.State;
                    // Success and Fail are the terminal states. Pending, Progress and Warning rows
                    // stay unfinished.
                    item.IsFinished = progressAction.State == ManualUnitEnrollmentState.Success ||
                             progressAction.State == ManualUnitEnrollmentState.Fail;
                    item.IsSuccess = progressAction.State == ManualUnitEnrollmentState.Success;
                    item.HasWarning = false;

                    // The port depends on the extension type: type 3 gets 4050 and VertX V1000
                    // gets 443, the standard HTTPS port. Other types keep the row's default port.
                    if (progressAction.UnitType == AccessControlUnitExtensionType)
                    {
                        item.UnitPort = 4050;
                    }
                    else if (progressAction.UnitType == VertXV1000ExtensionType)
                    {
                        item.UnitPort = 443;
                    }

                    item.UpdateDescription();

                    switch (progressAction.State)
                    {
                        case ManualUnitEnrollmentState.Pending:
                            item.Status = TLanguage.GetString(1762); // Connecting...
                            addUnitStatusReport.Add(item);
                            break;
                        case ManualUnitEnrollmentState.Success:
                            item.Status = TLanguage.GetString(1764); // Success
                            item.Result = AddUnitResultsAction.AddResult.Succes;
                            addUnitStatusReport.Add(item);
                            // Terminal states remove the request id and unit info, so later
                            // actions with the same id or endpoint are no longer reported.
                            m_creationRequestIds.Remove(progressAction.RequestId);
                            m_creationAddUnitInfos.Remove(addUnitInfo);
                            break;
                        case ManualUnitEnrollmentState.Fail:
                            var specificError = DeviceExtensionManager.Instance.GetDeviceSpecificErrorCode(progressAction.UnitType, progressAction.DeviceSpecificErrorCode);
                            // A non-empty device-specific error text is put in parentheses before
                            // it fills the localized fail message; an empty text fills it with
                            // nothing.
                            if (specificError.Length > 0)
                            {
                                specificError = "(" + specificError + ")";
                            }

                            item.Status = string.Format(TLanguage.GetString(1765), specificError); // Fail {0}
                            item.Result = AddUnitResultsAction.AddResult.GenericError;
                            addUnitStatusReport.Add(item);
                            m_creationRequestIds.Remove(progressAction.RequestId);
                            m_creationAddUnitInfos.Remove(addUnitInfo);
                            break;
                        case ManualUnitEnrollmentState.Progress:
                            string paramText = string.Empty;
                            // Extra text comes from a resource id, formatted with the action's
                            // parameters when present, and is prefixed with " - ". Any failure
                            // while loading or formatting the text falls back to no extra text
                            // instead of losing the row.
                            if (progressAction.ResourceId != 0)
                            {
                                try
                                {
                                    if (progressAction.FormatParameters == null)
                                    {
                                        paramText = TLanguage.GetString(progressAction.ResourceId);
                                    }
                                    else
                                    {
                                        paramText = string.Format(TLanguage.GetString(progressAction.ResourceId),
                                            progressAction.FormatParameters);
                                    }

                                    paramText = " - " + paramText;
                                }
                                catch
                                {
                                    paramText = string.Empty;
                                }
                            }

                            string progressText = TLanguage.GetString(1763);
                            // The percentage and extra text are appended only when the percent is
                            // above zero. For example, 40 with extra " - X" gives "<progress text>
                            // (40%) - X". At 0 the extra text is dropped as well.
                            if (progressAction.ProgressPercent > 0)
                            {
                                progressText = string.Format("{0} ({1}%){2}", progressText,
                                    progressAction.ProgressPercent, paramText);
                            }

                            item.Status = progressText;
                            addUnitStatusReport.Add(item);
                            break;
                        case ManualUnitEnrollmentState.Warning:
                            // Each format parameter becomes its own row, copied from the base row
                            // and using the parameter as its status. When there are no parameters,
                            // the base row is reported once. States not handled by this switch add
                            // no row.
                            if (progressAction.FormatParameters != null && progressAction.FormatParameters.Length > 0)
                            {
                                foreach (var formatParameter in progressAction.FormatParameters)
                                {
                                    var inner = new UnitAddStatus(item);
                                    inner.Status = formatParameter;
                                    addUnitStatusReport.Add(inner);
                                }
                            }
                            else
                            {
                                addUnitStatusReport.Add(item);
                            }

                            break;
                    }
                }
            }

            // Subscribers are notified once per batch, even when no row was produced.
            if (AddUnitStatusChanged != null)
            {
                AddUnitStatusChanged(this, addUnitStatusReport);
            }
        }

        /// <summary>
        /// Picks the target access manager. When exactly one is known, it is chosen without any UI.
        /// Otherwise a single-selection picker limited to access manager roles is shown, and
        /// Guid.Empty comes back if the dialog is not confirmed.
        /// </summary>
        private Guid SelectRole()
        {
            Guid result = Guid.Empty;

            // if only one, select it automatically
            if (m_accessManagers.Count == 1)
            {
                result = m_accessManagers[0];
            }
            else // open the selection dialog
            {
                // create the dialog
                using (var entityPicker = new EntityBrowserDlg())
                {
                    entityPicker.Initialize(m_workspace);
                    entityPicker.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                    entityPicker.Title = string.Format(TLanguage.GetString(7351), TLanguage.GetString(GlobalTypes.GetExternalSystemDefinition(ExternalSystemType.AccessManager).NameResourceID));
                    entityPicker.Width = entityPicker.MinWidth;
                    entityPicker.Height = entityPicker.MinHeight;
                    entityPicker.Owner = m_workspace.ActiveMonitor.Window;

                    // add the Role filter
                    entityPicker.EntityTypes.Clear();
                    entityPicker.EntityTypes.Add(EntityType.Role, new byte[] { });
                    entityPicker.RoleTypes.Add(RoleGuids.AccessManager);

                    // Proactive exclusion of access managers that are disabled or hosted by a server of another version
                    List<Guid> entitiesToExclude = new List<Guid>();
                    var proxy = m_workspace.Proxy;
                    if (proxy != null)
                    {
                        // The entity manager's SyncRoot is held while all roles are prefetched
                        // with their current server and then read, so the exclusion list is built
                        // from one consistent view.
                        lock (proxy.EntityManager.SyncRoot)
                        {
                            // Prefetch all roles
                            var accessManagerRoles = m_workspace.Proxy.EntityManager.GetEntityList(EntityType.Role);
                            if (accessManagerRoles != null && accessManagerRoles.Any())
                            {
                                var validflags = ValidFlags.Id | ValidFlags.CurrentServer;
                                proxy.PrefetchEntitiesStandard(accessManagerRoles, EntityType.Role, validflags, SortingOption.None);
                                var applicationEntity = proxy.EntityManager.GetEntity<IBOApplication>(proxy.ApplicationGuid);
                                if (applicationEntity != null)
                                {
                                    foreach (var roleGuid in accessManagerRoles)
                                    {
                                        var role = proxy.EntityManager.GetEntity<IBORole>(roleGuid);
                                        if (role != null && role.RoleType == RoleGuids.AccessManager)
                                        {
                                            // Disabled roles are excluded. So are roles whose
                                            // current server's major version differs from this
                                            // application's version. Roles whose server does not
                                            // resolve stay selectable.
                                            if (role.RunningState == RunningState.Disabled)
                                            {
                                                entitiesToExclude.Add(roleGuid);
                                            }
                                            else
                                            {
                                                var serverEntity = proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);
                                                if (serverEntity != null && serverEntity.MajorVersion != applicationEntity.Version)
                                                {
                                                    entitiesToExclude.Add(roleGuid);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (entitiesToExclude.Any())
                    {
                        entityPicker.ExcludedEntities.AddRange(entitiesToExclude);
                    }

                    if (entityPicker.ShowDialog() == true)
                    {
                        // Single selection mode means only the first selected entity matters.
                        result = entityPicker.SelectedEntities.First();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Hooks the entity and routable events that keep the access manager list and the progress
        /// buffer up to date. Nothing is hooked when there is no workspace or proxy.
        /// </summary>
        private void SubscribeProxy()
        {
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                m_workspace.Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
                m_workspace.Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
                m_workspace.Proxy.RoutableReceived += OnProxyEvent;
            }
        }

        private void UnsubscribeProxy()
        {
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                m_workspace.Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                m_workspace.Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
                m_workspace.Proxy.RoutableReceived -= OnProxyEvent;
            }
        }
    }
}
