namespace Lantedor.StreamManagement.Common
{
    /// <summary>
    /// The strategy to use to resolve the stream route.
    /// </summary>
    public enum RouteResolvingStrategyMode
    {
        /// <summary>
        /// This selects a route that goes through the minimum of servers.
        /// </summary>
        Graph,

        /// <summary>
        /// This is the backward compatible strategy return the route of tree higher preference.
        /// </summary>
        Tree
    }
}
