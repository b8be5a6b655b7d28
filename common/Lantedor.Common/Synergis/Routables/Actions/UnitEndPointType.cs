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
    }
}
