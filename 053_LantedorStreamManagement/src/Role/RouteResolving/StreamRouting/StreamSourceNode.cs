#pragma warning disable 0618
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Role.DataLayer;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    /// Represents a Stream source node in the route
    /// </summary>
    public class StreamSourceNode : StreamRouteNode
    {
        protected IFusionStreamUri m_outputtedFusionStream;

        /// <summary>
        /// Indicates if this source is a federated stream.
        /// </summary>
        public bool IsFederatedStream
        {
            get
            {
                // A stream is federated only when its first locator id is non-empty; a null
                // StreamLocatorIds throws here.
                return StreamLocatorIds.Any() && StreamLocatorIds.First() != Guid.Empty;
            }
        }

        /// <summary>
        /// Outputted Fusion stream
        /// </summary>
        public virtual IFusionStreamUri OutputtedFusionStream
        {
            get => m_outputtedFusionStream;
            set => m_outputtedFusionStream = value;
        }

        /// <summary>
        /// Supported transports
        /// </summary>
        public NetworkTransports OutputTransport { get; set; }

        /// <summary>
        /// Source for the stream
        /// </summary>
        public IFusionUriPath Source
        {
            get
            {
                // This reads the backing field, not the virtual OutputtedFusionStream, so a
                // filter's Source keeps the original path rather than the rebuilt filter URI.
                return m_outputtedFusionStream.Path;
            }
        }

        /// <summary>
        ///  The master stream owner of the stream.
        /// </summary>
        public StreamOwnerInfo MasterStreamOwner
        {
            get
            {
                return StreamOwners.MasterStreamOwner;
            }
        }

        /// <summary>
        /// List of stream owners
        /// </summary>
        public StreamOwnerList StreamOwners { get; private set; }

        /// <summary>
        /// Streaming Server addresses indexed by their StreamLocatorID.
        /// </summary>
        public Dictionary<Guid, IEnumerable<IPEndPoint>> StreamOwnersRtspAddresses { get; set; }

        /// <summary>
        /// Multicast address if an is assigned
        /// </summary>
        public IPEndPoint MulticastAddress { get; set; }

        /// <summary>
        /// Stream Locator IDs that corresponds to the RSTP addresses.
        /// </summary>
        public IEnumerable<Guid> StreamLocatorIds { get; set; }

        /// <summary>
        ///  The SDP configuration of the last starting stream owner.
        /// </summary>
        public SessionDescriptor Sdp { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamSourceNode"/> class.
        /// </summary>
        /// <param name="streamRoute">Route to which this node belongs.</param>
        /// <param name="fusionStreamUri">Fusion Stream URI.</param>
        /// <param name="subnet">Current subnet id.</param>
        public StreamSourceNode(StreamRoute streamRoute, IFusionStreamUri fusionStreamUri, Guid subnet) : this(streamRoute, StreamRouteNodeType.StreamSource, fusionStreamUri, subnet)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamSourceNode"/> class.
        /// </summary>
        /// <param name="streamRoute">Route to which this node belongs.</param>
        /// <param name="type">Type of the node.</param>
        /// <param name="fusionStreamUri">Fusion Stream URI.</param>
        /// <param name="subnet">Current subnet id.</param>
        public StreamSourceNode(StreamRoute streamRoute, StreamRouteNodeType type, IFusionStreamUri fusionStreamUri, Guid subnet) : base(streamRoute, type, subnet)
        {
            StreamOwners = new StreamOwnerList();

            // Don't take the fusion cookie from the URI since we shall remove the Source type
            var builder = FusionStreamUriBuilder.Create();
            // Only the path, URI version, cookie and secure flag are carried over. The query's
            // source type is dropped, so the same node URI serves whichever source type applies.
            builder.PathBuilder.TryParsePath(fusionStreamUri.Path.AbsolutePath);
            builder.PathBuilder.UriVersion = fusionStreamUri.Path.UriVersion;
            // Explicitly exclude the source type as it is dependent on the case.
            builder.QueryBuilder.Cookie = fusionStreamUri.Cookie;
            builder.IsSecure = fusionStreamUri.IsSecure;
            // This stores a rebuilt URI, not the caller's instance, so later edits through the
            // builder do not touch the input.
            m_outputtedFusionStream = builder.Build();
            OutputTransport = NetworkTransports.Tcp | NetworkTransports.Udp | NetworkTransports.TcpHttp;  // By default all transports are allowed
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="copy">Node to copy.</param>
        public StreamSourceNode(StreamSourceNode copy) : base(copy)
        {
            // The URI is rebuilt through the virtual getter; for a filter copy this bakes the
            // Filter source type into the stored field.
            m_outputtedFusionStream = FusionStreamUriBuilder.Create(copy.OutputtedFusionStream).Build();
            OutputTransport = copy.OutputTransport;
            // StreamOwners, the address map and Sdp are shared by reference with the original, so
            // a change through either node is seen by both. Only StreamLocatorIds gets a new list.
            StreamOwners = copy.StreamOwners;
            StreamOwnersRtspAddresses = copy.StreamOwnersRtspAddresses;
            MulticastAddress = copy.MulticastAddress;
            StreamLocatorIds = copy.StreamLocatorIds?.ToList();
            Sdp = copy.Sdp;
        }

        /// <summary>
        /// To string converter.
        /// <returns>A string representation of the node.</returns>
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return $"StreamSourceNode: Source={Source.Uri()}";
        }
    }
}
#pragma warning restore 0618
