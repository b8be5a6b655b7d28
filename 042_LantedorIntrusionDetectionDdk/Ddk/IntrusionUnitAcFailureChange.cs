/*
 * Records a panel's AC-failure transition. Create stores both states and picks the event type from
 * the new state alone: ACFailureOn for On and ACFailureOff for any other value. IsActive repeats
 * that On test, so the two always agree.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The panel's AcFailure state changed.</summary>
    public class IntrusionUnitAcFailureChange : IntrusionUnitHardwareChange
    {
        /// <summary>
        /// State has no setter, so this backing field is written only through Create's object
        /// initializer.
        /// </summary>
        private AlarmPanelAcFailureState m_state;

        public override bool IsActive => m_state == AlarmPanelAcFailureState.On;
        public AlarmPanelAcFailureState PreviousState { get; private set; }
        public AlarmPanelAcFailureState State => m_state;

        public static IntrusionUnitAcFailureChange Create(AlarmPanelAcFailureState state, AlarmPanelAcFailureState previousState,
            string intrusionUnitUniqueId, string intrusionUnitIdentifier, DateTime timestamp)
            => new IntrusionUnitAcFailureChange
            {
                m_state = state,
                PreviousState = previousState,
                IntrusionUnitIdentifier = intrusionUnitIdentifier,
                Timestamp = timestamp,
                UniqueId = intrusionUnitUniqueId,
                EventTypes = state == AlarmPanelAcFailureState.On ? EventTypes.ACFailureOn : EventTypes.ACFailureOff
            };
    }
}
