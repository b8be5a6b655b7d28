/*
 * Stands in for a remote IPtzDataProxy that is created through a service portal, forwarding data
 * requests to it and re-raising its change events as its own. SetPtzProxyServiceUri arms a
 * one-shot timer whose callback, ConnectProxy, builds the remote proxy, subscribes to its events
 * and to its service-lost notice, and raises ConnectionEstablished. When connecting fails or the
 * service is lost, the remote proxy is torn down, ConnectionLost may be raised, and the timer is
 * re-armed to try again five seconds later. Each forwarded call is guarded by Connected, logs any
 * exception, and falls back to a neutral result or does nothing. Dispose sets a flag that stops
 * further re-arming.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    public class PtzDataProxyBridge : IPtzDataProxy, IDisposable
    {
        #region Fields


        /// <summary>
        /// The SDK object used to access the remote PTZ proxy
        /// </summary>
        private IPtzDataProxy m_realProxy;

        /// <summary>
        /// The remote PTZ proxy URI
        /// </summary>
        private string m_realProxyServiceUri;

        /// <summary>
        /// A reconnect object used when connection fails
        /// </summary>
        private readonly Timer m_reconnectTimer;

        /// <summary>
        /// Milliseconds before the next connection attempt after a failure or a lost service.
        /// </summary>
        private const int ReconnectDelay = 5000;


        /// <summary>
        /// True if the proxy is connected
        /// </summary>
        private bool m_proxyConnected;


        /// <summary>
        /// Logger
        /// </summary>
        private readonly ILogger m_logger;
        #endregion


        /// <summary>
        /// Connecting service portal
        /// </summary>
        private readonly ServicePortal m_servicePortal;

        /// <summary>
        /// Set first in Dispose and checked before each timer change, so that no reconnect is
        /// scheduled after disposal.
        /// </summary>
        private bool m_isDisposed = false;

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="servicePortal">The service portal of the application owning the proxy</param>
        public PtzDataProxyBridge(ServicePortal servicePortal)
        {
            m_servicePortal = servicePortal;

            // Created without a due time, so the timer does not fire until ChangeReconnectionTimer
            // arms it.
            m_reconnectTimer = new Timer(ConnectProxy);

            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_logger.Assert(servicePortal != null, "servicePortal!=null");
        }
        #endregion

        #region IPtzDataProxy Members

        /// <summary>
        /// Each event is raised from a private handler attached to the remote proxy's matching
        /// event, so subscribers stay attached to this bridge across reconnections.
        /// </summary>
        public event EventHandler AllUserChanged;

        public event CameraChangedEventHandler CameraChanged;

        public event EntityDeletedEventHandler CameraRemoved;

        public event EventHandler ConnectionEstablished;

        public event EventHandler ConnectionLost;

        public event EncoderChangedEventHandler EncoderChanged;

        public event EntityDeletedEventHandler EncoderRemoved;

        public event UserChangedEventHandler UserChanged;

        public event EntityDeletedEventHandler UserRemoved;

        /// <summary>
        /// Returns an Undefined, empty-strings record when disconnected or when the remote call
        /// throws, so callers never receive null here.
        /// </summary>
        public ProxyBufferApplicationInfo GetApplicationInfo(Guid applicationId)
        {
            if (Connected)
            {
                try
                {
                    return m_realProxy.GetApplicationInfo(applicationId);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to get application information.");
                }
            }
            return new ProxyBufferApplicationInfo(ApplicationType.Undefined, String.Empty, String.Empty);
        }

        /// <summary>
        /// A null result means not connected, not found or failed. ProxyBuffer then adds nothing to
        /// its cache and tries the server again on the next lookup.
        /// </summary>
        public ProxyBufferCamera GetCamera(Guid cameraGuid)
        {
            if (Connected)
            {
                try
                {
                    return m_realProxy.GetCamera(cameraGuid);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to get camera {0}", cameraGuid);
                }
            }
            return null;
        }

        public string GetDescriptionHelper(List<DescriptionParameter> parameters, int template)
        {
            if (Connected)
            {
                try
                {
                    return m_realProxy.GetDescriptionHelper(parameters, template);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to get description helper.");
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// When disconnected or on failure the answer is false, which denies the privilege.
        /// </summary>
        public bool GetIsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId)
        {
            if (Connected)
            {
                try
                {
                    return m_realProxy.GetIsPrivilegeGranted(privilege, privilegedEntityId, entityId);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to get privilege {0} for {1} on {2}", privilege, privilegedEntityId, entityId);
                }
            }
            return false;
        }

        public ProxyBufferUser GetUser(Guid userGuid)
        {
            if (Connected)
            {
                try
                {
                    return m_realProxy.GetUser(userGuid);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to get user {0}", userGuid);
                }
            }
            return null;
        }

        public ProxyBufferVideoEncoderDevice GetVideoEncoderDevice(Guid videoEncoderDeviceGuid)
        {
            if (Connected)
            {
                try
                {
                    return m_realProxy.GetVideoEncoderDevice(videoEncoderDeviceGuid);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to get encoder {0}", videoEncoderDeviceGuid);
                }
            }

            return null;
        }

        public bool IsEnabledAuditLog(ActivityType ptzCommands)
        {
            if (Connected)
            {
                try
                {
                    return m_realProxy.IsEnabledAuditLog(ptzCommands);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to get IsEnabledAuditLog {0}", ptzCommands);
                }
            }

            return false;
        }

        /// <summary>
        /// When disconnected the routable is dropped without retry; an exception from the remote
        /// call is only logged.
        /// </summary>
        public void SendRoutable(Routable e)
        {
            if (Connected)
            {
                try
                {
                    m_realProxy.SendRoutable(e);
                }
                catch (Exception err)
                {
                    m_logger.TraceWarning(err, "Unable to send routable.");
                }
            }
        }

        /// <summary>
        /// Same drop-on-disconnect behaviour as SendRoutable, so camera edits flushed from
        /// ProxyBuffer while offline are lost.
        /// </summary>
        public void UpdateCameras(IEnumerable<ProxyBufferCamera> cameras)
        {
            if (Connected)
            {
                try
                {
                    m_realProxy.UpdateCameras(cameras);
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(e, "Unable to update cameras.");
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The flag is set before anything else, so a concurrent service-lost callback does not
        /// re-arm the timer. DisconnectProxy runs before the logger is disposed because it logs.
        /// </summary>
        public void Dispose()
        {
            m_isDisposed = true;
            DisconnectProxy();
            m_logger.Dispose();
            m_reconnectTimer.Dispose();
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Requires both the flag and a live proxy object, since either can be cleared
        /// independently in the failure path of ConnectProxy.
        /// </summary>
        public bool Connected
        {
            get { return m_proxyConnected && m_realProxy != null; }
        }

        /// <summary>
        /// Set the address of the remote proxy and attempt to connect
        /// </summary>
        /// <param name="remotePtzDataProxyUri"></param>
        public void SetPtzProxyServiceUri(string remotePtzDataProxyUri)
        {
            m_realProxyServiceUri = remotePtzDataProxyUri;
            // Due time 0 with an infinite period runs ConnectProxy once, right away, on a timer
            // thread. Each retry is scheduled explicitly afterwards.
            ChangeReconnectionTimer(0, Timeout.Infinite);
        }

        #endregion

        #region Private Members


        /// <summary>
        /// Connect to the remote PTZ proxy
        /// </summary>
        void ConnectProxy(object state = null)
        {
            // The state before this attempt decides which event is raised. A reconnect while
            // already connected raises neither ConnectionEstablished nor ConnectionLost on
            // success.
            bool isConnected = Connected;

            try
            {
                if (isConnected)
                {
                    // Unhooks the old proxy first, so its events are not forwarded twice once the
                    // new proxy is subscribed.
                    DisconnectProxy();
                }

                m_realProxy = m_servicePortal.CreateServiceProxy<IPtzDataProxy>(m_realProxyServiceUri);
                // Subscribed before the data events, so a service drop from this point on reaches
                // OnConnectionLostToService.
                ServiceProxy.SubscribeServiceLost(m_realProxy, OnConnectionLostToService);
                m_realProxy.UserChanged += OnProxyUserChanged;
                m_realProxy.CameraChanged += OnProxyCameraChanged;
                m_realProxy.EncoderChanged += OnProxyEncoderChanged;
                m_realProxy.UserRemoved += OnProxyUserRemoved;
                m_realProxy.CameraRemoved += OnProxyCameraRemoved;
                m_realProxy.EncoderRemoved += OnProxyEncoderRemoved;
                m_realProxy.AllUserChanged += OnAllUserChanged;

                // Set only after every subscription has succeeded; an exception above leaves
                // Connected false.
                m_proxyConnected = true;

                // ProxyBuffer reacts to this event by clearing all of its caches and marking
                // itself online.
                if (isConnected == false
                    && ConnectionEstablished != null)
                {
                    ConnectionEstablished(this, EventArgs.Empty);
                }
            }

            catch (Exception e)
            {
                m_logger.TraceWarning(e, "Unable to connect to remote PTZ proxy");

                // Schedules the next attempt before cleaning up, so a retry is queued even if
                // cleanup throws.
                ChangeReconnectionTimer(ReconnectDelay, Timeout.Infinite);

                try
                {
                    // May throw while unsubscribing from a partly built proxy. The catch below
                    // then clears the state by hand, so Connected ends false either way.
                    DisconnectProxy();
                }
                catch (Exception)
                {
                    m_proxyConnected = false;

                    m_realProxy = null;
                }

                // ConnectionLost is raised only on a transition from connected; a failed first
                // attempt is silent.
                if (isConnected == true
                    && ConnectionLost != null)
                {
                    ConnectionLost(this, EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Disconnect from remote proxy
        /// </summary>
        void DisconnectProxy()
        {
            // Removes each handler that ConnectProxy attached, so the discarded proxy stops
            // forwarding events into this bridge.
            if (m_realProxy != null)
            {
                m_logger.TraceInformation(String.Format("Disconnecting proxy from {0}", m_realProxyServiceUri));

                m_realProxy.UserChanged -= OnProxyUserChanged;
                m_realProxy.CameraChanged -= OnProxyCameraChanged;
                m_realProxy.EncoderChanged -= OnProxyEncoderChanged;
                m_realProxy.UserRemoved -= OnProxyUserRemoved;
                m_realProxy.CameraRemoved -= OnProxyCameraRemoved;
                m_realProxy.EncoderRemoved -= OnProxyEncoderRemoved;
                m_realProxy.AllUserChanged -= OnAllUserChanged;

                ServiceProxy.UnsubscribeServiceLost(m_realProxy, OnConnectionLostToService);
            }

            // Cleared even when the proxy was already null, so repeated calls leave the same
            // disconnected state.
            m_realProxy = null;
            m_proxyConnected = false;
        }


        /// <summary>
        /// Callback for when the connection to the remote service is lost
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConnectionLostToService(object sender, EventArgs e)
        {
            // Unlike the failure path of ConnectProxy, ConnectionLost is raised here whether or
            // not a connection was live.
            DisconnectProxy();

            if (ConnectionLost != null)
            {
                ConnectionLost(this, EventArgs.Empty);
            }

            // After disposal the timer is not touched, so no reconnect loop continues.
            if (m_isDisposed == false)
            {
                ChangeReconnectionTimer(ReconnectDelay, Timeout.Infinite);
            }
        }

        private void OnAllUserChanged(object sender, EventArgs e)
        {
            // Each forwarder substitutes this bridge as the sender when the remote proxy passes
            // none.
            EventHandlerExtentions.Raise(AllUserChanged, sender ?? this, e);
        }

        private void OnProxyCameraChanged(object sender, CameraChangedEventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call does not cause a NullReferenceException.
            var cameraChanged = CameraChanged;
            if (cameraChanged != null)
            {
                cameraChanged(sender ?? this, e);
            }
        }

        private void OnProxyCameraRemoved(object sender, EntityDeletedEventArgs e)
        {
            EntityDeletedEventHandler cameraRemoved = CameraRemoved;
            if (cameraRemoved != null)
            {
                cameraRemoved(sender ?? this, e);
            }
        }

        private void OnProxyEncoderChanged(object sender, EncoderChangedEventArgs e)
        {
            EncoderChangedEventHandler encoderChanged = EncoderChanged;
            if (encoderChanged != null)
            {
                encoderChanged(sender ?? this, e);
            }
        }

        private void OnProxyEncoderRemoved(object sender, EntityDeletedEventArgs e)
        {
            EntityDeletedEventHandler encoderRemoved = EncoderRemoved;
            if (encoderRemoved != null)
            {
                encoderRemoved(sender ?? this, e);
            }
        }

        private void OnProxyUserChanged(object sender, UserChangedEventArgs e)
        {
            UserChangedEventHandler userChanged = UserChanged;
            if (userChanged != null)
            {
                userChanged(sender ?? this, e);
            }
        }

        private void OnProxyUserRemoved(object sender, EntityDeletedEventArgs e)
        {
            EntityDeletedEventHandler userRemoved = UserRemoved;
            if (userRemoved != null)
            {
                userRemoved(sender ?? this, e);
            }
        }

        /// <summary>
        /// If the timer was already disposed, the object is marked disposed, so later calls skip
        /// the timer entirely instead of throwing again.
        /// </summary>
        private void ChangeReconnectionTimer(int dueTime, int period)
        {
            if (m_isDisposed == false)
            {
                try
                {
                    m_reconnectTimer.Change(dueTime, period);
                }
                catch (ObjectDisposedException)
                {
                    m_isDisposed = true;
                }
            }
        }

        #endregion
    }
}
