namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Whether a zone's unit runs the zone itself (Autonomous) or the role does.</summary>
    public enum ZoneWorkingBehavior
    {
        ServerManaged = 0,
        Autonomous,
        // Named by 039's zone page (the compiler's value; the platform's is not known): armed by schedule alone.
        ScheduleOnly,
    }
}
