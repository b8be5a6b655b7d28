namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    /// Describes the type of stream route node.
    /// </summary>
    public enum StreamRouteNodeType
    {
        /// <summary>
        /// Not specified state
        /// </summary>
        None,

        /// <summary>
        /// Stream source node
        /// </summary>
        StreamSource,

        /// <summary>
        /// Stream filter node
        /// </summary>
        StreamFilter,

        /// <summary>
        /// Stream consumer node
        /// </summary>
        StreamConsumer
    }
}
