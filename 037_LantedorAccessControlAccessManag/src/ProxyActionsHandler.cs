/*
 * Receives routed actions from a proxy action source, picks a thread pool for each action type and
 * carries the action out against the access-control host service, the unit and zone repositories
 * and the zone command processor. Initialize subscribes to the action source and to
 * daylight-saving changes, and Dispose undoes both and disposes the two private bounded pools, so
 * nothing arrives from the source until Initialize has run. Each received action bumps a
 * performance counter and is posted; the stateful Handle override then queues an Execute closure
 * on the chosen pool and returns without waiting for it. Custom requests and tasks are looked up
 * by contract string in two dictionaries filled in the constructor and run on the entity updater's
 * work queue. The engineering-log tasks parse pipe- and comma-separated payloads into unit Guids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Performance;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.DirectoryProxyBridge.Provisioning;
using Lantedor.AccessControl.DirectoryProxyBridge.Services;
using Lantedor.AccessControl.DirectoryProxyBridge.Tracing;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.Tools;
using Lantedor.AccessControl.Utils;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DisplayStrings;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior;
using Lantedor.Sentinel.Common.XmlBusinessObjects.OutputBehavior;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Utils;
using Lantedor.Synergis.Common.DataAccess.DomainEvents;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.BOFramework;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.LowLevel;
using Lantedor.Synergis.Common.XmlBusinessObjects.Access;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.AccessManager;
using Lantedor.Synergis.Routables.Actions.Unit;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.AccessControl.AccessManager
{
    internal class ProxyActionsHandler : StatefulMessageBasedServiceAutoDispatch<Action, long, Action>
    {
        /// <summary>
        /// Static, so it is opened once for the type and shared by every instance; ActionReceived
        /// checks it for null before incrementing.
        /// </summary>
        private static readonly NumberOfPerformanceCounter s_actionsReceived =
            Define.PerformanceCounters.AccessManager.ActionsReceived.Open<NumberOfPerformanceCounter>("AccessManager", true);

        /// <summary>
        /// Maps a request's RequestContract string to the function that builds its response;
        /// ProcessCustomRequest throws ArgumentException for any contract not in this map.
        /// </summary>
        private readonly IDictionary<string, Func<AccessManagerCustomRequest, AccessManagerCustomResponse>>
            m_accessManagerCustomRequestHandlers;

        /// <summary>
        /// Maps a task's TaskContract string to its handler; the five engineering-log and test
        /// entries are the only contracts ProcessCustomTask accepts.
        /// </summary>
        private readonly IDictionary<string, Action<AccessManagerCustomTask>> m_accessManagerCustomTaskHandlers;
        private readonly AccessControlHostService m_applicationService;

        /// <summary>
        /// Pool for the offline-synchronization and door-forced system-behavior actions, kept apart
        /// from the time-sensitive pool so those actions don't wait behind each other; disposed in
        /// Dispose.
        /// </summary>
        private readonly LantedorBoundedThreadPool m_systemBehaviorTasks =
            new LantedorBoundedThreadPool(1, "Actions executor: System behavior tasks");

        private readonly IDaylightSavingsTime m_daylightSavingsTime;
        /// <summary>
        /// Fallback pool for every action type not listed in m_executionThreadPool, and the pool
        /// that runs the daylight-saving resync.
        /// </summary>
        private readonly IThreadPool m_defaultExecutionThreadPool;
        private readonly IDatastoreProxy m_oProxy;
        private readonly IProxyActionSource m_proxyActionSource;
        private readonly IProxyEntityUpdaterService m_proxyEntityUpdater;
        /// <summary>
        /// Guid of this access manager role, injected under the name "Role"; used to ignore
        /// door-forced actions from this role itself and to match engineering-log targets.
        /// </summary>
        private readonly Guid m_roleGuid;
        private readonly IUnitRepository m_unitRepository;
        private readonly IDoorRepository m_doorRepository;
        private readonly IDoorCommandProcessor m_doorCommandProcessor;
        private readonly IZoneCommandProcessor m_zoneCommandProcessor;
        /// <summary>
        /// Pool for door maintenance, unit discovery, schedule override, buzzer and output actions,
        /// so these don't queue behind slower work on the default pool.
        /// </summary>
        private readonly LantedorBoundedThreadPool m_timeSensitiveTasks =
            new LantedorBoundedThreadPool(2, "Actions executor: Time sensitive tasks");

        /// <summary>
        /// Logger named after the ProxyActions type, separate from the base Logger, and used only
        /// to dump each incoming action at debug level.
        /// </summary>
        private readonly ILogger m_actionsLogger;
        /// <summary>
        /// Stays null until the first call to the stateful Handle, which builds the
        /// action-type-to-pool map there.
        /// </summary>
        private Dictionary<ActionType, IThreadPool> m_executionThreadPool;
        private bool m_isDisposed;

        /// <summary>
        /// Exposes the updater that ProcessCustomRequest and ProcessCustomTask use as a work queue
        /// for custom handlers.
        /// </summary>
        public IProxyEntityUpdaterService ProxyEntityUpdater
        {
            get { return m_proxyEntityUpdater; }
        }

        /// <summary>
        /// Unity resolves the two parameters marked with Dependency from named registrations; the
        /// default pool is passed both to the base class and kept for fallback dispatch.
        /// </summary>
        public ProxyActionsHandler(IDatastoreProxy mOProxy,
            IProxyEntityUpdaterService proxyEntityUpdater,
            AccessControlHostService applicationService,
            IDaylightSavingsTime daylightSavingsTime,
            [Dependency("Role")] Guid roleGuid,
            IUnitRepository unitRepository,
            IDoorCommandProcessor doorCommandProcessor,
            IDoorRepository doorRepository,
            IZoneCommandProcessor zoneCommandProcessor,
            IProxyActionSource proxyActionSource,
            [Dependency("ActionHandlerThreadPool")] IThreadPool defaultExecutionThreadPool)
            : base("ActionHandler", 0, defaultExecutionThreadPool)
        {
            m_proxyActionSource = proxyActionSource;
            m_proxyEntityUpdater = proxyEntityUpdater;
            m_roleGuid = roleGuid;
            m_applicationService = applicationService;
            m_oProxy = mOProxy;
            m_daylightSavingsTime = daylightSavingsTime;
            m_doorCommandProcessor = doorCommandProcessor;
            m_zoneCommandProcessor = zoneCommandProcessor;
            m_doorRepository = doorRepository;
            m_unitRepository = unitRepository;
            m_defaultExecutionThreadPool = defaultExecutionThreadPool;

            // Keys are compared exactly against TaskContract, so a contract that differs only in
            // case is rejected.
            m_accessManagerCustomTaskHandlers = new Dictionary<string, Action<AccessManagerCustomTask>>
            {
                {"TestTask", TestTask},
                {"EnableSoftwireEngineeringLogsByAccessManager", EnableEngineeringLogsByAccessManager},
                {"DisableSoftwireEngineeringLogsByAccessManager" , DisableEngineeringLogsByAccessManager},
                {"EnableSoftwireEngineeringLogsByUnits", EnableEngineeringLogsByUnits},
                {"DisableSoftwireEngineeringLogsByUnits" , DisableEngineeringLogsByUnits}
            };

            m_accessManagerCustomRequestHandlers = new Dictionary<string, Func<AccessManagerCustomRequest, AccessManagerCustomResponse>>
            {
                {"TestRequest", TestRequest}
            };

            // Construction only stores dependencies; event subscriptions are made later in
            // Initialize.
            m_actionsLogger = GlobalLogManager.GetClassLogger(typeof (ProxyActions));
        }

        /// <summary>
        /// Releases the private pools and event subscriptions once, while base.Dispose runs on
        /// every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                // Set before the cleanup, so a second Dispose skips disposing the pools and
                // unsubscribing again.
                m_isDisposed = true;

                
                m_timeSensitiveTasks.Dispose();
                m_systemBehaviorTasks.Dispose();

                // Unsubscribing here pairs with the subscriptions made in Initialize.
                m_proxyActionSource.ActionReceived -= ActionReceived;
                m_daylightSavingsTime.Changed -= OnDaylightSavingTimeChange;

            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Runs on whatever thread raises the Changed event; queuing the resync on the default pool
        /// lets the event handler return at once.
        /// </summary>
        private void OnDaylightSavingTimeChange()
        {
            m_defaultExecutionThreadPool.QueueWorkItem(() => SyncAllUnitsWhenDaylightSavingTimeChanges());
        }

        /// <summary>
        /// Logs the reason, then awaits a full resync of all units, since units need the new
        /// daylight-saving setting.
        /// </summary>
        async Task SyncAllUnitsWhenDaylightSavingTimeChanges()
        {
            Logger.TraceInformation("DST setting changed, forcing a synchronization on all units");
            await m_applicationService.SyncAllUnitsAsync();
        }

        /// <summary>
        /// Builds a one-line dump of an action's routing fields for the debug log, joining the
        /// recipient, recipient-type and destination lists with commas and printing the timestamp
        /// to tenths of a millisecond, for example 2020-01-02 03:04:05.1234.
        /// </summary>
        public static string FormatAction(Action action)
        {
            return string.Format(
                "Type: {0}, Name: {1}, RoutableType: {2}, Recipients: ({3}), HandleByClient: {4}, LocalServerAction: {5}, ConditionalEntity: {6}, ExternalEntity: {7}, ExternalSystem: {8}, HandleByServer: {9}, NeedsExpansion: {10}, Recipient: {11}, RecipientEntityTypes: ({12}), DestinationApplications: ({13})SourceApplication: {14}, SourceEvent: {15}, Timestamp: {16}",
                action.ActionType,
                action.ActionName,
                action.RoutableType,
                string.Join(", ", action.AllRecipients),
                action.HandledByClient,
                action.LocalServerAction,
                action.ConditionalEntity,
                action.ExternalEntity,
                action.ExternalSystem,
                action.HandleByServer,
                action.NeedsExpansion,
                action.Recipient,
                string.Join(", ", action.RecipientEntityTypes),
                string.Join(", ", action.DestinationApplications),
                action.SourceApplication,
                action.SourceEvent,
                action.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.ffff"));
        }

        /// <summary>
        /// Entry point used by ActionReceived; it only posts the action and doesn't run it on the
        /// caller's thread.
        /// </summary>
        public void Handle(Action oAction)
        {
            Post(oAction);
        }

        /// <summary>
        /// Chooses a pool for the action, queues Execute on it and returns the next state, one more
        /// than the incoming one, without waiting for the action to finish.
        /// </summary>
        protected override Task<long> Handle(long state, Action oAction)
        {
            if (m_executionThreadPool == null)
            {
                // Types not listed here fall through to m_defaultExecutionThreadPool in the lookup
                // below.
                m_executionThreadPool = new Dictionary<ActionType, IThreadPool>
                {
                    {ActionType.SetDoorMaintenanceMode, m_timeSensitiveTasks},
                    {ActionType.DiscoverUnits, m_timeSensitiveTasks},
                    {ActionType.SetMainlockOrReaderSchedule, m_timeSensitiveTasks},
                    {ActionType.SilenceBuzzer, m_timeSensitiveTasks},
                    {ActionType.SoundBuzzer, m_timeSensitiveTasks},
                    {ActionType.TriggerOutput, m_timeSensitiveTasks},
                    {ActionType.TriggerOfflineSynchronization, m_systemBehaviorTasks},
                    {ActionType.DoorForcedEventSystemBehavior, m_systemBehaviorTasks},
                };
            }

            // The check keeps FormatAction's string building from running when debug logging is
            // off.
            if (m_actionsLogger.IsDebugEnabled)
            {
                m_actionsLogger.TraceDebug(FormatAction(oAction));
            }

            IThreadPool poolExecution;
            if (!m_executionThreadPool.TryGetValue(oAction.ActionType, out poolExecution))
            {
                poolExecution = m_defaultExecutionThreadPool;
            }
            // Execute captures oAction, so each queued work item runs against its own action.
            poolExecution.QueueWorkItem(Execute);
            return Task.FromResult(state + 1);

            // Casts oAction to the concrete action class each type carries; a type not in the
            // switch is only logged as unsupported.
            async Task Execute()
            {
                switch (oAction.ActionType)
                {
                    case ActionType.UnlockDoorOnDoorOpening:
                    {
                        // A zero maximum delay turns the age check off; otherwise an action older
                        // than the limit is dropped, for example with a 5 s limit an action
                        // stamped 8 s ago is logged and ignored.
                        TimeSpan maximumDelayBeforeDroppingDoorOpenActions = AccessManagerRole.Instance.MaximumDelayToAcceptDoorOpenAction;
                        // Timestamp is subtracted from UtcNow, so it is taken as a UTC time; the
                        // log message below converts it to local time only for display.
                        var elapsedSinceActionTimestamp = DateTime.UtcNow - oAction.Timestamp;
                        if (maximumDelayBeforeDroppingDoorOpenActions == TimeSpan.Zero || elapsedSinceActionTimestamp <= maximumDelayBeforeDroppingDoorOpenActions)
                        {
                            await m_applicationService.UnlockDoorManuallyAsync(oAction.Recipient,
                                oAction.SourceApplication,
                                oAction.Timestamp,
                                (int)oAction.SourceEvent.Type,
                                oAction.SourceEvent.SourceEntity);
                        }
                        else
                        {
                            Logger.TraceInformation("Dropped door open request because it was too old. Source application: [{0}], action sent at: [{1} local] ",
                                oAction.SourceApplication, oAction.Timestamp.ToLocalTime());
                        }
                        break;
                    }
                    case ActionType.DoorForcedEventSystemBehavior:
                    {
                        // Looks up the application that raised the action; a missing application
                        // means nothing is rethrown.
                        IBOApplication objApp =
                            m_oProxy.EntityManager.GetEntity<IBOApplication>(oAction.SourceApplication);

                        // Actions whose source is this role itself are skipped, so the role
                        // doesn't raise a manual action on itself.
                        if (objApp != null && objApp.EntityGuid != m_roleGuid)
                        {
                            Events.DoEventTransaction(m_proxyEntityUpdater,
                                tid => objApp.ThrowManualAction(tid, ActionType.DoorForcedEventSystemBehavior, ""));
                        }

                        break;
                    }
                    case ActionType.TriggerOutput:
                    {
                        // The Guid payload of a TriggerOutput action identifies the output
                        // behavior to run.
                        var action = (GuidAction)oAction;
                        var outputBehaviorGuid = action.GuidPayload;

                        // When the source door's main unit or an autonomous zone already runs this
                        // output, the server doesn't run it a second time.
                        if (IsEventHandledByUnit(m_doorRepository, m_unitRepository, action))
                        {
                            Logger.TraceDebug("Action TriggerOutput will not proceed because it should be handled by the unit. Entity '{0}' event '{1} - action '{2}'", action.SourceEvent.SourceEntity, action.SourceEvent, action);
                            break;
                        }

                        // Builds a device reference for the recipient output, then resolves the
                        // behavior from its Guid and starts it on that device.
                        DeviceReference deviceReference = DirectoryProxyBridge.DirectoryProxyBridge.CreateDeviceReference(m_oProxy, oAction.Recipient);
                        await m_applicationService.StartExecutingOutputBehaviorAsync(deviceReference, OutputBehaviorRunnerService.BehaviorFromGuid(m_oProxy, outputBehaviorGuid));
                        break;
                    }
                    case ActionType.TriggerOfflineSynchronization:
                    {
                        var action = oAction as TriggerOfflineSynchronizationAction;
                        // An empty Guid payload means every unit is synchronized; any other value
                        // names the single unit to sync.
                        if (action.GuidPayload == Guid.Empty)
                        {
                            await m_applicationService.SyncAllUnitsAsync(action);
                        }
                        else
                        {
                            await m_applicationService.SyncUnitAsync(action.GuidPayload, action);
                        }
                        break;
                    }
                    case ActionType.SoundBuzzer:
                    {
                        await m_applicationService.SoundBuzzerAsync(oAction.Recipient);
                        break;
                    }
                    case ActionType.SilenceBuzzer:
                    {
                        await m_applicationService.SilenceBuzzerAsync(oAction.Recipient);
                        break;
                    }
                    case ActionType.AntipassbackResetPeopleCount:
                    {
                        await m_applicationService.ResetPeopleCountAsync(((ResetPeopleCountAction)oAction).Area);
                        break;
                    }
                    case ActionType.ModifyPeopleCount:
                    {
                        ModifyPeopleCountAction modifyPeopleCountAction = (ModifyPeopleCountAction)oAction;
                        // InAccess is passed through with the area and cardholder to adjust that
                        // cardholder's count in the area.
                        await m_applicationService.ModifyPeopleCountAsync(modifyPeopleCountAction.Area, modifyPeopleCountAction.Cardholder, modifyPeopleCountAction.InAccess);
                        break;
                    }
                    case ActionType.SetDoorMaintenanceMode:
                    {
                        await m_applicationService.SetDoorMaintenanceModeAsync((oAction as SetDoorMaintenanceAction).Door, (oAction as SetDoorMaintenanceAction).Enabled);
                        break;
                    }
                    case ActionType.SetMainlockOrReaderSchedule:
                    {
                        // GetXmlDoorAutoUnlockOverride returns null for a relative unit other than
                        // minutes or hours, and that null is passed on as the override.
                        await m_applicationService.OverrideUnlockingScheduleAsync((oAction as OverrideLockingScheduleAction).Door, GetXmlDoorAutoUnlockOverride(oAction as OverrideLockingScheduleAction));
                        break;
                    }
                    case ActionType.CustomRequest:
                    {
                        // Throws ArgumentException for an unknown contract; the throw happens
                        // inside Execute on the pool thread, not in the Handle caller.
                        ProcessCustomRequest((AccessManagerCustomRequest) oAction);
                        break;
                    }
                    case ActionType.CustomTask:
                    {
                        ProcessCustomTask((AccessManagerCustomTask) oAction);
                        break;
                    }
                    case ActionType.DiscoverUnits:
                    {
                        var action = oAction as EnrollUnitAction;
                        // The unit type picks the device extension descriptor that pulls
                        // connection details out of the unit info before enrollment.
                        var info = action.UnitInfo as AddUnitInfo;
                        var connectionInfo = DeviceExtensionManager.Instance.GetDescriptor(info.UnitType).ExtractConnectionInfoFromUnitInfo(info);
                        await m_applicationService.EnrollUnitAsync(oAction.SourceApplication, action.RequestId, info.UnitType, connectionInfo);
                        break;
                    }
                    case ActionType.TriggerDiscovery:
                    {
                        await m_applicationService.TriggerDiscoveryAsync();
                        break;
                    }
                    case ActionType.ResetDevice:
                    {
                        await m_applicationService.ResetUnitAsync(oAction.Recipient);
                        break;
                    }
                    case ActionType.SendFirmwareUpgrades:
                    {
                        var frmUpgradeAction = (FirmwareUpgradeAction)oAction;
                        // A non-empty binary payload schedules the upgrade; a null or empty
                        // payload cancels pending upgrades for the same units.
                        if (frmUpgradeAction.BinaryPayload != null && frmUpgradeAction.BinaryPayload.Length > 0)
                        {
                            await m_applicationService.SetFirmwareUpgradesAsync(
                                frmUpgradeAction.Units,
                                frmUpgradeAction.UpgradeTime,
                                frmUpgradeAction.BinaryPayload,
                                frmUpgradeAction.FileName,
                                frmUpgradeAction.UpgradeDownstreamDevices);
                        }
                        else
                        {
                            await m_applicationService.CancelFirmwareUpgradesAsync(frmUpgradeAction.Units);
                        }
                        break;
                    }
                    case ActionType.SendUnitSynchronization:
                    {
                        var offlineSyncAction = oAction as OfflineSynchronizationAction;
                        // Wraps the offline synchronization infos as a directory-plugin hint, and
                        // Forced is passed through with it.
                        await m_applicationService.SyncUnitAsync(oAction.Recipient, new SynchronizationRequiredHintData.FromDirectoryPluginHint() { Data = offlineSyncAction.OfflineSynchronizationInfos }, offlineSyncAction.Forced);
                        break;
                    }
                    case ActionType.SendUnitAction:
                    {
                        var unit = m_unitRepository.GetUnitByGuid(oAction.Recipient);
                        // An action for a unit not in the repository is silently ignored.
                        if (unit != null)
                        {
                            unit.SendUnitAction(oAction);
                        }
                        break;
                    }
                    case ActionType.ArmZone:
                    {
                        // The reason text names the source application, for example "Action from "
                        // followed by its Guid.
                        m_zoneCommandProcessor.Send(oAction.Recipient, new ZoneCommand.Arm(string.Format("Action from {0}", oAction.SourceApplication)));
                        break;
                    }
                    case ActionType.DisarmZone:
                    {
                        m_zoneCommandProcessor.Send(oAction.Recipient, new ZoneCommand.Disarm(string.Format("Action from {0}", oAction.SourceApplication)));
                        break;
                    }
                    // backward compatibility; in pairing case, an AddCustomUnitAction has been sent that has to be ignored.
                    case ActionType.AddCustomDevice:   
                    case ActionType.UpdateCustomDevice:
                    {
                        break;
                    }
                    default:
                        // Unknown action types are logged at information level and otherwise
                        // ignored.
                        Logger.TraceInformation("Unsupported action: {0}", oAction.ActionType);
                        break;
                }
            }
        }

        /// <summary>
        /// Subscribes to action and daylight-saving events; Dispose removes both subscriptions.
        /// </summary>
        internal void Initialize()
        {
            m_daylightSavingsTime.Changed += OnDaylightSavingTimeChange;
            m_proxyActionSource.ActionReceived += ActionReceived;
        }

        /// <summary>
        /// Builds the unlock override for a schedule action: relative actions start now in UTC and
        /// end after a given number of minutes or hours, absolute actions convert both ends to UTC.
        /// </summary>
        private IDoorAutoUnlockOverride GetXmlDoorAutoUnlockOverride(OverrideLockingScheduleAction objAction)
        {
            IDoorAutoUnlockOverride objDoorAutoUnlockOverride = new XmlDoorAutoUnlockOverride();
            objDoorAutoUnlockOverride.IsUnlocking = objAction.IsUnlocking;
            // For example a relative 30-minute action started at 10:00 UTC gives StartTime 10:00
            // and EndTime 10:30.
            if (objAction.IsRelative)
            {
                objDoorAutoUnlockOverride.StartTime = DateTime.UtcNow;
                switch (objAction.RelativeTimeUnit)
                {
                    case RelativeTimeUnit.Minute:
                        objDoorAutoUnlockOverride.EndTime =
                            new DateTime(objDoorAutoUnlockOverride.StartTime.Ticks)
                                .AddMinutes(Convert.ToDouble(objAction.RelativeTimeValue));
                        break;
                    case RelativeTimeUnit.Hour:
                        objDoorAutoUnlockOverride.EndTime =
                            new DateTime(objDoorAutoUnlockOverride.StartTime.Ticks)
                                .AddHours(Convert.ToDouble(objAction.RelativeTimeValue));
                        break;
                    default:
                        // Any other relative unit discards the partly built object, including
                        // IsUnlocking, and the method returns null.
                        objDoorAutoUnlockOverride = null;
                        break;
                }
            }
            else
            {
                objDoorAutoUnlockOverride.StartTime = objAction.StartTime.ToUniversalTime();
                objDoorAutoUnlockOverride.EndTime = objAction.EndTime.ToUniversalTime();
            }
            return objDoorAutoUnlockOverride;
        }

        /// <summary>
        /// Decides whether the unit side already executes a TriggerOutput action, so the server can
        /// skip it; false means the server should run it.
        /// </summary>
        private bool IsEventHandledByUnit(IDoorRepository doorRepository, IUnitRepository unitRepository,  Action triggerOutputAction)
        {
            Lantedor.Synergis.Routables.Events.Event sourceEvent = triggerOutputAction.SourceEvent;
            IBOAccessPointGroup accessPointGroup = m_oProxy.EntityManager.GetEntity<IBOAccessPointGroup>(sourceEvent.SourceEntity);
            // A source that isn't an access point group, or isn't found, is left to the server.
            if (accessPointGroup == null)
                return false;

            Guid outputBehaviorGuid = ((GuidAction) triggerOutputAction).GuidPayload;

            switch (accessPointGroup.Type)
            {
                case EntityType.Door:
                {
                    //Looking for the output attached on the main unit
                    Unit srcUnit = doorRepository.GetDoorByGuidUnsafe(triggerOutputAction.SourceEvent.SourceEntity)?.GetMainUnit(unitRepository);

                    if (srcUnit == null)
                        return false;
                    
                    // The recipient output's UniqueId, or null when the output device isn't found,
                    // is handed to the unit for matching.
                    string outputDeviceName = m_oProxy.EntityManager.GetEntity<IBODevice>(triggerOutputAction.Recipient)?.UniqueId;
                    IBOOutputBehavior behaviorActionBO = m_oProxy.EntityManager.GetEntity<IBOOutputBehavior>(outputBehaviorGuid);
                    if (behaviorActionBO == null)
                        return false;
                    // The behavior's XML is deserialized and turned into a description, named
                    // after the behavior entity, that the unit compares with its own
                    // configuration.
                    XmlOutputBehavior objBehaviorXml = XmlOutputBehavior.Deserialize(behaviorActionBO.XmlData);
                    OutputBehaviorDescription behaviorActionDescription = OutputBehaviorDescriptionF.FromXml(((IBOEntity) behaviorActionBO).Name, objBehaviorXml);

                    return srcUnit.IsDoorTriggerOutputActionHandledByUnit(outputDeviceName, sourceEvent.Type, behaviorActionDescription);
                }
                case EntityType.Zone:
                {
                    // A zone's outputs are handled by the unit only when the zone works
                    // autonomously; any other working behavior leaves them to the server.
                    return TBOZone.GetZoneWorkingBehavior(((IBOEntity) accessPointGroup).EntityGuid, m_oProxy) ==
                           ZoneWorkingBehavior.Autonomous;
                }
            }
            // Access point group types other than door and zone are always handled by the server.
            return false;
        }

        /// <summary>
        /// Handler for the action source's ActionReceived event; counts the action, then posts it
        /// through Handle.
        /// </summary>
        private void ActionReceived(Action action)
        {
            if (s_actionsReceived != null)
            {
                s_actionsReceived.Increment();
            }

            Handle(action);
        }

        /// <summary>
        /// Validates the request and finds its handler, then queues a work item that runs the
        /// handler and sends the response as a routable.
        /// </summary>
        private void ProcessCustomRequest(AccessManagerCustomRequest request)
        {
            Func<AccessManagerCustomRequest, AccessManagerCustomResponse> requestHandler;

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (!m_accessManagerCustomRequestHandlers.TryGetValue(request.RequestContract, out requestHandler))
            {
                throw new ArgumentException("Invalid request contract " + request.RequestContract);
            }

            // The handler and the response send run later on the updater's queue, so this method
            // returns before any response is sent.
            ProxyEntityUpdater.QueueWorkItem("CustomRequest handler:" + request.RequestContract, () =>
                {
                    var response = requestHandler(request);
                    m_oProxy.EventManager.SendRoutable(response);
                });

        }

        /// <summary>
        /// Same lookup as ProcessCustomRequest but for tasks; no response is sent, and the queue
        /// label uses the action name instead of the contract.
        /// </summary>
        private void ProcessCustomTask(AccessManagerCustomTask task)
        {
            Action<AccessManagerCustomTask> taskHandler;

            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            if (!m_accessManagerCustomTaskHandlers.TryGetValue(task.TaskContract, out taskHandler))
            {
                throw new ArgumentException("Invalid task contract " + task.TaskContract);
            }

            ProxyEntityUpdater.QueueWorkItem("CustomTask:" + task.ActionName, () => taskHandler(task));
        }

        /// <summary>
        /// Test contract that logs the payload and answers with "OK".
        /// </summary>
        private AccessManagerCustomResponse TestRequest(AccessManagerCustomRequest request)
        {
            var payload = request.RequestPayload;
            Logger.TraceDebug("** TestRequest:" + payload);
            return new AccessManagerCustomResponse(request, "OK");
        }

        /// <summary>
        /// Test contract that only logs its payload.
        /// </summary>
        private void TestTask(AccessManagerCustomTask task)
        {
            string payload = task.TaskPayload;
            Logger.TraceDebug("** TestTask: " + payload);
        }

        /// <summary>
        /// Payload format is "targets|days", where targets is a comma list of role Guids or "*"; a
        /// payload without '|' makes parameters[1] throw IndexOutOfRangeException.
        /// </summary>
        private void EnableEngineeringLogsByAccessManager(AccessManagerCustomTask task)
        {
            string[] parameters = task.TaskPayload.Split('|');
            string targetAccessManagers = parameters[0];
            string durationInDaysString = parameters[1];

            string[] accessmanagersGuid = targetAccessManagers.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            // Guid.ToString gives the lowercase hyphenated form, so a target only matches when
            // written that way; "*" matches every access manager.
            bool execute = accessmanagersGuid.Contains("*") || accessmanagersGuid.Contains(m_roleGuid.ToString());
            if(!execute)
                return;

            IBORole accessManager = m_oProxy.EntityManager.GetEntity<IBORole>(m_roleGuid);

            // Not connected!
            if (accessManager == null)
                return;

            // Enables logs on each network child of this role, for example "*|3" enables them for
            // 3 days on every child unit the repository knows.
            SetEngineeringLogs(accessManager.NetworkChildren, true, durationInDaysString);
        }

        private void DisableEngineeringLogsByAccessManager(AccessManagerCustomTask task)
        {
            // Unlike the enable task, the payload is only the comma list of targets, with no
            // duration part.
            string[] accessmanagersGuid = task.TaskPayload.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            bool execute = accessmanagersGuid.Contains("*") || accessmanagersGuid.Contains(m_roleGuid.ToString());
            if (!execute)
                return;

            IBORole accessManager = m_oProxy.EntityManager.GetEntity<IBORole>(m_roleGuid);

            // Not connected!
            if (accessManager == null)
                return;
            
            SetEngineeringLogs(accessManager.NetworkChildren, false);
        }

        /// <summary>
        /// Payload format is "unitGuid,unitGuid|days"; each Guid must parse, or Guid.Parse throws
        /// FormatException before any unit is changed.
        /// </summary>
        private void EnableEngineeringLogsByUnits(AccessManagerCustomTask task)
        {
            string[] parameters = task.TaskPayload.Split('|');
            string targetUnits = parameters[0];
            string durationInDaysString = parameters[1];

            IEnumerable<Guid> unitGuids = ConvertCommaSeparatedStringToGuids(targetUnits);
            SetEngineeringLogs(unitGuids, true, durationInDaysString);
        }

        /// <summary>
        /// Payload is only the comma list of unit Guids; disabling takes no duration.
        /// </summary>
        private void DisableEngineeringLogsByUnits(AccessManagerCustomTask task)
        {
            string targetUnits = task.TaskPayload;

            IEnumerable<Guid> unitGuids = ConvertCommaSeparatedStringToGuids(targetUnits);
            SetEngineeringLogs(unitGuids, false);
        }

        /// <summary>
        /// Applies the flag to each known unit; Guids not found in the repository are skipped.
        /// </summary>
        private void SetEngineeringLogs(IEnumerable<Guid> unitGuids, bool enable, string durationInDaysString = null)
        {
            foreach(Guid unitGuid in unitGuids)
            {
                Unit unit = m_unitRepository.GetUnitByGuid(unitGuid);

                if (unit == null)
                    continue;

                int durationInDays = 0;

                if (enable)
                {
                    // A duration that fails to parse, such as "abc" or null, leaves durationInDays
                    // at 0; disabling always passes 0.
                    Int32.TryParse(durationInDaysString, out durationInDays);
                }

                unit.SetEngineeringLogsEnabled(enable, durationInDays);
            }

        }

        /// <summary>
        /// Splits on commas and drops empty entries, so "a,,b" yields two Guids and an empty string
        /// yields none; all entries are parsed before the list is returned.
        /// </summary>
        private IEnumerable<Guid> ConvertCommaSeparatedStringToGuids(string text)
        {
            return text.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries).ToList().ConvertAll(Guid.Parse);
        }
    }
}
