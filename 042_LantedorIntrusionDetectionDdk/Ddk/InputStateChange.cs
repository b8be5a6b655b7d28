/*
 * Records an input's state transition. Create sets the new and previous states, the ids and the
 * time, and tags the event StateChanged. Visit then passes the instance to the processor's Process
 * overload for this type.
 */
using System;
using System.Threading.Tasks;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>An input's state changed.</summary>
    public class InputStateChange : InputChangedEventArgs, IInputChange
    {
        public InputState State { get; private set; }
        public InputState PreviousState { get; private set; }

        /// <summary>
        /// Outside this class, State and PreviousState can be set only through Create.
        /// </summary>
        public static InputStateChange Create(InputState state, InputState previousState, string inputUniqueId, string alarmPanelIdentifier, DateTime timestamp)
            => new InputStateChange
            {
                State = state, PreviousState = previousState, EventTypes = EventTypes.StateChanged,
                UniqueId = inputUniqueId, IntrusionUnitIdentifier = alarmPanelIdentifier, Timestamp = timestamp
            };

        Task IChange.Visit(IChangeProcessor processor) => processor.Process(this);
    }
}
