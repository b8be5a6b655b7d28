/*
 * Records a panel's battery-failure transition. Create stores both states and the ids, and sets
 * BatteryFailureOn when the new state is On and BatteryFailureOff for every other value. IsActive
 * checks the same On condition, so it always matches the event type.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The panel's BatteryFailure state changed.</summary>
    public class IntrusionUnitBatteryFailureChange : IntrusionUnitHardwareChange
    {
        /// <summary>
        /// Written only by Create's initializer; State reads it back and has no setter of its own.
        /// </summary>
        private AlarmPanelBatteryFailureState m_state;

        public override bool IsActive => m_state == AlarmPanelBatteryFailureState.On;
        public AlarmPanelBatteryFailureState PreviousState { get; private set; }
        public AlarmPanelBatteryFailureState State => m_state;

        public static IntrusionUnitBatteryFailureChange Create(AlarmPanelBatteryFailureState state, AlarmPanelBatteryFailureState previousState,
            string intrusionUnitUniqueId, string intrusionUnitIdentifier, DateTime timestamp)
            => new IntrusionUnitBatteryFailureChange
            {
                m_state = state,
                PreviousState = previousState,
                IntrusionUnitIdentifier = intrusionUnitIdentifier,
                Timestamp = timestamp,
                UniqueId = intrusionUnitUniqueId,
                EventTypes = state == AlarmPanelBatteryFailureState.On ? EventTypes.BatteryFailureOn : EventTypes.BatteryFailureOff
            };
    }
}
