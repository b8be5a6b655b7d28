/*
 * Drives one access-control unit over an encrypted link, from first enrollment through live
 * alarms, offline logs, settings changes and teardown. ConnectAsync pushes the shared seed and
 * server address into the unit's web setup, opens the communication client, pulls the
 * configuration files and initializes the API wrapper. OnVertXConnected then runs an
 * InitializationWorkflow whose events map interfaces, readers and EEPROM values, and which finally
 * completes m_connectionResult through OnConnected or faults it through OnError. Alarms from the
 * client go through an actor that calls OnAlarmReceived one at a time, splitting them into live
 * events and buffered offline logs for ProcessOfflineLogs. ApplySettingsAsync compares new
 * descriptor XML with AppliedDescriptor and closes the connection when network or security
 * settings changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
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
using EtwLog;
using Lantedor;
using Lantedor.AccessControl.Common;
using Lantedor.AccessControl.Credentials;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.AccessControl.Extensions.HID.VertX.Common;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Actions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Eeprom;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Helpers;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Queries;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.VertXInfo;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows;
using Lantedor.AccessControl.Extensions.HID.VertX.FS;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Interop;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Workflows;
using Lantedor.Configuration;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform.Common;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Settings;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Unit;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension.VertX.Workflow;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Publishing.Core;
using Lantedor.Synergis.Common;
using static Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.DatastoreProxy;
using Lantedor.Synergis.DeviceExtension.VertX;
using Lantedor.Synergis.DeviceExtension.VertX.Workflow;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Notifications;
using Lantedor.Synergis.Services;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Assembly = System.Reflection.Assembly;
using Directory = System.IO.Directory;
using File = System.IO.File;
using StringBuilder = System.Text.StringBuilder;
using Unit= Microsoft.FSharp.Core.Unit;
using UnitHealthReport = Lantedor.AccessControl.Extensions.UnitHealthReport;
using Diags = Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure
{
    public class Extension : ExtensionBase, ISupportLockdown
    {
        /// <summary>
        /// Tracks only the connection attempt. ConnectAsync sets Connecting on entry, Idle on
        /// success and Disconnected when it throws; RaiseDisconnected reads it so a drop during
        /// Connecting is also reported as a Connection_Failure creation error.
        /// </summary>
        private enum ExtensionState
        {
            Idle,
            Connecting,
            Disconnected,
        }

        private Action<bool, string> m_offlineSyncEnabler;
        /// <summary>
        /// Created in ConnectAsync by GetCommunicationClient, which wires its Disconnected event to
        /// RaiseDisconnected and its Alarm event to the alarm actor. Dispose clears the field
        /// before disposing the client, so code that reads it afterwards sees null rather than a
        /// disposed client.
        /// </summary>
        private ICommunicationClient m_communicationClient;
        /// <summary>
        /// Built in the constructor and handed this extension. Dispose unsubscribes, disposes and
        /// nulls it, which is why several later methods reach it through the null-conditional
        /// operator.
        /// </summary>
        private VertXApiWrapper m_oVertXManager;
        /// <summary>
        /// Exists only while initialization runs: OnVertXConnected creates and subscribes it, and
        /// OnWorkflowCompleted unsubscribes it and sets it back to null.
        /// </summary>
        private InitializationWorkflow m_oWorkflow;
        /// <summary>
        /// Filled lazily by the VertXTaskManager getter; it is only ever unsubscribed in Dispose,
        /// never replaced.
        /// </summary>
        private TaskManager m_vertxTaskManager;
        /// <summary>
        /// Computed in ConnectAsync from the firmware version seen before this connection, the
        /// descriptor's discovery flag and the post-upgrade requirements, then passed to the
        /// workflow's Start in OnVertXConnected.
        /// </summary>
        private bool m_shouldTriggerDiscovery;
        /// <summary>
        /// Set in ConnectAsync from PostFirmwareUpgradeOperationsRequired; its InterfaceUpdate flag
        /// makes ConnectAsync push every EEPROM value and is also passed to the initialization
        /// workflow.
        /// </summary>
        private PostFirmwareUpgradeOperations m_PostFwUpgradeOperationRequirements;
        /// <summary>
        /// Actor that receives every alarm from the communication client. Its mailbox makes
        /// OnAlarmReceived run for one alarm at a time, in arrival order, off the client's event
        /// thread.
        /// </summary>
        private IActorRef alarmProcessor;
        private ExtensionState State;
        public EventHandler<ActionCompletedEventArgs> ActionCompleted;
        /// <summary>
        /// The same instance is passed to the communication client through ConnectionParams, so
        /// ConnectAsync's later Seed assignments change this shared object rather than a copy held
        /// by the client.
        /// </summary>
        private VertXCrypto crypto = new VertXCrypto("");

        /// <summary>
        /// Delegates encryption to a remote service. Init must run first: it creates the service
        /// proxy and fetches the key; before that, Encrypt and Decrypt dereference a null proxy.
        /// The key is derived from the message and the Seed current at Init time, so a later Seed
        /// change has no effect until Init runs again.
        /// </summary>
        public class VertXCrypto : IVertexCrypto
        {
            private IVertXEncryption _secureCrypto;
            private byte[] encryptionKey = null;

            public VertXCrypto(string seed)
            {
                Seed = seed;
            }

            public string Seed { get; set; }

            public void Init(string message)
            {
                // The AccessManager section supplies the encryption domain, wrapped in slashes to
                // form the service domain path the proxy is created for.
                var accessControlSettings = GlobalConfigurationManager.GetConfigurationSection<AccessControlVertXSettings>("AccessManager");
                var serverDomain = $"/{accessControlSettings.EncryptionDomain}/"; //Get the top most server that hosts the Access Manager role...

                var initialServiceDomainProxy = GlobalServiceHost.ServicePortal.CreateServiceDomainProxy(serverDomain);
                _secureCrypto = initialServiceDomainProxy.CreateServiceProxy<IVertXEncryption>("VertXEncryptionService");
                // The key is fetched once here and kept; Encrypt and Decrypt both reuse it and
                // send it back to the service with every call.
                encryptionKey = _secureCrypto.GetKey(message, Seed);
            }

            public byte[] Decrypt(byte[] message)
            {
                return _secureCrypto.DecryptSecure(message, encryptionKey);
            }

            public byte[] Encrypt(byte[] message)
            {
                return _secureCrypto.EncryptSecure(message, encryptionKey);
            }
        }

        /// <summary>
        /// Set the function allowing to enable or disable offline sync
        /// </summary>
        /// <param name="offlineSyncEnabler">function that enables or disables offline sync</param>
        public void SetOfflineSyncEnabler(Action<bool, string> offlineSyncEnabler)
        {
            // Replaces any earlier delegate; the function takes a flag and a string.
            m_offlineSyncEnabler = offlineSyncEnabler;
        }

        /// <summary>
        /// Gets the endpoint for this extension
        /// </summary>
        public IPEndPoint EndPoint => m_oConnectionInfo.EndPoint;

        /// <summary>
        /// Gets or sets the CommunicationClient object
        /// </summary>
        internal ICommunicationClient CommunicationClient
        {
            get { return m_communicationClient; }
            private set { m_communicationClient = value; }
        }

        /// <summary>
        /// Gets the task manager
        /// </summary>
        public override TaskManagerBase VertXTaskManager
        {
            get
            {
                // First access builds the manager from the short MAC, the logger and whatever
                // CommunicationClient holds at that moment, then subscribes OnTaskStarted exactly
                // once so Dispose's single unsubscribe matches.
                if (m_vertxTaskManager == null)
                {
                    m_vertxTaskManager = new TaskManager(this.CurrentDescriptor.MacAddressShort, Logger, CommunicationClient);
                    SubscribeTaskManager();
                }
                return m_vertxTaskManager;
            }
        }

        /// <summary>
        /// Gets the VertX Wrapper
        /// </summary>
        public override VertXApiBase VertXWrapper => m_oVertXManager;

        /// <summary>
        /// Extension Constructor
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="dataModel"></param>
        /// <param name="oDescriptor"></param>
        /// <param name="eventTarget"></param>
        /// <param name="creationSource"></param>
        public Extension(IDatastoreProxy proxy, IAccessControlDataModel dataModel, Descriptor oDescriptor, IOutPortOfExtensionEvents eventTarget, string creationSource)
            : base(proxy, dataModel, oDescriptor, eventTarget, creationSource)
        {
            // Construction order matters: the wrapper needs this extension, the configuration
            // manager needs the wrapper, and the logger is created from
            // ConfigManager.VertXManager, so it can only follow them.
            try
            {
                m_oVertXManager = new VertXApiWrapper(this);
                m_oConfigManager = new ConfigurationManager(s_cardBuilder, m_oVertXManager, this, Proxy, DataModel);
                Logger = LogManager.CreateInstanceLogger<VertXLogger>(this, "VertXExtension", VertXLogger.Log, ConfigManager.VertXManager);
                SubscribeVertXApiWrapper();
            }
            catch (Exception e)
            {
                // A missing descriptor or UniqueID becomes an empty string in the trace; the
                // exception is then rethrown unchanged.
                string uniqueID = oDescriptor == null || oDescriptor.UniqueID == null ? string.Empty : oDescriptor.UniqueID;
                OnTrace($"Creation of VertX extension {uniqueID} failed: {e}");
                throw;
            }
            // Subscribed outside the try, so the IOLinker corruption handler is attached only
            // after every earlier step succeeded.
            SubscribeConfigurationManager();
            // Initial connection info comes from the stored descriptor with the fixed control port
            // 4050, the same port ConnectAsync later forces onto the caller's endpoint.
            m_oConnectionInfo = new VertXExtensionConnectionInfo(new IPEndPoint(CurrentDescriptor.StaticIPAddress, 4050), CurrentDescriptor.Username, CurrentDescriptor.WebAdminPassword, CurrentDescriptor.SharedSeed, CurrentDescriptor.TranslatedHostAddress, CurrentDescriptor.SecureMode);
            
            // Create an alarm-processing actor on the fork-join dispatcher
            var alarmProcessorProp = Props.Create(() => new AlarmProcessorActor(this)).WithDispatcher("vertx-forkjoin-dispatcher");
            // Actor names must be unique within the actor system; prefixing a new Guid keeps two
            // extensions for the same IP, or a re-created one, from clashing.
            alarmProcessor = VertXActorSystem.ActorOf(alarmProcessorProp, $"{Guid.NewGuid()}{CurrentDescriptor.StaticIPAddress.ToString()}");
        }

        /// <summary>
        /// Runs its body once thanks to IsDisposed. Connection is marked false first, then every
        /// resource is released inside its own try so one failure cannot stop the rest;
        /// base.Dispose is always called last.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                m_fIsConnected = false;
                Logger.TraceDebug(new TraceEntry
                {
                    Message = $"Dispose: Disposing of the extension {CurrentDescriptor.Nickname}",
                    DetailedMessage = Environment.StackTrace
                });

                if (fDisposing)
                {
                    if (m_objThreadPool != null)
                    {
                        m_objThreadPool.Dispose(2000);
                    }
                    // Unregistered before any resource is released, so the manager stops handing
                    // out this extension while teardown proceeds.
                    ExtensionManager.Instance.UnregisterExtension(this);
                    try
                    {
                        if (m_oConfigManager != null)
                        {
                            Logger.TraceDebug("Extension: dispose: UnsubscribeConfigurationManager");
                            UnsubscribeConfigurationManager();
                            m_oConfigManager.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        OnTrace(ex.ToString());
                    }

                    try
                    {
                        if (m_oTamperDebounceOnTaskRestart != null)
                        {
                            Logger.TraceDebug("Extension: dispose: m_oTamperDebounceOnTaskRestart.Dispose");
                            m_oTamperDebounceOnTaskRestart.Dispose();
                            m_oTamperDebounceOnTaskRestart = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        OnTrace(ex.ToString());
                    }

                    try
                    {
                        if (m_oVertXManager != null)
                        {
                            Logger.TraceDebug("Extension: dispose: UnsubscribeVertXApiWrapper");
                            UnsubscribeVertXApiWrapper();
                            m_oVertXManager.Dispose();
                            m_oVertXManager = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        OnTrace(ex.ToString());
                    }

                    try
                    {
                        if (m_communicationClient != null)
                        {
                            Logger.TraceDebug("Extension: dispose: commClient.Dispose");
                            // Takes a local reference and clears the field before Dispose, so
                            // readers see null rather than a half-disposed client.
                            var disposable = m_communicationClient;
                            m_communicationClient = null;
                            disposable.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        OnTrace(ex.ToString());
                    }

                    try
                    {
                        Logger.TraceDebug("Extension: dispose: m_eventOfflineLogProcessed.Close");
                        // Set before Close wakes any thread waiting for offline log processing, so
                        // it does not stay blocked on an event whose handle is about to close.
                        m_eventOfflineLogProcessed.Set();
                        m_eventOfflineLogProcessed.Close();
                    }
                    catch (Exception ex)
                    {
                        OnTrace(ex.ToString());
                    }

                    try
                    {
                        Logger.TraceDebug("Extension: dispose: UnsubscribeTaskManager");
                        UnsubscribeTaskManager();
                    }
                    catch (Exception ex)
                    {
                        OnTrace(ex.ToString());
                    }

                    try
                    {
                        m_oDhcpDiscoEvent?.Close();
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceDebug(ex.ToString());
                    }

                    if (m_oEEPROM != null)
                    {
                        Logger.TraceDebug("Extension: dispose: m_oEEPROM.Dispose");
                        m_oEEPROM.Dispose();
                        m_oEEPROM = null;
                    }

                    try
                    {
                        // GracefulStop sends the actor a stop message and waits up to 2 seconds,
                        // letting alarms already in its mailbox be processed; Result blocks this
                        // thread for that time.
                        var stopped = alarmProcessor.GracefulStop(TimeSpan.FromSeconds(2)).Result;
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceDebug($"Error while gracefully stopping the agent, {ex}");
                    }

                    try
                    {
                        // Stops the actor even when the graceful stop timed out or threw.
                        VertXActorSystem.Stop(alarmProcessor);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceDebug($"Error while stopping the agent, {ex}");
                    }

                    try
                    {
                        Logger.TraceDebug("Extension: dispose: InputExtensions");
                        if (m_arrInputs != null)
                        {
                            // A snapshot keeps child disposal from disturbing the enumeration; the
                            // list field is then nulled, while the hardware tamper list is only
                            // cleared.
                            foreach (VertXInputExtension inputExtension in m_arrInputs.ToArray())
                            {
                                inputExtension.Dispose();
                            }
                            m_arrInputs = null; // clean the list: prevent to use this after disposing.
                        }

                        if (m_hardwareTamperInputs != null)
                        {
                            VertXInputExtension[] inputs = m_hardwareTamperInputs.ToArray();
                            foreach (VertXInputExtension inputExtension in inputs)
                            {
                                inputExtension.Dispose();
                            }
                            m_hardwareTamperInputs.Clear(); // clean the list: prevent to use this after disposing.
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceDebug($"Error while disposing the input extensions, {ex}");
                    }

                    try
                    {
                        Logger.TraceDebug("Extension: dispose: OutputExtensions");
                        if (m_arrOutputs != null)
                        {
                            foreach (OutputExtension outputExtension in m_arrOutputs.ToArray())
                            {
                                outputExtension.Dispose();
                            }
                            m_arrOutputs = null; // clean the list: prevent to use this after disposing.
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceDebug($"Error while disposing the output extensions, {ex}");
                    }

                    try
                    {
                        Logger.TraceDebug("Extension: dispose: ReaderExtensions");
                        if (m_arrReaders != null)
                        {
                            foreach (ReaderExtension readerExtension in m_arrReaders.ToArray())
                            {
                                readerExtension.Dispose();
                            }
                            m_arrReaders = null; // clean the list: prevent to use this after disposing.
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceDebug($"Error while disposing the reader extensions, {ex}");
                    }

                    // Swapping in the null logger lets late callbacks, such as a queued
                    // RaiseDisconnected, keep logging without touching the disposed logger.
                    Logger?.Dispose();
                    Logger = LogManager.NullLogger;
                }
            }
            base.Dispose(fDisposing);
        }

        /// <summary>
        /// Records the connect time in UTC truncated to whole seconds, e.g. 10:15:07.842 becomes
        /// 10:15:07. Zone reset, a possible full sync request and registration happen only on the
        /// first transition to connected; the connection result that ConnectAsync awaits is
        /// completed in either case.
        /// </summary>
        private void OnConnected()
        {
            var dateTimeNow = DateTime.UtcNow;
            m_unitConnectedDateTime = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day, 
                                                   dateTimeNow.Hour, dateTimeNow.Minute, dateTimeNow.Second,
                                                   DateTimeKind.Utc);
            if (!IsDisposed)
            {
                Logger.TraceDebug("OnConnected");
                if (!IsDisposed && !m_fIsConnected)
                {
                    m_fIsConnected = true;
                    ResetZonesStates();
                    // When the file cache reports it created its local path, a full offline
                    // synchronization is requested once and the flag is cleared so the next
                    // connection does not repeat it.
                    if (ConfigManager.FileCache.LocalFilePathCreated)
                    {
                        RaiseOfflineSynchronizationRequest(OfflineSynchronizationOperationType.All);
                        ConfigManager.FileCache.LocalFilePathCreated = false;
                    }
                    ExtensionManager.Instance.RegisterExtension(this);
                }
                m_connectionResult.SetResult(new ExtensionConnectionResult.Connected());
            }
        }

        protected override bool ShouldBeProcessedAsAccessRequest(EventLogMessage oMsg)
        {
            // Only events under 5 seconds old count as access requests: one stamped 3 s ago
            // returns true, one 7 s ago false. MessageTime must be UTC for the subtraction to be
            // meaningful.
            return DateTime.UtcNow.Subtract(oMsg.MessageTime).TotalSeconds < 5;
        }

        /// <summary>
        /// Called by the alarm actor. Each alarm is turned into an event log message using the
        /// current reader list. Online events go to the base handler; others stamp the time
        /// ProcessOfflineLogs measures its quiet period from and are buffered. Any exception is
        /// logged and swallowed so the actor keeps processing.
        /// </summary>
        protected void OnAlarmReceived(Alarm alarm)
        {
            try
            {
                EventLogMessage message = EventLogMessage.Build(alarm, CurrentDescriptor.Readers);
                if (IsOnlineEvent(message))
                {
                    // Counts live alarms; the counter may be absent, hence the null-conditional
                    // call.
                    AlarmCounterSecureMode?.Increment();
                    base.OnAlarmReceived(message);
                }
                else
                {
                    m_dateLastAlarmReceivedForOfflineEventsProcessing = DateTime.UtcNow;
                    OfflineLogReceived(message);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceInformation($"Error while processing alarm {alarm.Data} {Environment.NewLine} {ex}");
            }
        }

        public override void RaiseDisconnected(string message)
        {
            try
            {
                // Checked before the IsDisposed test, so a drop during ConnectAsync is reported as
                // a creation failure even when the extension is already disposed.
                if (State == ExtensionState.Connecting)
                {
                    OnCreationFailure(VertXManualEnrollmentErrors.Connection_Failure);
                    OnError(message);
                }

                if (IsDisposed)
                {
                    return;
                }

                Logger.TraceDebug($"RaiseDisconnected. Reason: {message}");
                // Resetting the event makes anything waiting for offline log processing block
                // until the next ProcessOfflineLogs finishes after reconnection.
                m_eventOfflineLogProcessed.Reset();
                m_fIsConnected = false;
                ExtensionManager.Instance?.UnregisterExtension(this);
                base.RaiseDisconnected(message);
                // The client is disposed only after the base class has been notified; it may
                // already be null after Dispose.
                CommunicationClient?.Dispose();
            }
            catch (Exception ex)
            {
                if (!IsDisposed)
                {
                    Logger.TraceDebug($"An exception occurred while disconnecting: {ex}");
                }
            }
        }

        /// <summary>
        /// TrySetException lets several errors arrive without throwing; only the first faults
        /// m_connectionResult, which makes ConnectAsync's final await throw with that message.
        /// </summary>
        protected void OnError(string sMessage)
        {
            Logger.TraceInformation($"Error: {sMessage}");
            m_eventOfflineLogProcessed.Reset();
            m_connectionResult.TrySetException(new Exception("Error: " + sMessage));
        }

        public override string GetCardholderStatus(uint uniqueId)
        {
            return VertXApi.GetCardholderStatus(this, uniqueId);
        }

        public override void OnInterfaceStatusUpdated(InterfaceStatusEventLogMessage interfaceStatus)
        {
            // A status of 1 is passed as true; any other value passes false.
            m_oVertXManager.OnInterfaceStatusUpdated(interfaceStatus.InterfaceId, interfaceStatus.Status == 1);
        }

        public override void OnTaskRestarted(GatewayTask task)
        {
            m_oVertXManager.OnTaskRestarted(task);
        }

        /// <summary>
        /// Occurs after the connection to the VertX controller has been established.
        /// </summary>
        [SuppressMessage("Lantedor.Usage", "SG0008:FD catch block calls discouraged members", Justification = "Exception handler will wrap the exception")]
        public async Task OnVertXConnected(CancellationToken token)
        {
            // Runs after the link is up. Order matters: database config first, then the workflow
            // is subscribed before Start so none of its events are missed, and the watchdog is
            // stopped before Start and restarted once Start returns. Errors never escape; they
            // fault m_connectionResult through OnError.
            try
            {

                Logger.TraceDebug("IC: VertxConn: Start");
                if (ConfigManager == null)
                {
                    Logger.TraceDebug("OnVertXConnected: BAD: ConfigManager is null. Is this Extension already disposed? {0}", IsDisposed);
                }
                ConfigManager.Proxy = Proxy;

                // retrieve owner from CfgFile.ini
                await ConfigManager.DatabaseConfig.RetrieveConfigAsync(token);

                m_oWorkflow = new InitializationWorkflow(ConfigManager);
                SubscribeInitializationWorkflow();
                OnTrace("Starting initialization workflow");
                OnInitializing(true, 0);
                await CommunicationClient.StopWatchDogAsync(token);
                m_oWorkflow.Start(OnInitializing, m_shouldTriggerDiscovery,
                    m_PostFwUpgradeOperationRequirements.InterfaceUpdate);
                await CommunicationClient.StartWatchDogAsync(token);
            }
            catch (AggregateException ae)
            {
                // Inner messages are joined with commas, e.g. two inner exceptions "timeout" and
                // "refused" give "timeout, refused".
                string msg = ae.InnerExceptions.Select(e0 => { return e0.Message; }).StringJoin(", ");
                OnError($"{msg}");
            }
            catch (Exception ex)
            {
                string msg;
                if (ex.InnerException != null)
                {
                    // Outer and inner messages are concatenated with no separator between them.
                    msg = ex.Message + ex.InnerException.Message;
                }
                else
                {
                    msg = ex.Message;
                }

                OnError($"{msg}");
            }
        }

        /// <summary>
        /// The wrapper's connection error becomes both a creation failure code and a faulted
        /// connection result.
        /// </summary>
        private void OnVertXConnectionError(VertXApiWrapper oWrapper, VertXManualEnrollmentErrors eErrorCode)
        {
            OnCreationFailure(eErrorCode);
            OnError($"Failed to connect (error: {eErrorCode})");
        }

        /// <summary>
        /// Unsubscribes and drops the workflow first, so no further workflow events reach this
        /// extension. On success the descriptor takes encryption and network values, an EEPROM
        /// manager is built and each interface refreshed; the first interface that fails aborts
        /// with EEPROM_NOT_UP_TO_DATE. Only after that does OnConnected complete the connection
        /// result.
        /// </summary>
        private void OnWorkflowCompleted(bool fSuccess, string sError, VertXManualEnrollmentErrors eErrorCode)
        {
            UnsubscribeInitializationWorkflow();
            m_oWorkflow = null;

            OnInitializing(true, 0);

            if (fSuccess)
            {
                CurrentDescriptor.IsEncrypted = ConfigManager.IsEncrypted;
                // Network details are copied back only when configuration allows updates for this
                // MAC; the static IP is kept only for a unit not on DHCP, while mask and gateway
                // are always copied.
                if (VertxConfig.CanUpdateUnitNetworkInfo(CurrentDescriptor.MacAddressShort))
                {
                    CurrentDescriptor.IsDHCP = ConfigManager.NetConfig.IsDHCP;
                    if (!CurrentDescriptor.IsDHCP)
                    {
                        CurrentDescriptor.StaticIPAddress = ConfigManager.NetConfig.StaticIP;
                    }
                    CurrentDescriptor.NetMaskIP = ConfigManager.NetConfig.StaticNetMask;
                    CurrentDescriptor.GatewayIP = ConfigManager.NetConfig.StaticGateway;
                }
                m_oEEPROM = new EepromManager(this, m_lstInterfaces, CurrentDescriptor.IsEdgeEvo);
                OnInitializing(true, 0);
                foreach (InterfaceBoard item in m_lstInterfaces)
                {
                    OnInitializing(false, 2380, item.InterfaceID.ToString());
                    if (!RefreshEEPROMValues(item, CurrentDescriptor))
                    {
                        OnCreationFailure(VertXManualEnrollmentErrors.EEPROM_NOT_UP_TO_DATE);
                        OnError("At least one interface is not up to date");
                        return;
                    }
                }

                // Connectivity is checked again after the progress report, so a link lost during
                // it still ends in Network_Connection_lost instead of a completed connection.
                if (IsConnected)
                {
                    OnInitializing(true, 0);
                    if (IsConnected)
                    {
                        OnConnected();
                        RequestIOLinkerRestartTaskIfElevatorHasUnlockSchedules(Proxy, ProxyUnit);
                    }
                    else
                    {
                        OnCreationFailure(VertXManualEnrollmentErrors.Network_Connection_lost);
                        OnError("Network connection lost");
                    }
                }
                else
                {
                    OnCreationFailure(VertXManualEnrollmentErrors.Network_Connection_lost);
                    OnError("Network connection lost");
                }
            }
            else
            {
                OnCreationFailure(eErrorCode);
                OnError(sError);
            }
        }

        /// <summary>
        /// Devices are mapped to interfaces before the input, output and reader extensions are
        /// built from that mapping. Clearing InterfaceDiscoveryRequired means the next ConnectAsync
        /// forces discovery only for a missing firmware version or post-upgrade needs.
        /// </summary>
        private void OnWorkflowGatewayDiscovered(object sender, DiscoverGatewayEventArgs e)
        {
            OnInitializing(true, 9707);
            MapDevicesToInterfaces(CurrentDescriptor, e);
            SetupInputExtensions();
            SetupOutputExtensions();
            SetupReaderExtensions();
            CurrentDescriptor.InterfaceDiscoveryRequired = false;
            OnInitializing(true, 9708);
        }

        /// <summary>
        /// Rebuilds the reader list from the controller type under a lock on the descriptor. CC
        /// yields one reader at interface 0, address 0; SIO and RM yield addresses 0 and 1 on
        /// interface 0. A Gateway yields two per R2 interface: R2 interfaces 3 and 5 give (3,0),
        /// (3,1), (5,0), (5,1). Any other type leaves the list null.
        /// </summary>
        private void OnWorkflowReadersDiscovered()
        {
            OnInitializing(true, 9709);
            ReaderDescriptor[] newRdrList = null;
            lock (CurrentDescriptor)
            {
                switch (ConfigManager.ControllerType)
                {
                    case BoardType.CC:
                        newRdrList = new ReaderDescriptor[1];
                        newRdrList[0] = new ReaderDescriptor(CurrentDescriptor.PhysicalAddress, 0, 0, ConfigManager.ControllerType);
                        break;

                    case BoardType.SIO:
                        newRdrList = new ReaderDescriptor[2];
                        newRdrList[0] = new ReaderDescriptor(CurrentDescriptor.PhysicalAddress, 0, 0, ConfigManager.ControllerType);
                        newRdrList[1] = new ReaderDescriptor(CurrentDescriptor.PhysicalAddress, 0, 1, ConfigManager.ControllerType);
                        break;

                    case BoardType.RM:
                        newRdrList = new ReaderDescriptor[2];
                        newRdrList[0] = new ReaderDescriptor(CurrentDescriptor.PhysicalAddress, 0, 0, ConfigManager.ControllerType);
                        newRdrList[1] = new ReaderDescriptor(CurrentDescriptor.PhysicalAddress, 0, 1, ConfigManager.ControllerType);
                        break;

                    case BoardType.Gateway:
                        List<byte> readerInterfaces = m_lstInterfaces.Where(x => x.BoardType == BoardType.R2).Select(x => x.InterfaceID).ToList();
                        newRdrList = new ReaderDescriptor[readerInterfaces.Count * 2];
                        int i = 0;
                        foreach (byte interfaceId in readerInterfaces)
                        {
                            newRdrList[i++] = new ReaderDescriptor(CurrentDescriptor.PhysicalAddress, interfaceId, 0, BoardType.R2);
                            newRdrList[i++] = new ReaderDescriptor(CurrentDescriptor.PhysicalAddress, interfaceId, 1, BoardType.R2);
                        }
                        break;
                }
                CurrentDescriptor.Readers = newRdrList;
                OnInitializing(true, 9710);
            }
        }

        /// <summary>
        /// On corruption every schedule is dropped from the in-memory store and the empty store is
        /// saved, so schedules are rebuilt from nothing rather than patched.
        /// </summary>
        private void OnIOLinkerIsCorrupted(object sender, EventArgs e)
        {
            this.Logger.TraceDebug("Found issues with the schedules.  Clearing everything and starting over.");
            this.ConfigManager.InMemoryStore.Schedules = new ScheduleDescriptions[]{};
            this.ConfigManager.InMemoryStore.Save();
        }

        private void SubscribeConfigurationManager()
        {
            // Both subscribe and unsubscribe guard the same null checks, so they stay symmetric
            // even when IOLinkerConfig was never created.
            if ((m_oConfigManager != null) && (m_oConfigManager.IOLinkerConfig != null))
            {
                m_oConfigManager.IOLinkerConfig.IsCorrupted += OnIOLinkerIsCorrupted;
            }
        }

        private void UnsubscribeConfigurationManager()
        {
            if ((m_oConfigManager != null) && (m_oConfigManager.IOLinkerConfig != null))
            {
                m_oConfigManager.IOLinkerConfig.IsCorrupted -= OnIOLinkerIsCorrupted;
            }
        }

        private void SubscribeInitializationWorkflow()
        {
            // All three handlers are attached together and removed together in
            // OnWorkflowCompleted.
            m_oWorkflow.GatewayDiscovered += OnWorkflowGatewayDiscovered;
            m_oWorkflow.ReadersDiscovered += OnWorkflowReadersDiscovered;
            m_oWorkflow.Completed += OnWorkflowCompleted;
        }

        private void UnsubscribeInitializationWorkflow()
        {
            m_oWorkflow.GatewayDiscovered -= OnWorkflowGatewayDiscovered;
            m_oWorkflow.ReadersDiscovered -= OnWorkflowReadersDiscovered;
            m_oWorkflow.Completed -= OnWorkflowCompleted;
        }

        private void SubscribeTaskManager()
        {
            if (m_vertxTaskManager != null)
            {
                // Restarting the remote syslog task kicks the tamper debounce; see
                // m_oVertXManager_OnTaskStarted.
                m_vertxTaskManager.OnTaskStarted += m_oVertXManager_OnTaskStarted;
            }
        }

        private void UnsubscribeTaskManager()
        {
            if (m_vertxTaskManager != null)
            {
                m_vertxTaskManager.OnTaskStarted -= m_oVertXManager_OnTaskStarted;
            }
        }
        private void SubscribeVertXApiWrapper()
        {
            if (m_oVertXManager != null)
            {
                // Connection errors raised by the wrapper during initialization are turned into
                // creation failures by OnVertXConnectionError.
                m_oVertXManager.ConnectionError += OnVertXConnectionError;
            }
        }

        private void UnsubscribeVertXApiWrapper()
        {
            if (m_oVertXManager != null)
            {
                m_oVertXManager.ConnectionError -= OnVertXConnectionError;
            }
        }

        /// <summary>
        /// Call VertX API CmdOutputFunction
        /// </summary>
        /// <param name="callType">Type of the call, synchronous or asynchronous</param>
        /// <param name="nTarget"></param>
        /// <param name="nFunctionCode"></param>
        /// <param name="nState"></param>
        /// <returns>Error codes: &lt; 0 - Error; 0 - Not supported, 1 - OK, Function will be queued; 2 - No change</returns>
        public override int SetCommandOutputFunction(int nTarget, int nFunctionCode, int nState, CallType callType = CallType.Synchronous)
        {
            return VertXApi.CmdOutputFunction(this, nTarget, nFunctionCode, nState, callType);
        }

        /// <summary>
        /// Requests the PIN from the multi-factor authentication terminal.
        /// </summary>
        /// <param name="interfaceId"></param>
        /// <param name="readerAddress"></param>
        /// <param name="timeout"></param>
        public override void RequestPIN(int interfaceId, int readerAddress, TimeSpan timeout)
        {
            // Forwards to the API with this extension as context; the timeout is passed through
            // unchanged.
            VertXApi.RequestPin(this, interfaceId, readerAddress, timeout);
        }

        /// <summary>
        /// Gets the HID firmware version
        /// </summary>
        public override Version GetFirmwareVersion()
        {
            return ConfigManager.GetFirmwareVersion();
        }

        public override int SetLocalRelayTimer(int nRelayID, int nPeriodInMs)
        {
            return m_oVertXManager.SetLocalRelayTimer(nRelayID, nPeriodInMs);
        }

        public override void SetAutoUnlockSchedule(
            IDatastoreProxy oProxy,
            VoidDelegate<IOutputExtension, bool> pfCallback,
            List<Guid> lstCoverages,
            List<Guid> lstExceptionCoverages,
            IDoorAutoUnlockOverride autoUnlockOverride,
            OutputExtension oOutputExtension)
        {
            // Scheduling, coverages and override handling all live in the configuration manager;
            // the callback reports the outcome per output.
            ConfigManager.SetAutoUnlockSchedule(oProxy, pfCallback, lstCoverages, lstExceptionCoverages, autoUnlockOverride, oOutputExtension);
        }

        public override void ClearUnlockSchedule(VoidDelegate<IOutputExtension, bool> pfCallback, OutputExtension oOutputExtension)
        {
            ConfigManager.ClearUnlockSchedule(pfCallback, oOutputExtension);
        }

        public override uint GetMaintenanceModeLogicalId(uint interfaceId, uint outputIndex)
        {
            // The maintenance-mode id comes from the unique id provider for the given interface
            // and output index.
            return ConfigManager.Extension.VertxUniqueIdProvider.GetMaintenanceModeLogicalId(interfaceId, outputIndex);
        }

        public override int SetLogicalInput(uint logicalInput, bool isSet)
        {
            return VertXApi.SetLogicalInputEx(this, logicalInput, isSet);
        }

        /// <summary>
        /// Upgrades the device firmware.
        /// </summary>
        /// <remarks>
        /// Only responsible for transferring and flashing the file. Job of the caller
        /// to send all other commands.
        /// </remarks>
        /// <param name="slocalFile">File to install</param>
        /// <param name="upgradeDownstreamDevices">Should upgrade downstream modules if possible</param>
        /// <returns>Returns if installation has succeeded</returns>
        public override FirmwareUpgradeResult StartFirmwareUpgrade(Stream slocalFile, bool upgradeDownstreamDevices)
        {
            // The circular firmware upgrade failure decorator will call this method
            // multiple times if the upgrade doesn't take.
            // There is a race condition where if we are trying to update the owner, it
            // can dead lock while OnSlaveToMasterForMaintenance is trying to retrieve
            // the ioIDX file while the interface boards are still offline.
            lock (ConfigManager.IOLinkerModificationLock) // The LOCK is done this way because otherwise there is a dead lock.
            {
                OnTrace("Starting firmware upgrade process.");
                //Begin upgrade process
                RaiseFirmwareUpgradeStarted(DateTime.UtcNow);
                try
                {
                    // These flags stay raised until ConnectAsync clears them after its
                    // post-upgrade work.
                    TogglePostUpgradeOperations(true, upgradeDownstreamDevices, true);

                    // Transfer file
                    UpgradeErrorDetails transferErrorCode;
                    if (!TryTransferFirmwareFile(slocalFile, out transferErrorCode))
                    {
                        RaiseFirmwareUpgradeFailed(DateTime.UtcNow, "Transferring firmware file failed");
                        return new FirmwareUpgradeResult { Success = false, ErrorMessage = transferErrorCode };
                    }

                    // Install file
                    UpgradeErrorDetails installErrorCode;
                    if (!TryInstallFirmware(out installErrorCode))
                    {
                        RaiseFirmwareUpgradeFailed(DateTime.UtcNow, "Installing firmware failed");
                        return new FirmwareUpgradeResult { Success = false, ErrorMessage = installErrorCode };
                    }

                    OnTrace("Firmware upgraded successfully.");
                    RaiseFirmwareUpgradeSucceeded(DateTime.UtcNow, "n/a", "n/a");

                    return new FirmwareUpgradeResult { Success = true, ErrorMessage = UpgradeErrorDetails.Success };
                }
                catch (Exception unknownError)
                {
                    OnTrace($"Firmware upgrade process encountered an exception. Details: {unknownError}");
                    RaiseFirmwareUpgradeFailed(DateTime.UtcNow, unknownError.Message);
                    return new FirmwareUpgradeResult { Success = false, ErrorMessage = UpgradeErrorDetails.General_Error };
                }
            }
        }

        /// <summary>
        /// Deletes anything at the fixed transfer path, then uploads the stream there. A false
        /// upload result maps to Upload_Failure; otherwise the error code stays Success.
        /// </summary>
        private bool TryTransferFirmwareFile(Stream sLocalFile, out UpgradeErrorDetails errorCode)
        {
            errorCode = UpgradeErrorDetails.Success;
            const string sFirmwarePath = "/mnt/transfer/update.rpm";

            OnTrace("Cleaning up transfer folder...");
            // Cleanup anything in transfer folder first
            CommunicationClient.DeleteFile(sFirmwarePath);

            OnTrace("Transferring firmware file...");
            var success = CommunicationClient.UploadFileStream(sFirmwarePath, sLocalFile);
            OnTrace("Finished transferring firmware file...");

            if (!success)
            {
                OnTrace($"Firmware file transfer encountered an exception. Error code: {success}");
                errorCode = UpgradeErrorDetails.Upload_Failure;
                return false;
            }

            return true;
        }

        private bool TryInstallFirmware(out UpgradeErrorDetails errorCode)
        {
            errorCode = UpgradeErrorDetails.Success;

            OnTrace("Installing firmware...");
            // Clearing the stored key makes ValidationCallback accept and record whatever
            // certificate the unit presents next; raising the descriptor update publishes the
            // cleared value.
            CurrentDescriptor.CertificateID = ""; //Change the public key
            RaiseExtensionDescriptorUpdated();
            // Any nonzero result from the install-and-changeover command is reported as
            // ControlBoardAcknowledgment_Failure.
            int result = VertXWrapper.FirmwareUpdate(FirmwareUpgradeCommand.InstallAndChangeover);
            if (result != 0)
            {
                OnTrace($"Installing firmware failed. Error code: {result}");
                errorCode = UpgradeErrorDetails.ControlBoardAcknowledgment_Failure;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requests unit health
        /// </summary>
        /// <returns></returns>
        public override UnitHealthReport GetUnitHealthReport()
        {
            var unitHealthReport = new UnitHealthReport();
            var vertificationResultItems = new List<UnitHealthReport.VerificationResultItem>();
            unitHealthReport.VerificationResults = vertificationResultItems;

            if (!CurrentDescriptor.SecureMode)
            {
                return unitHealthReport;
            }

            var protocols = CurrentDescriptor.EnabledCommunicationProtocols;
            var hasUnsafeProtocols = protocols.HasFlag(CommunicationProtocols.Telnet) ||
                                     protocols.HasFlag(CommunicationProtocols.Ftp) ||
                                     protocols.HasFlag(CommunicationProtocols.Ssh);
            var hasHttp = protocols.HasFlag(CommunicationProtocols.Http);

            if (hasUnsafeProtocols)
            {
                // The message lists the enabled protocols minus HTTP: Http plus Ftp yields Ftp.
                var unsafeProtocols = protocols & ~CommunicationProtocols.Http; // Remove 'Http' from list for the purpose of the error message.
                var unsafeProtocolsResultItem = new UnitHealthReport.VerificationResultItem(
                    UnitHealthReport.VerificationResultItem.VerificationResult.Error,
                    string.Format(TLanguage.GetString(67121516), unsafeProtocols.ToString()),
                    string.Format(TLanguage.GetString(67121516), unsafeProtocols.ToString()),
                    null);
                vertificationResultItems.Add(unsafeProtocolsResultItem);
            }

            if (!hasHttp)
            {
                var httpNotEnabledResultItem = new UnitHealthReport.VerificationResultItem(
                    UnitHealthReport.VerificationResultItem.VerificationResult.Error,
                    TLanguage.GetString(67121517),
                    TLanguage.GetString(67121517),
                    null);
                vertificationResultItems.Add(httpNotEnabledResultItem);
            }
            
            return unitHealthReport;
        }

        /// <summary>
        /// Parses the new XML into a fresh descriptor and compares it field by field with
        /// AppliedDescriptor, copying a few fields and collecting reset needs. CurrentDescriptor
        /// then takes the XML, EEPROM changes are scheduled, AppliedDescriptor becomes the new
        /// baseline, and the connection is closed when a reset was needed.
        /// </summary>
        public override Task<bool> ApplySettingsAsync(IUnitConnectionInfo connectionInfo, string strXmlData)
        {
            Guard.ArgumentNotNullOrEmptyString(strXmlData, "strXmlData");
            var currentDescriptor = new Descriptor { XmlData = strXmlData };
            if (Logger.IsDebugEnabled)
            {
                // Debug-only diff between AppliedDescriptor and CurrentDescriptor, logged as one
                // line per change.
                BODiffer.Element left = m_boDiffer.Build(AppliedDescriptor.XmlDataWithoutUpdate);
                BODiffer.Element right = m_boDiffer.Build(CurrentDescriptor.XmlDataWithoutUpdate);
                IEnumerable<Change> changes = m_boDiffer.ComputeDiff(left, right);
                List<Change> res = changes as List<Change> ?? changes.ToList();
                StringBuilder sbSettingsChange = new StringBuilder();
                if (changes != null && res.Any())
                {
                    foreach (Change change in res)
                    {
                        sbSettingsChange.AppendLine(change.ToString());
                    }
                    Logger.TraceDebug(new TraceEntry { Message = $"VertX Extension applying the following {res.Count} changes...", DetailedMessage = sbSettingsChange.ToString() });
                }
                else
                {
                    Logger.TraceDebug(new TraceEntry { Message = $"VertX Extension applying no changes..." });
                }
            }
            // Need to notify the extension that its unit has just been reconnected.
            // We want to avoid reconnecting everytime the user changes a widget...
            bool needConnectionReset = false;
            // Secure mode sets both flags and any network change sets the first; since a reset
            // also sets the second, every reset ends with CloseConnection.
            bool needDoubleConnectionReset = false;
            if (AppliedDescriptor != null)
            {
                // Power-monitoring flags are copied without forcing any reconnection.
                AppliedDescriptor.MonitorACFailed = currentDescriptor.MonitorACFailed;
                AppliedDescriptor.MonitorBatFailed = currentDescriptor.MonitorBatFailed;

                if (AppliedDescriptor.WebAdminPassword != currentDescriptor.WebAdminPassword || AppliedDescriptor.Username != currentDescriptor.Username)
                {
                    // Passwords are logged only as runs of asterisks of equal length; only the
                    // password is copied to the applied descriptor.
                    Logger.TraceDebug($"Missmatch WebAdminPassword {new string('*', AppliedDescriptor.WebAdminPassword.Length)} {new string('*', currentDescriptor.WebAdminPassword.Length)} || {AppliedDescriptor.Username} {currentDescriptor.Username}");
                    AppliedDescriptor.WebAdminPassword = currentDescriptor.WebAdminPassword;
                }

                if (AppliedDescriptor.SecureMode != currentDescriptor.SecureMode)
                {
                    Logger.TraceDebug($"Missmatch SecureMode {AppliedDescriptor.SecureMode} {currentDescriptor.SecureMode}");
                    needConnectionReset = true;
                    needDoubleConnectionReset = true;
                    AppliedDescriptor.SecureMode = currentDescriptor.SecureMode;                    
                }

                // Network fields are compared only when configuration allows network updates for
                // this MAC; otherwise they never trigger a reset.
                if (VertxConfig.CanUpdateUnitNetworkInfo(AppliedDescriptor.MacAddressShort))
                {
                    if (AppliedDescriptor.IsDHCP != currentDescriptor.IsDHCP)
                    {
                        Logger.TraceDebug($"Missmatch IsDHCP {AppliedDescriptor.IsDHCP} {currentDescriptor.IsDHCP}");
                        needConnectionReset = true;
                        AppliedDescriptor.IsDHCP = currentDescriptor.IsDHCP;
                    }

                    // Case-insensitive comparison, so a name differing only in letter case does
                    // not reset the connection.
                    if (string.Compare(AppliedDescriptor.DHCPNameResolution, currentDescriptor.DHCPNameResolution, true) != 0)
                    {
                        Logger.TraceDebug(
                            $"Missmatch DHCPNameResolution {AppliedDescriptor.DHCPNameResolution} {currentDescriptor.DHCPNameResolution}");
                        needConnectionReset = true;
                        AppliedDescriptor.DHCPNameResolution = currentDescriptor.DHCPNameResolution;
                    }

                    // The static address is not copied here, so AppliedDescriptor still holds the
                    // old address that UpdateNetworkConfig must contact below.
                    if (!AppliedDescriptor.StaticIPAddress.Equals(currentDescriptor.StaticIPAddress))
                    {
                        Logger.TraceDebug($"Missmatch StaticIPAddress {AppliedDescriptor.StaticIPAddress} {currentDescriptor.StaticIPAddress}");
                        needConnectionReset = true;
                    }

                    if (!AppliedDescriptor.NetMaskIP.Equals(currentDescriptor.NetMaskIP))
                    {
                        Logger.TraceDebug($"Missmatch NetMaskIP {AppliedDescriptor.NetMaskIP} {currentDescriptor.NetMaskIP}");
                        AppliedDescriptor.NetMaskIP = currentDescriptor.NetMaskIP;
                    }

                    if (!AppliedDescriptor.GatewayIP.Equals(currentDescriptor.GatewayIP))
                    {
                        Logger.TraceDebug($"Missmatch GatewayIP {AppliedDescriptor.GatewayIP} {currentDescriptor.GatewayIP}");
                        AppliedDescriptor.GatewayIP = currentDescriptor.GatewayIP;
                    }
                }
            }

            if (needConnectionReset)
            {
                Logger.TraceDebug("Connection settings changed");
                needDoubleConnectionReset = true;

                IPAddress endpoint;
                var vertXInfo = connectionInfo as VertXExtensionConnectionInfo;
                endpoint = vertXInfo == null ? VertXConnectionInfo.EndPoint.Address : vertXInfo.EndPoint.Address;
               
                // only update these settings if we are either changing the endpoint, or if we are changing security configuration
                if (VertXConnectionInfo != null)
                {
                    // Security and credentials for the reconnection come from the new descriptor.
                    VertXConnectionInfo.SecureMode = currentDescriptor.SecureMode;
                    VertXConnectionInfo.Password = currentDescriptor.Password;
                    VertXConnectionInfo.Username = currentDescriptor.Username;
                }

                // With the stored key cleared, the certificate presented after reconnection is
                // recorded afresh by ValidationCallback.
                currentDescriptor.CertificateID = ""; //Change the public key

                // Update file cache
                ConfigManager.NetConfig.IsDHCP = currentDescriptor.IsDHCP;
                ConfigManager.NetConfig.StaticIP = currentDescriptor.StaticIPAddress;
                ConfigManager.NetConfig.StaticNetMask = currentDescriptor.NetMaskIP;
                ConfigManager.NetConfig.StaticGateway = currentDescriptor.GatewayIP;
                PersistentHashSet<GatewayTask> tasksToRestart = new PersistentHashSet<GatewayTask>(ConfigManager.PersistedTasksToRestartFilename);
                UpdateNetworkConfig(AppliedDescriptor.StaticIP, currentDescriptor.StaticIP, currentDescriptor.NetMask, currentDescriptor.GatewayIP.ToString(), currentDescriptor.WebAdminPassword, currentDescriptor.IsDHCP);
                VertXTaskManager.RegisterTaskRestartRequest(tasksToRestart);
                VertXTaskManager.CommitTaskRestarts();
            }

            // Make description
            CurrentDescriptor.XmlData = strXmlData;

            // A commit is scheduled only when some EEPROM value in the new descriptor differs from
            // what the manager holds.
            if (m_oEEPROM.IsAnyEepromValueChanged(currentDescriptor.ConstructEepromDescriptor()))
            {
                ScheduleCommitEEPROM();
            }

            // Update the reference..
            AppliedDescriptor = currentDescriptor.Clone() as Descriptor;

            if (needDoubleConnectionReset)
            {
                // Disconnecting comes last, after the descriptors and caches all hold the new
                // settings.
                Logger.TraceDebug("Disconnect unit called from ApplySettingsAsync");
                CloseConnection();
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Automatically updates the unit's network configuration when it gets an IP address change on the
        /// gateway device using HID's web server setup server capabilities.
        /// </summary>
        /// <param name="oldIp">Current IP of the hid unit</param>
        /// <param name="newIp">The new ip the unit will get</param>
        /// <param name="subnetMask">The new subnet mask the unit will get</param>
        /// <param name="gatewayAddress">The new gateway address the unit will get</param>
        /// <param name="dhcp">Tells whether or not to set the unit with DHCP</param>
        /// <param name="password">The web server password for the admin account</param>
        private void UpdateNetworkConfig(string oldIp, string newIp, string subnetMask, string gatewayAddress, string password, bool dhcp)
        {
            // Reads the unit's current setup config from its old address as admin, overwrites the
            // address, subnet, gateway and addressing mode keys, and writes the result back. When
            // nothing is read, Value throws; every failure is only logged, so ApplySettingsAsync
            // carries on.
            Logger.TraceDebug("Updating network configuration on unit with new information.");
            try
            {
                var wc = new WebClient();
                FSharpMap<string, string> oldConfig = global::VertxSetupAccessor.tryGetHidConfig(wc, ValidationCallback, oldIp, "admin", password).Value;
                var updatedNetworkConf = global::VertxSetupAccessor.toDictionary(oldConfig);
                updatedNetworkConf["IPAddr"] = newIp;
                updatedNetworkConf["Subnet"] = subnetMask;
                updatedNetworkConf["Gateway"] = gatewayAddress;
                // The addressing mode is written as "DHCP" or "Static".
                updatedNetworkConf["VertXAddr"] = dhcp ? "DHCP" : "Static";
                var newConfig = global::VertxSetupAccessor.toMap(updatedNetworkConf);
                global::VertxSetupAccessor.setConfig(oldConfig, wc, ValidationCallback, oldIp, "admin", password, newConfig);
                Logger.TraceDebug("Network configuration updated successfully.");
            }
            catch (Exception ex)
            {
                Logger.TraceInformation(ex.ToString());
            }
        }

        /// <summary>
        /// Updates the web configuration of the unit.
        /// </summary>
        /// <param name="oVertXConnection"></param>
        /// <param name="oLocalBindAddress"></param>
        /// <param name="ip"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        private void UpdateUnitWebConfig(VertXExtensionConnectionInfo oVertXConnection, IPAddress oLocalBindAddress, string ip, string username, string password)
        {
            // Reads the unit's setup config and fails with SecureModeNotAvailable when it has no
            // EncKey entry. It then either turns off Telnet, FTP and SSH or records which
            // protocols are on, and rewrites EncKey, ServerIP and EncComms only when any of them
            // differs from what is wanted.
            Logger.TraceDebug("Getting current web configuration from unit.");
            WebClient wc = new WebClient();
            try
            {
                var optionalWebConfig = global::VertxSetupAccessor.tryGetHidConfig(new WebClient(), ValidationCallback, CurrentDescriptor.StaticIP, username, password);

                // An absent result means the unit did not answer; this is reported as
                // Connection_Failure before throwing.
                if (optionalWebConfig == null)
                {
                    OnCreationFailure(VertXManualEnrollmentErrors.Connection_Failure);
                    OnError("Could not connect to the unit during UpdateUnitWebConfig.");
                    throw new Exception("Could not connect to the unit during UpdateUnitWebConfig.");
                }

                var oldConfig = optionalWebConfig.Value;
                FSharpMap<string, string> webConfig = oldConfig;

                try
                {
                    // The map indexer throws KeyNotFoundException for a missing key, which is how
                    // the EncKey presence test works.
                    var dummyForKeyCheck = webConfig["EncKey"];
                }
                catch (KeyNotFoundException)
                {
                    OnCreationFailure(VertXManualEnrollmentErrors.SecureModeNotAvailable);
                    OnError("Secure mode is not available for the firmware on this controller");
                    throw new Exception("Secure mode is not available for the firmware on this controller");
                }

                var seed = oVertXConnection.SharedSeed;
                var updatedWebConfig = global::VertxSetupAccessor.toDictionary(oldConfig);
                // should we ensure unsafe protocols are disabled?
                if (CurrentDescriptor.UnsafeProtocolToggleRequired)
                {
                    Logger.TraceDebug("Disabling unsafe protocols (Telnet, FTP, SSH).");
                    global::VertxSetupAccessor.toggleUnsafeProtocols(oldConfig, wc, ip, username, 
                        password, false, ValidationCallback);

                    // will be set to proper value on the next retrieve
                    CurrentDescriptor.EnabledCommunicationProtocols = CommunicationProtocols.Http;
                    CurrentDescriptor.UnsafeProtocolToggleRequired = false;
                }
                else
                {
                    // retrieve current protocols
                    var currentlyEnabledProtocols = 
                        Enum.GetNames(typeof(CommunicationProtocols))
                        .Where(enumName => updatedWebConfig.ContainsKey(enumName))
                        .Where(enumName => string.Compare(updatedWebConfig[enumName], "yes", true) == 0)
                        .Select(enumName => (CommunicationProtocols)(Enum.Parse(typeof(CommunicationProtocols), enumName)))
                        .Aggregate(CommunicationProtocols.None, 
                          (accumulator, protocol) => accumulator |= protocol);
                    CurrentDescriptor.EnabledCommunicationProtocols = currentlyEnabledProtocols;
                }

                RaiseExtensionDescriptorUpdated();
                Logger.TraceInformation($"Protocols currently enabled in the unit: {CurrentDescriptor.EnabledCommunicationProtocols}");

                // update other configs if not set to expected value
                var currentWebConfigIp = updatedWebConfig["IPAddr"];
                var connectionIp = oLocalBindAddress.Equals(IPAddress.Any) ? ((IPEndPoint)(new TcpClient(currentWebConfigIp, 80).Client.LocalEndPoint)).Address.ToString() : oLocalBindAddress.ToString();
                // The comparisons are exact, so an EncComms of "yes" counts as outdated and is
                // rewritten as "Yes".
                var needsWebConfigUpdate = updatedWebConfig["EncKey"] != seed ||
                                           updatedWebConfig["ServerIP"] != connectionIp ||
                                           updatedWebConfig["EncComms"] != "Yes";
                Logger.TraceDebug(needsWebConfigUpdate ? "Current web configuration is outdated." : "Current web configuration is up-to-date.");
                if (needsWebConfigUpdate)
                {
                    Logger.TraceDebug("Updating web configuration.");
                    updatedWebConfig["EncKey"] = seed;
                    updatedWebConfig["ServerIP"] = connectionIp;
                    updatedWebConfig["EncComms"] = "Yes";
                    var newConfig = global::VertxSetupAccessor.toMap(updatedWebConfig);
                    global::VertxSetupAccessor.setConfig(oldConfig, wc, ValidationCallback, ip, username, password, newConfig);
                    Logger.TraceDebug("Web configuration updated successfully.");
                }
            }
            catch (Exception ex)
            {

                // Errors are classified by message text: a 401 becomes AuthenticationFailure,
                // "Unable to connect" becomes Unit_Unreachable, and both rethrow the original;
                // anything else is wrapped in a new exception.
                if (ex is WebException && ex.Message.Contains("401"))
                {
                    Logger.TraceInformation("Error: Failed to enroll unit due to invalid credential.");
                    OnCreationFailure(VertXManualEnrollmentErrors.AuthenticationFailure);
                    throw;
                }

                if (ex is WebException && ex.Message.Contains("Unable to connect to the remote server"))
                {
                    Logger.TraceInformation("Error: Unable to connect to the unit.");
                    OnCreationFailure(VertXManualEnrollmentErrors.Unit_Unreachable);
                    throw;
                }

                Logger.TraceInformation(ex.ToString());
                throw new Exception($"Failed to update HID unit web config {ex.ToString()}");
            }
        }

        /// <summary>
        /// Reports each distinct error code once, with the first exception that produced it. Inner
        /// messages "Auth failed", "password wrong" and "timeout" give AuthenticationFailure plus
        /// Connection_Failure. An aggregate with no inner exceptions, or no aggregate at all, gives
        /// Connection_Failure. Since OnError uses TrySetException, only the first message reaches
        /// the connection result.
        /// </summary>
        private void HandleEnrollmentErrors(Exception ex, string macAddress, string ipAddress)
        {
            var errorsToReport = new List<Tuple<VertXManualEnrollmentErrors,Exception>>();

            var innerException = GetInnerException(ex) as AggregateException;
            if (innerException != null)
            {
                if (innerException.InnerExceptions.Count == 0)
                {
                    errorsToReport.Add(new Tuple<VertXManualEnrollmentErrors, Exception>(
                        VertXManualEnrollmentErrors.Connection_Failure,
                        innerException));
                }

                var errors = innerException.InnerExceptions
                    .Select(x => new Tuple<VertXManualEnrollmentErrors, Exception>(
                        TranslateEnrollmentError(x), x))
                    .GroupBy(tuple => tuple.Item1)
                    .Select(grp => grp.First());
                errorsToReport.AddRange(errors);
            }
            else
            {
                errorsToReport.Add(new Tuple<VertXManualEnrollmentErrors, Exception>(
                    VertXManualEnrollmentErrors.Connection_Failure,
                    ex));
            }

            errorsToReport.ForEach(errors =>
            {
                OnCreationFailure(errors.Item1);
                OnError($"Cannot communicate with the unit. ({macAddress})[{ipAddress}] {errors.Item2}");
            });
        }

        /// <summary>
        /// Looks only one level down: the exception itself, or its direct inner exception, when
        /// either is an AggregateException.
        /// </summary>
        private Exception GetInnerException(Exception ex)
        {
            AggregateException aggregateException = ex as AggregateException;
            if (aggregateException != null)
            {
                return aggregateException;
            }

            aggregateException = ex.InnerException as AggregateException;
            if (aggregateException != null)
            {
                return aggregateException;
            }

            return ex;
        }

        /// <summary>
        /// Case-insensitive prefix tests in order: "Auth", "USERAUTH" or "password" give
        /// AuthenticationFailure, "MAC" gives Invalid_MAC_address, anything else
        /// Connection_Failure.
        /// </summary>
        private VertXManualEnrollmentErrors TranslateEnrollmentError(Exception ex)
        {
            if (ex.Message.StartsWith("Auth", StringComparison.InvariantCultureIgnoreCase))
            {
                return VertXManualEnrollmentErrors.AuthenticationFailure;
            }

            if (ex.Message.StartsWith("USERAUTH", StringComparison.InvariantCultureIgnoreCase))
            {
                return VertXManualEnrollmentErrors.AuthenticationFailure;
            }

            if (ex.Message.StartsWith("password", StringComparison.InvariantCultureIgnoreCase))
            {
                return VertXManualEnrollmentErrors.AuthenticationFailure;
            }

            if (ex.Message.StartsWith("MAC", StringComparison.InvariantCultureIgnoreCase))
            {
                return VertXManualEnrollmentErrors.Invalid_MAC_address;
            }

            return VertXManualEnrollmentErrors.Connection_Failure;
        }

        /// <summary>
        /// Updates the remote logging config for the unit, but only if they have firmware versions which support it.
        /// </summary>
        /// <param name="target">Server address</param>
        /// <param name="descriptor">Extension descriptor</param>
        /// <param name="configManager">Unit configuration manager</param>
        /// <param name="comm">Communication client</param>
        /// <param name="syslogPort">Syslog port the unit should point to</param>
        /// <returns></returns>
        private static bool TryConfigureRemoteSyslog(IPAddress target, IDeviceExtensionDescriptor descriptor,
            ConfigurationManager configManager, ICommunicationClient comm, int syslogPort)
        {
            // Returns false without touching the unit when its firmware version does not support
            // remote syslog.
            var firmwareSupportsRemoteSyslog = VertXApiWrapper.IsRemoteSyslogSupported(configManager.GetFirmwareVersion());
            if (!firmwareSupportsRemoteSyslog)
            {
                return false;
            }

            // Enter nothing in the file if it's Unit -> None. It's the same as having nothing in the file.
            var expectedContent = target == null ? "" :
                Lines("SYSLOGD_OPTIONS=\"-b3 -s100 -D -R" + target + ":" + syslogPort + " -L\"",
                    "KLOGD_OPTIONS=\"-c2\"",
                    "export KLOGD_OPTIONS",
                    "export SYSLOGD_OPTIONS");

            string syslogContent = string.Empty;

            // Skip cache as sometimes the file is not retrieve when this function is called during connection.
            // it is not required to retrieve syslog file time to time since it has been updated only by HSM.
            var syslogFile = configManager.GetFileBypassingCache("/etc/sysconfig/", "syslog", true);

            // A missing file reads as empty text, so with a null target it already matches and
            // nothing is written.
            if (!string.IsNullOrEmpty(syslogFile) && File.Exists(syslogFile))
            {
                syslogContent = File.ReadAllText(syslogFile);
            }

            // Update if the content does not match what we expect it to be.
            if (syslogContent == expectedContent)
            {
                return true;
            }

            // Writes only when the content differs, and returns whether that write succeeded.
            return configManager.SetFileBypassingCache("/etc/sysconfig/", "syslog", expectedContent);
        }

        internal ICommunicationClient GetCommunicationClient(IPAddress address, string userName, string userPassword)
        {
            // Forwards the client's trace events to this extension's debug log.
            var commTrace = new Action<TraceEvent>(e =>
            {
                var message = e.ToString();
                Logger.TraceDebug(message);
            });

            // The credential carries the unit's address as its domain, the port comes from the
            // configured telnet port, and the shared crypto object handles encryption.
            var cc = CommunicationClients.CreateCommunicationClient(
                new ConnectionParams(
                    new NetworkCredential(userName, userPassword, address.ToString()),
                    crypto,
                    new IPEndPoint(address, (int)VertXConfiguration.Config.TelnetPort),
                    commTrace));

            EventHandler<EventArgs<string>> disconnectedEventHandler =
                (sender, e) =>
                {
                   // Runs on another task so the client's event thread is not blocked by
                   // RaiseDisconnected, which disposes that same client.
                   Task.Run(() => RaiseDisconnected(e.Data));
                };
            cc.Disconnected += disconnectedEventHandler;

            EventHandler<EventArgs<Alarm>> alarmHandler = (sender, e) =>
            {
                // The queue depth counter rises here and falls when the actor handles the alarm;
                // Tell returns at once.
                AlarmQueueDepthSecureMode?.Increment();
                Logger.TraceDebug($"Alarm received, telling alarm processor actor. Data: {e.Data.Data}");
                alarmProcessor.Tell(e.Data);
            };
            cc.Alarm += alarmHandler;

            Logger.TraceDebug(
                "GetCommunicationClient [{0}]: result {1}", 
                CurrentDescriptor.MacAddressShort,
                cc);

            return cc;
        }

        /// <summary>
        /// Writes every zone mapping as "key =&gt; value" into the debug output, followed by a
        /// blank line.
        /// </summary>
        public void DebugOutputEventMapping()
        {
            Logger.TraceInformation("Mapping");
            foreach (var key in m_htZoneIOLinkingMappings.Keys)
            {
                Diags.DebugMethodContext.Output.AppendLine($"{key} => {m_htZoneIOLinkingMappings[key]}");
            }
            Diags.DebugMethodContext.Output.AppendLine();
        }

        public override Task DoAction(string strXmlAction)
        {
            // Throws InvalidOperationException when UnitGuid has no value. Only QueryADValueAction
            // and QueryEEPROMAction do work; every other action completes with true and no effect.
            var boUnit = Proxy; // Get businessobject for reading only
            Guid guidAccessUnit = UnitGuid.Value;

            VertXSpecificAction oAction = VertXSpecificActionBuilder.Deserialize(strXmlAction);

            QueryADValueAction oADValueAction = oAction as QueryADValueAction;
            if (oADValueAction != null)
            {
                DoQueryADValueAction(guidAccessUnit, oADValueAction);
                return Task.FromResult(true);
            }

            QueryEEPROMAction oEEPROMAction = oAction as QueryEEPROMAction;
            if (oEEPROMAction != null)
            {
                DoQueryEEPROMAction(guidAccessUnit, oEEPROMAction);
                return Task.FromResult(true);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Records whether the lockdown flag changes before assigning it. Engaging clears every
        /// door's auto-unlock override and waits for the datastore update. A lockdown sync is
        /// requested unless onlyIfDifferent is set and nothing changed: with lockdown already on,
        /// engage true and onlyIfDifferent true, it returns false.
        /// </summary>
        public Task<bool> EngageLockdownAsync(bool engage, bool onlyIfDifferent)
        {
            var fSentChange = ConfigManager.ScheduleConfig.Lockdown != engage;
            ConfigManager.ScheduleConfig.Lockdown = engage;

            if (engage)
            {
                VoidDelegate clearDoorsAutoUnlockOverride = () =>
                {
                    foreach (var guid in ProxyUnit.Doors)
                    {
                        var door = Proxy.EntityManager.GetEntity<IBODoor>(guid);
                        if (door != null)
                        {
                            door.AutoUnlockOverride = null;
                        }
                    }

                    Proxy.EntityManager.SafeUpdateDS();
                };
                Proxy.EntityManager.QueueAndWaitUpdateWorkItem(clearDoorsAutoUnlockOverride);
            }

            if (!onlyIfDifferent | fSentChange)
            {
                RaiseOfflineSynchronizationRequest(OfflineSynchronizationOperationType.Lockdown);
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Same logic as EngageLockdownAsync returning a plain bool; the two must be kept in step.
        /// </summary>
        public bool EngageLockdown(bool engage, bool onlyIfDifferent)
        {
            var fSentChange = ConfigManager.ScheduleConfig.Lockdown != engage;
            ConfigManager.ScheduleConfig.Lockdown = engage;

            if (engage)
            {
                VoidDelegate clearDoorsAutoUnlockOverride = () =>
                {
                    foreach (var guid in ProxyUnit.Doors)
                    {
                        var door = Proxy.EntityManager.GetEntity<IBODoor>(guid);
                        if (door != null)
                        {
                            door.AutoUnlockOverride = null;
                        }
                    }

                    Proxy.EntityManager.SafeUpdateDS();
                };
                Proxy.EntityManager.QueueAndWaitUpdateWorkItem(clearDoorsAutoUnlockOverride);
            }

            if (!onlyIfDifferent | fSentChange)
            {
                RaiseOfflineSynchronizationRequest(OfflineSynchronizationOperationType.Lockdown);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Find an input extension in m_arrInputs corresponding to the input serial number of the discovered unit
        /// </summary>
        /// <param name="oInputDesc">Discovered input information</param>
        /// <returns>An input extension handling this input</returns>
        public override IInputExtension GetInputExtension(IInput oInputDesc)
        {
            // Matches only when the input's device serial equals this unit's serial, then compares
            // unique ids over a snapshot of the input list; returns null when nothing matches.
            InputDescriptor descriptor = oInputDesc as InputDescriptor;
            if (descriptor.DeviceSerial.Equals(CurrentDescriptor.SerialNumber))
            {
                foreach (VertXInputExtension oInputExt in InputExtensions.ToArray())
                {
                    if ((oInputExt.Descriptor as InputDescriptor).UniqueID.Equals(descriptor.UniqueID))
                    {
                        return oInputExt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find an output extension in m_arrOutputs corresponding to the output serial number of the discovered unit
        /// </summary>
        /// <param name="oOutputDesc">Discovered output information</param>
        /// <returns>An output extension handling this output</returns>
        public override IOutputExtension GetOutputExtension(IOutput oOutputDesc)
        {
            // Same serial and unique id match as GetInputExtension, over the output extensions.
            OutputDescriptor descriptor = oOutputDesc as OutputDescriptor;
            if (descriptor.DeviceSerial.Equals(CurrentDescriptor.SerialNumber))
            {
                foreach (OutputExtension oOutputExt in OutputExtensions.ToArray())
                {
                    if ((oOutputExt.Descriptor as OutputDescriptor).UniqueID.Equals(descriptor.UniqueID))
                    {
                        return oOutputExt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find a reader extension in m_arrReaders corresponding to the reader serial number of the discovered unit
        /// </summary>
        /// <param name="oReaderDesc">Discovered reader information</param>
        /// <returns>A reader extension handling this reader</returns>
        public override IReaderExtension GetReaderExtension(IReader oReaderDesc)
        {
            // Same serial and unique id match as GetInputExtension, over the reader extensions.
            ReaderDescriptor descriptor = oReaderDesc as ReaderDescriptor;
            if (descriptor.DeviceSerial.Equals(CurrentDescriptor.SerialNumber))
            {
                foreach (ReaderExtension oReaderExt in ReaderExtensions.ToArray())
                {
                    if ((oReaderExt.Descriptor as ReaderDescriptor).UniqueID.Equals(descriptor.UniqueID))
                    {
                        return oReaderExt;
                    }
                }
            }
            return null;
        }

        public override void ResetUnit()
        {
            // The unit is marked disconnected right after the reboot command instead of waiting
            // for the client to notice the drop.
            CommunicationClient.RebootUnit();
            RaiseDisconnected("ResetUnit");
        }

        public override void SaveDeviceState(DateTime timestamp, ICredential credential)
        {
            // Runs on the thread pool and only for undecoded Wiegand credentials. Files go under
            // the base directory in a Diagnostic folder named from the timestamp (four-digit year,
            // then two-digit month, day, hour, minute, second) and the unit's MAC; every failure
            // is swallowed.
            m_threadPoolEnqueue(() =>
            {
                try
                {
                    if (credential is TUndecodedWiegand)
                    {
                        string szDirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                            $"Diagnostic\\{timestamp.Year:d4}{timestamp.Month:d2}{timestamp.Day:d2}-{timestamp.Hour:d2}{timestamp.Minute:d2}{timestamp.Second:d2}_{VertXFileLocation.ConvertMacAddressToValidPathFormat(VertXWrapper.ShortMacAddress)}");
                        if (!System.IO.Directory.Exists(szDirPath))
                        {
                            try
                            {
                                System.IO.Directory.CreateDirectory(szDirPath);
                            }
                            catch (Exception)
                            {
                                // If the creation of the directory fails, silently return.
                                return;
                            }
                        }
                        try
                        {
                            TUndecodedWiegand tUndecWieg = credential as TUndecodedWiegand;
                            // The raw credential bits are converted to the controller's byte order
                            // before the configuration manager dumps the diagnostic files.
                            ConfigManager.DumpDiagnosticFiles(szDirPath, CredentialConversion.SwitchBytesSynergisToVertX(tUndecWieg.RawData, (int)tUndecWieg.BitLength));
                        }
                        catch
                        {

                        }
                    }
                }
                catch
                {

                }
            });
        }

        /// <summary>
        /// Updates an input extension
        /// </summary>
        /// <param name="szUniqueID">The unique id</param>
        /// <param name="szXml">The input descriptor</param>
        public override void UpdateInputDescriptor(string szUniqueID, string szXml)
        {
            // The first input whose unique id matches takes the settings; when none matches only a
            // warning is logged.
            foreach (VertXInputExtension inputExt in this.InputExtensions.ToArray())
            {
                if ((inputExt.Descriptor as InputDescriptor).UniqueID == szUniqueID)
                {
                    Logger.TracePerformance("<{0}> Found input {1}. Applying settings.", ShortMac, szUniqueID);
                    inputExt.ApplySettings(szXml);
                    return;
                }
            }
            Logger.TraceInformation("Warning: Could not find input {0}", szUniqueID);
        }

        /// <summary>
        /// Updates an output extension
        /// </summary>
        /// <param name="szUniqueID">The unique id</param>
        /// <param name="szXml">The output descriptor</param>
        public override void UpdateOutputDescriptor(string szUniqueID, string szXml)
        {

            // Outputs are matched by unique id and given the XML with a null first argument;
            // nothing is logged when no output matches.
            foreach (OutputExtension outputExt in this.OutputExtensions)
            {
                if ((outputExt.Descriptor as OutputDescriptor).UniqueID == szUniqueID)
                {
                    outputExt.ApplySettings(null, szXml);
                    return;
                }
            }
        }

        internal void ClearEEPROMCache()
        {
            // The EEPROM manager exists only after a successful initialization workflow, so these
            // calls do nothing before then.
            if (m_oEEPROM != null)
            {
                m_oEEPROM.ClearAll();
            }
        }

        /// <summary>
        /// Clears the cached EEPROM settings for each of the passed in rs485 interfaces
        /// </summary>
        /// <param name="eepromInterfaces">List of EEPROM interfaces to clear out</param>
        public override void ClearCachedEEPROMSettings(List<Descriptor.EEPROMInterface> eepromInterfaces)
        {
            if (m_oEEPROM != null)
            {
                m_oEEPROM.ClearCachedEEPROMSettings(eepromInterfaces);
            }
        }

        /// <summary>
        /// Clear the EEPROM value of a specific EEPROM
        /// </summary>
        /// <param name="type"></param>
        /// <param name="interfaceID"></param>
        /// <param name="address"></param>
        public override void ClearCachedEEPROMSetting(BoardType type, int interfaceID, ushort address)
        {
            if (m_oEEPROM != null)
                m_oEEPROM.ClearCachedEEPROMSetting(type, interfaceID, address);
        }

        public override uint GetEEPROMWriteCount(int interfaceID, ushort eepromAddress)
        {
            // Zero is returned when no EEPROM manager exists yet.
            if (m_oEEPROM == null)
            {
                return 0;
            }
            return m_oEEPROM.GetEEPROMWriteCount(interfaceID, eepromAddress);
        }

        public void TriggerAddUnconfigured()
        {
            // Asks the unit's web setup to add unconfigured interfaces; failure is only traced.
            OnTrace("Sending web request to trigger interface discovery.");
            try
            {
                global::VertxSetupAccessor.addUnconfigured(CurrentDescriptor.StaticIP.ToString(), CurrentDescriptor.WebAdminPassword,
                ValidationCallback);
                OnTrace("Trigger discovery finished.");
            }
            catch (Exception ex)
            {
                OnTrace($"Trigger discovery failed. Connected interface boards might not be reflected accurately. {ex}");
            }
        }

        public override bool GetScheduleConfigLockdown()
        {
            return ConfigManager.ScheduleConfig.Lockdown;
        }

        private void DoQueryADValueAction(Guid guidUnit, QueryADValueAction oADValueAction)
        {
            // Nothing happens while disconnected.
            if (!m_fIsConnected)
            {
                return;
            }
            bool fPropertyUpdated = false; // only update and raise descriptor's property changed once after the update of all readers.
            // Update the Card reader current A2D values.
            foreach (QueryADValueAction.InterfaceAndAddress item in oADValueAction.Query)
            {
                try
                {
                    ReadA2DResponse oReadA2DResponse = null;
                    oReadA2DResponse = m_oVertXManager?.QueryA2D(item.InterfaceID, item.Address);
                    // A null or invalid response returns from the whole method, so later items are
                    // not queried and no descriptor update is raised; exceptions, in contrast,
                    // skip only that item.
                    if (oReadA2DResponse == null)
                    {
                        return;
                    }
                    if (!oReadA2DResponse.IsValid)
                    {
                        return;
                    }

                    // The A2D value is stored per interface type, interface and address.
                    CurrentDescriptor.SetA2DValue(item.InterfaceType, item.InterfaceID, item.Address, (ushort)oReadA2DResponse.CurrentADValue);
                    fPropertyUpdated = true;
                }
                catch (Exception)
                {
                }
            }

            if (fPropertyUpdated && Logger.IsDebugEnabled)
                Logger.TraceDebug($"DoQueryADValueAction: Performed update for unit {guidUnit}");

            if (fPropertyUpdated)
                RaiseExtensionDescriptorUpdated();
        }

        /// <summary>
        /// Reads each requested value from the EEPROM cache when connected; byte and word settings
        /// are written to the descriptor as 16-bit values, other setting types are ignored, and
        /// per-item exceptions are swallowed. The update event is raised once, only when something
        /// changed.
        /// </summary>
        private void DoQueryEEPROMAction(Guid guidUnit, QueryEEPROMAction oEEPROMAction)
        {
            // only update and raise descriptor's property changed once after the update of all values.
            bool updated = false;

            if (m_fIsConnected)
            {
                // Update the values.
                foreach (var item in oEEPROMAction.Query)
                {
                    try
                    {
                        var value = m_oEEPROM.Get(MemoryType.Eeprom, item.InterfaceID, CurrentDescriptor.IsEdgeEvo, item.Address);
                        var byteSetting = value as ByteSetting;
                        if (byteSetting != null)
                        {
                            CurrentDescriptor.SetEEPROMSetting(item.InterfaceType, item.InterfaceID, item.Address, (ushort)byteSetting.Value);
                            updated = true;
                        }
                        else
                        {
                            var wordSetting = value as WordSetting;
                            if (wordSetting != null)
                            {
                                CurrentDescriptor.SetEEPROMSetting(item.InterfaceType, item.InterfaceID, item.Address, (ushort)wordSetting.Value);
                                updated = true;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            if (updated)
            {
                RaiseExtensionDescriptorUpdated();
            }
        }

        private string GetVertXHostAddress(IPAddress oLocalBindAddress)
        {
            string hostAddress = oLocalBindAddress.ToString();
            IPEndPoint localEndPoint = CommunicationClient.LocalEndPoint;
            if (localEndPoint != null && localEndPoint.Address != null)
            {
                hostAddress = localEndPoint.Address.ToString();
            }
            return hostAddress;
        }

        /// <summary>
        /// Brings the zonelinking mappings from the GateconModel into the Extension.
        /// </summary>
        private void LoadZoneIOLinkingMap()
        {
            // Both tables are rebuilt from the unit's mappings, keyed by message id; a duplicate
            // message id makes Add throw, and the catch skips that mapping.
            m_htOriginalZoneIOLinkingMappings.Clear();
            m_htZoneIOLinkingMappings.Clear();

            // Retrieve the mappings from the unit's BO.
            IBOAccessControlUnit unit = ProxyUnit;
            if (unit != null) // If null - not enrolled to GateconTree
            {
                // Populate all of the inputs.
                ReadOnlyCollection<IZoneLinkingMapping> mappings = unit.ZoneLinkingMappings;
                Hashtable htGuidsByMessageIds = new Hashtable();

                if (mappings != null)
                {
                    foreach (XmlUnit.ZoneLinkingMapping current in mappings)
                    {
                        try
                        {
                            m_htOriginalZoneIOLinkingMappings.Add(current.MessageId, current);
                            m_htZoneIOLinkingMappings.Add(current.MessageId, current);

                            if (!htGuidsByMessageIds.ContainsKey(current.ZoneGuid))
                            {
                                htGuidsByMessageIds.Add(current.ZoneGuid, new List<string>());
                            }

                            (htGuidsByMessageIds[current.ZoneGuid] as List<string>).Add(current.MessageId);
                        }
                        catch
                        {
                            // Errors occur and the default map file exists.
                        }
                    }

                    if (htGuidsByMessageIds.Keys != null)
                    {
                        // Only zones with exactly five message ids get state ids. Existing zone
                        // state entries are reused, others are created.
                        foreach (Guid zoneGuid in htGuidsByMessageIds.Keys)
                        {
                            List<string> eventsIds = htGuidsByMessageIds[zoneGuid] as List<string>;

                            // Check if the zones contained all 5 needed IDs
                            if (eventsIds.Count == 5)
                            {
                                ZoneStateInfo oZoneStateInfo;

                                // Check if there's any other events captured for the zone state
                                if (ZoneStates.ContainsKey(zoneGuid))
                                {
                                    oZoneStateInfo = ZoneStates[zoneGuid] as ZoneStateInfo;
                                }
                                else
                                {
                                    oZoneStateInfo = new ZoneStateInfo();
                                    ZoneStates.Add(zoneGuid, oZoneStateInfo);
                                }

                                // Sort the values by size to ensure consistency
                                List<int> values = new List<int>(new int[] {Convert.ToInt32(eventsIds[0]),Convert.ToInt32(eventsIds[1]),
                                                                     Convert.ToInt32(eventsIds[2]),Convert.ToInt32(eventsIds[3]),
                                                                     Convert.ToInt32(eventsIds[4])});
                                // Numeric sort fixes the role order: ids "12", "7", "30", "9",
                                // "15" become 7, 9, 12, 15, 30, so Normal is 7, Active 9, Trouble
                                // 12, Armed 15 and Disarmed 30.
                                values.Sort();

                                // Set the ids in specific order
                                oZoneStateInfo.NormalEventId = values[0].ToString();
                                oZoneStateInfo.ActiveEventId = values[1].ToString();
                                oZoneStateInfo.TroubleEventId = values[2].ToString();
                                oZoneStateInfo.ArmedEventId = values[3].ToString();
                                oZoneStateInfo.DisarmedEventId = values[4].ToString();
                            }
                        }
                    }
                }
            }
        }

        private void m_oVertXManager_OnTaskStarted(GatewayTask eTask)
        {
            // Only the remote syslog task restart kicks the tamper debounce, and only when one
            // exists.
            if (eTask == GatewayTask.RemoteSysLog && m_oTamperDebounceOnTaskRestart != null)
            {
                m_oTamperDebounceOnTaskRestart.Kick();
            }
        }

        public override async Task<OfflineLogsDownloadResult> ProcessOfflineLogs(CancellationToken cancel)
        {
            // Asks the unit to upload its buffered messages, waits until offline alarms stop
            // arriving, then converts the buffered messages into access logs, input states and
            // zone events. The result is false on any exception. The finally block always releases
            // the offline-log event unless disposed, so offline synchronization waiting on it can
            // start.
            m_startedToProcessOfflineLogs = true;
            Logger.TraceDebug("ProcessOfflineLogs START");
            bool fResult = false;
            List<OfflineLogEntry> lstAccessLogs = new List<OfflineLogEntry>();
            List<InputStateLog> inputStateLogs = new List<InputStateLog>();

            try
            {
                if (m_oVertXManager != null && m_oVertXManager.IsConnected)
                {
                    if (UnitGuid.HasValue)
                    {
                        Guid guidAccessUnit = UnitGuid.Value;
                        VertXApi.UploadCurrentMessages(this);
                        if (!m_dateLastAlarmReceivedForOfflineEventsProcessing.HasValue)
                        {
                            // Seeding the timestamp lets the wait loop end even when the unit
                            // sends no alarms at all.
                            m_dateLastAlarmReceivedForOfflineEventsProcessing = DateTime.UtcNow;
                        }

                        fResult = true;
                        var totalTimeWaited = new TimeSpan();
                        var sleepTime = VertXConfiguration.Config.UploadCurrentMessagesOfflineLogSleep;
                        // The loop stops once no offline alarm arrived for twice the sleep time:
                        // with a 500 ms sleep it waits in 500 ms steps until the last alarm is
                        // more than 1000 ms old.
                        int nWaitForAlarms = (int) sleepTime.TotalMilliseconds * 2;
                        while (totalTimeWaited.TotalMilliseconds < nWaitForAlarms)
                        {
                            await Task.Delay(VertXConfiguration.Config.UploadCurrentMessagesOfflineLogSleep); // wait for the controller to send all events.
                            totalTimeWaited = m_dateLastAlarmReceivedForOfflineEventsProcessing.HasValue ? DateTime.UtcNow - m_dateLastAlarmReceivedForOfflineEventsProcessing.Value : new TimeSpan(0);
                        }
                        Logger.TraceDebug("Finished waiting for OffLine events.");

                        List<EventLogMessage> alarms = GetOfflineLogs();

                        Logger.TraceDebug($"OffLine events to process {alarms.Count}.");

                        if (alarms.Count > 0)
                        {
                            // The database config is fetched if not yet ready; if it still is not
                            // ready no messages are converted, yet the result stays successful.
                            if (!ConfigManager.DatabaseConfig.DatabaseReady)
                            {
                                await ConfigManager.DatabaseConfig.RetrieveConfigAsync(cancel);
                            }

                            if (ConfigManager.DatabaseConfig.DatabaseReady)
                            {
                                foreach (EventLogMessage alarm in alarms)
                                {
                                    if (alarm.IsValid)
                                    {
                                        // Reader messages take the current reader list before
                                        // conversion so their readers resolve.
                                        if (alarm is ReaderEventLogMessage)
                                        {
                                            ((ReaderEventLogMessage)alarm).SetReaders(CurrentDescriptor.Readers);
                                        }

                                        if (alarm.QualifiesAsOfflineLog)
                                        {
                                            var accessLogConvertible = alarm as IAccessLogConvertible;
                                            if (accessLogConvertible != null)
                                            {
                                                var accessLog = accessLogConvertible.ConvertToAccessLog(this);
                                                if (accessLog != null)
                                                {
                                                    lstAccessLogs.Add(accessLog);
                                                }
                                            }
                                        }

                                        if (alarm is IInputStateConvertible)
                                        {
                                            (alarm as IInputStateConvertible).UpdateInputState(this, alarm.MessageTime,
                                                inputStateLogs);
                                        }

                                        if (alarm is IIOEventNumber)
                                        {
                                            // The Hashtable indexer returns null for an unknown
                                            // event number, so such events are skipped.
                                            var mapping = m_htOriginalZoneIOLinkingMappings[(alarm as IIOEventNumber).IOEventNumber.ToString()] as XmlUnit.ZoneLinkingMapping;

                                            if (mapping != null)
                                            {
                                                if (!UnitGuid.Equals(Guid.Empty))
                                                {
                                                    bool fRegisterZoneState = false;

                                                    // Check if there is already a state defined... if null, okay to register
                                                    var zoneState =
                                                        m_htZoneStates[mapping.ZoneGuid] as ZoneStateInfo;
                                                    if (zoneState != null)
                                                    {
                                                        try
                                                        {
                                                            // The zone state advances only when the event is not
                                                            // blocked by the mapping's active-transition rule;
                                                            // InvalidOperationException drops the event.
                                                            if (!IsEventBlockedBecauseOnlyResponsiveToActiveTransition(mapping, alarm))
                                                            {
                                                                UpdateZoneState(mapping, zoneState, false, out fRegisterZoneState);
                                                            }
                                                        }
                                                        catch (InvalidOperationException)
                                                        {
                                                            // State is incompatible, this will yield to ignoring
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No zone state defined for this zone, signal it's okay
                                                        fRegisterZoneState = true;
                                                    }

                                                    // An event id of 0 is never logged; both operands
                                                    // are always evaluated.
                                                    if (mapping.EventId != 0 & fRegisterZoneState)
                                                    {
                                                        lstAccessLogs.Add(new OfflineLogEntry.ZoneEvent(alarm.MessageTime,
                                                            mapping.ZoneGuid, guidAccessUnit, mapping.EventId));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (!IsDisposed)
                {
                    Logger.TraceDebug($"An exception occurred while processing offline logs: {e}");
                }
                fResult = false;
            }
            finally
            {
                if (!IsDisposed)
                {
                    m_dateOfflineToOnlineTransition = DateTime.UtcNow;
                    Logger.TraceDebug("ProcessOfflineLogs END");
                    // WRITE THIS BEFORE THE ACTION CHANGES THE DEVICE STATE TO ONLINE.  
                    // The action locks the MAR from its own internals so there is a race condition between this locking the MAR and the MAR's locked actions
                    // It's a short window and usually fails when you are queuing up a lot of stuff in a stress test.
                    m_eventOfflineLogProcessed.Set();
                }
            }

            return new OfflineLogsDownloadResult
            {
                Success = fResult,
                InputLogEntries = inputStateLogs,
                LogEntries = lstAccessLogs.ToArray()
            };
        }

        /// <summary>
        /// Blocks the caller until the card file dump completes.
        /// </summary>
        public string RequestDumpCardFile() => ((Database)ConfigManager.DatabaseConfig).RequestDumpCardFile().Result;

        protected override bool ValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Simulated units are always accepted, and any sender other than HttpWebRequest is
            // rejected. With no stored key the presented certificate's public key is recorded and
            // accepted; afterwards only that key passes. Clearing CertificateID, as firmware
            // install and network resets do, makes the next certificate the new reference.
            if (IsSimulatedUnit)
            {
                return true;
            }
            if (!(sender is HttpWebRequest))
            {
                return false;
            }
            if (string.IsNullOrEmpty(CurrentDescriptor.CertificateID))
            {
                CurrentDescriptor.CertificateID = certificate.GetPublicKeyString();
                return true;
            }
            bool isValid = CurrentDescriptor.CertificateID == certificate.GetPublicKeyString();
            if (!isValid)
            {
                Logger.TraceError("CertificateID mismatch");
            }
            return isValid;
        }

        public override async Task<ExtensionConnectionResult> ConnectAsync(Guid roleAccessManager, IPAddress oLocalBindAddress, ICreationProgressReport creationProgress, CancellationToken cancellationToken, ExtensionConnectionParameters parameters, bool userInitiated)
        {
            // Set before anything else so a disconnect during this method is reported as a
            // creation failure by RaiseDisconnected.
            State = ExtensionState.Connecting;
            await base.ConnectAsync(roleAccessManager, oLocalBindAddress, creationProgress, cancellationToken, parameters, userInitiated);

            Logger.TraceInformation("IC: start initiate connection");
            var oConnectionInfo = parameters.Info as DeviceExtensionConnectionInfo;
            Guard.NotNull(oConnectionInfo, "oConnectionInfo");

            Logger.TraceDebug($"VertX Extension creation begins with role {roleAccessManager}, on local IP {(oLocalBindAddress != null ? oLocalBindAddress.ToString() : "<undefined>")} and connection info {oConnectionInfo}");

            m_nInitializingStepCount = 0;

            var dsProxy = Proxy;

            // Missing proxy, bind address or connection info, or info of the wrong type, fail with
            // Invalid_Connection_Info before any network traffic.
            if ((dsProxy == null) || (oLocalBindAddress == null) || (oConnectionInfo == null))
            {
                OnCreationFailure(VertXManualEnrollmentErrors.Invalid_Connection_Info);
                throw new ArgumentNullException();
            }

            if (!(oConnectionInfo is VertXExtensionConnectionInfo))
            {
                OnCreationFailure(VertXManualEnrollmentErrors.Invalid_Connection_Info);
                throw new ArgumentException();
            }

            // Fails early with Configfile_Send_Error when local files cannot be written.
            if (!ConfigManager.TestWriteAccess())
            {
                OnTrace("Cannot connect, no file write access");
                OnCreationFailure(VertXManualEnrollmentErrors.Configfile_Send_Error);
                throw new Exception("Cannot connect, no file write access");
            }

            m_objDSProxy = Proxy;
            m_ipLocalAddress = oLocalBindAddress;
            m_oConnectionInfo = oConnectionInfo;

            // An empty stored password falls back to the one in the connection info.
            if (string.IsNullOrEmpty(CurrentDescriptor.WebAdminPassword))
            {
                CurrentDescriptor.WebAdminPassword = (m_oConnectionInfo as VertXExtensionConnectionInfo).Password;
            }

            var ipEndPoint = oConnectionInfo.EndPoint;
            // The endpoint is forced to control port 4050 whatever port the caller supplied.
            ipEndPoint.Port = 4050;
            m_oConnectionInfo.EndPoint = ipEndPoint;
            try
            {
                if (ipEndPoint != null)
                {
                    var vertXConnectionInfo = VertXConnectionInfo;
                    // The descriptor takes secure mode, seed, translated host and address from the
                    // connection info; the discovery and control ports are fixed.
                    CurrentDescriptor.SecureMode = vertXConnectionInfo.SecureMode;
                    CurrentDescriptor.SharedSeed = vertXConnectionInfo.SharedSeed;
                    CurrentDescriptor.DiscoveryPort = 4070; // default discovery port
                    CurrentDescriptor.ControlPort = 4050; // default control port
                    CurrentDescriptor.TranslatedHostAddress = vertXConnectionInfo.TranslatedHostIP;
                    CurrentDescriptor.StaticIPAddress = ipEndPoint.Address;

                    Logger.TraceInformation($"Updating HID Unit to secure mode configuration");
                    // The unit's web setup gets the seed and server address before the encrypted
                    // client is opened.
                    UpdateUnitWebConfig(vertXConnectionInfo, oLocalBindAddress, CurrentDescriptor.StaticIPAddress.ToString(), CurrentDescriptor.Username, CurrentDescriptor.WebAdminPassword);

                    Logger.TraceInformation("IC: On connecting");
                    OnContacting();

                    var unitIpAddress = ipEndPoint.Address?.ToString() ?? string.Empty;
                    Logger.TraceDebug($"Opening connection with IP {unitIpAddress}");
                    Logger.TraceInformation("IC: Get communication client...");
                    try
                    {
                        // The seed is set on the shared crypto object before the client that uses
                        // it is created.
                        crypto.Seed = vertXConnectionInfo.SharedSeed;
                        m_communicationClient = GetCommunicationClient(ipEndPoint.Address, CurrentDescriptor.Username, CurrentDescriptor.WebAdminPassword);
                        await m_communicationClient.ConnectVertXAsync(cancellationToken); // must be done to be able to extract the MAC address

                        await m_communicationClient.StartWatchDogAsync(cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceInformation("IC: Communication client Failure");
                        // Errors are classified and reported, then rethrown as a plain exception;
                        // the outer catch adds EnrollStatus_General and its own OnError.
                        HandleEnrollmentErrors(ex, CurrentDescriptor.MacAddressShort, unitIpAddress);
                        throw new Exception($"Communication client Failure - {ex.Message}");
                    }
                    Logger.TraceInformation("IC: Communication client Success");

                    // Do some pre-flight checks.
                    Logger.TraceInformation("IC: STE_VERTX_ENROLLMENT_PRE_CONNECTION_TEST");
                    OnInitializing(true, 2378);

                    // Some pre-flight tests.
                    Logger.TraceInformation("IC: Is mac address valid");
                    // The descriptor's MAC is compared with the unit's only when the descriptor
                    // already holds a valid one; simulated units skip the check.
                    if (CurrentDescriptor.IsMacAddressValid)
                    {
                        Logger.TraceInformation("IC: descriptior::{0} -- client::{1}", CurrentDescriptor.PhysicalAddress, m_communicationClient.MacAddress.ToColonSeparatedString());
                        if (CurrentDescriptor.PhysicalAddress != m_communicationClient.MacAddress.ToColonSeparatedString() && !IsSimulatedUnit)
                        {
                            OnCreationFailure(VertXManualEnrollmentErrors.EnrollStatus_General);
                            OnError("MAC address mismatch");
                            throw new Exception("MAC address mismatch");
                        }
                    }

                    // We need it now, the configMgr needs it.
                    if (IsSimulatedUnit)
                    {
                        var bytes = CurrentDescriptor.StaticIPAddress.GetAddressBytes();
                        CurrentDescriptor.PhysicalAddress = $"08:00:06:00:{bytes[2]:X2}:{bytes[3]:X2}";
                    }
                    else
                    {
                        CurrentDescriptor.PhysicalAddress = m_communicationClient.MacAddress.ToColonSeparatedString();
                    }
                    ConfigManager.MacAddress = CurrentDescriptor.PhysicalAddress;
                    Logger.TraceInformation("IC: mac address is {0}", ConfigManager.MacAddress);

                    // Fetch Logs
                    Logger.TraceInformation("IC: fetching var logs");
                    if (VertXConfiguration.Config.FetchVarLogMessagesOnConnect)
                    {
                        Logger.TraceDebug("Fetching logs");
                        var logFiles = await ExtensionManager.Instance.GetVertXConfigAndLogFiles(
                            CurrentDescriptor.PhysicalAddress,
                            ipEndPoint.Address,
                            CurrentDescriptor.Username,
                            CurrentDescriptor.WebAdminPassword,
                            m_communicationClient, 
                            cancellationToken);
                        var logLocation = logFiles.Item1;
                        var errors = logFiles.Item2;
                        Logger.TraceDebug($"Fetched logs location: '{logLocation}'.{(errors.Length > 0 ? $" Reporting the following errors: {errors}" : string.Empty)}");
                    }

                    // Configuration retrieval

                    Logger.TraceInformation("IC: retrieve config...");
                    // A failed retrieval and an invalid result are treated alike: enrollment stops
                    // with Failure_Internal_Id.
                    if (!await ConfigManager.InternalIdConfig.RetrieveConfigAsync(cancellationToken) ||
                        !ConfigManager.InternalIdConfig.IsValid)
                    {
                        OnCreationFailure(VertXManualEnrollmentErrors.Failure_Internal_Id);
                        OnError("Could not retrieve the firmware version of the controller");
                        throw new Exception("Could not retrieve the firmware version of the controller");
                    }

                    // Now that we have a fresh configuration, we can check what we need to update.

                    m_PostFwUpgradeOperationRequirements = PostFirmwareUpgradeOperationsRequired();

                    // Do it before we utilize the FW version
                    var connectedFirmwareVersion = CurrentDescriptor.FirmwareVersion;
                    // BEWARE! DO NOT CHANGE THIS LINE. USE OTHER VARIABLE
                    m_shouldTriggerDiscovery = string.IsNullOrEmpty(connectedFirmwareVersion) || 
                                               CurrentDescriptor.InterfaceDiscoveryRequired || 
                                               m_PostFwUpgradeOperationRequirements.InterfaceDiscovery;

                    CurrentDescriptor.FirmwareVersion = ConfigManager.FirmwareVersion;
                    VertXTaskManager.FirmwareVersion = ConfigManager.GetFirmwareVersion();

                    // If there was a previous firmware version known, we want to check if it changed since
                    // we last connected
                    var fwVersionChanged = !string.IsNullOrEmpty(connectedFirmwareVersion) &&
                                           connectedFirmwareVersion != CurrentDescriptor.FirmwareVersion;
                    var firmwareChanged = fwVersionChanged;

                    Logger.TraceInformation("IC: check firmware");
                    if (firmwareChanged)
                    {
                        Logger.TraceDebug($"Detected a firmware change from {connectedFirmwareVersion} to {CurrentDescriptor.FirmwareVersion} since last connection");
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(connectedFirmwareVersion))
                        {
                            Logger.TraceDebug($"Firmware {connectedFirmwareVersion} is the same as seen on last connection");
                        }
                    }

                    Logger.TraceInformation("IC: get entity borole");
                    var roleGuid = DeviceExtensionBase.AccessManagerRole ?? Guid.Empty;
                    var boRole = dsProxy.EntityManager.GetEntity<IBORole>(roleGuid);
                    var currentServer = boRole.CurrentServer;
                    Logger.TraceInformation("IC: retrieving config");
                    var ownerConfigRetrieved = await ConfigManager.OwnerAccessManager.RetrieveConfigAsync(cancellationToken);
                    // If the owner config is missing, or names another role or server, it is
                    // rewritten for this role and server and saved, and the unit's file cache is
                    // cleared.
                    bool differentServer = DeviceExtensionBase.AccessManagerRole != ConfigManager.OwnerAccessManager.AccessManagerGuid ||
                                           ConfigManager.OwnerAccessManager.ServerGuid != currentServer;

                    if (!ownerConfigRetrieved || differentServer)
                    {
                        OnTrace("Clearing file cache");
                        ConfigManager.OwnerAccessManager.AccessManagerGuid = DeviceExtensionBase.AccessManagerRole ?? Guid.Empty;
                        ConfigManager.OwnerAccessManager.ServerGuid = currentServer;
                        ConfigManager.OwnerAccessManager.AccessManagerName = boRole.Name;
                        var tasksToRestart = new PersistentHashSet<GatewayTask>(ConfigManager.PersistedTasksToRestartFilename);
                        await ConfigManager.OwnerAccessManager.SaveConfigAsync(cancellationToken);
                        ConfigManager.ClearCache(CommunicationClient.MacAddress.ToColonSeparatedString());
                    }

                    // CfgFileExists means that it exists on disk and that the database is ready. If this test fails, 
                    // it means that CfgFile could not be retrieved through an Ftp session successfully.
                    Logger.TraceInformation("IC: Download CommHosts and CommCfg from the controller through an ftp session");
                    // CfgFile, CommHosts and CommCfg are mandatory and each has its own error
                    // code; a missing KeyPad file is replaced by a default one, and a missing
                    // network config falls back to defaults.
                    if (!await ConfigManager.CfgFileConfig.RetrieveConfigAsync(cancellationToken))
                    {
                        OnCreationFailure(VertXManualEnrollmentErrors.Configfile_Send_Error);
                        OnError("Could not retrieve CfgFile file through Ftp session");
                        throw new Exception("Could not retrieve CfgFile file through Ftp session");
                    }

                    // KeyPadFile must exists.. If not create it

                    Logger.TraceInformation("IC: getting keypad file config");
                    if (!await ConfigManager.KeyPadFileConfig.RetrieveConfigAsync(cancellationToken))
                    {
                        // It would be weird that it's able to retrieve the CfgFile from the unit, but not the KeyPadFile.
                        // Since this is not so critical, and the rest of the file retrieval is successful, we can try creating
                        // the file and pushing it to the controller.
                        Logger.TraceDebug($"File {ConfigManager.KeyPadFileConfig.Filename} not found in unit. Saving default file");
                        var tasksToRestart = new PersistentHashSet<GatewayTask>(ConfigManager.PersistedTasksToRestartFilename);
                        await ConfigManager.KeyPadFileConfig.SaveConfigAsync(tasksToRestart, cancellationToken);
                    }

                    Logger.TraceInformation("IC: fetching CommHostsConfig");
                    if (!await ConfigManager.CommHostsConfig.RetrieveConfigAsync(cancellationToken))
                    {
                        OnCreationFailure(VertXManualEnrollmentErrors.CommHostFileNotRetrieved);
                        OnError("Could not retrieve CommHosts file through Ftp session");
                        throw new Exception("Could not retrieve CommHosts file through Ftp session");
                    }

                    Logger.TraceInformation("IC: fetching CommCfgConfig");
                    if (!await ConfigManager.CommCfgConfig.RetrieveConfigAsync(cancellationToken))
                    {
                        OnCreationFailure(VertXManualEnrollmentErrors.CommCfgFileNotRetrieved);
                        OnError("Could not retrieve CommCfg file through Ftp session");
                        throw new Exception("Could not retrieve CommCfg file through Ftp session");
                    }

                    Logger.TraceInformation("IC: fetching NetConfig");
                    // Not a show stopper: if it is not found, defaults values are used and pushed to the unit.
                    await ConfigManager.NetConfig.RetrieveConfigAsync(cancellationToken);

                    // For a simulated address, the network config is forced static on the unit's
                    // own IP, and CommHosts is reduced to one host pointing at that IP with the
                    // shared seed.
                    if (VertXConfiguration.Config.EnableSimulator && ((DeviceExtensionConnectionInfo)VertXConnectionInfo).EndPoint.Address != null && ((DeviceExtensionConnectionInfo)VertXConnectionInfo).EndPoint.Address.ToString().StartsWith(VertXConfiguration.Config.SimulatedHidIpPrefix))
                    {
                        ConfigManager.NetConfig.StaticIP = ((DeviceExtensionConnectionInfo)VertXConnectionInfo).EndPoint.Address;
                        ConfigManager.NetConfig.IsDHCP = false; // Disable DHCP
                        vertXConnectionInfo.TranslatedHostIP = ((DeviceExtensionConnectionInfo)VertXConnectionInfo).EndPoint.Address.ToString();

                        ConfigManager.CommHostsConfig.Hosts.Clear();
                        ConfigManager.CommHostsConfig.Hosts.Add(new CommHosts.Host(1, 5, 6, "*", "*", vertXConnectionInfo.TranslatedHostIP, 1, "*", vertXConnectionInfo.SharedSeed));
                    }

                    // We read that a lot, just store it.. Host should be the same for all...
                    Logger.TraceInformation("IC: 1 Check for DHCP connection issues");
                    // A DHCP unit without name resolution must be reachable by discovery messages,
                    // or enrollment stops.
                    if (ConfigManager.NetConfig.IsDHCP && string.IsNullOrEmpty(CurrentDescriptor.DHCPNameResolution) && !IsUnitDiscoverable())
                    {
                        OnCreationFailure(VertXManualEnrollmentErrors.DhcpBroadcastMessageFailure);
                        OnError("Discovery messages do not get through with a DHCP unit");
                        throw new Exception("Discovery messages do not get through with a DHCP unit");
                    }

                    // The seed from the first CommHosts entry replaces the connection-info seed in
                    // both the descriptor and the crypto object; the list must hold at least one
                    // entry or indexing throws.
                    CurrentDescriptor.SharedSeed = crypto.Seed = ConfigManager.CommHostsConfig.Hosts[0].SharedSeed;

                    // This CommHost entry is set when synergis pushes it; in the InternalServer scenario, synergis doesn't set it.
                    CommHosts.Host host;
                    if (string.IsNullOrEmpty(vertXConnectionInfo.TranslatedHostIP) || vertXConnectionInfo.TranslatedHostIP.Equals("0.0.0.0"))
                    {
                        var hostAddress = GetVertXHostAddress(oLocalBindAddress);
                        host = new CommHosts.Host(1, 5, 6, "*", "*", hostAddress, 1, "*", vertXConnectionInfo.SharedSeed);
                    }
                    else
                    {
                        host = new CommHosts.Host(1, 5, 6, "*", "*", vertXConnectionInfo.TranslatedHostIP, 1, "*", vertXConnectionInfo.SharedSeed);
                    }

                    OnInitializing(true, 2379, host.HostName);

                    // Load per-zone events
                    LoadZoneIOLinkingMap();

                    // The task manager gets the wrapper before the wrapper is initialized with the
                    // MAC, endpoint and client.
                    VertXTaskManager.VertxManager = m_oVertXManager;
                    await m_oVertXManager?.Init(CurrentDescriptor.PhysicalAddress, ipEndPoint, OnInitializing,
                        CommunicationClient, cancellationToken);

                    // Based on the MAC address and current unit version, determines if we need to clear the cache
                    ClearEepromManagerCacheIfNeeded(firmwareChanged);

                    if (m_PostFwUpgradeOperationRequirements.InterfaceUpdate)
                    {
                        // We are forcing to write every known EEPROM setting to the unit if this unit requires an interface
                        // update. Since personalities can change after a FW upgrade, there may be new settings to push that
                        // we don't recognize by comparing our internal map. So we should force the push.
                        OnTrace("Pushing all EEPROM settings to unit.");
                        // Every known value is pushed when an interface update is required, not
                        // only values that differ.
                        PushAllEEPROMValues();
                    }

                    // Setting the post firmware operations to false makes other threads stop retrying to do certain
                    // operations like updating eeprom settings and interface discovery
                    TogglePostUpgradeOperations(false, false, false);

                    // Null on a first connection, since the manager is created in
                    // OnWorkflowCompleted; on a reconnection it is the previous instance.
                    if (m_oEEPROM != null)
                    {
                        EepromManager.InitializeDefaultValuesIfNeeded(m_oEEPROM, ConfigManager,
                            CurrentDescriptor);
                        m_oEEPROM.InitializeEepromCacheDescriptor(CurrentDescriptor);
                    }
                    // A unit without a Guid has an offline sync requested.
                    if (!UnitGuid.HasValue)
                    {
                        IsRequestedOfflineSync = true;
                    }
                }
                State = ExtensionState.Idle;
            }
            catch (Exception ex)
            {
                State = ExtensionState.Disconnected;
                OnCreationFailure(VertXManualEnrollmentErrors.EnrollStatus_General);
                OnError($"Could not connect to the unit, ({ex.ToString()})");
                throw;
            }

            // Force an update of the applied descriptor.
            AppliedDescriptor = (Descriptor)CurrentDescriptor.Clone();

            // Waits for m_connectionResult, completed by OnConnected or faulted by OnError; the
            // token only prevents the wait from starting, not the wait itself.
            return await Task.Run(() => m_connectionResult.Task, cancellationToken);
        }

        private class AlarmProcessorActor : ReceiveActor
        {
            /// <summary>
            /// Each alarm lowers the queue depth counter and is handled on the actor's thread, one
            /// message at a time.
            /// </summary>
            public AlarmProcessorActor(Extension extension)
            {
                Receive<Alarm>(message =>
                {
                    AlarmQueueDepthSecureMode?.Decrement();
                    extension.OnAlarmReceived(message);
                });
            }
        }
        
        private class OfflineSyncWorkflowSecure : OfflineSyncWorkflowBase
        {
            /// <summary>
            /// Wraps the offline synchronizer so cancellation is honored at each keep-alive.
            /// </summary>
            private VertXWorkflowOfflineSync Synchronizer { get; }
            private CancellationToken CancelToken { get; }

            public OfflineSyncWorkflowSecure(VertXWorkflowOfflineSync synchronizer,
                CancellationToken cancelToken, IOfflineSynchronizationInfo info, ExtensionBase parent) : 
                base(info, parent)
            {
                Synchronizer = synchronizer;
                CancelToken = cancelToken;
            }

            /// <summary>
            /// Runs the synchronizer with the parent's enter and leave callbacks and the current
            /// UTC time. Each keep-alive first checks the token, so cancellation surfaces as
            /// OperationCanceledException at the next keep-alive. The result carries the credential
            /// count, memory, save failure flag and errors as warnings.
            /// </summary>
            protected override VertXSuccessfulOfflineSynchronizationResult DoRun(Action<TimeSpan> keepAlive)
            {
                Synchronizer.Run(Parent.EnterSynchronization, Parent.LeaveSynchronization, DateTime.UtcNow,
                    ts =>
                    {
                        CancelToken.ThrowIfCancellationRequested();
                        keepAlive(ts);
                    });

                var result = new VertXSuccessfulOfflineSynchronizationResult
                {
                    CredentialCount = Synchronizer.CredentialCount,
                    AvailableMemory = Synchronizer.AvailableMemory,
                    SaveDatabaseRequestFailed = Synchronizer.SaveDatabaseRequestFailed
                };

                result.Warnings = Synchronizer.Errors.ToList();

                return result;
            }
        }

        protected override async Task<IOfflineSynchronizationWorkflow> TryGetSynchronizationWorkflow(
            IOfflineSynchronizationInfo oInfo, CancellationToken cancellationToken)
        {
            // Throws when disposed, then waits for offline log processing; sync starts whether
            // that wait completed or timed out, with the forced IOLinker restart flag passed
            // through.
            if (IsDisposed)
                throw new ObjectDisposedException("Extension");

            OnTrace("TryGetSynchronizationWorkflow");
            var extensionSerial = CurrentDescriptor?.SerialNumber ?? "Unknown";

            if (await WaitOnOfflineLogCompleted(cancellationToken))
            {
                OnTrace($"[{extensionSerial}] Offline log processing completed.");
            }
            else
            {
                OnTrace($"[{extensionSerial}] Offline log processing timed out.");
            }

            OnTrace($"[{extensionSerial}] Starting Offline Sync");
            var info = oInfo as OfflineSynchronizationInfo;
            var workflowSecure = new OfflineSyncWorkflowSecure(
                new VertXWorkflowOfflineSync(info, ConfigManager, Proxy, DataModel, this)
                { ForceIOLinkerRestart = m_forceIOLinkerRestart }, cancellationToken, info, this);
            return workflowSecure;
        }

        public override void SyncFailed()
        {
            base.SyncFailed();

            // The unit's file cache is cleared so the next attempt reloads files from the unit; a
            // null or disconnected manager also marks the unit disconnected.
            ConfigManager.ClearCache(CurrentDescriptor.PhysicalAddress);

            if (m_oVertXManager?.IsConnected != true)
            {
                RaiseDisconnected("client and/or manager are disconnected");
            }
        }

        public override void UpdateUnitStatistics(IOfflineSynchronizationInfo oInfo, DateTime syncStartUtc,
            VertXSuccessfulOfflineSynchronizationResult successResult, IBOAccessControlUnit boUnit)
        {
            // A null unit is ignored. Statistics entries share one timestamp; the credential count
            // is added only when a result exists and its database save did not fail. The maximum
            // comes from the credential limit for Evo units and is -1 otherwise. Updates are
            // queued, not awaited.
            if (boUnit == null) return;

            base.UpdateUnitStatistics(oInfo, syncStartUtc, successResult, boUnit);

            var mainMemoryEntry = new UnitStatisticsEntry(DateTime.UtcNow);
            var addOnMemoryEntry = new UnitStatisticsEntry(-1, mainMemoryEntry.Timestamp);
            var expansionCardEntry = new UnitStatisticsEntry(string.Empty, (int)ConfigManager.ExpansionType, mainMemoryEntry.Timestamp);
            var targetExpansionCardEntry = new UnitStatisticsEntry(string.Empty, ConfigManager.IsMakingUseOfExpansionCard ? 1 : 0, mainMemoryEntry.Timestamp);
            bool usePreIndexAndReloadDbCommands = VertXConfiguration.Config.UsePreIndexAndReloadDbCommands;
            var maxMemory = CurrentDescriptor.IsEvo ? new UnitStatisticsEntry(DatabaseConfigBase.CredentialsLimit(ConfigManager.ExpansionType, usePreIndexAndReloadDbCommands)) : new UnitStatisticsEntry(-1);
            VoidDelegate workItem;
            if (successResult != null && !successResult.SaveDatabaseRequestFailed)
            {
                var credentialCountEntry = new UnitStatisticsEntry(string.Empty, successResult.CredentialCount, mainMemoryEntry.Timestamp);
                workItem = () =>
                {
                    boUnit.UpdateStats(3, mainMemoryEntry);
                    boUnit.UpdateStats(4, addOnMemoryEntry);
                    boUnit.UpdateStats(5, expansionCardEntry);
                    boUnit.UpdateStats(6, targetExpansionCardEntry);
                    boUnit.UpdateStats(39, maxMemory);
                    boUnit.UpdateStats(2, credentialCountEntry);
                };

            }
            else
            {
                workItem = () =>
                {
                    boUnit.UpdateStats(3, mainMemoryEntry);
                    boUnit.UpdateStats(4, addOnMemoryEntry);
                    boUnit.UpdateStats(5, expansionCardEntry);
                    boUnit.UpdateStats(6, targetExpansionCardEntry);
                    boUnit.UpdateStats(39, maxMemory);
                };
            }
            Proxy.EntityManager.QueueUpdateWorkItem(workItem);
        }

        public override Task<bool> SetDiscoveryPortAsync(int nNewDiscoveryPort)
        {
            // not settable, but test on synergis should still pass
            var success = nNewDiscoveryPort == 4070;
            return Task.FromResult(success);
        }

        public void CloseConnection()
        {
            // The wrapper stops first, then the client is disposed, then the disconnect
            // notification runs, which tries to dispose the client again.
            m_oVertXManager?.Terminate();
            CommunicationClient.Dispose();
            RaiseDisconnected("CloseConnection invoked");
        }

        /// <summary>
        /// Gets the InputStates of all inputs present in the list in parameter
        /// </summary>
        /// <param name="inputUniqueIds">List of unique ids where we want to get the states</param>
        /// <returns>An hashtable with unique id as key (string) and input states (InputState) as value</returns>
        public override Dictionary<string, InputState> GetAllInputStates(ISet<string> inputUniqueIds)
        {
            // Queries input status per interface and adds every requested input on that interface:
            // interfaces 1 and 2 with inputs A on 1 and B on 2 give two queries and two entries.
            // An id with no matching input makes First throw; the catch logs it and returns the
            // entries gathered so far.
            Dictionary<string, InputState> inputStates = new Dictionary<string, InputState>();
            try
            {
                foreach (byte interfaceId in m_lstInterfaceID)
                {
                    InputStatusResponse iUStatus = null;
                    if (VertXWrapper != null)
                    {
                        iUStatus = VertXWrapper.QueryInputStatus(interfaceId);
                    }

                    if (iUStatus != null && iUStatus.IsValid)
                    {
                        foreach (string uniqueId in inputUniqueIds)
                        {
                            if (((InputDescriptor)InputExtensions.First(x => x.Descriptor.UniqueID == uniqueId).Descriptor).InterfaceID == interfaceId)
                            {
                                inputStates.Add(uniqueId, GetSpecificInputState(uniqueId, iUStatus));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceInformation($"Failed to GetAllInputStates {ex}");
            }
            return inputStates;
        }
    }
}
