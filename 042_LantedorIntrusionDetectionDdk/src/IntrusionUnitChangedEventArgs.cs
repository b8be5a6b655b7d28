namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the event arguments passed to an IntrusionUnitChanged event.
    /// </summary>
    public class IntrusionUnitChangedEventArgs : DdkEventArgs
    {
        /// <summary>
        /// Returns true if EventTypes contains EventType.ACFailureOff
        /// </summary>
        public bool IsAcFailureOff => EventTypes.HasFlag(EventTypes.ACFailureOff);

        /// <summary>
        /// Returns true if EventTypes contains EventType.ACFailureOn
        /// </summary>
        public bool IsAcFailureOn => EventTypes.HasFlag(EventTypes.ACFailureOn);

        /// <summary>
        /// Returns true if EventTypes contains EventType.BatteryFailureOff
        /// </summary>
        public bool IsBatteryFailureOff => EventTypes.HasFlag(EventTypes.BatteryFailureOff);

        /// <summary>
        /// Returns true if EventTypes contains EventType.BatteryFailureOn
        /// </summary>
        public bool IsBatteryFailureOn => EventTypes.HasFlag(EventTypes.BatteryFailureOn);

        /// <summary>
        /// Returns true if EventTypes contains EventType.TamperCancel
        /// </summary>
        public bool IsTamperOff => EventTypes.HasFlag(EventTypes.TamperCancel);

        /// <summary>
        /// Returns true if EventTypes contains EventType.Tamper
        /// </summary>
        public bool IsTamperOn => EventTypes.HasFlag(EventTypes.Tamper);

        /// <summary>
        /// Returns State of panel, connected/disconnected/reconnected
        /// </summary>
        public AlarmPanelOnlineState OnlineState { get; set; }
    }
}
