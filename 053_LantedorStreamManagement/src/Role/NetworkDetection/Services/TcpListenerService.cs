/*
 * Listens for TCP test connections. Initialize stores the link configurations, and Start groups
 * them by destination endpoint, opens one TcpListener per group and accepts connections
 * asynchronously. Each accepted connection from a known source address raises a success result for
 * every configuration from that address and removes them. A listener stops once all its source
 * addresses have connected. A one-shot two-minute timer calls ServiceDomain.AutoDestroy unless
 * Start resets it, and Stop stops all listeners and auto-destroys. Initialize must run before
 * Start or Stop, since both use m_listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    public class TcpListenerService : LantedorService, ITcpListenerService
    {
        /// <summary>
        /// One-shot timer that calls ServiceDomain.AutoDestroy when it expires. Start re-arms it.
        /// </summary>
        private Timer m_autoDestroyTimer;

        private int m_autoDestroyTimerValue = 2 * 60 * 1000; // two minutes

        private List<LinkConfiguration> m_linkConfigurations;

        private List<TcpListener> m_listeners;

        public event EventHandler<NetworkTestEventArg> OnResult;

        public TcpListenerService()
            : base()
        {
            // The due time is in milliseconds, and a period of 0 makes the timer fire only once.
            m_autoDestroyTimer = new Timer(OnAutoDestroyTimer, null, m_autoDestroyTimerValue, 0);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            m_autoDestroyTimer.Dispose();
        }

        private void OnAutoDestroyTimer(object obj)
        {
            ServiceDomain.AutoDestroy();
        }
        /// <summary>
        /// Initializes the service.
        /// </summary>
        /// <param name="linkConfigurations">The tcp link configurations.</param>
        public void Initialize(List<LinkConfiguration> linkConfigurations)
        {
            // Replaces any earlier listener list, so listeners from a previous Start are no longer
            // reached by Stop.
            m_linkConfigurations = linkConfigurations;
            m_listeners = new List<TcpListener>();
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="testTimout">The timeout of the test.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity",
            Justification = "To be analysed when the Test Network Topology feature is ready")]
        public void Start(TestParameters testTimout)
        {
            ServiceLogger.TraceInformation("start listening");
            // Configurations sharing a destination share one listener. For example, destinations
            // A:5000, A:5000 and B:6000 give two listeners.
            var localEpsAndConfigGroups = m_linkConfigurations.ToLookup(config => config.Link.Destination);

            foreach (var group in localEpsAndConfigGroups)
            {
                try
                {
                    // Within one destination, the configurations are keyed by source IP address,
                    // so each key lists every link from that address. The accept callback captures
                    // this dictionary, and entries are removed as sources connect.
                    var sourceDictionnary = group
                        .ToLookup(config => config.Link.Source.Address)
                        .ToDictionary(group2 => group2.Key, group2 => group2);

                    ServiceLogger.TraceInformation("binding tcp client to local endpoint {0}", group.Key);
                    var listener = new TcpListener(group.Key);
                    // The listener is recorded before Start is called, so Stop can reach it even
                    // if starting it throws.
                    lock (m_listeners)
                    {
                        m_listeners.Add(listener);
                    }

                    listener.Start();

                    ServiceLogger.TraceInformation("listening on :{0}", group.Key);

                    // Declaring the variable first lets the lambda refer to itself and re-arm the
                    // accept after each connection.
                    AsyncCallback callback = null;
                    callback = async =>
                    {
                        TcpClient remoteClient = null;

                        try
                        {
                            // EndAcceptTcpClient throws once the listener has been stopped. The
                            // catch below logs that and does not re-arm.
                            remoteClient = listener.EndAcceptTcpClient(async);
                            var remoteEp = remoteClient.Client.RemoteEndPoint as IPEndPoint;
                            ServiceLogger.TraceInformation("connection established with {0}", remoteEp);
                            var configs = Enumerable.Empty<LinkConfiguration>();

                            // The configurations are taken and removed under the lock, so a second
                            // connection from the same address reports nothing. An unknown address
                            // leaves configs empty.
                            lock (sourceDictionnary)
                            {
                                if (sourceDictionnary.ContainsKey(remoteEp.Address))
                                {
                                    configs = sourceDictionnary[remoteEp.Address];
                                    sourceDictionnary.Remove(remoteEp.Address);
                                }
                            }
                            
                            if (configs.Any())
                            {
                                ServiceLogger.TraceInformation("connection received on :{0}", remoteEp);
                            }
                            foreach(var config in configs)
                            {
                                InvokeOnResult(new NetworkTestEventArg(config, true));
                            }

                            // Accepting continues until every source address of this destination
                            // has connected. Then the listener is stopped, which ends the loop.
                            if (sourceDictionnary.Count != 0)
                            {
                                listener.BeginAcceptTcpClient(callback, null);
                            }
                            else
                            {
                                ServiceLogger.TraceInformation("stopping client");
                                listener.Stop();
                            }
                        }
                        catch (Exception e)
                        {
                            ServiceLogger.TraceInformation(e);
                        }
                        finally
                        {
                            // The accepted connection only proves reachability, so it is closed on
                            // every path.
                            if (remoteClient != null)
                            {
                                remoteClient.Close();
                            }
                        }
                    };

                    listener.BeginAcceptTcpClient(callback, null);
                }
                catch (Exception e)
                {
                    // A setup failure for one destination is logged with the configurations it
                    // covers. No result event is raised for them, and the loop moves on to the
                    // next destination.
                    var builder = new StringBuilder(String.Format("error while initilizing listener on address {0}", group.Key));
                    builder.AppendFormat("these links will not be tested : {0}", string.Join("\n", group));
                    ServiceLogger.TraceInformation(e, builder.ToString());
                }
            }
            
            // Restarts the two-minute auto-destroy countdown from the end of Start.
            m_autoDestroyTimer.Change(m_autoDestroyTimerValue, 0);
        }

        ///<summary>
        /// Stops the service
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception")]
        public void Stop()
        {
            try
            {
                ServiceLogger.TraceInformation("service stopping");
                // The finally block makes AutoDestroy run even if stopping a listener throws.
                foreach (var listener in m_listeners)
                {
                    listener.Stop();
                }
            }
            finally
            {
                AutoDestroy();
            }
        }

        private void InvokeOnResult(NetworkTestEventArg e)
        {
            // Copying the delegate first keeps an unsubscribe between the null check and the call
            // from causing a NullReferenceException.
            var handler = OnResult;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Implements INetworkDetectionService.ServiceId explicitly by returning the inherited
        /// ServiceId.
        /// </summary>
        string INetworkDetectionService.ServiceId
        {
            get { return ServiceId; }
        }
    }
}
