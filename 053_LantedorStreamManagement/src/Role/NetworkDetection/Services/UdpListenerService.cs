/*
 * Receives UDP test packets. Start binds one UdpClient to each distinct destination endpoint and
 * joins the multicast groups of any multicast links in that group. Each client runs its own
 * asynchronous receive loop. A 16-byte payload is read as a Guid, and a matching pending
 * configuration is removed from a shared dictionary and reported as a success. A loop ends when
 * every Guid has arrived, Stop is called, setup fails or TimeOut has passed. Configurations still
 * pending at that point are reported as failures. Initialize must run before Start or Stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Net;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    public class UdpListenerService : LantedorService, IUdpListenerService
    {
        private Timer m_autoDestroyTimer;

        private int m_autoDestroyTimerValue = 2 * 60 * 1000; // two minutes

        /// <summary>
        /// Clients are kept so Stop can close them. Access is locked because Start and Stop may
        /// overlap.
        /// </summary>
        private List<UdpClient> m_clientList;

        private List<LinkConfiguration> m_linkConfigurations;

        /// <summary>
        /// Shared by every receive loop. It is set by Stop, by a failed group setup or when the
        /// last expected Guid arrives, and each loop checks it after its next completion.
        /// </summary>
        private bool m_stop;

        public event EventHandler<NetworkTestEventArg> OnResult;

        public UdpListenerService()
            : base()
        {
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
        /// <param name="linkConfigurations">The udp link configurations.</param>
        public void Initialize(List<LinkConfiguration> linkConfigurations)
        {
            m_linkConfigurations = linkConfigurations;
            m_clientList = new List<UdpClient>();
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="testTimout">The timeout of the test.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "To be fixed by MI 75374")]
        [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
        public void Start(TestParameters testTimout)
        {
            ServiceLogger.TraceDebug("start listening");

            // Pending configurations keyed by Guid, shared by all receive loops. A duplicate Guid
            // makes ToDictionary throw before any client is bound.
            var sourceGuidDictionnary = m_linkConfigurations.ToDictionary(source => source.Guid);

            // Configurations with the same destination share one bound client.
            var groups = m_linkConfigurations.ToLookup(config => config.Link.Destination);

            foreach (var group in groups)
            {
                UdpClient client = null;
                try
                {

                    ServiceLogger.TraceDebug("binding udpClient to local endpoint {0}", group.Key);
                    // Binding fails if the endpoint is unusable, and the catch below then reports
                    // this group's links as failed.
                    client = new UdpClient(group.Key);

                    lock (m_clientList)
                    {
                        m_clientList.Add(client);
                    }
                    
                    // Only multicast configurations add groups to join, and Distinct joins each
                    // group address once per client. Unicast links simply receive on the bound
                    // endpoint.
                    var multicastAddresses = group
                        .OfType<MulticastLinkConfiguration>()
                        .Select(multicastConfig => multicastConfig.MulticastEndPoint.Address)
                        .Distinct();

                    foreach (var multicastAddress in multicastAddresses)
                    {
                        ServiceLogger.TraceDebug("joining multicast group :{0} - localEp : {1} ", multicastAddress, group.Key.Address);
                        // Uses the JoinMulticastGroup(IPAddress, int) overload, whose second
                        // argument is a time-to-live of 50.
                        client.JoinMulticastGroup(multicastAddress, 50);
                    }

                    StartListener(sourceGuidDictionnary, testTimout, client);
                }
                catch (Exception e)
                {
                    ServiceLogger.TraceInformation(e);
                    // Each configuration of the failed group that is still pending is removed and
                    // reported as a failure. The Remove result keeps it from being reported twice.
                    lock (sourceGuidDictionnary)
                    {
                        foreach (var config in group)
                        {
                            if (sourceGuidDictionnary.Remove(config.Guid))
                            {
                                InvokeOnResult(new NetworkTestEventArg(config, false));
                            }
                        }
                    }
                    // The flag is set only when the client was created. It then stops every other
                    // receive loop at its next completion.
                    if (client != null)
                    {
                        m_stop = true;
                        client.Close();
                    }
                }
            }

            // Restarts the two-minute auto-destroy countdown.
            m_autoDestroyTimer.Change(m_autoDestroyTimerValue, 0);
        }

        /// <summary>
        /// Stop the service.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        public void Stop()
        {
            try
            {
                ServiceLogger.TraceDebug("listener service stopping");
                // Closing a client ends its pending receive: EndReceive throws and the callback's
                // finally sees m_stop, so configurations still pending are reported as failures.
                m_stop = true;
                lock (m_clientList)
                {
                    foreach (var client in m_clientList)
                    {
                        client.Close();
                    }
                }
            }
            finally
            {
                AutoDestroy();
            }
        }

        private void InvokeOnResult(NetworkTestEventArg e)
        {
            var handler = OnResult;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        private void StartListener(Dictionary<Guid, LinkConfiguration> sourceGuidDictionnary, TestParameters testTimout, UdpClient udpClient)
        {
            // The timeout is measured per client, from the moment its receive loop starts.
            var testBegin = DateTime.UtcNow;
            AsyncCallback callback = null;
            // The callback refers to itself so the finally block can issue the next BeginReceive.
            callback = async =>
            {
                IPEndPoint remoteEp = null;

                try
                {
                    // EndReceive fills remoteEp with the sender's address for logging.
                    var receivedData = udpClient.EndReceive(async, ref remoteEp);
                    ServiceLogger.TracePerformance("bytes received from:{0} size:{1}", remoteEp, receivedData.Length);
                    // Only payloads of exactly 16 bytes, a Guid's size, are examined. Other
                    // packets are ignored, but the loop still continues.
                    if (receivedData.Length == 16)
                    {
                        var guid = new Guid(receivedData);
                        LinkConfiguration config;

                        lock (sourceGuidDictionnary)
                        {
                            // The entry is removed under the lock, so a repeated packet with the
                            // same Guid is reported once. An unknown or already-seen Guid leaves
                            // config null.
                            if (sourceGuidDictionnary.TryGetValue(guid, out config))
                            {
                                sourceGuidDictionnary.Remove(guid);
                                ServiceLogger.TraceInformation("received known Guid:{0} Source:{1} Destination:{2}", guid, config.Link.Source, config.Link.Destination);
                            }
                            // When the last pending Guid arrives, every loop stops after its next
                            // completion.
                            if (sourceGuidDictionnary.Count == 0)
                            {
                                m_stop = true;
                            }
                        }
                        // The bytes are compared against the found configuration's Guid, and
                        // success is raised only when a configuration was found.
                        if (config != null && receivedData.SequenceEqual(config.Guid.ToByteArray()))
                        {

                            InvokeOnResult(new NetworkTestEventArg(config, true));
                        }
                        else
                        {
                            ServiceLogger.TraceDebug("received unknown guid {0}", guid);
                        }
                    }
                }
                catch (Exception e)
                {
                    ServiceLogger.TraceInformation(e);

                }
                finally
                {

                    // Runs after every completion, including errors. The timeout is evaluated only
                    // here, so it takes effect when the next packet or error completes a receive.
                    if (m_stop || DateTime.UtcNow - testBegin > testTimout.TimeOut)
                    {
                        ServiceLogger.TraceDebug("closing");
                        lock (sourceGuidDictionnary)
                        {
                            // Every configuration still pending is reported as failed. The entries
                            // are left in the dictionary.
                            foreach (var source in sourceGuidDictionnary)
                            {
                                ServiceLogger.TraceInformation("Not received Guid:{0} Source:{1} Destination:{2}", source.Key, source.Value.Link.Source, source.Value.Link.Destination);

                                InvokeOnResult(new NetworkTestEventArg(source.Value, false));
                            }
                        }
                        udpClient.Close();
                    }
                    else
                    {
                        // Re-arms the receive so the loop continues.
                        udpClient.BeginReceive(callback, null);
                    }
                }
            };

            udpClient.BeginReceive(callback, null);
        }

        /// <summary>
        /// Implements INetworkDetectionService.ServiceId explicitly through the inherited
        /// ServiceId.
        /// </summary>
        string INetworkDetectionService.ServiceId
        {
            get { return ServiceId; }
        }
    }
}
