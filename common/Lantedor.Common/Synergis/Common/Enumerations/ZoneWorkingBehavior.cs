namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Whether a zone's unit runs the zone itself (Autonomous) or the role does.</summary>
    public enum ZoneWorkingBehavior
    {
        ServerManaged = 0,
        Autonomous,
    }
}
