// Written from its caller in 054 (the analog monitor acknowledges the alarm it plays).
namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    /// <summary>Why an alarm is acknowledged.</summary>
    public enum AckReason
    {
        None,
        /// <summary>The alarm is played on a monitor.</summary>
        PlayOnMonitor,
    }
}
