namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Representation of a online state change of the remote system.
    /// </summary>
    public interface IIntrusionUnitOnlineStateChange : IIntrusionUnitChange, IChange
    {
        /// <summary>
        /// The new online state of the system.
        /// </summary>
        AlarmPanelOnlineState State { get; }

        /// <summary>
        /// The previous online state of the system.
        /// </summary>
        AlarmPanelOnlineState PreviousState { get; }
    }
}
