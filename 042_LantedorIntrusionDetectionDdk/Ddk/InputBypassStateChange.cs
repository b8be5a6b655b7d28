/*
 * Records an input's bypass-state transition as event arguments that can also be handled as an
 * IChange. Create fills every field and tags the event BypassedChanged, and Visit hands this
 * instance to the processor's Process overload for its type.
 */
using Lantedor.IntrusionDetection.Common.Enumerations;
using System;
using System.Threading.Tasks;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>An input's bypass state changed.</summary>
    public class InputBypassStateChange : InputChangedEventArgs, IInputChange
    {
        public BypassedState State { get; private set; }
        public BypassedState PreviousState { get; private set; }

        public static InputBypassStateChange Create(BypassedState state, BypassedState previousState, string inputUniqueId, string alarmPanelIdentifier, DateTime timestamp)
            => new InputBypassStateChange
            {
                State = state, PreviousState = previousState, EventTypes = EventTypes.BypassedChanged,
                UniqueId = inputUniqueId, IntrusionUnitIdentifier = alarmPanelIdentifier, Timestamp = timestamp
            };

        /// <summary>
        /// Implemented explicitly, so Visit is reachable only through IChange.
        /// </summary>
        Task IChange.Visit(IChangeProcessor processor) => processor.Process(this);
    }
}
