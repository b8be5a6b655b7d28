/*
 * Hands out UDP ports from a configurable range to named callers and records each one in a shared
 * dictionary; every change to that record happens under a lock on the dictionary. GetPort asks the
 * current dispenser for a port, excluding the fixed ports and those already assigned, then wraps
 * it in an AllocatedPort that can bind IPv4 and IPv6 UDP sockets to hold it. A caller then takes
 * one family's socket with GetSocketForPort, which closes the other family's socket, and can
 * rebind it with RenewSocketForPort. ReleasePort closes the sockets and frees the number. SetRange
 * replaces the dispenser, and DefaultPortDispenser moves its starting point through the range on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// This port allocator is being used to dispense port for all unicast port usage.
    /// </summary>
    public static class UnicastPortAllocator
    {
        public const int DefaultMaxPort = 6500;
        public const int DefaultMinPort = 6000;

        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(UnicastPortAllocator));
        /// <summary>
        /// Excluded from every request whatever the range is; GetStatus lists only those that fall
        /// inside the current range.
        /// </summary>
        private static readonly ICollection<int> s_alwaysExcludedPort = new[] { 6005, 6006 };
        /// <summary>
        /// Keyed by port number. This dictionary is also the lock object for all allocator state.
        /// </summary>
        private static readonly Dictionary<int, AllocatedPort> s_usedPorts = new Dictionary<int, AllocatedPort>();
        private static int s_maxPort = DefaultMaxPort;
        private static int s_minPort = DefaultMinPort;
        /// <summary>
        /// Replaced by SetRange, either with a caller-supplied dispenser or with a new default one
        /// for the new range.
        /// </summary>
        private static IPortDispenser s_portDispenser = new DefaultPortDispenser(DefaultMinPort, DefaultMaxPort);

        #region Static Methods

        /// <summary>
        /// Gets a un-used port from the defined range. This will lock (and keep) the port so no other process can use it.
        /// </summary>
        /// <param name="friendlyName">Name of the friendly.</param>
        /// <param name="createSocket">if set to <c>true</c> [create socket].</param>
        /// <returns>A free port</returns>
        public static int GetPort(string friendlyName, bool createSocket = true)
        {
            // Getting a port and recording it happen under one lock, so two callers cannot both
            // receive a port that is not yet recorded.
            lock (s_usedPorts)
            {
                // Take the ports automatically excluded or already assigned to another request into account
                int port = s_portDispenser.GetNextPort(s_alwaysExcludedPort.Union(s_usedPorts.Keys).ToList());
                // -1 means the dispenser found no free port. The warning, the allocation trace and
                // the status text in the exception all help diagnose a full range.
                if (port == -1)
                {
                    var allExclusions = s_alwaysExcludedPort.Union(s_usedPorts.Select(pair => pair.Key)).ToList();
                    s_logger.TraceWarning(new TraceEntry("Port allocation failed for {0}. ", friendlyName).
                        SetDetailedMessage("{0} - {1} Starting port {2}\r\nExcluding {3}", s_minPort, s_maxPort, s_portDispenser.PeekNextPort(), string.Join(",", allExclusions)));
                    TracePortAllocation();
                    string status = GetStatus();
                    throw new UnicastPortAllocationException($"Could not get udp port for {friendlyName}\r\n\r\n{status}");
                }

                // The AllocatedPort is built before Add runs. If binding its sockets throws, the
                // exception leaves GetPort and nothing is recorded. Add throws on a duplicate key;
                // the exclusion list passed above is what keeps the returned port out of the keys.
                s_usedPorts.Add(port, new AllocatedPort(friendlyName, port, createSocket));
                s_logger.Debug?.Trace(new TraceEntry("Assigning port {0} to {1}. ({2} ports assigned, next starting port {3})...", port, friendlyName, s_usedPorts.Count,
                    s_portDispenser.PeekNextPort()).SetDetailedMessage(GetStatus()));
                return port;
            }
        }

        /// <summary>
        /// Gets the socket for port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="addressFamily">The address family.</param>
        /// <returns></returns>
        public static Socket GetSocketForPort(int port, AddressFamily addressFamily)
        {
            lock (s_usedPorts)
            {
                // Returns null for a port this allocator does not hold. Otherwise only the
                // requested family's socket is kept.
                if (s_usedPorts.TryGetValue(port, out var allocatedPort))
                {
                    return allocatedPort.ReleaseUnusedFamily(addressFamily);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the status of the allocator.
        /// </summary>
        /// <returns></returns>
        public static string GetStatus()
        {
            var statusBuilder = new StringBuilder();

            // With the default 6000–6500 range, both 6005 and 6006 fall inside it and appear in
            // the status.
            var excludedInRange = s_alwaysExcludedPort.Where(p => s_minPort <= p && p <= s_maxPort).ToList();
            string excludedStatus = null;
            if (excludedInRange.Any())
            {
                excludedStatus = string.Format("Excluded: {0}", excludedInRange.StringJoin(", "));
            }

            lock (s_usedPorts)
            {
                statusBuilder.AppendLine("---------------------------------------------------------");
                statusBuilder.AppendLine("Number of incomming ports assigned: {0}", s_usedPorts.Count);
                statusBuilder.AppendLine("Next starting port: {0} ({1})", s_portDispenser.PeekNextPort(), s_portDispenser.GetType());
                statusBuilder.AppendLine("Range: {0} - {1}", s_minPort, s_maxPort);
                if (!string.IsNullOrEmpty(excludedStatus))
                {
                    statusBuilder.AppendLine(excludedStatus);
                }
                // With nothing assigned, the status stops after the header lines.
                if (s_usedPorts.Count == 0)
                {
                    return statusBuilder.ToString();
                }
                statusBuilder.AppendLine();
                statusBuilder.AppendLine("Assignation:");
                // SortedList orders the entries by port number, so the assignation list is printed
                // in ascending order.
                var orderedPorts = new SortedList<int, AllocatedPort>(s_usedPorts);
                int index = 0;
                foreach (var portToFriendlyName in orderedPorts)
                {
                    int portNum = portToFriendlyName.Key;
                    string friendlyName = portToFriendlyName.Value.FriendlyName;
                    statusBuilder.AppendLine($"  {++index}. {portNum} - {friendlyName}");
                }
            }

            return statusBuilder.ToString();
        }

        /// <summary>
        /// Releases all ports.
        /// </summary>
        public static void ReleaseAllPorts()
        {
            lock (s_usedPorts)
            {
                s_logger.Info?.Trace("Releasing all {0} ports.", s_usedPorts.Count);
                // Disposing each AllocatedPort closes its sockets before the dictionary is
                // cleared.
                foreach (KeyValuePair<int, AllocatedPort> port in s_usedPorts)
                {
                    port.Value.Dispose();
                }
                s_usedPorts.Clear();
            }
        }

        /// <summary>
        /// Release the specified (previously acquired) port to be used by other process.
        /// </summary>
        /// <param name="port">The port.</param>
        public static void ReleasePort(int port)
        {
            lock (s_usedPorts)
            {
                string name = "Unknown";
                // An unknown port is not an error; it is only logged with the name "Unknown".
                if (s_usedPorts.TryGetValue(port, out var allocatedPort))
                {
                    name = allocatedPort.FriendlyName;
                    allocatedPort.Dispose();
                    s_usedPorts.Remove(port);
                }
                s_logger.Info?.Trace("Releasing port {0} ({1}). ({2} ports assigned)", port, name, s_usedPorts.Count);
            }
        }

        /// <summary>
        /// Sets the range of ports to dispense from.
        /// </summary>
        /// <param name="minPort">The minimum port.</param>
        /// <param name="maxPort">The maximum port.</param>
        /// <param name="portDispenser"></param>
        public static void SetRange(int minPort, int maxPort, IPortDispenser portDispenser = null)
        {
            lock (s_usedPorts)
            {
                // Rejects an empty or inverted range, for example 6000–6000 or 6500–6000.
                if (maxPort <= minPort)
                {
                    throw new UnicastPortAllocationException($"Invalid port range.  MaxPort must be higher than MinPort ({minPort} - {maxPort})");
                }
                // The same range with no custom dispenser keeps the existing dispenser and its
                // current starting point.
                if (s_minPort == minPort && s_maxPort == maxPort && portDispenser == null)
                {
                    return;
                }

                // Ports already allocated are kept even if they lie outside the new range; the
                // call only warns.
                if (s_usedPorts.Count != 0)
                {
                    s_logger.Warning?.Trace($"Calling SetRange when ports have already been allocated ({s_usedPorts.Count} port allocated) yields unknown results (was {s_minPort} - {s_maxPort} changing to {minPort} - {maxPort})");
                }

                // A new default dispenser starts again at minPort.
                s_portDispenser = portDispenser ?? new DefaultPortDispenser(minPort, maxPort);
                s_minPort = minPort;
                s_maxPort = maxPort;
                s_logger.Info?.Trace("Port range set from {0} to {1}", s_minPort, s_maxPort);
            }
        }

        private static void TracePortAllocation()
        {
            // The per-port listing is built only when performance tracing is enabled.
            if (s_logger.IsPerformanceEnabled)
            {
                // The second figure is max minus min, so the default range shows 500.
                var traceEntry = new TraceEntry("{0}/{1} ({2} - {3}) allocated ports", s_usedPorts.Count, s_maxPort - s_minPort, s_minPort, s_maxPort);
                var stringBuilder = new StringBuilder();
                int index = 0;
                foreach (KeyValuePair<int, AllocatedPort> allocatedPort in s_usedPorts)
                {
                    int port = allocatedPort.Key;
                    string friendlyName = allocatedPort.Value.FriendlyName;
                    stringBuilder.AppendFormat("\t{0}. {1} - {2}{3}", ++index, port, friendlyName, Environment.NewLine);
                }
                traceEntry.DetailedMessage = stringBuilder.ToString();
                s_logger.TracePerformance(traceEntry);
            }
        }

        /// <summary>
        /// Renews the socket for port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="addressFamily">The address family.</param>
        /// <returns></returns>
        public static Socket RenewSocketForPort(int port, AddressFamily addressFamily)
        {
            lock (s_usedPorts)
            {
                // Returns null for an unknown port, or when the requested family has no socket.
                if (s_usedPorts.TryGetValue(port, out var allocatedPort))
                {
                    return allocatedPort.Renew(addressFamily);
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Reserves one port for a named user by keeping UDP sockets bound to it, one per supported
        /// address family, until disposed.
        /// </summary>
        private class AllocatedPort : Loggable
        {
            private Socket m_lockedIPv4Socket;
            private Socket m_lockedIPv6Socket;

            #region Properties

            public string FriendlyName { get; }

            #endregion

            #region Constructors

            public AllocatedPort(string friendlyName, int port, bool createSocket) : base(friendlyName)
            {
                FriendlyName = friendlyName;

                // With createSocket false, only the number is reserved; a later
                // ReleaseUnusedFamily on it throws because no socket exists.
                if (createSocket)
                {
                    if (Socket.OSSupportsIPv4)
                    {
                        // A failed bind throws out of the constructor and so out of GetPort.
                        m_lockedIPv4Socket = CreateSocket(new IPEndPoint(System.Net.IPAddress.Any, port));
                    }

                    if (Socket.OSSupportsIPv6)
                    {
                        m_lockedIPv6Socket = CreateSocket(new IPEndPoint(System.Net.IPAddress.IPv6Any, port));
                    }
                    Logger.Debug?.Trace($"Sucessfully created a socket bound to port {port}");
                }
            }

            private static Socket CreateSocket(IPEndPoint endpoint)
            {
                var socket = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                // ReuseAddress is set before Bind so another socket can bind the same address and
                // port. Renew relies on this to rebind the end point the old socket used.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                socket.Bind(endpoint);
                return socket;
            }

            #endregion

            #region Overrides

            protected override void OnDispose()
            {
                DisposeSocket(m_lockedIPv4Socket);
                m_lockedIPv4Socket = null;
                DisposeSocket(m_lockedIPv6Socket);
                m_lockedIPv6Socket = null;
                base.OnDispose();
            }

            #endregion

            /// <summary>
            /// Keeps and returns the socket of the requested family and closes the other. A second
            /// call with the other family finds that socket already null and throws.
            /// </summary>
            public Socket ReleaseUnusedFamily(AddressFamily familyToRelease)
            {
                Socket socket;
                if (familyToRelease == AddressFamily.InterNetwork)
                {
                    socket = m_lockedIPv4Socket;
                    DisposeSocket(m_lockedIPv6Socket);
                    m_lockedIPv6Socket = null;
                }
                else
                {
                    socket = m_lockedIPv6Socket;
                    DisposeSocket(m_lockedIPv4Socket);
                    m_lockedIPv4Socket = null;
                }

                if (socket == null)
                {
                    throw new NullReferenceException("Socket was requested from a NonCreatedSocket AllocatedPort (or did we called ReleaseUnusedSocket twice with ipv4 and ipv6?).");
                }

                return socket;
            }

            private static void DisposeSocket(Socket socket)
            {
                if (socket != null)
                {
                    try
                    {
                        // Shutdown can throw SocketException; it is ignored so that Close still
                        // runs.
                        socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                        // Means that we never sent a transmission to this destination.
                    }

                    socket.Close();
                }
            }

            /// <summary>
            /// Renews this instance.
            /// </summary>
            /// <returns></returns>
            public Socket Renew(AddressFamily family)
            {
                // Rebinds a new socket to the exact local end point of the old one. Returns null
                // when that family's socket was never created or was already released.
                if (family == AddressFamily.InterNetwork && m_lockedIPv4Socket != null)
                {
                    IPEndPoint endPoint = (IPEndPoint)m_lockedIPv4Socket.LocalEndPoint;
                    DisposeSocket(m_lockedIPv4Socket);
                    m_lockedIPv4Socket = CreateSocket(endPoint);

                    return m_lockedIPv4Socket;
                }
                else if (family == AddressFamily.InterNetworkV6 && m_lockedIPv6Socket != null)
                {

                    IPEndPoint endPoint = (IPEndPoint)m_lockedIPv6Socket.LocalEndPoint;
                    DisposeSocket(m_lockedIPv6Socket);
                    m_lockedIPv6Socket = CreateSocket(endPoint);

                    return m_lockedIPv6Socket;
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Picks a rotating start point in [minPort, maxPort] and leaves the actual free-port search to
    /// UdpPortProvider.
    /// </summary>
    public class DefaultPortDispenser : IPortDispenser
    {
        private readonly int m_minPort;
        private readonly int m_maxPort;
        private int m_next;

        public DefaultPortDispenser(int minPort, int maxPort)
        {
            m_minPort = m_next = minPort;
            m_maxPort = maxPort;
        }

        public int GetNextPort(ICollection<int> exclusions)
        {
            // Post-increment returns the current start point and then advances it, wrapping after
            // the maximum. With 6000–6500, a call that returns 6500 sets m_next back to 6000.
            int next = m_next++;
            if (m_next > m_maxPort)
            {
                m_next = m_minPort;
            }

            // next is only where the search begins; the port returned may differ, or be -1 when
            // none is free.
            return UdpPortProvider.GetFreePort(m_minPort, m_maxPort, next, exclusionLists: new[] { exclusions });
        }

        public int PeekNextPort()
        {
            // Shows the start point for the next call without advancing it.
            return m_next;
        }
    }
}
