/*
 * Provides the shared state and reporting plumbing for VertX unit extensions, and leaves the
 * unit-specific work (commands, settings, firmware, offline logs) to abstract members a derived
 * extension implements. Live events enter through OnAlarmReceived, which updates linked zone
 * states, may signal a task restart, and forwards the event to EventTarget. Offline events are
 * buffered under a lock and drained in sequence order. ConnectAsync must run first on each
 * connection: it records the role and progress report, rearms the offline-log handshake and
 * replaces a completed connection result. Work on the unit, such as EEPROM commits, goes through a
 * per-unit serial work queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Configuration;
using Lantedor.AccessControl.Common;
using Lantedor.AccessControl.Credentials;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Eeprom;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Helpers;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Unit;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.DeviceExtension.VertX;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension
{
    /// <summary>
    /// The base of the VertX unit extensions: the state an extension keeps of its unit (connection,
    /// interface boards, inputs, outputs, readers, zone states, offline log, EEPROM), the reports it
    /// makes to the Access Manager through its event port, and the calls the Access Manager makes on it.
    /// </summary>
    public abstract class ExtensionBase : DeviceExtensionBase
    {
        /// <summary>The dispatcher the extensions' actors run on: a fork-join pool of its own.</summary>
        private const string ActorSystemConfiguration = @"
    vertx-forkjoin-dispatcher {
      type = ForkJoinDispatcher
      throughput = 30
      dedicated-thread-pool {
        thread-count = 4
        threadtype = background
      }
    }";

        /// <summary>The actor system the extensions' alarm processors run in.</summary>
        protected static readonly ActorSystem VertXActorSystem = ActorSystem.Create("VertX", ConfigurationFactory.ParseString(ActorSystemConfiguration));

        /// <summary>Alarms received, and alarms waiting for their processor (null where the counters are not installed).</summary>
        protected static readonly PerformanceCounter AlarmCounterSecureMode = CreateCounter("Alarms received");
        protected static readonly PerformanceCounter AlarmQueueDepthSecureMode = CreateCounter("Alarms queued");

        /// <summary>
        /// Static, so one card builder is shared by every extension; reassigning it affects all
        /// units.
        /// </summary>
        protected static IVertXCardBuilder s_cardBuilder = new VertXCardBuilder();

        protected ConfigurationManagerBase m_oConfigManager;
        protected DeviceExtensionConnectionInfo m_oConnectionInfo;
        protected IDatastoreProxy m_objDSProxy;
        protected IPAddress m_ipLocalAddress;
        /// <summary>
        /// May stay null: RefreshEEPROMValues then reports success, and the push and clear helpers
        /// do nothing.
        /// </summary>
        protected EepromManager m_oEEPROM;
        /// <summary>
        /// Cleared by RaiseDisconnected; IsConnected does not read it and asks VertXWrapper
        /// instead.
        /// </summary>
        protected bool m_fIsConnected;
        protected bool m_forceIOLinkerRestart;
        /// <summary>
        /// Reset by ConnectAsync. While it is false, IsOnlineEvent treats every event as live; once
        /// it is true, events count as live only after m_eventOfflineLogProcessed is set.
        /// </summary>
        protected bool m_startedToProcessOfflineLogs;
        /// <summary>
        /// Counts enrolment steps; OnInitializing increments it only when told a new step begins.
        /// </summary>
        protected int m_nInitializingStepCount;
        protected DateTime m_unitConnectedDateTime;
        protected DateTime? m_dateLastAlarmReceivedForOfflineEventsProcessing;
        protected DateTime m_dateOfflineToOnlineTransition;
        /// <summary>
        /// A manual-reset event: once set, it stays signalled for every waiter until ConnectAsync
        /// resets it for the next connection.
        /// </summary>
        protected readonly ManualResetEvent m_eventOfflineLogProcessed = new ManualResetEvent(false);
        protected EventWaitHandle m_oDhcpDiscoEvent;
        /// <summary>
        /// A TaskCompletionSource completes only once, so ConnectAsync replaces this one when its
        /// task has already completed.
        /// </summary>
        protected TaskCompletionSource<ExtensionConnectionResult> m_connectionResult = new TaskCompletionSource<ExtensionConnectionResult>();
        protected readonly BODiffer m_boDiffer = new BODiffer();
        /// <summary>
        /// MapDevicesToInterfaces rebuilds this list and m_lstInterfaceID together, so the id list
        /// mirrors the boards' InterfaceID values.
        /// </summary>
        protected List<InterfaceBoard> m_lstInterfaces = new List<InterfaceBoard>();
        protected List<byte> m_lstInterfaceID = new List<byte>();
        /// <summary>
        /// The input, output and reader lists are rebuilt from m_lstInterfaces by the Setup
        /// methods, which dispose the previous items first.
        /// </summary>
        protected List<VertXInputExtension> m_arrInputs = new List<VertXInputExtension>();
        protected List<VertXInputExtension> m_hardwareTamperInputs = new List<VertXInputExtension>();
        protected List<OutputExtension> m_arrOutputs = new List<OutputExtension>();
        protected List<ReaderExtension> m_arrReaders = new List<ReaderExtension>();
        /// <summary>The IO linker's zone mappings by message id, as the unit entity gives them and as in use.</summary>
        protected readonly Hashtable m_htOriginalZoneIOLinkingMappings = new Hashtable();
        /// <summary>
        /// Keyed by message id as a string: OnAlarmReceived looks entries up with
        /// IOEventNumber.ToString(), so keys stored as any other type never match.
        /// </summary>
        protected readonly Hashtable m_htZoneIOLinkingMappings = new Hashtable();
        /// <summary>ZoneStateInfo by zone guid.</summary>
        protected readonly Hashtable m_htZoneStates = new Hashtable();
        protected DebounceTimer m_oTamperDebounceOnTaskRestart;
        /// <summary>
        /// ScheduleCommitEEPROM posts work through m_threadPoolEnqueue, which the constructor binds
        /// to this queue's Enqueue, so queued items run one after another.
        /// </summary>
        protected SerialWorkQueue m_objThreadPool;
        protected Action<Action> m_threadPoolEnqueue;

        /// <summary>
        /// Guarded by locking the list itself in OfflineLogReceived and GetOfflineLogs, so adds and
        /// the drain never interleave.
        /// </summary>
        private readonly List<EventLogMessage> m_offlineLogs = new List<EventLogMessage>();
        /// <summary>
        /// Set by ConnectAsync and may be null, so every report goes through the null-conditional
        /// operator.
        /// </summary>
        private ICreationProgressReport m_creationProgress;

        protected ExtensionBase(IDatastoreProxy proxy, IAccessControlDataModel dataModel, Descriptor descriptor, IOutPortOfExtensionEvents eventTarget, string creationSource)
        {
            Proxy = proxy;
            DataModel = dataModel;
            // Defaulting here keeps CurrentDescriptor non-null, and it must come first because the
            // work queue created below is named from CurrentDescriptor.UniqueID.
            CurrentDescriptor = descriptor ?? new Descriptor();
            EventTarget = eventTarget;
            CreationSource = creationSource;
            Logger = GlobalLogManager.CreateInstanceLogger(this, "VertXExtension");
            m_objThreadPool = new SerialWorkQueue("VertX " + CurrentDescriptor.UniqueID);
            m_threadPoolEnqueue = m_objThreadPool.Enqueue;
            m_oTamperDebounceOnTaskRestart = new DebounceTimer(TimeSpan.FromSeconds(10));
            VertxUniqueIdProvider = new VertxUniqueIdProvider();
        }

        public ILogger Logger { get; set; }

        public IDatastoreProxy Proxy { get; private set; }

        public IAccessControlDataModel DataModel { get; private set; }

        public IOutPortOfExtensionEvents EventTarget { get; private set; }

        public string CreationSource { get; private set; }

        /// <summary>The unit as last read from it; AppliedDescriptor is the one whose settings it runs with.</summary>
        public Descriptor CurrentDescriptor { get; protected set; }

        public Descriptor AppliedDescriptor { get; set; }

        public ConfigurationManagerBase ConfigManager => m_oConfigManager;

        /// <summary>The unit entity the extension serves, once enrolled.</summary>
        public Guid? UnitGuid { get; set; }

        /// <summary>
        /// Looked up anew on every read; null when no unit is enrolled or there is no proxy.
        /// </summary>
        public IBOAccessControlUnit ProxyUnit => UnitGuid.HasValue && Proxy != null ? Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(UnitGuid.Value) : null;

        public string ShortMac => CurrentDescriptor.MacAddressShort;

        public bool IsDisposed { get; protected set; }

        /// <summary>True while the unit's command channel is up.</summary>
        public bool IsConnected => !IsDisposed && VertXWrapper != null && VertXWrapper.IsConnected;

        /// <summary>The unit asks for (or is due) an offline synchronization.</summary>
        public bool IsRequestedOfflineSync { get; set; }

        /// <summary>
        /// Set and cleared only by EnterSynchronization and LeaveSynchronization; SynchronizeAsync
        /// does not call them itself.
        /// </summary>
        public bool IsSynchronizing { get; private set; }

        public VertxUniqueIdProvider VertxUniqueIdProvider { get; private set; }

        /// <summary>
        /// Null whenever the stored connection info is not the VertX kind, because of the as-cast.
        /// </summary>
        public VertXExtensionConnectionInfo VertXConnectionInfo => m_oConnectionInfo as VertXExtensionConnectionInfo;

        /// <summary>A unit of the simulator's address range (see VertXConfiguration).</summary>
        public bool IsSimulatedUnit => VertXConfiguration.Config.EnableSimulator && CurrentDescriptor.StaticIP.StartsWith(VertXConfiguration.Config.SimulatedHidIpPrefix);

        /// <summary>
        /// Never null: a fresh empty list is returned when the field is null, but items added to
        /// that list are not kept.
        /// </summary>
        public IList<VertXInputExtension> InputExtensions => m_arrInputs ?? new List<VertXInputExtension>();

        public IList<OutputExtension> OutputExtensions => m_arrOutputs ?? new List<OutputExtension>();

        public IList<ReaderExtension> ReaderExtensions => m_arrReaders ?? new List<ReaderExtension>();

        /// <summary>
        /// Returns the table itself, so changes made through it change the extension's zone states.
        /// </summary>
        public Hashtable ZoneStates => m_htZoneStates;

        /// <summary>
        /// Set only by OnCreationFailure.
        /// </summary>
        public VertXManualEnrollmentErrors LastCreationError { get; private set; }

        protected static VertXConfiguration VertxConfig => VertXConfiguration.Config;

        public abstract TaskManagerBase VertXTaskManager { get; }

        public abstract VertXApiBase VertXWrapper { get; }

        /// <summary>
        /// Of these abstract members, the base itself calls only OnInterfaceStatusUpdated,
        /// OnTaskRestarted, TryGetSynchronizationWorkflow, VertXTaskManager and VertXWrapper; the
        /// rest are operations callers invoke on a derived extension.
        /// </summary>
        public abstract string GetCardholderStatus(uint uniqueId);
        public abstract void OnInterfaceStatusUpdated(InterfaceStatusEventLogMessage interfaceStatus);
        public abstract void OnTaskRestarted(GatewayTask task);
        public abstract int SetCommandOutputFunction(int nTarget, int nFunctionCode, int nState, CallType callType = CallType.Synchronous);
        public abstract void RequestPIN(int interfaceId, int readerAddress, TimeSpan timeout);
        public abstract Version GetFirmwareVersion();
        public abstract int SetLocalRelayTimer(int nRelayID, int nPeriodInMs);
        public abstract void SetAutoUnlockSchedule(IDatastoreProxy oProxy, VoidDelegate<IOutputExtension, bool> pfCallback, List<Guid> lstCoverages,
            List<Guid> lstExceptionCoverages, Lantedor.Synergis.Common.Interfaces.AccessManager.IDoorAutoUnlockOverride autoUnlockOverride, OutputExtension oOutputExtension);
        public abstract void ClearUnlockSchedule(VoidDelegate<IOutputExtension, bool> pfCallback, OutputExtension oOutputExtension);
        public abstract uint GetMaintenanceModeLogicalId(uint interfaceId, uint outputIndex);
        public abstract int SetLogicalInput(uint logicalInput, bool isSet);
        public abstract Lantedor.AccessControl.Extensions.FirmwareUpgradeResult StartFirmwareUpgrade(Stream slocalFile, bool upgradeDownstreamDevices);
        public abstract Lantedor.AccessControl.Extensions.UnitHealthReport GetUnitHealthReport();
        public abstract Task<bool> ApplySettingsAsync(IUnitConnectionInfo connectionInfo, string strXmlData);
        public abstract Task DoAction(string strXmlAction);
        public abstract IInputExtension GetInputExtension(IInput oInputDesc);
        public abstract IOutputExtension GetOutputExtension(IOutput oOutputDesc);
        public abstract IReaderExtension GetReaderExtension(IReader oReaderDesc);
        public abstract void ResetUnit();
        public abstract void SaveDeviceState(DateTime timestamp, ICredential credential);
        public abstract void UpdateInputDescriptor(string szUniqueID, string szXml);
        public abstract void UpdateOutputDescriptor(string szUniqueID, string szXml);
        public abstract void ClearCachedEEPROMSettings(List<Descriptor.EEPROMInterface> eepromInterfaces);
        public abstract void ClearCachedEEPROMSetting(BoardType type, int interfaceID, ushort address);
        public abstract uint GetEEPROMWriteCount(int interfaceID, ushort eepromAddress);
        public abstract bool GetScheduleConfigLockdown();
        public abstract Task<Lantedor.AccessControl.Extensions.OfflineLogsDownloadResult> ProcessOfflineLogs(CancellationToken cancel);
        public abstract Task<bool> SetDiscoveryPortAsync(int nNewDiscoveryPort);
        public abstract Dictionary<string, InputState> GetAllInputStates(ISet<string> inputUniqueIds);
        protected abstract Task<IOfflineSynchronizationWorkflow> TryGetSynchronizationWorkflow(IOfflineSynchronizationInfo oInfo, CancellationToken cancellationToken);
        protected abstract bool ValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);

        /// <summary>
        /// Starts the connection to the unit; the extension's override completes it and returns the
        /// outcome. The role and the creation report are kept for the steps that follow.
        /// </summary>
        public virtual Task<Lantedor.AccessControl.Extensions.ExtensionConnectionResult> ConnectAsync(Guid roleAccessManager, IPAddress oLocalBindAddress, ICreationProgressReport creationProgress,
            CancellationToken cancellationToken, Lantedor.AccessControl.Extensions.ExtensionConnectionParameters parameters, bool userInitiated)
        {
            // The role is taken only on the first connection; later calls keep the first role even
            // when they pass another.
            if (!AccessManagerRole.HasValue)
                AccessManagerRole = roleAccessManager;
            m_creationProgress = creationProgress;
            // Rearms the offline-log handshake: until this connection's offline log is processed
            // and the event is set again, WaitOnOfflineLogCompleted waits.
            m_eventOfflineLogProcessed.Reset();
            m_startedToProcessOfflineLogs = false;
            if (m_connectionResult.Task.IsCompleted)
                m_connectionResult = new TaskCompletionSource<ExtensionConnectionResult>();
            return Task.FromResult<ExtensionConnectionResult>(null);
        }

        /// <summary>Runs one offline synchronization of the unit (its card database, schedules, lockdown).</summary>
        public async Task<VertXSuccessfulOfflineSynchronizationResult> SynchronizeAsync(IOfflineSynchronizationInfo info, CancellationToken cancellationToken)
        {
            // The start time is taken before the workflow is fetched, so the recorded statistic
            // covers the whole run.
            var start = DateTime.UtcNow;
            // Awaited outside the try, so a failure to obtain the workflow propagates without
            // SyncFailed, and no new synchronization is flagged.
            var workflow = await TryGetSynchronizationWorkflow(info, cancellationToken);
            try
            {
                // The callback given to Run throws OperationCanceledException once cancellation is
                // requested; the catch below then logs it and flags a new synchronization.
                var result = workflow.Run(_ => cancellationToken.ThrowIfCancellationRequested());
                UpdateUnitStatistics(info, start, result, ProxyUnit);
                return result;
            }
            catch (Exception ex)
            {
                Logger.TraceInformation(ex, "Offline synchronization of {0} failed", ShortMac);
                SyncFailed();
                // Rethrows with the original stack, after IsRequestedOfflineSync has been set.
                throw;
            }
        }

        public virtual void SyncFailed()
        {
            IsRequestedOfflineSync = true;
        }

        /// <summary>Records when the unit was last synchronized (statistic 1).</summary>
        public virtual void UpdateUnitStatistics(IOfflineSynchronizationInfo oInfo, DateTime syncStartUtc, VertXSuccessfulOfflineSynchronizationResult successResult, IBOAccessControlUnit boUnit)
        {
            // A null result leaves a pending request in place. The sync start time is still
            // recorded whenever the unit entity is known.
            if (successResult != null)
                IsRequestedOfflineSync = false;
            if (boUnit != null)
                boUnit.UpdateStats(1, new UnitStatisticsEntry(syncStartUtc));
        }

        public void EnterSynchronization()
        {
            IsSynchronizing = true;
        }

        public void LeaveSynchronization()
        {
            IsSynchronizing = false;
        }

        public virtual void RaiseDisconnected(string message)
        {
            // Only the local flag is cleared; IsConnected keeps following VertXWrapper.
            m_fIsConnected = false;
            EventTarget?.OnUnitDisconnected(UnitGuid, message);
        }

        /// <summary>Whether a card event is recent enough to be decided as an access request.</summary>
        protected virtual bool ShouldBeProcessedAsAccessRequest(EventLogMessage oMsg)
        {
            // The base treats every reader event as an access request, so nothing is filtered out
            // unless an override is in place.
            return true;
        }

        /// <summary>A live event of the unit: zone states follow its IO events, and the Access Manager gets it.</summary>
        protected virtual void OnAlarmReceived(EventLogMessage message)
        {
            // Interface status messages update the boards first, then still go through the
            // remaining checks and are forwarded.
            var status = message as InterfaceStatusEventLogMessage;
            if (status != null)
                OnInterfaceStatusUpdated(status);
            var io = message as IIOEventNumber;
            if (io != null)
            {
                // The Hashtable indexer gives null for a missing key, so unmapped IO events and
                // zones with no ZoneStateInfo leave every zone unchanged.
                var mapping = m_htZoneIOLinkingMappings[io.IOEventNumber.ToString()] as XmlUnit.ZoneLinkingMapping;
                var zoneState = mapping == null ? null : m_htZoneStates[mapping.ZoneGuid] as ZoneStateInfo;
                bool changed;
                // For example, with OnlyActiveTransition set and an IOEventLogMessage whose Active
                // is false, the update is skipped and the zone keeps its state.
                if (zoneState != null && !IsEventBlockedBecauseOnlyResponsiveToActiveTransition(mapping, message))
                    UpdateZoneState(mapping, zoneState, true, out changed);
            }
            // Reader events that are not to be processed as access requests stop here: there is no
            // task-restart check and nothing goes to EventTarget.
            if (message is ReaderEventLogMessage && !ShouldBeProcessedAsAccessRequest(message))
                return;
            // Needs at least five fields with field 2 equal to "10". Field 4 is then parsed as a
            // GatewayTask name or number, and IsDefined rejects numbers outside the enum.
            if (message.Fields.Length > 4 && message.Fields[2] == "10")
            {
                GatewayTask task;
                if (Enum.TryParse(message.Fields[4], out task) && Enum.IsDefined(typeof(GatewayTask), task))
                    OnTaskRestarted(task);
            }
            // Forwarded last, so zone states and task restarts are already handled when
            // EventTarget receives the event.
            EventTarget?.OnUnitEvent(UnitGuid, message);
        }

        /// <summary>An event is live once the offline log of the connection has been processed.</summary>
        protected bool IsOnlineEvent(EventLogMessage message)
        {
            // WaitOne(0) tests the event without blocking. Before offline processing has started,
            // every event counts as live.
            return !m_startedToProcessOfflineLogs || m_eventOfflineLogProcessed.WaitOne(0);
        }

        protected void OfflineLogReceived(EventLogMessage message)
        {
            lock (m_offlineLogs)
                m_offlineLogs.Add(message);
        }

        /// <summary>The offline events received so far, oldest first; they are taken.</summary>
        protected List<EventLogMessage> GetOfflineLogs()
        {
            lock (m_offlineLogs)
            {
                // OrderBy is stable, so events with equal Sequence keep their arrival order.
                // Clearing inside the same lock returns each event only once.
                var logs = m_offlineLogs.OrderBy(m => m.Sequence).ToList();
                m_offlineLogs.Clear();
                return logs;
            }
        }

        protected Task<bool> WaitOnOfflineLogCompleted(CancellationToken cancellationToken)
        {
            // WaitAny returns 0 only when the offline-log event fires; cancellation (1) and the
            // configured timeout both give false. Task.Run keeps the blocking wait off the
            // caller's thread.
            return Task.Run(() => WaitHandle.WaitAny(new[] { m_eventOfflineLogProcessed, cancellationToken.WaitHandle },
                VertXConfiguration.Config.OfflineLogProcessingTimeout) == 0);
        }

        protected void ResetZonesStates()
        {
            // Entries are kept and only marked Unknown, so later IO events can set them again.
            foreach (ZoneStateInfo zoneState in m_htZoneStates.Values)
                zoneState.State = ZoneState.Unknown;
        }

        /// <summary>A zone mapped to inputs that only react when they become active ignores their return to normal.</summary>
        protected bool IsEventBlockedBecauseOnlyResponsiveToActiveTransition(XmlUnit.ZoneLinkingMapping mapping, EventLogMessage message)
        {
            var io = message as IOEventLogMessage;
            // Messages that are not IOEventLogMessage are never blocked.
            return mapping.OnlyActiveTransition && io != null && !io.Active;
        }

        /// <summary>The zone's new state from the event the mapping names; register tells whether it changed.</summary>
        protected void UpdateZoneState(XmlUnit.ZoneLinkingMapping mapping, ZoneStateInfo zoneState, bool live, out bool register)
        {
            // StateOf maps the message id to a zone state. Unknown means the id is not one of this
            // zone's events, and that throws instead of changing the state.
            var state = zoneState.StateOf(mapping.MessageId);
            if (state == ZoneState.Unknown)
                throw new InvalidOperationException($"Message {mapping.MessageId} is none of zone {mapping.ZoneGuid}'s events");
            // register is true only when the state differs; e.g. a zone left Unknown by
            // ResetZonesStates that now gets any known state reports true.
            register = zoneState.State != state;
            zoneState.State = state;
        }

        protected void OnTrace(string message)
        {
            Logger.TraceDebug(message);
        }

        protected void OnCreationFailure(VertXManualEnrollmentErrors error)
        {
            LastCreationError = error;
            // LastCreationError is kept even without a progress report. The reported text is the
            // enum member's name.
            m_creationProgress?.ReportFailure(error.ToString());
        }

        /// <summary>One step of the enrolment, as a string id of the product's resources and its arguments.</summary>
        protected void OnInitializing(bool fNewStep, int stringId, params string[] arguments)
        {
            // The step counter advances even when stringId is 0, which sends no report. Null
            // arguments become an empty array.
            if (fNewStep)
                m_nInitializingStepCount++;
            if (stringId != 0)
                m_creationProgress?.ReportStep(stringId, arguments ?? new string[0]);
        }

        protected void OnContacting()
        {
            // Starts a new step and reports resource id 2377 with the unit's static IP as its only
            // argument.
            OnInitializing(true, 2377, CurrentDescriptor.StaticIP);
        }

        protected void RaiseExtensionDescriptorUpdated()
        {
            // Sends CurrentDescriptor's whole XmlData as it stands at the call.
            EventTarget?.OnDescriptorUpdated(UnitGuid, CurrentDescriptor.XmlData);
        }

        protected void RaiseFirmwareUpgradeStarted(DateTime timestampUtc)
        {
            EventTarget?.OnFirmwareUpgrade(UnitGuid, "Started", timestampUtc, null);
        }

        protected void RaiseFirmwareUpgradeFailed(DateTime timestampUtc, string reason)
        {
            EventTarget?.OnFirmwareUpgrade(UnitGuid, "Failed", timestampUtc, reason);
        }

        protected void RaiseFirmwareUpgradeSucceeded(DateTime timestampUtc, string oldVersion, string newVersion)
        {
            // The detail text is "old -> new"; for example "2.2 -> 3.0".
            EventTarget?.OnFirmwareUpgrade(UnitGuid, "Succeeded", timestampUtc, oldVersion + " -> " + newVersion);
        }

        protected void RaiseOfflineSynchronizationRequest(OfflineSynchronizationOperationType type)
        {
            // The flag is set before notifying, so a handler that reads IsRequestedOfflineSync
            // already sees true.
            IsRequestedOfflineSync = true;
            EventTarget?.OnOfflineSynchronizationRequested(UnitGuid, type);
        }

        /// <summary>The interface boards the gateway reported become the extension's.</summary>
        protected void MapDevicesToInterfaces(Descriptor descriptor, DiscoverGatewayEventArgs e)
        {
            // A missing discovery result empties the board list instead of keeping the previous
            // one; the ids are then rebuilt from the new list.
            m_lstInterfaces = e.DiscoverInterfaces == null ? new List<InterfaceBoard>() : e.DiscoverInterfaces.InterfaceBoards.ToList();
            m_lstInterfaceID = m_lstInterfaces.Select(b => b.InterfaceID).ToList();
            // IsEdgeEvo becomes false whenever the gateway info is missing.
            descriptor.IsEdgeEvo = e.GatewayInfo != null && e.GatewayInfo.BoardType == BoardType.EdgeEvo;
        }

        protected void SetupInputExtensions()
        {
            DisposeAll(m_arrInputs);
            // A board with InputCount 0 adds nothing, since Enumerable.Range(1, 0) is empty; a
            // negative count would make Range throw.
            m_arrInputs = m_lstInterfaces.SelectMany(b => Enumerable.Range(1, b.InputCount)
                .Select(i => new VertXInputExtension(new InputDescriptor(CurrentDescriptor.SerialNumber, b.InterfaceID, i)))).ToList();
        }

        protected void SetupOutputExtensions()
        {
            DisposeAll(m_arrOutputs);
            m_arrOutputs = m_lstInterfaces.SelectMany(b => Enumerable.Range(1, b.OutputCount)
                .Select(i => new OutputExtension(new OutputDescriptor(CurrentDescriptor.SerialNumber, b.InterfaceID, i)))).ToList();
        }

        protected void SetupReaderExtensions()
        {
            DisposeAll(m_arrReaders);
            // Readers are numbered from 0 per board, while inputs and outputs start at 1; e.g. a
            // board with two of each gives inputs 1-2, outputs 1-2 and readers 0-1.
            m_arrReaders = m_lstInterfaces.SelectMany(b => Enumerable.Range(0, b.ReaderCount)
                .Select(i => new ReaderExtension(new ReaderDescriptor(CurrentDescriptor.SerialNumber, b.InterfaceID, i, b.BoardType)))).ToList();
        }

        /// <summary>Writes the EEPROM values the descriptor asks of the board where the board holds others.</summary>
        protected bool RefreshEEPROMValues(InterfaceBoard board, Descriptor descriptor)
        {
            // With no EEPROM manager the board counts as up to date and true is returned;
            // otherwise the result is Apply's.
            return m_oEEPROM == null || m_oEEPROM.Apply(board, descriptor.ConstructEepromDescriptor());
        }

        protected void ScheduleCommitEEPROM()
        {
            // Runs later on the unit's serial queue. ToList snapshots the boards in case the list
            // is replaced meanwhile, and CurrentDescriptor is read when the work runs, not when it
            // is queued.
            m_threadPoolEnqueue(() =>
            {
                foreach (var board in m_lstInterfaces.ToList())
                    RefreshEEPROMValues(board, CurrentDescriptor);
            });
        }

        protected void PushAllEEPROMValues()
        {
            m_oEEPROM?.PushAll(CurrentDescriptor.ConstructEepromDescriptor());
        }

        /// <summary>A new firmware may read its EEPROM otherwise: what was read before is read again.</summary>
        protected void ClearEepromManagerCacheIfNeeded(bool firmwareChanged)
        {
            if (firmwareChanged)
                m_oEEPROM?.ClearAll();
        }

        /// <summary>What is still to do after a firmware upgrade, kept in the unit's cache folder across restarts.</summary>
        protected PostFirmwareUpgradeOperations PostFirmwareUpgradeOperationsRequired()
        {
            return PostFirmwareUpgradeOperations.Load(PostUpgradeFile);
        }

        protected void TogglePostUpgradeOperations(bool pending, bool interfaceUpdate, bool interfaceDiscovery)
        {
            new PostFirmwareUpgradeOperations
            {
                // The sub-operations are saved only with pending set; e.g. pending false with
                // interfaceUpdate true saves InterfaceUpdate as false.
                Pending = pending,
                InterfaceUpdate = pending && interfaceUpdate,
                InterfaceDiscovery = pending && interfaceDiscovery,
            }.Save(PostUpgradeFile);
        }

        /// <summary>
        /// Null until m_oConfigManager is set; the file sits in the manager's TempFolder.
        /// </summary>
        private string PostUpgradeFile => m_oConfigManager == null ? null : Path.Combine(m_oConfigManager.TempFolder, "PostFirmwareUpgrade");

        /// <summary>The IO linker runs the elevators' unlock schedules: it is restarted to take them.</summary>
        protected void RequestIOLinkerRestartTaskIfElevatorHasUnlockSchedules(IDatastoreProxy proxy, IBOAccessControlUnit unit)
        {
            // Returns early when there is no unit, no elevator, or no schedule in the in-memory
            // store. Past the null check on unit, m_oConfigManager must be set, because it is
            // dereferenced.
            if (unit == null || !unit.Elevators.Any() || m_oConfigManager.InMemoryStore.Schedules.Length == 0)
                return;
            // Registers the IO linker restart and commits it in the same call.
            VertXTaskManager.RegisterTaskRestartRequest(new HashSet<GatewayTask> { GatewayTask.IO_LINKER });
            VertXTaskManager.CommitTaskRestarts();
        }

        /// <summary>Whether the unit answers a discovery datagram on its discovery port (a DHCP unit must).</summary>
        protected bool IsUnitDiscoverable()
        {
            try
            {
                // Binds to the known local address, or to any address, on an ephemeral port; the
                // using block closes the socket on every return path.
                using (var udp = new UdpClient(new IPEndPoint(m_ipLocalAddress ?? IPAddress.Any, 0)))
                {
                    // The request is ASCII text: "discover;" followed by the descriptor's physical
                    // address.
                    var request = Encoding.ASCII.GetBytes("discover;" + CurrentDescriptor.PhysicalAddress);
                    // A discovery port of 0 falls back to 4070.
                    udp.Send(request, request.Length, new IPEndPoint(CurrentDescriptor.StaticIPAddress, CurrentDescriptor.DiscoveryPort == 0 ? 4070 : CurrentDescriptor.DiscoveryPort));
                    // Two seconds for the answer. Poll, not a receive timeout: under Mono a signal
                    // (a collection's thread suspension) restarts a blocked receive with its whole timeout.
                    if (!udp.Client.Poll(2000000, SelectMode.SelectRead))
                        return false;
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    // Any non-empty datagram received counts as an answer.
                    return udp.Receive(ref from).Length > 0;
                }
            }
            catch (SocketException)
            {
                // Socket errors count as not discoverable; other exceptions propagate.
                return false;
            }
        }

        /// <summary>The lowest firmware each gateway takes.</summary>
        public bool IsMinimumFirmwareRequirementValid(BoardType boardType, Version firmwareVersion, out Version minimalFirmwareVersion)
        {
            // EH400 and EdgeEvo need 3.0, other boards 2.2; e.g. version 2.2.5 fails on an EH400
            // and passes on other boards.
            minimalFirmwareVersion = boardType == BoardType.EH400 || boardType == BoardType.EdgeEvo ? new Version(3, 0) : new Version(2, 2);
            return firmwareVersion >= minimalFirmwareVersion;
        }

        /// <summary>The state of one input ("Input_interface_index") in its board's status.</summary>
        protected InputState GetSpecificInputState(string uniqueId, InputStatusResponse status)
        {
            // The text after the last underscore is a 1-based index: "Input_3_2" reads
            // status.Inputs[1]. An index outside 1..Count gives Normal, and a non-numeric suffix
            // throws FormatException.
            var index = int.Parse(uniqueId.Split('_').Last());
            return index >= 1 && index <= status.Inputs.Count && status.Inputs[index - 1] ? InputState.Active : InputState.Normal;
        }

        protected static string Lines(params string[] lines)
        {
            // Joins with "\n" and always adds a trailing newline; e.g. Lines("a", "b") gives
            // "a\nb\n".
            return string.Join("\n", lines) + "\n";
        }

        protected override void Dispose(bool fDisposing)
        {
            // Set before base disposal, so IsConnected reports false from this point on, even
            // during teardown.
            IsDisposed = true;
            base.Dispose(fDisposing);
        }

        private static void DisposeAll<T>(IEnumerable<T> items) where T : IDisposable
        {
            if (items == null)
                return;
            // ToList copies the items first, so the loop does not enumerate the source while items
            // are disposed.
            foreach (var item in items.ToList())
                item.Dispose();
        }

        private static PerformanceCounter CreateCounter(string name)
        {
            try
            {
                // Opened writable. A missing category or any exception gives null, and the static
                // counters built here are shared by every extension in the process.
                return PerformanceCounterCategory.Exists("VertX Extension") ? new PerformanceCounter("VertX Extension", name, false) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
