namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Representation of a tamper state change of the remote system.
    /// </summary>
    public interface IIntrusionUnitTamperChange : IIntrusionUnitHardwareChange, IIntrusionUnitChange, IChange
    {
        /// <summary>
        /// The new tamper state of the system.
        /// </summary>
        AlarmPanelTamperState State { get; }

        /// <summary>
        /// The previous tamper state of the system.
        /// </summary>
        AlarmPanelTamperState PreviousState { get; }
    }
}
