#pragma warning disable 0618
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Role.AgentManagement;
using Lantedor.StreamManagement.Role.DataLayer;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    ///  Represents a stream filter node in the route
    /// </summary>
    public class StreamFilterNode : StreamSourceNode
    {
        /// <summary>
        /// Holds Lantedor Server information.
        /// </summary>
        public LantedorServerInfo LantedorServerInfo { get; set; }

        /// <summary>
        /// List of filter inputs bound to the node
        /// </summary>
        public Dictionary<int, string> FilterInputs { get; set; }

        /// <summary>
        /// Outputted Fusion stream
        /// </summary>
        public override IFusionStreamUri OutputtedFusionStream
        {
            get
            {
                // Don't take the fusion cookie from the URI since we will change the type to filter
                var builder = FusionStreamUriBuilder.Create();
                // The URI is rebuilt on every read and its source type is forced to Filter, so two
                // reads return equal but distinct objects.
                builder.PathBuilder.TryParsePath(Source.AbsolutePath);
                // Explicitly force type to filter as the stream is outputted by a filter node on the route
                builder.QueryBuilder.SourceType = StreamSourceType.Filter;
                // The cookie comes from the stored base URI so it survives the source type change.
                builder.QueryBuilder.Cookie = base.OutputtedFusionStream.Cookie;
                return builder.Build();
            }
        }

        /// <summary>
        /// Proxy server.
        /// </summary>
        public List<Guid> ProxyServers { get; set; }

        /// <summary>
        /// Id of filter
        /// </summary>
        public Guid StreamFilter { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamFilterNode"/> class.
        /// </summary>
        /// <param name="streamRoute">Route to which this node belongs.</param>
        /// <param name="fusionStreamUri">Fusion Stream URI.</param>
        /// <param name="subnet">Current subnet id.</param>
        /// <param name="filterId">Id of the filter.</param>
        public StreamFilterNode(StreamRoute streamRoute, IFusionStreamUri fusionStreamUri, Guid subnet, Guid filterId) : base(streamRoute, StreamRouteNodeType.StreamFilter, fusionStreamUri, subnet)
        {
            FilterInputs = new Dictionary<int, string>();
            StreamFilter = filterId;
            ProxyServers = new List<Guid>();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="copy">Node to copy.</param>
        public StreamFilterNode(StreamFilterNode copy): base(copy)
        {
            // FilterInputs and ProxyServers are copied into new collections, so
            // edits through one node do not show in the other.
            FilterInputs = new Dictionary<int, string>(copy.FilterInputs);
            StreamFilter = copy.StreamFilter;
            ProxyServers = new List<Guid>(copy.ProxyServers);
        }

        /// <summary>
        /// To string converter.
        /// <returns>A string representation of the filter node.</returns>
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return $"StreamFilterNode: Source={Source.Uri()}";
        }
    }
}
#pragma warning restore 0618
