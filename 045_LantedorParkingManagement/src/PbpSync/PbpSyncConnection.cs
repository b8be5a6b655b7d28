/*
 * Keeps a link to a Pay-By-Plate sync server by holding one current IPbpSyncProxy, seeded with
 * UnknownPbpSyncProxy, and swapping it for a factory-built one whenever the connection status
 * changes, then raising ConnectionStatusChanged. Permit-list changes from the parking management
 * proxy turn the link on or off according to SupportPayByPlateSync. A PbPSyncConfig change or a
 * proxy fault forces a reconnect, and a one-minute heartbeat reconnects when disconnected and
 * pings. OpenAsync and all of these handlers take m_updateConnectionLock, so only one status
 * change runs at a time. Permit validations are queued as unstarted tasks that a single background
 * consumer runs one after another, mapping failures to result codes instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Extensions;
using Lantedor.ParkingManagement.PbpSync.Proxy;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu;
using Lantedor.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace Lantedor.ParkingManagement.PbpSync
{
    public class PbpSyncConnection : IPbpSyncConnection
    {
        /// <summary>
        /// Only a warning threshold. ValidatePermitAsync logs when the queue count equals this
        /// value but still enqueues the request, so the queue can grow past it.
        /// </summary>
        private const int MaxValidatePermitTaskQueueSize = 100;

        /// <summary>
        /// Read for the PbPSyncConfig host and port each time a proxy is created, so a new proxy
        /// always uses the configuration current at that moment.
        /// </summary>
        private readonly IConfigurationManager m_configurationManager;
        /// <summary>
        /// Not started by the constructor; OpenAsync or OnPbpPermitsChanged starts it. Each tick
        /// stops it while working, so a slow reconnect or ping does not overlap the next tick.
        /// </summary>
        private readonly Timer m_heartBeatTimer;
        private readonly IInstanceLogger m_logger;
        private readonly IPbpSyncProxyFactory m_pbpSyncProxyFactory;
        /// <summary>
        /// Source of SupportPayByPlateSync, the PBP permit list sent when matching is activated,
        /// and the PbpPermitsChanged event.
        /// </summary>
        private readonly IParkingManagementProxy m_pmProxy;

        // Heartbeat time interval between testing the connection with the PBP sync server.
        private readonly TimeSpan m_heartBeatInterval = TimeSpan.FromMinutes(1);

        // Lock used to synchronize OnPbpPermitsChanged and ReConnectAsync.
        private readonly SemaphoreSlim m_updateConnectionLock = new SemaphoreSlim(1, 1);

        // Task that dequeue the permit validation requests from the queue one at a time.
        private readonly Task m_validatePermitQueueConsumerTask;

        // This is a queue of validate permit requests. If too many permit validation are requested
        // within the timeout value local PBP sync server is too busy, therefore we want to avoid to
        // send additional request right away to the server.
        private readonly BlockingCollection<Task> m_validatePermitTaskQueue = new BlockingCollection<Task>();

        /// <summary>
        /// Set once by Dispose. ValidatePermitAsync and InternalValidatePermitAsync check it and
        /// return null instead of doing any work.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Replaced only by UpdateConnectionAsync, under m_updateConnectionLock. Ping, matching and
        /// validation calls use whichever instance is current when they run.
        /// </summary>
        private IPbpSyncProxy m_pbpSyncProxy;

        public PbpSyncConnection(
            IParkingManagementProxy pmProxy,
            IConfigurationManager configurationManager,
            IPbpSyncProxyFactory pbpSyncProxyFactory)
        {
            m_pmProxy = pmProxy;
            m_logger = LoggerFactory.Build(this);
            m_configurationManager = configurationManager;
            m_pbpSyncProxyFactory = pbpSyncProxyFactory;

            // A System.Timers.Timer repeats by default, which is why OnHeartBeatTimerTick stops it
            // first and starts it again after the ping.
            m_heartBeatTimer = new Timer(m_heartBeatInterval.TotalMilliseconds);
            m_heartBeatTimer.Elapsed += OnHeartBeatTimerTick;

            // Create the proxy now so it is always defined
            m_pbpSyncProxy = new UnknownPbpSyncProxy();

            // Unknown means Pay-By-Plate sync is not enabled. OnConfigurationChanged ignores
            // changes in this state, and OnPbpPermitsChanged uses it to decide when to enable the
            // link.
            ConnectionStatus = ConnectionStatus.Unknown;
            // The heartbeat is not started here, so the server is not contacted until OpenAsync
            // runs or the permits-changed event reports sync support.
            SubscribePmProxy();
            m_configurationManager.PropertyChanged += OnConfigurationChanged;

            // Start the validate permit queue consumer task
            m_validatePermitQueueConsumerTask = StartValidatePermitQueueConsumer();
        }

        #region IPbpSyncConnection Members

        public ConnectionStatus ConnectionStatus { get; private set; }

        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        /// <summary>
        /// Guarded so a second call does nothing. The current proxy is disposed right away, but the
        /// queue is closed in the background. Requests already queued still run, and they return
        /// null because m_disposed is already set; the logger is disposed only after they finish.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;

            m_heartBeatTimer.Dispose();
            UnsubscribePmProxy();
            m_configurationManager.PropertyChanged -= OnConfigurationChanged;
            
            // FireAndForget lets Dispose return without waiting for queued validations to drain.
            TaskEx.FireAndForget(CloseValidatePermitTaskQueue());
            m_pbpSyncProxy.Dispose();
        }

        #endregion IPbpSyncConnection Members

        #region Event Handlers

        /// <summary>
        /// Reconnects only when sync is enabled (status not Unknown) and the PbPSyncConfig property
        /// changed, so proxies built by ReConnectAsync pick up the new host and port. The lock
        /// makes this wait for any heartbeat, fault or permit-change work in progress.
        /// </summary>
        private async void OnConfigurationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ConnectionStatus == ConnectionStatus.Unknown)
            {
                return;
            }

            if (e.PropertyName != "PbPSyncConfig")
            {
                return;
            }

            await m_updateConnectionLock.WaitAsync();
            try
            {
                await ReConnectAsync();
            }
            catch (Exception ex)
            {
                m_logger.Warning?.Trace(ex, "Unexpected exception in OnConfigurationChanged");
            }
            finally
            {
                m_updateConnectionLock.Release();
            }
        }

        /// <summary>
        /// A Disconnected status, for example after a failed open during a reconnect, triggers
        /// another reconnect attempt on every tick. The ping result is only logged by PingAsync and
        /// is not acted on here.
        /// </summary>
        private async void OnHeartBeatTimerTick(object state, ElapsedEventArgs e)
        {
            try
            {
                m_heartBeatTimer.Stop();

                await m_updateConnectionLock.WaitAsync();
                if (ConnectionStatus == ConnectionStatus.Disconnected)
                {
                    await ReConnectAsync();
                }

                await PingAsync();
                m_heartBeatTimer.Start();
            }
            catch (Exception ex)
            {
                m_logger.Warning?.Trace(ex, "Unexpected exception in OnHeartBeatTimerTick");
            }
            finally
            {
                m_updateConnectionLock.Release();
            }
        }

        /// <summary>
        /// Runs each time the permit list changes. From Unknown, it connects and starts the
        /// heartbeat when the proxy supports pay-by-plate sync. From any other status, it stops the
        /// heartbeat and moves to Unknown when support is gone. If the link is already enabled and
        /// still supported, the handler does nothing further.
        /// </summary>
        private async void OnPbpPermitsChanged(object sender, EventArgs e)
        {
            await m_updateConnectionLock.WaitAsync();
            try
            {
                // Enable the PBP Sync connection
                if (ConnectionStatus == ConnectionStatus.Unknown && m_pmProxy.SupportPayByPlateSync)
                {
                    await ReConnectAsync();
                    m_heartBeatTimer.Start();
                }

                // Force to disable the PBP Sync connection
                if (ConnectionStatus != ConnectionStatus.Unknown && !m_pmProxy.SupportPayByPlateSync)
                {
                    m_heartBeatTimer.Stop();
                    // Moving to Unknown goes through the factory like any other status and raises
                    // ConnectionStatusChanged only if the new proxy opens.
                    await UpdateConnectionAsync(ConnectionStatus.Unknown);
                }
            }
            catch (Exception ex)
            {
                m_logger.Warning?.Trace(ex, "Unexpected exception in OnPbpPermitsChanged");
            }
            finally
            {
                m_updateConnectionLock.Release();
            }
        }

        /// <summary>
        /// Only the current proxy can reach this handler, because UpdateConnectionAsync moves the
        /// Faulted subscription to each new proxy. Recovery is a full reconnect through
        /// Disconnected and then Connected.
        /// </summary>
        private async void OnProxyFaulted(object sender, EventArgs e)
        {
            m_logger.Info?.Trace("Pay-By-Plate Sync connection is faulted. Connection will be recreated.");
            await m_updateConnectionLock.WaitAsync();
            try
            {
                await ReConnectAsync();
            }
            catch (Exception ex)
            {
                m_logger.Warning?.Trace(ex, "Unexpected exception in OnProxyFaulted");
            }
            finally
            {
                m_updateConnectionLock.Release();
            }
        }

        /// <summary>
        /// Sets the property before raising the event, so handlers that read ConnectionStatus see
        /// the new value.
        /// </summary>
        private void OnConnectionStatusChanged(ConnectionStatusChangedEventArgs eventArgs)
        {
            ConnectionStatus = eventArgs.PbpSyncStatus;
            ConnectionStatusChanged?.Invoke(this, eventArgs);
        }

        #endregion Event Handlers

        #region Implementation

        public async Task OpenAsync()
        {
            // We cancel heartbeat when we starts the connection and restart it when the
            // connection is established. This way we can try to validate permit immediately.
            m_heartBeatTimer.Stop();

            // Without sync support, nothing is opened and the heartbeat stays stopped;
            // OnPbpPermitsChanged can enable the link later.
            if (m_pmProxy.SupportPayByPlateSync)
            {
                await m_updateConnectionLock.WaitAsync();

                try
                {
                    await ReConnectAsync();
                    m_heartBeatTimer.Start();
                }
                catch (Exception ex)
                {
                    m_logger.Warning?.Trace(ex, "Unexpected exception in OnProxyFaulted");
                }
                finally
                {
                    m_updateConnectionLock.Release();
                }
            }
        }

        /// <summary>
        /// CompleteAdding lets the consumer leave its loop once the queue is empty. Awaiting the
        /// consumer lets queued requests finish before the collection and the logger are disposed,
        /// because the consumer still uses both.
        /// </summary>
        private async Task CloseValidatePermitTaskQueue()
        {
            m_validatePermitTaskQueue.CompleteAdding();

            await m_validatePermitQueueConsumerTask;

            m_validatePermitTaskQueue.Dispose();
            m_logger.Dispose();
        }

        /// <summary>
        /// UpdateConnectionAsync skips a transition to the current status, so passing through
        /// Disconnected forces a fresh proxy even when already Connected. For example, Connected to
        /// Disconnected creates a disconnected proxy, then Disconnected to Connected opens a new
        /// one. If that open fails, the status stays Disconnected, matching is not activated, and
        /// the next heartbeat tick retries.
        /// </summary>
        private async Task ReConnectAsync()
        {
            await UpdateConnectionAsync(ConnectionStatus.Disconnected);
            await UpdateConnectionAsync(ConnectionStatus.Connected);
            if (ConnectionStatus == ConnectionStatus.Connected)
            {
                await ActivateMatchingAsync();
            }
        }

        private void SubscribePmProxy()
        {
            m_pmProxy.PbpPermitsChanged += OnPbpPermitsChanged;
        }

        private void UnsubscribePmProxy()
        {
            m_pmProxy.PbpPermitsChanged -= OnPbpPermitsChanged;
        }

        /// <summary>
        /// Builds a proxy for the target status. If its open fails, the old proxy and status are
        /// kept and no event is raised. On success, the Faulted handler is moved to the new proxy
        /// before the old one is disposed.
        /// </summary>
        private async Task UpdateConnectionAsync(ConnectionStatus connectionStatus)
        {
            if (ConnectionStatus == connectionStatus)
            {
                return;
            }

            IPbpSyncProxy newPbpSyncProxy = m_pbpSyncProxyFactory.Create(
                connectionStatus,
                m_configurationManager.PbPSyncConfig.Host,
                m_configurationManager.PbPSyncConfig.Port,
                m_logger);

            bool opened = await newPbpSyncProxy.OpenAsync();

            if (!opened)
            {
                // The connection is not opened, abort
                return;
            }

            // Can be accessed from the synchronized caller thread
            var oldPbpSyncProxy = m_pbpSyncProxy;
            m_pbpSyncProxy = newPbpSyncProxy;

            m_pbpSyncProxy.Faulted += OnProxyFaulted;

            oldPbpSyncProxy.Faulted -= OnProxyFaulted;

            oldPbpSyncProxy.Dispose();

            // Raised last, after the old proxy is disposed, so handlers see the new status with
            // the new proxy already in place.
            OnConnectionStatusChanged(new ConnectionStatusChangedEventArgs(connectionStatus));
        }

        /// <summary>
        /// Sends the whole current PBP permit list with activation set to true. Any exception is
        /// logged and turned into false, including the CommunicationException a
        /// DisconnectedPbpSyncProxy throws, so ReConnectAsync is not interrupted by a failed
        /// activation.
        /// </summary>
        public async Task<bool> ActivateMatchingAsync()
        {
            try
            {
                var pbpPermits = m_pmProxy.GetPbPPermits();
                await m_pbpSyncProxy.ActivateMatchingAsync(true, pbpPermits.ToList());
                return true;
            }
            catch (Exception ex)
            {
                m_logger.Warning?.Trace(ex, "ActivateMatchingAsync exception");
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the current proxy answers true. A false answer or any exception
        /// gives false, including the CommunicationException from a disconnected proxy.
        /// </summary>
        public async Task<bool> PingAsync()
        {
            try
            {
                // Immediately return false if the underlying channel is faulted
                bool isConnectionRunning = await m_pbpSyncProxy.PingAsync();
                if (isConnectionRunning)
                {
                    m_logger.Debug?.Trace("Ping succeeded with the Pay-By-Plate server");
                    return true;
                }
            }
            catch (Exception ex)
            {
                m_logger.Warning?.Trace("Ping failed with the Pay-By-Plate server", ex.Message);
            }

            return false;
        }

        // This function is risky, we dont want a request to be blocked for the whole T-Card timeout
        // That can affect the user experience and even cause a locked enforcement solution.
        public Task<PbpPermitValidationResult> ValidatePermitAsync(
            string plateNumber,
            string plateState,
            Guid permitId,
            DateTime defaultExpiration,
            CancellationToken ct)
        {
            // After Dispose, the caller gets an already completed task with a null result and
            // nothing is queued.
            if (m_disposed)
            {
                return Task.FromResult<PbpPermitValidationResult>(null);
            }

            // The check is for equality before the add, so the warning is logged only for a call
            // made while exactly 100 requests are waiting; requests are never rejected.
            if (m_validatePermitTaskQueue.Count == MaxValidatePermitTaskQueueSize)
            {
                m_logger.Warning?.Trace(
                    $"Permit validation queue has reached {MaxValidatePermitTaskQueueSize} elements. " +
                    "The Pay-By-Plate server is probably too slow to support the load.");
            }

            // The task is created unstarted, and the consumer calls Start on it, so the returned
            // task stays pending until every earlier request has finished. Its .Result blocks the
            // thread running this task until the async validation completes, which keeps requests
            // strictly one at a time.
            var task = new Task<PbpPermitValidationResult>(
                () => InternalValidatePermitAsync(
                    plateNumber,
                    plateState,
                    permitId,
                    defaultExpiration,
                    ct).Result);

            // The collection was created without a capacity bound, so Add never waits for room.
            m_validatePermitTaskQueue.Add(task);
            return task;
        }

        /// <remarks>This function should never throw any exception to its caller.</remarks>
        private async Task<PbpPermitValidationResult> InternalValidatePermitAsync(
            string plateNumber,
            string plateState,
            Guid permitId,
            DateTime defaultExpiration,
            CancellationToken ct)
        {
            // The token is checked only here, before any server call. A request cancelled while it
            // waited in the queue returns null without contacting the server, but a call already
            // sent is not interrupted.
            if (m_disposed || ct.IsCancellationRequested)
            {
                return null;
            }

            // The plate state is sent as the region name.
            var plate = new Plate
            {
                PlateNumber = plateNumber,
                RegionName = plateState
            };

            // A single hit is sent, with the permit id as the plate container, so only the first
            // result is read below.
            var permitHits = new[]
            {
                new PermitHit
                {
                    Plate = plate,
                    PlateContainer = permitId
                }
            };

            // Each failure returns defaultExpiration with no matches and an error code, so the
            // caller gets a result instead of an exception. A CommunicationException gives
            // ServerUnreachable, a TimeoutException gives CommunicationTimedOut, and anything else
            // gives UnexpectedError.
            try
            {
                var getPermitHitsValidResults = await m_pbpSyncProxy.IsPermitHitsValidAsync(permitHits);

                // An empty reply becomes an exception that the general catch below maps to
                // UnexpectedError.
                if (getPermitHitsValidResults.Count == 0)
                {
                    throw new InvalidOperationException(
                        $"{nameof(IPbpSyncProxy.IsPermitHitsValidAsync)} returned an empty list as result.");
                }

                // The first entry is converted by ToPermitValidationResult, using
                // defaultExpiration.
                return getPermitHitsValidResults.ToList()[0].ToPermitValidationResult(defaultExpiration);
            }
            catch (CommunicationException ex)
            {
                m_logger.Warning?.Trace(ex,
                    $"{nameof(ValidatePermitAsync)}({plateNumber}): Pay-By-Plate Sync server unreachable or communication aborted");

                return new PbpPermitValidationResult(
                    expiration: defaultExpiration,
                    permitMatches: null,
                    error: PbpPermitValidationError.ServerUnreachable);
            }
            catch (TimeoutException ex)
            {
                m_logger.Warning?.Trace(ex,
                    $"{nameof(ValidatePermitAsync)}({plateNumber}): Communication with Pay-By-Plate Sync server time out");

                return new PbpPermitValidationResult(
                    expiration: defaultExpiration,
                    permitMatches: null,
                    error: PbpPermitValidationError.CommunicationTimedOut);
            }
            catch (Exception ex)
            {
                m_logger.Warning?.Trace(ex,
                    $"{nameof(ValidatePermitAsync)}({plateNumber}): Unexpected exception occurred");

                return new PbpPermitValidationResult(
                    expiration: defaultExpiration,
                    permitMatches: null,
                    error: PbpPermitValidationError.UnexpectedError);
            }
        }

        // Iterate on permit validation queue in a sequential manner.
        // Each item is executed the sequentially. If the sever is to slow to reply,
        // about a hundred permits can be stacked up in a row, each will wait its turn
        // until the queue is empty or the item is cancelled.
        private Task StartValidatePermitQueueConsumer()
        {
            // Runs on one thread-pool thread for the life of the connection. Take blocks until a
            // request arrives. Once CompleteAdding has been called and the queue is empty, Take
            // throws InvalidOperationException, which ends the loop without logging an error.
            return Task.Run(() =>
            {
                try
                {
                    while (!m_validatePermitTaskQueue.IsCompleted)
                    {
                        var validatePermitTask = m_validatePermitTaskQueue.Take();
                        validatePermitTask.Start();
                        validatePermitTask.Wait(); //Do not start next task before its completion
                    }
                }
                catch (InvalidOperationException)
                {
                    //Take operation aborted because the PBP sync connection was disposed or closed
                }
                catch (Exception ex)
                {
                    m_logger.Info?.Trace(ex, "Exception in validate permit consumer");
                }

                // Logged however the loop ends.
                m_logger.TraceInformation("Permit validation task - No more items to take.");
            });
        }

        #endregion Implementation

        #region Commands

        /// <summary>
        /// Exposed as a debug user command. It reports the status, the concrete proxy class in use
        /// (for example DisconnectedPbpSyncProxy) and how many validation requests are waiting.
        /// </summary>
        [UserCommand("Parking management commands")]
        [DebugMethod(DisplayName = "Print Pay-By-Plate Sync connection status",
            Description = "Print the status of the Pay-By-Plate Sync connection")]
        public string PrintStatus()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Connection status: {ConnectionStatus}");
            sb.AppendLine($"Pay-By-Plate proxy instance: {m_pbpSyncProxy.GetType().Name}");
            sb.AppendLine($"Permit validation queue count: {m_validatePermitTaskQueue.Count}");
            return sb.ToString();
        }

        #endregion Commands
    }
}
