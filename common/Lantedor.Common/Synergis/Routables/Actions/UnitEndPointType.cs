namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>How a unit (an intrusion panel) is reached.</summary>
    public enum UnitEndPointType
    {
        None,
        Tcp,
        Serial,
        /// <summary>The SIA protocol over IP.</summary>
        SIA_IP,
        // Named by 054.
        Ip,
        // Named by 039's unit enroller: a unit reached at an IP address and port.
        IpEndPoint = Tcp,
    }
}
