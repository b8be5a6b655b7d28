/*
 * Enrolls intrusion detection units into a role and reports their progress to listeners of
 * AddUnitStatusChanged. Add requests come from discovered units, from the manual dialog or from
 * AddIntrusionUnitInfo lists. Each goes through role selection and StartEnrollingUnit, which sends
 * an enroll action, and its request id is recorded in m_pendingCreations. Progress and result
 * actions arrive from the proxy and are buffered under a shared lock. A 250 ms debounce timer then
 * hands them to the UI dispatcher, where they become UnitAddStatus objects. Initialize must run
 * before any add, because it sets the workspace, caches the intrusion roles, subscribes to proxy
 * events and resolves the enrollment service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor;
using Lantedor.Diagnostics.Logging;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.IntrusionDetection.Module.Dialogs;
using Lantedor.IntrusionDetection.UnitExtensions;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Interfaces.Services.UnitEnrollment;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Unit;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using Action = System.Action;
using Guids = Lantedor.Synergis.Common.Guids;

namespace IntrusionDetection.UnitDiscovery;

[FeatureAvailability(new[] { "9fa21823-d7a7-4926-960c-1e43dce203cb" })]
[PrivilegeSecurity(new[] { "{425aa8b3-d8ce-4b08-a7f1-6fd5f34b13b3}" })]
public sealed class IntrusionUnitEnroller : IUnitEnroller, IDisposable
{
    // Tracks one outstanding request from StartEnrollingUnit until a finishing progress action or
    // a result action removes it from m_pendingCreations.
    private class Enrollment
    {
        public AddIntrusionUnitInfo   AddInfo                    { get; set; }
        /// <summary>
        /// When true, the role's server also sends an AddUnitResultsAction, so a terminal progress
        /// state does not end the enrollment; ProcessUnitResultAction does that instead.
        /// </summary>
        public bool                   DoesRoleVersionSendResultAction { get; set; }
        public Guid                   RoleApplication            { get; set; }
        /// <summary>
        /// Updated for every processed progress action. ProcessUnitResultAction prefers this state
        /// and message over the bare result, so the final status reflects the last reported step.
        /// </summary>
        public AddUnitProgressAction? MostRecentProgressAction   { get; set; }

        public Enrollment(AddIntrusionUnitInfo addInfo, bool doesRoleVersionSendResultAction)
        {
            AddInfo = addInfo;
            DoesRoleVersionSendResultAction = doesRoleVersionSendResultAction;
        }
    }
    
    // Static, so all instances share it. It guards both accumulation lists across the proxy event
    // thread, the timer thread and the dispatcher.
    private static readonly object                         AddUnitProgressLock          = new object();
    // Filled by OnProxyEvent and drained in a single batch on the dispatcher after the timer
    // fires; m_accumulatedAddUnitResultActions below works the same way.
    private readonly        List<AddUnitProgressAction>    m_accumulatedAddUnitProgressActions = new List<AddUnitProgressAction>();
    // Refilled by PrefetchIntrusionDetectionRoles and kept current by the entity added and removed
    // handlers. SelectRole uses its count to decide whether the user must pick a role.
    private readonly        List<Guid>                     m_intrusionRoles                    = new List<Guid>();
    // Keyed by the request id that StartEnrollingUnit returns. Both ProcessUnitProgressAction and
    // ProcessUnitResultAction read and remove entries here.
    private readonly        Dictionary<Guid, Enrollment>   m_pendingCreations                  = new Dictionary<Guid, Enrollment>();
    // A System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than on the UI thread.
    private readonly        Timer                          m_proxyEventTimer                   = new Timer();
    private                 List<AddUnitResultsAction> m_accumulatedAddUnitResultActions = new List<AddUnitResultsAction>();
    private readonly        Dispatcher                     m_dispatcher;
    private readonly        ILogger                        m_logger;
    private                 ManualAddIntrusionUnitDialog?  m_dialog;
    private          bool                 m_isDisposed;
    private                 IUnitEnrollmentService?        m_unitEnrollmentService;
    private                 IWorkspace?                    m_workspace;

    private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(IntrusionUnitEnroller));

    public IntrusionUnitEnroller()
    {
        m_logger = GlobalLogManager.CreateInstanceLogger(this);
        m_logger.TraceDebug("ctor");
        // Captured once so that timer callbacks, which run off the UI thread, can send status
        // processing back to it.
        m_dispatcher = System.Windows.Application.Current.Dispatcher;
        // One-shot 250 ms timer, and OnProxyEvent restarts it on each buffered action. A burst is
        // therefore handled once after 250 ms of quiet: actions at 0, 100 and 200 ms give a single
        // elapsed call near 450 ms.
        m_proxyEventTimer.Interval = 250;
        m_proxyEventTimer.AutoReset = false;
        m_proxyEventTimer.Elapsed += OnProxyEventTimerElapsed;
    }

    #region ===  IUnitEnroller interface  ===

    public bool IsAutoEnrollSupported => true;

    public event EventHandler<IList<IUnitAddStatus>>? AddUnitStatusChanged;

    public bool IsDisposed => m_isDisposed;

    public UnitType UnitType => UnitType.IntrusionDetectionMasterBoard;

    // Goes through SelectRole, which may show a dialog when there is not exactly one intrusion
    // role.
    public void AddUnit(DiscoveredUnit unit)
    {
        m_logger.TraceDebug("AddUnits(DiscoveredUnit)");
        AddUnits(new List<DiscoveredUnit>
        {
            unit
        });
    }

    // The given role is used directly, with no role selection.
    public void AddUnit(DiscoveredUnit unit, Guid roleGuid)
    {
        m_logger.TraceDebug("AddUnit(DiscoveredUnit, Guid)");
        AddUnits(new List<DiscoveredUnit> { unit }, roleGuid);
    }

    public void AddUnits(IEnumerable<AddIntrusionUnitInfo> addIntrusionUnitInfos, bool isManualAdd)
    {
        // SelectRole yields Guid.Empty when nothing is chosen, and that value is passed on
        // unchanged.
        var roleGuid = SelectRole();
        AddUnits(addIntrusionUnitInfos, roleGuid, isManualAdd);
    }

    public void AddUnits(IEnumerable<AddIntrusionUnitInfo> addIntrusionUnitInfos, Guid role, bool isManualAdd)
    {
        // A null sequence is ignored. The server-version check runs once, since every unit in the
        // call goes to the same role.
        if (addIntrusionUnitInfos != null)
        {
            var doesRoleVersionSendResultAction = DoesRoleVersionSendResultAction(role);
            foreach (var addIntrusionUnitInfo in addIntrusionUnitInfos)
            {
                // Every unit is enrolled into the root partition.
                var guid = StartEnrollingUnit(role, Guids.RootPartition, addIntrusionUnitInfo, isManualAdd);
                // Guid.Empty means no request was sent, so nothing is tracked. Dictionary.Add
                // throws if the same request id is already pending.
                if(guid != Guid.Empty)
                    m_pendingCreations.Add(guid, new Enrollment(addIntrusionUnitInfo, doesRoleVersionSendResultAction));
            }
        }
    }

    public void AddUnits(IEnumerable<DiscoveredUnit> units)
    {
        m_logger.TraceDebug("AddUnit(IEnumerable<DiscoveredUnit>)");
        var roleGuid = SelectRole();
        AddUnits(units, roleGuid);
    }

    public void AddUnits(IEnumerable<DiscoveredUnit> units, Guid roleGuid)
    {
        m_logger.TraceDebug("AddUnit(IEnumerable<DiscoveredUnit>, Guid)");
        // BuildAddInfo returns null for endpoint types outside its switch, and those units are
        // dropped. The query is lazy and is enumerated inside the AddUnits loop.
        var unitsInfos = units.Select(BuildAddInfo).Where(i=> i != null);
        // The null-forgiving operator only silences the nullable warning; nulls were already
        // filtered out.
        AddUnits(unitsInfos!, roleGuid, false);
    }

    public IUnitAddStatus? BuildUnitAddStatus(AddUnitInfo addUnitInfo)
    {
        m_logger.TraceDebug("BuildUnitAddStatus");
        // Returns null when the info is not intrusion-specific or there is no proxy yet.
        if (addUnitInfo is AddIntrusionUnitInfo info && m_workspace?.Proxy != null)
        {
            UnitAddStatus status = new UnitAddStatus(m_workspace.Proxy)
            {
                Type = EntityType.IntrusionDetectionUnit,
                Name = info.AlarmPanelName,
                UnitInfo = info,
                Image = GetAddStatusImage(info.Extension),
                EndPointType = info.EndPointType,
                UnitAddress = info.Address,
                SerialPort = info.SerialPort,
                UnitPort = (ushort)info.Port,
                ProgressState = ManualUnitEnrollmentState.AttemptingContact
            };
            // UpdateDescription must run first, because the next line copies the DescriptionName
            // it computes.
            status.UpdateDescription();
            status.DescriptionEntityName = status.DescriptionName;
            return status;
        }
        return null;
    }

    public IList<DiscoveredUnit> GetEnrolledUnits()
    {
        m_logger.TraceDebug("GetEnrolledUnits");
        var discoveredUnits = new List<DiscoveredUnit>();
        // Before Initialize there is no proxy, so an empty list is returned. Units that FillInfo
        // cannot load are skipped.
        if (m_workspace?.Proxy != null)
        {
            var unitGuids = m_workspace.Proxy.EntityManager.GetEntityList(EntityType.IntrusionDetectionUnit);
            foreach (var guid in unitGuids)
            {
                var discoveredUnit = FillInfo(guid);
                if (discoveredUnit != null)
                    discoveredUnits.Add(discoveredUnit);
            }
        }

        return discoveredUnits;
    }

    public void Initialize(IWorkspace workspace)
    {
        m_logger.TraceDebug("Initialize");
        // The workspace must be set first, because prefetching, subscribing and the service lookup
        // all read it.
        m_workspace = workspace;
        PrefetchIntrusionDetectionRoles();
        SubscribeProxy();
        // Casts to the other IWorkspace interface to reach its Services collection; Guard.NotNull
        // then checks that the service was resolved.
        m_unitEnrollmentService = ((Lantedor.Workspace.IWorkspace?)m_workspace)?.Services.Get<IUnitEnrollmentService>();
        Guard.NotNull(m_unitEnrollmentService, nameof(m_unitEnrollmentService));
    }

    #region === Manual Add Unit

    // Created on first use with the workspace and this enroller, then reused for later manual
    // adds.
    private ManualAddIntrusionUnitDialog Dialog
    {
        get
        {
            if (m_dialog is null)
            {
                m_dialog = new ManualAddIntrusionUnitDialog();
                m_dialog.Initialize(m_workspace, this);
            }

            return m_dialog;
        }
    }

    public void ManuallyAddUnit()
    {
        ManuallyAddUnit(new AddIntrusionUnitConfig());
    }

    public void ManuallyAddUnit(AddUnitConfig addUnitConfig)
    {
        if (addUnitConfig is AddIntrusionUnitConfig intrusionUnitConfig)
        {
            // BeginInvoke queues the work on the UI thread, so the call returns at once and the
            // dialog appears asynchronously. Configs of other types are ignored.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                var dialog = Dialog;
                dialog.PopulateFields(intrusionUnitConfig);
                dialog.Display();
            }));
        }
    }

    // Copies the discovered unit's endpoint, product and settings into a config so the dialog
    // opens pre-filled.
    public void ManuallyAddUnit(DiscoveredUnit unit)
    {
        m_logger.TraceDebug("ManuallyAddUnit");
        var config = new AddIntrusionUnitConfig
        {
            Extension = unit.ExtensionId,
            Product = unit.ProductType,
            Settings = unit.XmlConfiguration,
            IP = unit.Ip,
            CommandPort = unit.CommandPort,
            SerialPort = unit.SerialPort
        };
        ManuallyAddUnit(config);
    }

    #endregion

    #endregion

    #region === IDisposable interface  ===

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~IntrusionUnitEnroller()
    {
        // The finalizer path only marks the object disposed; proxy handlers are detached only
        // through Dispose.
        Dispose(false);
    }

    private void Dispose(bool disposing)
    {
        // Repeated calls do nothing.
        if (m_isDisposed) return;

        if (disposing)
        {
            UnsubscribeProxy();
        }

        m_isDisposed = true;
    }

    #endregion

    private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
    {
        // Collects only role entities not already cached. The update does not give the role type,
        // so those roles are checked below.
        var guids = new List<Guid>();
        foreach (var update in e.Updates)
        {
            if (update.EntityType == EntityType.Role && !m_intrusionRoles.Contains(update.EntityGuid))
                guids.Add(update.EntityGuid);
        }

        // New roles added to the database, we need to query the database to get access to the complete entity
        if (guids.Count > 0)
        {
            var entityQuery = new EntityGuidQuery();
            foreach (var guid in guids)
                entityQuery.AddQuery(guid, EntityType.Role);

            // One batched query loads all new roles, so GetEntity below can return them; only
            // roles whose RoleType matches are cached.
            var queryResult = m_workspace!.Proxy.EntityManager.ExecuteEntityQuery(entityQuery);
            foreach (var guid in queryResult.Results)
            {
                var role = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(guid);
                if (role != null && role.RoleType == RoleGuids.IntrusionDetecion)
                    m_intrusionRoles.Add(guid);
            }
        }
    }

    private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
    {
        // Any removed entity that matches a cached role is dropped; guids of other entity kinds
        // simply don't match.
        foreach (var update in e.Updates)
        {
            if (m_intrusionRoles.Contains(update.EntityGuid))
                m_intrusionRoles.Remove(update.EntityGuid);
        }
    }

    // Runs on the proxy's thread and only buffers. Progress actions are taken whatever their unit
    // type, while result actions must be for intrusion units.
    private void OnProxyEvent(object sender, RoutableReceivedEventArgs e)
    {
        bool addTimer = false;
        if (e.Routable is AddUnitProgressAction action)
        {
            m_logger.TraceDebug("OnProxyEvent: Received a AddUnitProgressAction");
            lock (AddUnitProgressLock)
            {
                m_accumulatedAddUnitProgressActions.Add(action);
                addTimer = true;
            }
        }

        if (e.Routable is AddUnitResultsAction resultsAction)
        {
            if (resultsAction.UnitAddResult.Type == EntityType.IntrusionDetectionUnit)
            {
                lock (AddUnitProgressLock)
                {
                    m_accumulatedAddUnitResultActions.Add(resultsAction);
                    addTimer = true;
                }
            }
        }

        if (addTimer)
        {
            // Stop followed by Start restarts the 250 ms countdown from zero.
            m_proxyEventTimer.Stop();
            m_proxyEventTimer.Start();
        }
    }

    // Under the lock this only collects result guids and builds a closure. The lists are drained
    // later, inside that closure on the dispatcher, so actions arriving in between join the same
    // batch.
    private void OnProxyEventTimerElapsed(object sender, ElapsedEventArgs e)
    {
        m_logger.TraceDebug("OnProxyEventTimerElapsed");
        var unitGuids = new List<Guid>();
        Action? action = null;
        lock (AddUnitProgressLock)
        {
            if (m_accumulatedAddUnitProgressActions.Count > 0 || m_accumulatedAddUnitResultActions.Count > 0)
            {
                // Empty unit guids are left out of the prefetch.
                unitGuids.AddRange(m_accumulatedAddUnitResultActions.Select(a => a.UnitAddResult.Guid).Where(g => g!= Guid.Empty));
                action = () =>
                {
                    lock (AddUnitProgressLock)
                    {
                        // Each processor gets a copy of its list, and then the list is cleared.
                        // Progress runs before results, so MostRecentProgressAction is set before
                        // a result in the same batch reads it.
                        ProcessUnitProgressAction(new List<AddUnitProgressAction>(m_accumulatedAddUnitProgressActions));
                        m_accumulatedAddUnitProgressActions.Clear();
                        ProcessUnitResultAction(new List<AddUnitResultsAction>(m_accumulatedAddUnitResultActions));
                        m_accumulatedAddUnitResultActions.Clear();
                    }
                };
            }
        }

        if (unitGuids.Count > 0)
        {
            // The prefetch finishes on this thread before the closure is queued, so the unit
            // entities are loaded before the dispatcher builds statuses.
            PrefetchHelper.PrefetchEntitiesStandard(m_workspace!.Proxy, unitGuids, EntityType.IntrusionDetectionUnit);
        }

        if (action is not null)
        {
            m_dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        m_proxyEventTimer.Stop();
    }

    // Returns true only when the role and its current server are both found and the server's
    // version is at least 5.5. For example, a server at 5.4.3 gives false, so terminal progress
    // actions end the enrollment themselves.
    private bool DoesRoleVersionSendResultAction(Guid role)
    {
        var info = m_workspace?.Proxy.EntityManager.GetEntity<IBORole>(role);
        if (info != null)
        {
            var application = m_workspace!.Proxy.EntityManager.GetEntity<IBOServer>(info.CurrentServer);
            if (application != null)
            {
                return application.ExactVersion >= new Version(5, 5);
            }
        }

        return false;
    }

    // Matches each result to its enrollment by SourceAgent and skips results it cannot match. The
    // event is still raised, even if every action was skipped and the list is empty.
    private void ProcessUnitResultAction(List<AddUnitResultsAction>? addUnitResultsActions)
    {
        if (m_workspace is null || addUnitResultsActions is null || addUnitResultsActions.Count == 0)
            return;

        var unitAddStatusList = new List<IUnitAddStatus>();
        foreach (var action in addUnitResultsActions)
        {
            if (!m_pendingCreations.TryGetValue(action.SourceAgent, out var enrollment))
            {
                m_logger.TraceDebug("ProcessUnitProgressAction: could not find any AddUnitInfo for the current UnitAddStatus");
                continue;
            }

            var isSuccess = action.UnitAddResult.Result == AddUnitResultsAction.AddResult.Success;
            // The last progress state wins; without one, the result gives Succeeded or Failed. For
            // example, a last progress of SucceededWithWarning and a Success result give a status
            // with HasWarning set.
            var progressState = enrollment.MostRecentProgressAction?.State ?? (isSuccess ? ManualUnitEnrollmentState.Succeeded : ManualUnitEnrollmentState.Failed);

            var status = new UnitAddStatus(m_workspace.Proxy)
            {
                UnitInfo = (AddIntrusionUnitInfo)enrollment.AddInfo,
                Name = enrollment.AddInfo.AlarmPanelName,
                UnitPort = (ushort)enrollment.AddInfo.Port,
                EndPointType = enrollment.AddInfo.EndPointType,
                Type = EntityType.IntrusionDetectionUnit,
                ProgressState = progressState,
                Guid = action.UnitAddResult.Guid,
                UnitId = action.UnitAddResult.Guid,
                IsFinished = true,
                IsSuccess = isSuccess,
                HasWarning = progressState == ManualUnitEnrollmentState.SucceededWithWarning,
                Image = GetAddStatusImage(enrollment.AddInfo.Extension),
                Status = enrollment.MostRecentProgressAction != null ? GetProgressMessage(enrollment.MostRecentProgressAction) : isSuccess ? TLanguage.GetString(1764) : progressState.ToString(),
                Result = action.UnitAddResult.Result,
                SerialPort = enrollment.AddInfo.SerialPort,
                UnitAddress = enrollment.AddInfo.Address
            };
            status.UpdateDescription();
            status.DescriptionEntityName = status.DescriptionName;
            unitAddStatusList.Add(status);

            // The enrollment is finished once its result arrives, whatever that result is.
            m_pendingCreations.Remove(action.SourceAgent);
        }

        // Raised on the dispatcher thread, since this runs inside the timer closure.
        if (AddUnitStatusChanged != null)
        {
            AddUnitStatusChanged(this, unitAddStatusList);
        }
    }

    // Builds a ManualAction event stamped with the application, the user and the action's
    // timestamp, and attaches it as the source event with the always schedule. Actions not handled
    // by the server are marked as handled by the client.
    public static void InitializeManualAction(Lantedor.Synergis.Routables.Actions.Action objAction, Guid guidApp, Guid guidUser)
    {
        s_logger.TraceDebug("InitializeManualAction");

        var evt = EventBuilder.Build(EventType.ManualAction, true);
        evt.SourceApplication   = guidApp;
        evt.SourceEntity        = guidUser;
        evt.Timestamp           = objAction.Timestamp;
        objAction.SourceEvent   = evt;
        objAction.Schedule      = Guids.AlwaysSchedule;
        if (!objAction.HandleByServer)
        {
            objAction.HandledByClient = true;
        }
    }

    // Returns the request id that the caller tracks. It returns Guid.Empty silently when the role
    // is missing, and with an error box when no EnrollUnitAction could be built.
    internal Guid StartEnrollingUnit(Guid role, Guid partition, AddIntrusionUnitInfo unitInfo, bool isManualAdd)
    {
        var roleInfo = m_workspace!.Proxy.EntityManager.GetEntity<IBORole>(role);
        if (roleInfo == null)
        {
            return Guid.Empty;
        }

        var guid                        = Guid.Empty;
        var enrollUnitAction            = ActionHelper.CreateActionAddUnit(m_workspace.Proxy, roleInfo, unitInfo, partition, Guid.Empty, Guid.Empty) as EnrollUnitAction;
        if (enrollUnitAction != null)
        {
            guid = enrollUnitAction.RequestId;
            // The action is sent first; only then is the enrollment service told of the add.
            m_workspace.Proxy.EventManager.SendAction(enrollUnitAction);
            m_unitEnrollmentService!.NotifyAddUnitAction(roleInfo, unitInfo, partition, Guid.Empty, Guid.Empty, isManualAdd);
        }
        else
        {
            EmoMessageBox.Show(TLanguage.GetString(9625), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
        }

        return guid;
    }

    // Maps the endpoint type to a constructor. For None it tries the IP, then a non-empty serial
    // port, then the extension alone. Any other enum value leaves info null.
    private AddIntrusionUnitInfo? BuildAddInfo(DiscoveredUnit discoveredUnit)
    {
        AddIntrusionUnitInfo? info = null;
        switch (discoveredUnit.EndPointType)
        {
            case UnitEndPointType.Tcp:
                info = new AddIntrusionUnitInfo(discoveredUnit.ExtensionId, discoveredUnit.Ip!, discoveredUnit.CommandPort);
                break;
            case UnitEndPointType.Serial:
                info = new AddIntrusionUnitInfo(discoveredUnit.ExtensionId, discoveredUnit.SerialPort);
                break;
            case UnitEndPointType.None:
                if (discoveredUnit.Ip != null)
                {
                    info = new AddIntrusionUnitInfo(discoveredUnit.ExtensionId, discoveredUnit.Ip, discoveredUnit.CommandPort);
                }
                else if (!string.IsNullOrEmpty(discoveredUnit.SerialPort))
                {
                    info = new AddIntrusionUnitInfo(discoveredUnit.ExtensionId, discoveredUnit.SerialPort);
                }
                else
                {
                    info = new AddIntrusionUnitInfo(discoveredUnit.ExtensionId);
                }
                break;
        }

        if (info != null)
        {
            // Discovered units are not created when the unit cannot be reached.
            info.CreateEvenWhenUnconnected = false;
            info.AlarmPanelName = discoveredUnit.Name;
            info.Product = discoveredUnit.ProductType;
            info.Settings = discoveredUnit.XmlConfiguration;
            info.Manufacturer = discoveredUnit.ManufacturerName;
        }
        return info;
    }

    private DiscoveredUnit? FillInfo(Guid unitGuid)
    {
        m_logger.TraceDebug("FillInfo");
        DiscoveredUnit? discoveredUnit = null;
        if (m_workspace?.Proxy != null)
        {
            var entity = m_workspace.Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(unitGuid);
            if(entity is not null)
            {
                // IPAddress.Parse throws FormatException on a non-empty string that isn't a valid
                // address.
                var ip = string.IsNullOrEmpty(entity.IPAddress) ? null : System.Net.IPAddress.Parse(entity.IPAddress);

                // The endpoint type is Tcp when an IP exists, otherwise Serial when a serial port
                // is set, otherwise None. This is the same order BuildAddInfo falls back through.
                discoveredUnit = new DiscoveredUnit(unitGuid, UnitType.IntrusionDetectionMasterBoard)
                {
                    AddUnitSupported = m_workspace.Privileges.HasPrivilege(Privilege.AddIntrusionDetectionUnits),
                    ChangeCommandPortSupported   = true,
                    ChangeDiscoveryPortSupported = false,
                    ChangeIPSupported            = true,
                    CommandPort                  = entity.CommandPort,
                    SerialPort                   = entity.SerialPort,
                    DiscoveryPort                = 0,
                    Ip                           = ip,
                    ExtensionId                  = entity.ExtensionId,
                    EndPointType                 = ip != null ? UnitEndPointType.Tcp : string.IsNullOrEmpty(entity.SerialPort) ? UnitEndPointType.None : UnitEndPointType.Serial,
                    HardwareVersion              = entity.FirmwareVersion,
                    Name                         = entity.Name,
                    ManufacturerName             = entity.Manufacturer,
                    ProductType                  = entity.Model,
                    XmlConfiguration             = entity.SpecificExtensionXml,
                    Icon                         = ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.IDS_UNKNOWN_VMS),
                    IsUnitInSystem               = true,
                    IdentifySupported            = entity.Capabilities.HasFlag(IntrusionUnitCapabilities.Identify),
                    SupportsAudio                = false,
                    RebootSupported              = entity.Capabilities.HasFlag(IntrusionUnitCapabilities.Reboot),
                    FirmwareUpgradeSupported     = entity.Capabilities.HasFlag(IntrusionUnitCapabilities.FirmwareUpgrade),
                };
            }
        }
        return discoveredUnit;
    }

    // Called for every progress action, including in-progress ones, which map to InternalFailure.
    // For Failed, the device error code picks the result, and unknown codes give
    // ServerOfflineError. Any state not listed throws.
    private AddUnitResultsAction.AddResult GenerateAddResult(AddUnitProgressAction addUnitProgressAction)
    {
        switch (addUnitProgressAction.State)
        {
            case ManualUnitEnrollmentState.None:
            case ManualUnitEnrollmentState.AttemptingContact:
            case ManualUnitEnrollmentState.AttemptingDatabaseSave:
                return AddUnitResultsAction.AddResult.InternalFailure;
            case ManualUnitEnrollmentState.Succeeded:
            case ManualUnitEnrollmentState.SucceededWithWarning:
                return AddUnitResultsAction.AddResult.Success;
            case ManualUnitEnrollmentState.Failed:
                switch ((UnitEnrollmentError) addUnitProgressAction.DeviceSpecificErrorCode)
                {
                    case UnitEnrollmentError.IntrusionDetectionUnitError_NotConnected:
                        return AddUnitResultsAction.AddResult.CommunicationFailure;
                    case UnitEnrollmentError.IntrusionDetectionUnitError_DifferentCurrentSettings:
                        return AddUnitResultsAction.AddResult.ModelMismatch;
                    case UnitEnrollmentError.IntrusionDetectionUnitError_NotSupported:
                        return AddUnitResultsAction.AddResult.NotSupported;
                    case UnitEnrollmentError.IntrusionDetectionUnitError_InitializeFailure:
                        return AddUnitResultsAction.AddResult.ApplicationFailure;
                    case UnitEnrollmentError.IntrusionDetectionUnitError_FactoryResetFailed:
                        return AddUnitResultsAction.AddResult.UpgradeFailure;
                    default:
                        return AddUnitResultsAction.AddResult.ServerOfflineError;
                }
            default:
                throw new Exception($"IntrusionUnitEnroller doesn't know how to deal with {addUnitProgressAction.State}");
        }
    }

    // Prefers the action's own resource string, formatted with FormatParameters when present. If
    // that lookup returns null, it falls back to a per-state text.
    private string GetProgressMessage(AddUnitProgressAction action)
    {
        string message = TLanguage.GetString(action.ResourceId);
            if (message != null)
            {
                return action.FormatParameters != null ? string.Format(message, action.FormatParameters) : message;
            }
            switch (action.State)
            {
                case ManualUnitEnrollmentState.AttemptingContact:
                    message = TLanguage.GetString(1762);
                        break;

                case ManualUnitEnrollmentState.Succeeded:
                    message = TLanguage.GetString(1764);
                        break;

                case ManualUnitEnrollmentState.SucceededWithWarning:
                    message = TLanguage.GetString(1764);
                        break;

                case ManualUnitEnrollmentState.AttemptingDatabaseSave:
                    message = TLanguage.GetString(1763);
                        break;
                default:
                    message = action.State.ToString();
                    break;
            }

            // The percentage is appended only strictly between 0 and 100. For example, 40 gives
            // "text (40%)", while 0 or 100 leave the text as is.
            if (action.ProgressPercent > 0 && action.ProgressPercent < 100)
            {
                message = $"{message} ({action.ProgressPercent}%)";
            }
            return message;
        }

    // Rebuilds the cache from a query of valid intrusion detection external systems, whose results
    // are role guids.
    private void PrefetchIntrusionDetectionRoles()
    {
        m_logger.TraceDebug("PrefetchIntrusionDetectionRoles");
        m_intrusionRoles.Clear();

        var externalSystemQuery = new ExternalSystemPageQuery();
        externalSystemQuery.ExternalSystemTypes.Add(ExternalSystemType.IntrusionDetectionSystem);
        externalSystemQuery.ValidFlag = ValidFlags.Valid | ValidFlags.RolesAndExternalSystems;
        var result = m_workspace!.Proxy.EntityManager.ExecuteEntityQuery(externalSystemQuery);
        m_intrusionRoles.AddRange(result.Results);
    }

    // Matches each progress action to its enrollment by RequestId and skips unknown ones; as with
    // results, the event is raised even when the list ends up empty.
    private void ProcessUnitProgressAction(IList<AddUnitProgressAction>? addUnitProgressActions)
    {
        if (m_workspace is null || addUnitProgressActions is null || !addUnitProgressActions.Any())
            return;

        var unitAddStatusList = new List<IUnitAddStatus>();
        foreach (var action in addUnitProgressActions)
        {
            if (!m_pendingCreations.TryGetValue(action.RequestId, out var enrollment))
            {
                m_logger.TraceDebug("ProcessUnitProgressAction: could not find any AddUnitInfo for the current UnitAddStatus");
                continue;
            }

            var state = action.State;
            
            // A terminal state finishes the enrollment only if the role's server won't also send a
            // result action. For example, Succeeded from a server at 5.5 or later leaves
            // IsFinished false and keeps the entry pending.
            bool isFinished = state is ManualUnitEnrollmentState.Succeeded or ManualUnitEnrollmentState.SucceededWithWarning or ManualUnitEnrollmentState.Failed;
            isFinished      = isFinished && !enrollment.DoesRoleVersionSendResultAction;
            var unitGuid    = Guid.Empty;
                
            if (isFinished)
            {
                // The unit guid is found by querying for the newest unit whose name exactly
                // matches the panel name. If there is no match, the guid stays empty.
                var unitQuery = new List<Guid>();
                var unitEntityQuery = new IntrusionUnitPageQuery
                {
                    Name                = enrollment.AddInfo.AlarmPanelName,
                    NameSearchMode      = StringSearchMode.Exact,
                    CreationTimeOrder   = SortingOption.SortDescending,
                    MaxResultsCount     = 1
                };
                SystemError? error = null;
                int count = 0;
                m_workspace.Proxy.EntityManager.EntityQuery(unitEntityQuery, ref unitQuery, ref error, ref count);
                if (unitQuery != null && count > 0)
                {
                    unitGuid = unitQuery.FirstOrDefault();

                }
            }

            var status = new UnitAddStatus(m_workspace.Proxy)
            {
                UnitInfo            = (AddIntrusionUnitInfo)enrollment.AddInfo,
                Name                = enrollment.AddInfo.AlarmPanelName,
                UnitPort            = (ushort)enrollment.AddInfo.Port,
                EndPointType        = enrollment.AddInfo.EndPointType,
                Type                = EntityType.IntrusionDetectionUnit,
                ProgressState       = state,
                Guid                = unitGuid,      // IsFinished is used to test for this on client since they could not have handled the new AddUnitResultsAction(Success)
                UnitId              = unitGuid,
                IsFinished          = isFinished,
                IsSuccess           = isFinished && state != ManualUnitEnrollmentState.Failed, 
                HasWarning          = isFinished && state == ManualUnitEnrollmentState.SucceededWithWarning,
                Image               = GetAddStatusImage(enrollment.AddInfo.Extension),
                Status              = GetProgressMessage(action),
                Result              = GenerateAddResult(action),
                SerialPort          = enrollment.AddInfo.SerialPort,
                UnitAddress         = enrollment.AddInfo.Address

            };
            status.UpdateDescription();
            status.DescriptionEntityName = status.DescriptionName;
            unitAddStatusList.Add(status);
            // Recorded even when the enrollment is not finished, so a later result action uses
            // this state and message.
            enrollment.MostRecentProgressAction = action;
            if (isFinished)
                m_pendingCreations.Remove(action.RequestId);
        }

        if (AddUnitStatusChanged != null)
        {
            AddUnitStatusChanged(this, unitAddStatusList);
        }
    }

    // Uses the extension's own icon when the extension is found and has one, and a generic image
    // otherwise.
    private ImageSource? GetAddStatusImage(Guid extension)
    {
        var intrusionExtension = IntrusionExtensionLoader.FindExtension(extension);
        if (intrusionExtension != null)
        {
            var image = intrusionExtension.Icon;
            if (image != null)
            {
                return image;
            }
        }

        return ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.IDS_UNKNOWN_VMS);
    }

    // Refreshes the role cache on each call. Exactly one role is picked without asking; zero or
    // several roles open a browser listing the cached roles. Cancelling leaves Guid.Empty.
    private Guid SelectRole()
    {
        m_logger.TraceDebug("SelectRole");
        var roleGuid = Guid.Empty;
        PrefetchIntrusionDetectionRoles();
        switch (m_intrusionRoles.Count)
        {
            case 1:
                roleGuid = m_intrusionRoles.First();
                break;
            default:
            {
                using (var dialog = new EntityBrowserDlg())
                {
                    dialog.Initialize(m_workspace);
                    dialog.Title = string.Format(
                                                TLanguage.GetString(7351),
                                                TLanguage.GetString(GlobalTypes.GetExternalSystemDefinition(ExternalSystemType.IntrusionDetectionSystem)
                                                                               .NameResourceID));
                    dialog.Width               = dialog.MinWidth;
                    dialog.Height              = dialog.MinHeight;
                    // The dialog is owned by the active monitor's window, when one can be reached.
                    dialog.Owner               = ((Lantedor.Workspace.IWorkspace?)m_workspace)?.ActiveMonitor.Window;
                    dialog.EntityTypes.Clear();
                    dialog.EntityTypes.Add(EntityType.Role);
                    dialog.RoleTypes.Add(RoleGuids.IntrusionDetecion);
                    dialog.InsertEntities(m_intrusionRoles);
                    var result = dialog.ShowDialog();
                    if (result == true)
                    {
                        // Only the first selected role is used.
                        roleGuid = dialog.SelectedEntities.First();
                    }
                }
                break;
            }
        }
        return roleGuid;
    }

    // These three subscriptions must match UnsubscribeProxy one for one, or Dispose leaves
    // handlers attached to the proxy.
    private void SubscribeProxy()
    {
        m_logger.TraceDebug("SubscribeProxy");
        if (m_workspace?.Proxy != null)
        {
            m_workspace.Proxy.EntityManager.EntityAdded     += OnProxyEntityAdded;
            m_workspace.Proxy.EntityManager.EntityRemoved   += OnProxyEntityRemoved;
            m_workspace.Proxy.RoutableReceived              += OnProxyEvent;
        }
    }

    private void UnsubscribeProxy()
    {
        m_logger.TraceDebug("UnsubscribeProxy");
        if (m_workspace?.Proxy != null)
        {
            m_workspace.Proxy.EntityManager.EntityAdded     -= OnProxyEntityAdded;
            m_workspace.Proxy.EntityManager.EntityRemoved   -= OnProxyEntityRemoved;
            m_workspace.Proxy.RoutableReceived              -= OnProxyEvent;
        }
    }
}
