/*
 * Maps session states to the event types that put a session in them, and back again. Paid covers
 * five event types, ParkingStart and ParkingEnd among them, while each of the other three states
 * has exactly one.
 */
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
    public static class StateEventTypeMapper
    {
        private static readonly Dictionary<SessionState, ICollection<EventType>> StateMapping = new Dictionary<SessionState, ICollection<EventType>>
        {
            { SessionState.Complete, new List<EventType> { EventType.ParkingUnpaid } },
            { SessionState.Enforced, new List<EventType> { EventType.ParkingEnforced } },
            { SessionState.Violation, new List<EventType>{ EventType.ParkingViolation } },
            { SessionState.Paid, new List<EventType> { EventType.ParkingConvenience, EventType.ParkingGrace, EventType.ParkingEnd, EventType.ParkingPaid, EventType.ParkingStart } }
        };

        public static ICollection<EventType> GetEventsForState(SessionState state)
        {
            // A state without an entry gets a new empty list rather than an exception.
            return StateMapping.ContainsKey(state) ? StateMapping[state] : new List<EventType>();
        }

        public static SessionState GetStateOfEvent(EventType eventType)
        {
            return GetStateOfEvent((int)eventType);
        }

        public static SessionState GetStateOfEvent(int eventType)
        {
            // Cast<int> compares the enum values as numbers; an event type found in no list yields
            // the default SessionState, because FirstOrDefault returns an empty pair.
            return StateMapping.FirstOrDefault(mapping => mapping.Value.Cast<int>().Contains(eventType)).Key;
        }
    }
}
