using System;

namespace Lantedor.ParkingManagement.ParkingSessions.StateMachine
{
    /// <summary>
    /// Custom event argument used when the state of a session changes.
    /// </summary>
    public class SessionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the session identifier.
        /// </summary>
        /// <value>
        /// The session identifier.
        /// </value>
        public Guid SessionId { get; private set; }

        /// <summary>
        /// Gets the destination state.
        /// </summary>
        /// <value>
        /// The destination state.
        /// </value>
        public SessionState DestinationState { get; private set; }

        /// <summary>
        /// Gets the session trigger.
        /// </summary>
        /// <value>
        /// The session trigger.
        /// </value>
        public SessionTrigger SessionTrigger { get; private set; }
        
        /// <summary>
        /// Gets the source state.
        /// </summary>
        /// <value>
        /// The source state.
        /// </value>
        public SessionState SourceState { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionStateChangedEventArgs"/> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="sourceState">State of the source.</param>
        /// <param name="destinationState">State of the destination.</param>
        /// <param name="sessionTrigger">The session trigger.</param>
        public SessionStateChangedEventArgs(Guid sessionId, SessionState sourceState, SessionState destinationState, SessionTrigger sessionTrigger)
        {
            // The values are set only here; the private setters keep them fixed for every handler
            // that receives this instance.
            SessionId = sessionId;
            // No check compares source and destination, so a trigger that leaves the state
            // unchanged still produces arguments with equal states.
            SourceState = sourceState;
            DestinationState = destinationState;
            // The trigger is stored alongside both states so a handler can tell which trigger
            // caused this particular transition.
            SessionTrigger = sessionTrigger;
        }
    }
}
