using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.OnvifServiceReferencesSoap;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesSoap;
using OnvifServicesSoap.OnvifServiceReferencesSoap;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// A Singleton class used to handle event for ONVIF drivers. It initiates events, renews, and cancels them when necessary.
    /// </summary>
    public sealed class OnvifBaseNotificationEventManager: IDisposable
    {
        // Singleton instance
        private static readonly OnvifBaseNotificationEventManager m_instance = new OnvifBaseNotificationEventManager();
        public static OnvifBaseNotificationEventManager Instance { get { return m_instance; } }

        // Synchronization lock
        private static readonly object _InitializationLockObj  = new object();

        // Timer intervals
        private static readonly TimeSpan m_timerInterval = new TimeSpan(0,1,30);
        /// <summary>
        /// The timer fires this long before a subscription ends, leaving time for the renew call.
        /// With a 2 minute subscription it fires after 40 s.
        /// </summary>
        private static readonly TimeSpan m_timerBufferTime = new TimeSpan(0,1,20);
        /// <summary>
        /// Both subscribe and renew ask for termination this far ahead of the local clock.
        /// </summary>
        private static readonly TimeSpan m_timeExtension = new TimeSpan(0,2,0);  // The additional time to be added when containing the unit to renew

        // Synchronized data store for subscription management
        private readonly ThreadSafeMultiKeyDictionary<string, Guid, ServiceClientMapping> m_subscriptionMap;

        // Timer based queue for subscription renewal
        private readonly LinkedList<KeyValuePair<DateTime, ServiceClientMapping>> m_subscriptionTimeout;

        // Notification Handling
        private OnvifUnitDriver m_eventHandler;
        private Timer m_renewTimer;

        // Web service for incoming notifications
        private OnvifNotificationListener m_notificationConsumerService;
        private ServiceHost m_serviceHost;
        private Binding m_inputBinding;
        private Uri m_listeningUri;
        private Uri m_addressingUri;
        private DispatcherQueue m_dispatcherQueue;

        // Protect managed resources from parallel and double call disposal
        private bool m_isDisposed;
        private bool m_isInitialized;
        private bool m_isStarted;

        /// <summary>
        /// Singleton constructor
        /// </summary>
        private OnvifBaseNotificationEventManager ()
        {
            // The map is keyed by both endpoint address and unit Guid. These delegates derive each
            // key from the stored mapping.
            m_subscriptionMap = new ThreadSafeMultiKeyDictionary<string,Guid,ServiceClientMapping>(AddressToGuid, GuidToAddress);
            m_subscriptionTimeout = new LinkedList<KeyValuePair<DateTime, ServiceClientMapping>>();
            m_eventHandler = null;
        }

        /// <summary>
        /// Method used to initialize a lot of class members
        /// </summary>
        public bool Initialize(Uri listeningUri, Uri addressingUri, OnvifUnitDriver eventHandler, DispatcherQueue dispatcherQueue)
        {
            // Overwrite previous dispatcher queue in case a new one is given 
            if (dispatcherQueue != null)
            {
                // A non-null queue replaces the current one even after initialization, so later
                // subscriptions use the newest queue.
                m_dispatcherQueue = dispatcherQueue;
            }

            // Check if we need to initialize
            if (!m_isInitialized && listeningUri != null && eventHandler != null)
            {
                // Double-checked lock. Once initialized, later calls keep the first URIs and
                // handler and only update the dispatcher queue.
                lock (_InitializationLockObj)
                {
                    // Check if initialization should be performed
                    if (!m_isInitialized)
                    {
                        // Initialize some of the class members for the server
                        m_listeningUri = listeningUri;
                        m_eventHandler = eventHandler;
                        m_addressingUri = addressingUri;
                        m_isInitialized = true;
                    }
                }
            }

            return m_isInitialized;
        }

        /// <summary>
        /// Method used to initialize the server to listen for incoming event messages
        /// </summary>
        public bool StartServer()
        {
            // Check if we should start the server
            if (m_isInitialized && !m_isStarted)
            {
                // Lock on the initialization variable
                lock (_InitializationLockObj)
                {
                    // Check if initialization should be performed
                    if (!m_isStarted)
                    {
                        // Initialize some of the class members for the server
                        m_inputBinding = ServiceHelper.CreateBinding(MessageVersion.Soap12WSAddressing10, AuthenticationMethod.None);

                        // Initialize the server itself
                        bool result = InitializeServiceHost();

                        if (result)
                        {
                            m_isStarted = true;
                            // The timer is created with no due time. UpdateClientTimeout arms it
                            // and locks on it, so it must exist before any subscription completes.
                            m_renewTimer = new Timer(OnTimer);
                        }
                    }
                }
            }

            return m_isStarted;
        }

        /// <summary>
        /// Method used to add a connection to the notification queue and yield the result
        /// </summary>
        /// <param name="parameters">A Collection of all required parameters for adding a connection to the unit</param>
        /// <param name="responseMsg">A response message that will contain all information related to the operation status</param>
        public IEnumerator<ITask> AddSubscription(AddSubscriptionParams parameters, ResponseMsg responseMsg)
        {
            Guid unitGuid = parameters.Guid;
            string serviceUrl = parameters.ServiceUrl;

            // Starts the listener on first use. An empty Guid or URL is rejected with an error
            // instead of reaching the unit.
            if (StartServer() && unitGuid != Guid.Empty && !string.IsNullOrEmpty(serviceUrl))
            {
                // Attempt to unsubscribe before we create the subscription for this client
                if (m_subscriptionMap.Alternate.ContainsKey(unitGuid))
                {
                    // An existing subscription for this unit is removed first, so the map never
                    // holds two entries for one Guid.
                    yield return new SafeIterativeTask(() => RemoveSubscription(unitGuid, responseMsg));
                    responseMsg.ResetToOkStatus();
                }

                // Create the Notification Producer Client
                var notificationProducerClient = new NotificationProducerClientCcr(
                    m_dispatcherQueue,
                    parameters.ConnectParams as OnvifConnectParams,
                    serviceUrl,
                    true);

                // Create the Client ServiceClientMapping
                ServiceClientMapping client = new ServiceClientMapping(unitGuid, parameters.ConnectParams, notificationProducerClient);

                // Subscribe
                yield return new SafeIterativeTask(() => SubscribeClient(client, responseMsg));

                // Check if subscription succeeded
                if (responseMsg.IsOk())
                {
                    // Added only on success, because the address key is known only after the unit
                    // answers.
                    m_subscriptionMap.Add(client.EndPointAddress, client.EntityGuid, client);
                }
                else
                {
                    client.Dispose();
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Event manager is in an incorrect state");
            }
        }

        /// <summary>
        /// Method used to remove a connection from the notification queue and yield the result
        /// </summary>
        /// <param name="unitGuid">Guid representing the unit thats subscription is being removed</param>
        /// <param name="responseMsg">A response message that will contain all information related to the operation status</param>
        public IEnumerator<ITask> RemoveSubscription(Guid unitGuid, ResponseMsg responseMsg)
        {
            ServiceClientMapping client;
            if (m_subscriptionMap.Alternate.TryGetValue(unitGuid, out client))
            {
                // Marked before the map removal and the unsubscribe call. Queued renewals and
                // notifications that are still in flight then skip this client.
                client.State = ServiceClientMapping.ClientState.Unsubscribed;
                m_subscriptionMap.Remove(client.EndPointAddress, unitGuid);
                yield return new SafeIterativeTask(() => UnsubscribeClient(client, responseMsg));
                client.Dispose();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                // Mark as disposed
                m_isDisposed = true;

                // If the server never started, disposal only sets the flag; there is no timer or
                // host to release.
                if (m_isStarted)
                {
                    // Mark as not instantiated
                    m_isStarted = false;
                    m_isInitialized = false;

                    if (disposing)
                    {
                        // Kill timer
                        if (m_renewTimer != null)
                        {
                            m_renewTimer.Dispose();
                        }

                        // Unregister notification handler
                        if (m_notificationConsumerService != null)
                        {
                            m_notificationConsumerService.Notification -= NotificationReceivedHandler;
                        }

                        // Close host if possible
                        if (m_serviceHost != null)
                        {
                            m_serviceHost.Faulted -= HostFaultedHandler;
                            // Closing a faulted host throws, so a faulted host is aborted instead.
                            if (m_serviceHost.State != CommunicationState.Faulted)
                            {
                                m_serviceHost.Close();
                            }
                            else
                            {
                                m_serviceHost.Abort();
                            }
                        }
                    }
                }

            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method does not get called.
        ~OnvifBaseNotificationEventManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Method used to initialized the notification consumer service host at the given addressing URI
        /// </summary>
        private bool InitializeServiceHost()
        {
            if (m_inputBinding == null || m_listeningUri == null)
            {
                return false;
            }

            // Lock on the initialization variable
            lock (_InitializationLockObj)
            {
                // Create the host
                m_notificationConsumerService = new OnvifNotificationListener();
                m_notificationConsumerService.Notification += NotificationReceivedHandler;
                // Built around one listener instance, which the single-instance service behavior
                // requires.
                m_serviceHost = new ServiceHost(m_notificationConsumerService, m_addressingUri);

                // Check the host state
                if (m_serviceHost.State == CommunicationState.Created)
                {
                    // Hook on the fault handler
                    m_serviceHost.Faulted += HostFaultedHandler;

                    // Add a consumer to the host
                    m_serviceHost.AddServiceEndpoint(
                        typeof(OnvifServicesSoap.OnvifServiceReferencesSoap.NotificationConsumer),
                        m_inputBinding, m_listeningUri.ToString());

                    // Open the service host for a particular binding
                    m_serviceHost.Open();

                    // Check if opening the service succeeded
                    if (m_serviceHost.State != CommunicationState.Opened && m_serviceHost.State != CommunicationState.Opening)
                    {
                        // Release resources in case of failure
                        m_notificationConsumerService.Notification -= NotificationReceivedHandler;
                        m_notificationConsumerService = null;
                        m_serviceHost.Faulted -= HostFaultedHandler;
                        m_serviceHost.Abort();
                        m_serviceHost = null;
                    }
                }
                else
                {
                    // Abort if in a bad state
                    m_notificationConsumerService.Notification -= NotificationReceivedHandler;
                    m_notificationConsumerService = null;
                    m_serviceHost.Abort();
                    m_serviceHost = null;
                }
            }

            // Success means a host object still exists.
            return m_serviceHost != null;
        }

        /// <summary>
        /// Method that recreates the service host after the current one faulted
        /// </summary>
        private void HostFaultedHandler(object sender, EventArgs e)
        {
            // Faults raised during or after disposal must not rebuild the host.
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                // Lock on the initialization variable
                lock (_InitializationLockObj)
                {
                    // Release resources in case of failure
                    if (m_serviceHost != null)
                    {
                        m_notificationConsumerService.Notification -= NotificationReceivedHandler;
                        m_notificationConsumerService = null;
                        m_serviceHost.Abort();
                    }

                    // Rebuilds the host. It locks the same object again, which a monitor allows
                    // for the thread that already holds it. Any exception is swallowed so the
                    // fault event does not throw.
                    InitializeServiceHost();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Method to route all incoming messages to their intended recipient
        /// </summary>
        private void NotificationReceivedHandler(Notify1 notification)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                // Notifications that arrive before initialization, or that have no messages, are
                // dropped quietly.
                if (m_eventHandler == null || notification == null || notification.Notify == null || notification.Notify.NotificationMessage == null || m_subscriptionMap == null)
                {
                    return;
                }

                foreach (NotificationMessageHolderType message in notification.Notify.NotificationMessage.Where(msg => msg != null && msg.SubscriptionReference != null))
                {
                    // An unknown address throws KeyNotFoundException, and a missing Address throws
                    // NullReferenceException; both are caught below.
                    var client = m_subscriptionMap.Main[message.SubscriptionReference.Address.Value];

                    // Messages for units that are being removed or that failed renewal are not
                    // forwarded.
                    if (client != null && client.State == ServiceClientMapping.ClientState.Subscribed)
                    {
                        m_eventHandler.OnInternalEvent(client.EntityGuid, message);
                    }
                }
            }
            catch (KeyNotFoundException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Method to renew a service reference
        /// </summary>
        private IEnumerator<ITask> RenewClient(ServiceClientMapping client, Renew renewItem)
        {
            ResponseMsg responseMsg = new ResponseMsg();

            if (client == null)
            {
                yield break;
            }

            // Only renew clients that are still subscribed
            if (client.State == ServiceClientMapping.ClientState.Subscribed)
            {
                RenewResponse renewResult = null;

                // Set the renew time
                DateTime requestedTime = renewItem.TerminationTimeDateTime ?? DateTime.UtcNow;
                // Converts the requested time to the unit's clock. For example, local 12:02:00
                // with TimeDiff +5 s asks for 12:02:05.
                renewItem.TerminationTimeDateTime = requestedTime + (client.ConnectParams as OnvifConnectParams).TimeDiff;

                // Renew the subscription at the Subscription Manager
                yield return client.SubscriptionManagerClient.RenewCcr(new RenewRequest(renewItem)).Choice(
                    result =>
                        {
                            renewResult = result != null ? result.RenewResponse : null;
                        },
                    exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

                // Check if renewal succeeded
                if (renewResult == null)
                {
                    client.State = ServiceClientMapping.ClientState.RenewFailed;
                }
                else
                {
                    // Set the new subscription timeout
                    UpdateClientTimeout(client,
                        !renewResult.CurrentTimeSpecified ? new DateTime?() : renewResult.CurrentTime,
                        renewResult.TerminationTime,
                        requestedTime);
                }
            }

            // Check if renewal failed
            if (client.State == ServiceClientMapping.ClientState.RenewFailed)
            {
                m_eventHandler.OnInternalError(client.EntityGuid, new ResponseParams(StatusCode.UnknownError, "Event connection failed on subscription renewal"));
                string previousAddress = client.EndPointAddress;
                yield return new SafeIterativeTask(() => UnsubscribeClient(client, responseMsg));
                yield return new SafeIterativeTask(() => SubscribeClient(client, responseMsg));

                // The new subscription has an address of its own, so a client still mapped is
                // keyed by it from now on.
                ServiceClientMapping mappedClient;
                if (m_subscriptionMap.Alternate.TryGetValue(client.EntityGuid, out mappedClient) && mappedClient == client)
                {
                    m_subscriptionMap.Remove(previousAddress, client.EntityGuid);
                    m_subscriptionMap.Add(client.EndPointAddress, client.EntityGuid, client);
                }
            }
        }

        /// <summary>
        /// Method to subscribe to the unit
        /// </summary>
        private IEnumerator<ITask> SubscribeClient(ServiceClientMapping client, ResponseMsg responseMsg)
        {
            SubscribeResponse subscribeResponse = null;
            Subscribe subscribeRequest = OnvifEventHelpers.CreateSubscribeRequest(m_addressingUri);

            // Set the subscribe time
            DateTime requestedTimeout = DateTime.UtcNow + m_timeExtension;
            // The expiry is tracked locally but sent in unit time, for example local 12:02:00 with
            // TimeDiff -3 s sends 12:01:57.
            DateTime unitTime = requestedTimeout + (client.ConnectParams as OnvifConnectParams).TimeDiff;
            subscribeRequest.InitialTerminationTime = OnvifEventHelpers.ConvertToString(unitTime);

            // Do the subscription to the Notification Producer
            yield return client.NotificationProducerClient.SubscribeCcr(new SubscribeRequest(subscribeRequest))
                .Choice(
                    result =>
                        {
                            subscribeResponse = result != null ? result.SubscribeResponse : null;
                        },
                    exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

            // Validate subscription success
            if (subscribeResponse != null)
            {
                if (subscribeResponse != null && subscribeResponse.SubscriptionReference != null)
                {
                    Uri subscriptionReferenceUri = OnvifEventHelpers.ConvertEndpointReferenceTypeToUri(subscribeResponse.SubscriptionReference);
                    if (subscriptionReferenceUri != null && subscribeResponse.SubscriptionReference.Address != null)
                    {
                        // Enter to map
                        client.EndPointAddress = subscribeResponse.SubscriptionReference.Address.Value;
                        if (client.SubscriptionManagerClient != null)
                        {
                            // On resubscribe the manager client for the previous subscription is
                            // replaced, so it is disposed first.
                            client.SubscriptionManagerClient.Dispose();
                        }

                        client.SubscriptionManagerClient = new SubscriptionManagerClientCcr(
                            m_dispatcherQueue,
                            client.ConnectParams as OnvifConnectParams,
                            subscriptionReferenceUri.ToString(),
                            true);
                        
                        // Mark as valid
                        client.State = ServiceClientMapping.ClientState.Subscribed;

                        // Set the subscription timeout
                        UpdateClientTimeout(client,
                            !subscribeResponse.CurrentTimeSpecified ? new DateTime?() : subscribeResponse.CurrentTime,
                            !subscribeResponse.TerminationTimeSpecified ? new DateTime?() : subscribeResponse.TerminationTime,
                            requestedTimeout);
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, "No available EndPoint");
                    }
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "Values returned by the unit are not usable by the event manager");
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Event Subscription call failed");
            }
        }

        /// <summary>
        /// Method to unsubscribe from the unit
        /// </summary>
        private static IEnumerator<ITask> UnsubscribeClient(ServiceClientMapping client, ResponseMsg responseMsg)
        {
            // The response body is ignored; only a failure is recorded in responseMsg.
            yield return client.SubscriptionManagerClient.UnsubscribeCcr(new UnsubscribeRequest(new Unsubscribe())).Choice(
                CcrServiceBase.EmptyHandler<UnsubscribeResponse1>,
                exception => { SoapFaultHelper.HandleServiceException(responseMsg, exception); });
        }

        #region Event Handling

        /// <summary>
        /// Key selector for the multi-key map. A null mapping yields an empty address.
        /// </summary>
        private string GuidToAddress(Guid key, ServiceClientMapping value)
        {
            if (value == null)
            {
                return String.Empty;
            }

            return value.EndPointAddress;
        }

        private Guid AddressToGuid(string key, ServiceClientMapping value)
        {
            if (value == null)
            {
                return Guid.Empty;
            }

            return value.EntityGuid;
        }

        /// <summary>
        /// Keeps the queue sorted by ascending timeout. The scan starts at the tail, so equal
        /// timeouts go after existing ones, for example 10:05 goes between 10:04 and 10:06.
        /// </summary>
        private void QueueRenewal(KeyValuePair<DateTime, ServiceClientMapping> clientTimeout)
        {
            lock (m_subscriptionTimeout)
            {
                // Sort according to subscription timeout
                var node = m_subscriptionTimeout.Last;
                while (node != null && node.Value.Key > clientTimeout.Key)
                {
                    node = node.Previous;
                }

                if (node == null)
                {
                    m_subscriptionTimeout.AddFirst(clientTimeout);
                }
                else
                {
                    m_subscriptionTimeout.AddAfter(node, clientTimeout);
                }
            }
        }

        /// <summary>
        /// Converts the unit's termination time to the local clock and queues the renewal.
        /// </summary>
        private void UpdateClientTimeout(
            ServiceClientMapping client,
            DateTime? currentTime,
            DateTime? unitTerminationTime,
            DateTime requestedTerminationTime)
        {
            // Get the time diff
            TimeSpan diff = TimeSpan.Zero;
            if (client.ConnectParams is OnvifConnectParams)
            {
                diff = (client.ConnectParams as OnvifConnectParams).TimeDiff;
            }

            if (currentTime != null)
            {
                // The unit's reported current time overrides the stored offset. Unit 12:00:10
                // against local 12:00:00 gives a 10 s diff, so a unit termination of 12:02:10
                // becomes local 12:02:00.
                diff = (currentTime.Value - DateTime.UtcNow);
            }

            // Set timeout
            DateTime clientTimeout;
            if (unitTerminationTime != null)
            {
                clientTimeout = unitTerminationTime.Value - diff;
            }
            else
            {
                // When the unit gives no termination time, the locally requested expiry is used.
                clientTimeout = requestedTerminationTime;
            }

            TimeSpan duration = clientTimeout - DateTime.UtcNow;
            // Less than 80 s left would give a negative timer delay. The timeout is treated as 90
            // s ahead, so the timer fires in 10 s.
            if (duration < m_timerBufferTime)
            {
                clientTimeout = DateTime.UtcNow + m_timerInterval;
                duration = m_timerInterval;
            }

            QueueRenewal(new KeyValuePair<DateTime, ServiceClientMapping>(clientTimeout, client));

            // Update timer
            lock (m_renewTimer)
            {
                // The timer is only re-armed when this entry is now the earliest; otherwise an
                // earlier due time is already set.
                if (clientTimeout == m_subscriptionTimeout.First.Value.Key)
                {
                    // Fires 80 s before the timeout, clamped to zero when already late.
                    long expiry = (long)(duration - m_timerBufferTime).TotalMilliseconds;
                    if (expiry < 0)
                    {
                        expiry = 0;
                    }

                    m_renewTimer.Change(expiry, Timeout.Infinite);
                }
            }
        }
        #endregion

        #region Timer Based Subscription Renewal

        private void OnTimer(object state)
        {
            // Runs on a thread-pool thread and moves the work onto the dispatcher queue.
            Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(OnTimerIterativeTask));
        }

        private IEnumerator<ITask> OnTimerIterativeTask()
        {
            // Renews in one batch every entry due within the next 90 s. Removed entries come back
            // through UpdateClientTimeout only after a successful renew or resubscribe.
            DateTime expiryTime = DateTime.UtcNow + m_timerInterval;
            bool empty = false;
            while (!empty)
            {
                ServiceClientMapping clientToRenew;
                lock (m_subscriptionTimeout)
                {
                    var node = m_subscriptionTimeout.First;
                    if (node != null && node.Value.Key < expiryTime)
                    {
                        // Remove from linked list
                        m_subscriptionTimeout.RemoveFirst();
                        clientToRenew = node.Value.Value;
                    }
                    else
                    {
                        // Nothing selected
                        empty = true;
                        clientToRenew = null;
                    }
                }

                if (clientToRenew != null)
                {
                    var renewItem = new Renew();
                    renewItem.TerminationTimeDateTime = DateTime.UtcNow + m_timeExtension;
                    Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(() => RenewClient(clientToRenew, renewItem)));
                }
            }

            // Trigger the next timer
            lock (m_renewTimer)
            {
                var firstNode = m_subscriptionTimeout.First;
                if (firstNode != null)
                {
                    // The next firing is 80 s before the earliest remaining timeout. With an empty
                    // queue the timer stays unarmed until UpdateClientTimeout runs again.
                    long expiry = (long)(firstNode.Value.Key - DateTime.UtcNow - m_timerBufferTime).TotalMilliseconds;
                    if (expiry < 0)
                    {
                        expiry = 0;
                    }

                    m_renewTimer.Change(expiry, Timeout.Infinite);
                }
            }

            yield break;
        }
        #endregion
    }
}
