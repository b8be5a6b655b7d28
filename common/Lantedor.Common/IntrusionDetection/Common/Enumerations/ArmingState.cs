namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>How an intrusion area is armed, as the directory keeps it.</summary>
    public enum ArmingState
    {
        Unknown = 0,
        Disarmed,
        /// <summary>Disarmed, and some input is open: a regular arming is refused.</summary>
        DisarmedNotReady,
        /// <summary>Armed in part (perimeter).</summary>
        PartiallyArmed,
        /// <summary>Armed whole (master, away).</summary>
        Armed,
    }
}
