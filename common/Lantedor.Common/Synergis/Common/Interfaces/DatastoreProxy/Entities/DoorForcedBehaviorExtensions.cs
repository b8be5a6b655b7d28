// Written from 039's callers (the door's property page): the event and buzzer parts of a DoorForcedBehavior.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class DoorForcedBehaviorExtensions
    {
        public static bool IsSendingEvents(this DoorForcedBehavior behavior)
        {
            return (behavior & DoorForcedBehavior.Disabled) == 0;
        }

        /// <summary>The behavior with events sent or not, its buzzer behavior kept.</summary>
        public static DoorForcedBehavior IsSendingEvents(this DoorForcedBehavior behavior, bool sendEvents)
        {
            return sendEvents ? behavior & ~DoorForcedBehavior.Disabled : behavior | DoorForcedBehavior.Disabled;
        }

        public static DoorForcedBehavior GetReaderBuzzerBehavior(this DoorForcedBehavior behavior)
        {
            return behavior & ~DoorForcedBehavior.Disabled;
        }

        /// <summary>The behavior with the buzzer behavior given, whether events are sent kept.</summary>
        public static DoorForcedBehavior SetReaderBuzzerBehavior(this DoorForcedBehavior behavior, DoorForcedBehavior buzzer)
        {
            return (behavior & DoorForcedBehavior.Disabled) | (buzzer & ~DoorForcedBehavior.Disabled);
        }
    }
}
