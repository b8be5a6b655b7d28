namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the action that can be performed on an alarm area.
    /// </summary>
    public enum IntrusionAreaAction
    {
        /// <summary>
        /// Arm the alarm area in premium enclosure mode.
        /// </summary>
        MasterArm,

        /// <summary>
        /// Arm the alarm area in perimeter mode.
        /// </summary>
        PerimeterArm,

        /// <summary>
        /// Disarm the alarm area.
        /// </summary>
        Disarm,

        /// <summary>
        /// Arm the alarm area in premium enclosure mode with delay.
        /// </summary>
        DelayMasterArm,

        /// <summary>
        /// Arm the alarm area in perimeter mode with delay.
        /// </summary>
        DelayPerimeterArm
    }
}
