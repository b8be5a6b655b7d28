namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the state of the intrusion alarm area.
    /// </summary>
    public enum IntrusionAreaState
    {
        /// <summary>
        /// State is unspecified.
        /// </summary>
        Unknown,

        /// <summary>
        /// Alarm area is unreachable.
        /// </summary>
        Offline,

        /// <summary>
        /// Alarm area is armed for instant response
        /// </summary>
        MasterArmed,

        /// <summary>
        /// Alarm area is armed for standard intrusion response.
        /// </summary>
        PerimeterArmed,

        /// <summary>
        /// Alarm area is completly disarmed.
        /// </summary>
        Disarmed,

        /// <summary>
        /// Alarm area is ready to be armed.
        /// </summary>
        ReadyToArm,

        /// <summary>
        /// Alarm area is in the process of arming.
        /// </summary>
        Arming,

        /// <summary>
        /// Alarm area is counting down the entry delay.
        /// </summary>
        EntryDelay,

        /// <summary>
        /// Alarm area is in alarm.
        /// </summary>
        AlarmActive,

        /// <summary>
        /// Alarm area is in trouble.
        /// </summary>
        Trouble
    }
}
