/*
 * Translates a parking-session event type into the session state it leads to, using a fixed lookup
 * table of eight event-to-state pairs.
 */
using System.Collections.Generic;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.Synergis.Common.Enumerations;
using SessionState = Lantedor.ParkingManagement.ParkingSessions.StateMachine.SessionState;

namespace Lantedor.ParkingManagement.Extensions
{
    public static class EventTypeExtension
    {
        /// <summary>
        /// Each session event type maps to exactly one state, and the keys are unique, so the
        /// lookup is deterministic.
        /// </summary>
        private static readonly Dictionary<EventType, SessionState> EventTypeSessionStateMapping = new Dictionary<EventType, SessionState>
        {
            { EventType.ParkingSessionStart, SessionState.Started },
            { EventType.ParkingSessionConvenienceTime, SessionState.ConvenienceTime },
            { EventType.ParkingSessionGracePeriod, SessionState.GracePeriod },
            { EventType.ParkingSessionValidatingPaidTime, SessionState.ValidatingPaidTime },
            { EventType.ParkingSessionPaidTime, SessionState.PaidTime },
            { EventType.ParkingSessionInViolation, SessionState.InViolation },
            { EventType.ParkingSessionEnforcement, SessionState.Enforced },
            { EventType.ParkingSessionCompletion, SessionState.Completed },
        };

        public static SessionState ToSessionState(this EventType eventType)
        {
            // Any event type missing from the table falls through to Completed rather than
            // throwing, so callers cannot tell an unmapped type from a real completion event.
            if (EventTypeSessionStateMapping.ContainsKey(eventType))
            {
                return EventTypeSessionStateMapping[eventType];
            }
            return SessionState.Completed;
        }
    }
}
