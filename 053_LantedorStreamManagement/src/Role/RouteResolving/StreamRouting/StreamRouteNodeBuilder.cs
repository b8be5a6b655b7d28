#pragma warning disable 0618
using Lantedor.Net.Streaming;
using System;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    /// Builds a Stream route node
    /// </summary>
    internal class StreamRouteNodeBuilder
    {
        /// <summary>
        /// Builds a stream node.
        /// </summary>
        /// <param name="streamRoute"></param>
        /// <param name="sourceType">A stream source type.</param>
        /// <param name="fusionStreamUri">A Fusion Stream URI.</param>
        /// <param name="subnet">A network subnet</param>
        /// <returns></returns>
        public static StreamRouteNode BuildStreamNode(StreamRoute streamRoute, StreamSourceType sourceType, IFusionStreamUri fusionStreamUri, Guid subnet)
        {
            // Only sources and filters can be built here; filters start with an empty filter id
            // and every other type throws.
            switch (sourceType)
            {
                case StreamSourceType.Source:
                    return new StreamSourceNode(streamRoute, fusionStreamUri, subnet);
                case StreamSourceType.Filter:
                    return new StreamFilterNode(streamRoute, fusionStreamUri, subnet, Guid.Empty);
                default:
                    throw new ArgumentOutOfRangeException(nameof(sourceType));
            }
        }
    }
}
#pragma warning restore 0618
