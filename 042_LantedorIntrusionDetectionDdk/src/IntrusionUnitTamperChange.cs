/*
 * Records an intrusion unit's tamper transition, keeping the new and previous tamper states in
 * private fields that only Create assigns. IsActive is true only while the new state is On. Visit
 * passes the object to the processor's Process overload for this type.
 */
using System;
using Lantedor.Sdk.Intrusion;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Threading.Tasks;

namespace Lantedor.IntrusionDetection.Ddk
{
    public class IntrusionUnitTamperChange : IntrusionUnitHardwareChange, IIntrusionUnitTamperChange
    {
        /// <summary>
        /// Create's object initializer can write these private fields because Create is declared
        /// inside the class; nothing else changes them afterwards.
        /// </summary>
        private AlarmPanelTamperState m_previousState;
        private AlarmPanelTamperState m_state;

        /// <summary>
        /// Any state other than On gives false, so a transition from On to Off is reported as
        /// inactive.
        /// </summary>
        public override bool IsActive => m_state == AlarmPanelTamperState.On;

        public AlarmPanelTamperState PreviousState => m_previousState;

        public AlarmPanelTamperState State => m_state;

        public static IntrusionUnitTamperChange Create(AlarmPanelTamperState state,
                                        AlarmPanelTamperState previousState,
                                        string intrusionUnitUniqueId,
                                        string intrusionUnitIdentifier,
                                        DateTime timestamp)
                                        => new IntrusionUnitTamperChange() {
                                            m_state = state,
                                            m_previousState = previousState,
                                            IntrusionUnitIdentifier = intrusionUnitIdentifier,
                                            Timestamp = timestamp,
                                            UniqueId = intrusionUnitUniqueId
                                        };

        /// <summary>
        /// Awaits the Process overload chosen for the tamper type, so callers see its completion
        /// and any exception it throws.
        /// </summary>
        async Task IChange.Visit(IChangeProcessor processor) => await processor.Process(this);
    }
}
