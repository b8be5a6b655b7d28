// Written from its callers (047's shapes, alarm helper and converters): the state of an alarm an
// event reports, and what the alarm shows (video, a face, a licence plate, text).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AlarmState
    {
        None,
        Inactive,
        Triggered,
        Acknowledged,
        Video,
        Face,
        License,
        Text,
        // Named by 054.
        Unspecified,
    }

    public static class AlarmStateExtensions
    {
        /// <summary>An alarm is active from its trigger until it is acknowledged: every state but None, Inactive and Acknowledged.</summary>
        public static bool IsActive(this AlarmState state)
        {
            return state != AlarmState.None && state != AlarmState.Inactive && state != AlarmState.Acknowledged;
        }
    }
}
