/*
 * Holds one unit's event subscription: its Guid, its connection parameters, the producer client
 * used to subscribe, the subscription manager client used to renew and unsubscribe, the
 * subscription address, and its state. The event manager keys each mapping by both address and
 * Guid. It reads State to decide whether to forward notifications or renew, and disposes the
 * mapping after removal or after a failed subscribe.
 */
using System;
using System.CodeDom.Compiler;
using ONVIFCommunicationLayer.OnvifServiceReferencesSoap;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Events
{
    internal class ServiceClientMapping : IDisposable
    {
        private ClientState m_state;
        private Guid m_entityGuid;
        private ConnectParams m_connectParams;
        private SubscriptionManagerClientCcr m_subscriptionManagerClient;
        private NotificationProducerClientCcr m_notificationProducerClient;
        private string m_endPointAddress;

        #region Constructors and Destructors

        public void Dispose()
        {
            Dispose(true); 
            GC.SuppressFinalize(this); 
        }

        /// <summary>
        /// Unknown is the default for a new mapping. Subscribed follows a usable Subscribe
        /// response. RenewFailed follows an empty Renew result and triggers an unsubscribe and a
        /// resubscribe. Unsubscribed is set before removal so that incoming notifications are
        /// dropped.
        /// </summary>
        public enum ClientState
        {
            Unknown,
            Subscribed,
            RenewFailed,
            Unsubscribed,
        }

        public delegate void ConnectionCallbackMethod(ServiceClientMapping clientMapping);
        public delegate void DisconnectMethod(Guid guid);

        public ServiceClientMapping(Guid entityGuid, ConnectParams connectParams, NotificationProducerClientCcr notificationProducerClient)
        {
            EntityGuid = entityGuid;
            ConnectParams = connectParams;
            NotificationProducerClient = notificationProducerClient;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The state of the subscription as decoupled from the subscription thread
        /// </summary>
        public ClientState State { get { return m_state; } set { m_state = value; } }

        public Guid EntityGuid { get { return m_entityGuid; } private set { m_entityGuid = value; } }

        public ConnectParams ConnectParams { get { return m_connectParams; } private set { m_connectParams = value; } }

        /// <summary>
        /// SubscribeClient replaces this on each successful subscription and disposes the previous
        /// client first.
        /// </summary>
        public SubscriptionManagerClientCcr SubscriptionManagerClient { get { return m_subscriptionManagerClient; } set { m_subscriptionManagerClient = value; } }

        public NotificationProducerClientCcr NotificationProducerClient { get { return m_notificationProducerClient; } internal set { m_notificationProducerClient = value; } }

        /// <summary>
        /// Starts null and is set from the Subscribe response. Notifications are matched on this
        /// key, and it changes on each resubscription.
        /// </summary>
        public string EndPointAddress { get { return m_endPointAddress; } internal set { m_endPointAddress = value; } }

        #endregion

        #region Protected Members

        // Track whether Dispose has been called
        protected bool m_isDisposed;

        /// <summary>
        /// The managed clients it owns are disposed only when disposing is true; the finalizer
        /// passes false. The flag makes any repeated call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called
            if (!m_isDisposed)
            {
                m_isDisposed = true;

                // If disposing equals true, dispose all managed resources
                if (disposing)
                {
                    // Dispose all managed resources
                    if (m_subscriptionManagerClient != null)
                    {
                        m_subscriptionManagerClient.Dispose();
                    }

                    if (m_notificationProducerClient != null)
                    {
                        m_notificationProducerClient.Dispose();
                    }
                }
            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method does not get called.
        ~ServiceClientMapping()
        {
            Dispose(false);
        }

        #endregion
    }
}
