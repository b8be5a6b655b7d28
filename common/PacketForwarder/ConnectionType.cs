namespace PacketForwarder
{
    /// <summary>
    /// How a Forwarder carries its packets. A UDP destination in 224.0.0.0/4 (or ff00::/8) is
    /// sent to as a multicast group.
    /// </summary>
    public enum ConnectionType
    {
        Udp,
        /// <summary>
        /// Each packet is framed by its 16-bit big-endian length (RFC 4571).
        /// </summary>
        Tcp
    }
}
