// Written from 039's callers (the door's property page): the event and buzzer parts of a DoorHeldBehavior.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class DoorHeldBehaviorExtensions
    {
        public static bool IsSendingEvents(this DoorHeldBehavior behavior)
        {
            return (behavior & DoorHeldBehavior.Disabled) == 0;
        }

        /// <summary>The behavior with events sent or not, its buzzer behavior kept.</summary>
        public static DoorHeldBehavior IsSendingEvents(this DoorHeldBehavior behavior, bool sendEvents)
        {
            return sendEvents ? behavior & ~DoorHeldBehavior.Disabled : behavior | DoorHeldBehavior.Disabled;
        }

        public static DoorHeldBehavior GetReaderBuzzerBehavior(this DoorHeldBehavior behavior)
        {
            return behavior & ~DoorHeldBehavior.Disabled;
        }

        /// <summary>The behavior with the buzzer behavior given, whether events are sent kept.</summary>
        public static DoorHeldBehavior SetReaderBuzzerBehavior(this DoorHeldBehavior behavior, DoorHeldBehavior buzzer)
        {
            return (behavior & DoorHeldBehavior.Disabled) | (buzzer & ~DoorHeldBehavior.Disabled);
        }
    }
}
