using System;
using System.Net;
using System.Net.NetworkInformation;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Keep info about a transmission
    /// </summary>
    public sealed class TransmissionInfo
    {
        #region Public properties

        /// <summary>
        /// Gets the <see cref="Version"/> of the client.
        /// </summary>
        /// <value>The client version.</value>
        public Version ClientVersion { get; set; }

        /// <summary>
        /// Gets or sets the client end point.
        /// </summary>
        /// <value>
        /// The client end point.
        /// </value>
        public IPEndPoint EndPoint { get; set; }

        /// <summary>
        /// Gets or sets the physical address of the network interface.
        /// </summary>
        /// <value>
        /// The network interface.
        /// </value>
        public PhysicalAddress NetworkInterface { get; set; }

        /// <summary>
        /// The session associated with this transmission
        /// </summary>
        public string Session { get; set; }

        /// <summary>
        /// Gets or sets the stream identifier.
        /// </summary>
        /// <value>The stream identifier.</value>
        public int StreamIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the TCP callback.
        /// </summary>
        /// <value>
        /// The TCP callback.
        /// </value>
        public IRtspInterleavedSender TcpCallback { get; set; }

        /// <summary>
        /// Gets or sets the transport.
        /// </summary>
        /// <value>The transport.</value>
        public NetworkTransports Transport { get; set; }

        /// <summary>
        /// Gets the <see cref="Uri"/> of the stream.
        /// </summary>
        /// <value>
        /// The transmission URI.
        /// </value>
        public Uri Uri { get; private set; }

        /// <summary>
        /// (UDP only) Gets or sets a value indicating whether to bind udp sockets even if the transmission is never sent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [force udp bind]; otherwise, <c>false</c>.
        /// </value>
        public bool ForceUdpBind { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is local network traffic.
        /// </summary>
        /// <value><c>true</c> if this instance is local network traffic; otherwise, <c>false</c>.</value>
        public bool IsLocalNetworkTraffic { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmissionInfo"/> class.
        /// </summary>
        /// <param name="uri">The uri.</param>
        public TransmissionInfo(Uri uri)
        {
            // The defaults mean "no UDP bind unless needed", no specific network interface
            // (PhysicalAddress.None), and a version 1.0 client until the real version is known.
            Uri = uri;
            ForceUdpBind = false;
            // Use PhysicalAddress.None rather than null to mean "any interface", so comparisons do
            // not need a null check.
            NetworkInterface = PhysicalAddress.None;
            ClientVersion = new Version(1, 0);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a <see cref="String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // For logs only, in the form end point - stream identifier - transport [session];
            // EndPoint and Session may still be null and then print as empty.
            return string.Format("{0} - {1} - {2} [{3}]", EndPoint, StreamIdentifier, Transport, Session);
        }

        #endregion
    }
}
