/*
 * Declares how parking session events are built from a session trigger. The general Build method
 * takes both the target state and the trigger. The typed methods, such as BuildSessionStartedEvent
 * or BuildViolationEnforcedEvent, take only the trigger and return a specific event type.
 */
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.ParkingSessions.Factory
{
    public interface IParkingSessionEventFactory
    {
        ParkingSessionEvent Build(SessionState state, SessionTrigger trigger);

        ViolationEnforced BuildViolationEnforcedEvent(SessionTrigger trigger);

        ViolationDetected BuildViolationDetectedEvent(SessionTrigger trigger);

        SessionCompleted BuildSessionCompletedEvent(SessionTrigger trigger);

        GracePeriodStarted BuildGracePeriodStartedEvent(SessionTrigger trigger);

        PaidTimeStarted BuildPaidTimeStartedEvent(SessionTrigger trigger);

        ValidatingPaidTime BuildValidatingPaidTimeEvent(SessionTrigger trigger);

        ConvenienceTimeStarted BuildConvenienceTimeStartedEvent(SessionTrigger trigger);

        SessionStarted BuildSessionStartedEvent(SessionTrigger trigger);
    }
}
