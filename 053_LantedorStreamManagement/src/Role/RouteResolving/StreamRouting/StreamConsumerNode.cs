using System;
using Lantedor.StreamManagement.Role.RouteResolving;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    /// Represents the target end of a stream
    /// </summary>
    internal class StreamConsumerNode : StreamRouteNode
    {
        /// <summary>
        /// The network transport supported by the consumer subnet
        /// </summary>
        public NetworkTransports ConsumerSupportedTransport { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="StreamConsumerNode"/> class.
		/// </summary>
        public StreamConsumerNode(StreamRoute streamRoute, Guid subnet, NetworkTransports consumerSupportedTransport)
			: base(streamRoute, StreamRouteNodeType.StreamConsumer, subnet)
		{
            // The transport is stored on the node so that later layers can read what the consumer
            // subnet accepts.
            ConsumerSupportedTransport = consumerSupportedTransport;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StreamConsumerNode"/> class. This constructor supports the Clone method.
		/// </summary>
		public StreamConsumerNode(StreamConsumerNode node)
			: base(node)
		{
            // The copy shares the base node's Id, so the clone keeps its identity for lookups by
            // Id.
            ConsumerSupportedTransport = node.ConsumerSupportedTransport;
		}

		public override string ToString()
		{
			// Only the subnet is shown; the transport is not included.
			return string.Format("StreamConsumerNode: Subnet={0}", Subnet);
		}
	}
}
