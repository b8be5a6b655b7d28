namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>The rules on an area's alarm and an input's state.</summary>
    public static class IntrusionStateExtensions
    {
        /// <summary>An alarm is there while it is not cleared: in alarm or silenced.</summary>
        public static bool HasAlarm(this IntrusionAlarmState state)
        {
            return state == IntrusionAlarmState.InAlarm || state == IntrusionAlarmState.Silenced;
        }

        /// <summary>An input that is active or in trouble is open: it keeps its area from a regular arming.</summary>
        public static bool IsNotInNormalState(this Lantedor.IntrusionDetection.Ddk.InputState state)
        {
            return state == Lantedor.IntrusionDetection.Ddk.InputState.Active || state == Lantedor.IntrusionDetection.Ddk.InputState.Trouble;
        }

        public static bool IsTrouble(this Lantedor.IntrusionDetection.Ddk.InputState state)
        {
            return state == Lantedor.IntrusionDetection.Ddk.InputState.Trouble;
        }
    }
}
