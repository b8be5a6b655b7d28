/*
 * Records an area's state transition with the involved input and a context Guid. Create sets these
 * on a new instance, then the base Create adds StateChanged, the area id, the panel and the time.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>An intrusion area's state changed, possibly because of one input.</summary>
    public class IntrusionAreaStateChange : IntrusionAreaChange
    {
        public IntrusionAreaState State { get; private set; }
        public IntrusionAreaState PreviousState { get; private set; }
        public string InvolvedInputUniqueId { get; private set; }
        /// <summary>
        /// Passed through from the caller unchanged; Guid.Empty is stored as it is.
        /// </summary>
        public Guid ContextId { get; private set; }

        public static IntrusionAreaStateChange Create(IntrusionAreaState state, IntrusionAreaState previousState, string involvedInputUniqueId,
            string areaUniqueId, string alarmPanelIdentifier, Guid contextId, DateTime timestamp)
            => Create(new IntrusionAreaStateChange { State = state, PreviousState = previousState, InvolvedInputUniqueId = involvedInputUniqueId, ContextId = contextId },
                EventTypes.StateChanged, areaUniqueId, alarmPanelIdentifier, timestamp);
    }
}
