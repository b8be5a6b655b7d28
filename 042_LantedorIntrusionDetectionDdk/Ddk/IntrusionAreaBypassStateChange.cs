/*
 * Records an area's bypass-state transition and the input involved. Create sets those three
 * values, then the base Create adds BypassedChanged, the area id, the panel and the time.
 */
using Lantedor.IntrusionDetection.Common.Enumerations;
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>An intrusion area's bypass state changed, possibly because of one input.</summary>
    public class IntrusionAreaBypassStateChange : IntrusionAreaChange
    {
        public BypassedState State { get; private set; }
        public BypassedState PreviousState { get; private set; }
        public string BypassedInputUniqueId { get; private set; }

        /// <summary>
        /// The initializer runs before the base Create, so both sets of fields end up on the same
        /// returned instance, and the input id is stored as given.
        /// </summary>
        public static IntrusionAreaBypassStateChange Create(BypassedState state, BypassedState previousState, string bypassedInputUniqueId,
            string areaUniqueId, string alarmPanelIdentifier, DateTime timestamp)
            => Create(new IntrusionAreaBypassStateChange { State = state, PreviousState = previousState, BypassedInputUniqueId = bypassedInputUniqueId },
                EventTypes.BypassedChanged, areaUniqueId, alarmPanelIdentifier, timestamp);
    }
}
