namespace Lantedor.StreamManagement.Role.NetworkDetection
{
    /// <summary>
    /// Types of connections.
    /// </summary>
    public enum ConnectionType
    {
       /// <summary>
       /// Values are implicit and numbered in declared order, so keep that order.
       /// </summary>
       Tcp,
       Unicast,
       Multicast
    }
}
