/*
 * Sends UDP test packets for each link configuration, carrying the configuration's 16-byte Guid.
 * Unicast links get a client bound to the link source and connected to its destination. Multicast
 * links get an unbound client with a multicast TTL, which sends to the group endpoint. Each
 * completed send starts the next one, so packets flow back to back until Stop sets m_stop or
 * TimeOut elapses. UdpListenerService matches these Guids. Initialize must run before Start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Threading;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Net;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>
    /// Service that sends udp packets to the IP multicast group.
    /// </summary>
    public class UdpSenderService : LantedorService, IUdpSenderService
    {
        /// <summary>
        /// The TTL applied to multicast sockets in CreateUdpClient.
        /// </summary>
        private const int MultcastTimeToLive = 50;

        private Timer m_autoDestroyTimer;

        private int m_autoDestroyTimerValue = 2 * 60 * 1000; // two minutes

        private List<LinkConfiguration> m_linkConfigurations;

        /// <summary>
        /// Read by every send loop after each completed send.
        /// </summary>
        private bool m_stop;

        public UdpSenderService()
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
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="testTimout">The timeout of the test.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        public void Start(TestParameters testTimout)
        {
            ServiceLogger.TraceDebug("start sending");
            try
            {
                // An exception for one link skips the remaining links and the timer restart. The
                // catch below only logs it.
                foreach (var linkConfiguration in m_linkConfigurations)
                {
                    var clientInfo = CreateUdpClient(linkConfiguration);
                    StartClients(clientInfo, testTimout);

                }
                // Restarts the two-minute auto-destroy countdown once all links have started.
                m_autoDestroyTimer.Change(m_autoDestroyTimerValue, 0);
            }
            catch (Exception e)
            {
                ServiceLogger.TraceInformation(e, e.Message);
            }
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        public void Stop()
        {
            try
            {
                ServiceLogger.TraceDebug("service stopping");
                // This only sets the flag. Each send loop closes its own client after its next
                // send completes.
                m_stop = true;
            }
            finally
            {
                AutoDestroy();
            }
        }

        /// <summary>
        /// Creates the UDP client from a link configuration.
        /// </summary>
        /// <param name="linkConfiguration">The link configuration.</param>
        /// <returns>The UDP client for a given link.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private UdpClientInfo CreateUdpClient(LinkConfiguration linkConfiguration)
        {
            UdpClientInfo result;
            // Null for plain link configurations, which take the unicast branch.
            var multicastConfig = linkConfiguration as MulticastLinkConfiguration;
            var isMulticast = multicastConfig != null;

            ServiceLogger.TraceDebug("connecting to {0}", linkConfiguration.Link.Destination);

            if (!isMulticast)
            {
                // Binds to the link's source endpoint. The Connect call below sets the default
                // remote, so later sends need no endpoint.
                var udp = new UdpClient(linkConfiguration.Link.Source);
                result = new UdpClientInfo(udp, linkConfiguration);

                udp.Connect(linkConfiguration.Link.Destination);
            }
            else
            {
                // A multicast client is left unbound and uses the group's address family. The
                // group endpoint is given with each send.
                result = new UdpClientInfo(new UdpClient(multicastConfig.MulticastEndPoint.Address.AddressFamily), linkConfiguration);
                // The option level must match the address family: IPv6 groups use
                // SocketOptionLevel.IPv6 and IPv4 groups use SocketOptionLevel.IP.
                var level = multicastConfig.MulticastEndPoint.Address.IsIPv6()
                    ? SocketOptionLevel.IPv6
                    : SocketOptionLevel.IP;

                result.UdpClient.Client.SetSocketOption(
                    level,
                    SocketOptionName.MulticastTimeToLive,
                    MultcastTimeToLive);
            }

            return result;
        }

        /// <summary>
        /// Gets the asynchronous callback.
        /// </summary>
        /// <param name="linkConfiguration">The link configuration.</param>
        /// <param name="udpClient">The UDP client.</param>
        /// <param name="testBegin">The test begin.</param>
        /// <param name="testTimout">The test timeout length.</param>
        /// <param name="multicast">if set to <c>true</c> [multicast].</param>
        /// <param name="magicPacket">The magic packet.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>
        /// The callback used in the Begin Send method
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        private AsyncCallback GetAsyncCallback(LinkConfiguration linkConfiguration, UdpClient udpClient,
            DateTime testBegin, TestParameters testTimout, bool multicast, byte[] magicPacket, AsyncCallback callback)
        {
            // The returned callback finishes one send and starts the next, registering the
            // callback argument each time. Together they form the send loop.
            return async =>
            {
                try
                {
                    try
                    {
                        // A failed send is logged but does not end the loop. Only m_stop or the
                        // timeout do.
                        udpClient.EndSend(async);
                    }
                    catch (Exception ex)
                    {
                        ServiceLogger.TraceError(ex);
                    }

                    // Checked after every completed send. No delay comes between sends, so sending
                    // continues back to back until this condition holds.
                    if (m_stop || (DateTime.UtcNow - testBegin) > testTimout.TimeOut)
                    {
                        ServiceLogger.TraceDebug("closing");
                        udpClient.Close();
                    }
                    else
                    {
                        // This is non-null whenever multicast is true, because both come from the
                        // same configuration.
                        var multicastConfig = linkConfiguration as MulticastLinkConfiguration;
                        ServiceLogger.TraceDebug("sending Data to {0}", linkConfiguration.Link.Destination);
                        if (!multicast)
                        {
                            ServiceLogger.TraceDebug("sending packet in unicast  {0}", new Guid(magicPacket));
                            udpClient.BeginSend(magicPacket, magicPacket.Length, callback, null);
                        }
                        else
                        {

                            ServiceLogger.TraceDebug("sending packet in multicast {0}", new Guid(magicPacket));

                            // The multicast client is not connected, so every send names the group
                            // endpoint.
                            udpClient.BeginSend(magicPacket, magicPacket.Length, multicastConfig.MulticastEndPoint, callback, null);
                        }

                    }
                }
                catch (Exception e)
                {
                    ServiceLogger.TraceInformation(e);
                }
            };
        }

        /// <summary>
        /// Starts the clients.
        /// </summary>
        /// <param name="udpClientInfo">The udp client info.</param>
        /// <param name="testTimout">The test timeout length.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        private void StartClients(UdpClientInfo udpClientInfo, TestParameters testTimout)
        {
            var linkConfiguration = udpClientInfo.LinkConfiguration;
            var udpClient = udpClientInfo.UdpClient;
            var multicastConfig = linkConfiguration as MulticastLinkConfiguration;
            var isMulticast = multicastConfig != null;

            // Guid.ToByteArray yields 16 bytes, the exact size UdpListenerService accepts.
            var magicPacket = linkConfiguration.Guid.ToByteArray();
            var testBegin = DateTime.UtcNow;

            AsyncCallback callback = null;

            // The lambda reads the callback variable when a send completes. By then it holds the
            // callback built here, so each completion starts the next send.
            callback = GetAsyncCallback(linkConfiguration, udpClient, testBegin, testTimout, isMulticast, magicPacket, result => callback(result));
            if (!isMulticast)
            {
                ServiceLogger.TraceDebug("sending packet in unicast  {0}", new Guid(magicPacket));

                // This first send starts the loop, and later sends come from the callback.
                udpClient.BeginSend(magicPacket, magicPacket.Length, callback, null);
            }
            else
            {
                ServiceLogger.TraceDebug("sending packet in multicast {0}", new Guid(magicPacket));

                // The first multicast send goes to the group endpoint, and the callback issues the
                // rest.
                udpClient.BeginSend(magicPacket, magicPacket.Length, multicastConfig.MulticastEndPoint, callback, null);

            }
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
