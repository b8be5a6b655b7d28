using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.ParkingSessions.Factory
{
    /// <summary>
    /// Creates the corresponding event type of a parking session from the state and the trigger activating the state
    /// </summary>
    public class ParkingSessionEventFactory : IParkingSessionEventFactory
    {
        /// <inheritdoc/>
        public ParkingSessionEvent Build(SessionState state, SessionTrigger trigger)
        {
            // States not listed in the switch, such as Initial, fall through and return this plain
            // SessionStarted.
            ParkingSessionEvent parkingSessionEvent = new SessionStarted();

            // Each state maps to its own builder; the trigger only picks the more specific
            // subclass within that state's event family.
            switch (state)
            {
                case SessionState.Started:
                    parkingSessionEvent = BuildSessionStartedEvent(trigger);
                    break;
                case SessionState.ConvenienceTime:
                    parkingSessionEvent = BuildConvenienceTimeStartedEvent(trigger);
                    break;
                case SessionState.ValidatingPaidTime:
                    parkingSessionEvent = BuildValidatingPaidTimeEvent(trigger);
                    break;
                case SessionState.PaidTime:
                    parkingSessionEvent = BuildPaidTimeStartedEvent(trigger);
                    break;
                case SessionState.GracePeriod:
                    parkingSessionEvent = BuildGracePeriodStartedEvent(trigger);
                    break;
                case SessionState.InViolation:
                    parkingSessionEvent = BuildViolationDetectedEvent(trigger);
                    break;
                case SessionState.Enforced:
                    parkingSessionEvent = BuildViolationEnforcedEvent(trigger);
                    break;
                case SessionState.Completed:
                    parkingSessionEvent = BuildSessionCompletedEvent(trigger);
                    break;
            }

            return parkingSessionEvent;
        }

        /// <summary>
        /// Builds a <see cref="SessionCompleted"/> inheritor, according to the trigger
        /// </summary>
        /// <param name="trigger">The trigger<see cref="SessionTrigger"/>.</param>
        /// <returns>The <see cref="SessionCompleted"/> inheritor</returns>
        public SessionCompleted BuildSessionCompletedEvent(SessionTrigger trigger)
        {
            // ParkingRuleDeleted and any unlisted trigger both yield the base SessionCompleted, so
            // consumers cannot tell them apart by type.
            switch (trigger)
            {
                case SessionTrigger.VehicleExited:
                    return new SessionCompletedByVehicleExited();
                case SessionTrigger.InventoryReset:
                    return new SessionCompletedByInventoryReset();
                case SessionTrigger.MaxSessionTimeExceeded:
                    return new SessionCompletedByMaxSessionTimeExceeded();
                case SessionTrigger.VehicleReentered:
                    return new SessionCompletedByVehicleReentered();
                case SessionTrigger.UnknownVehicleExited:
                    return new SessionCompletedByUnknownVehicle();
                case SessionTrigger.ParkingRuleDeleted:
                    return new SessionCompleted();
                default:
                    // Shouldn't happen
                    return new SessionCompleted();
            }
        }

        /// <inheritdoc cref="SessionEvent" />
        public ViolationEnforced BuildViolationEnforcedEvent(SessionTrigger trigger)
        {
            // The trigger is ignored; every enforced session yields the same event type.
            return new ViolationEnforced();
        }

        /// <summary>
        /// Builds a <see cref="ViolationDetected"/> inheritor, according to the activating trigger
        /// </summary>
        /// <param name="trigger">The activating trigger of the state</param>
        /// <returns>The built <see cref="ViolationDetected"/> according to the trigger</returns>
        public ViolationDetected BuildViolationDetectedEvent(SessionTrigger trigger)
        {
            // NoParkingZoneRuleAssigned deliberately reports the same event as an expired
            // convenience time.
            switch (trigger)
            {
                // Two triggers share one event type here, so a listener keyed on the type sees
                // both cases.
                case SessionTrigger.ConvenienceTimeExpired:
                case SessionTrigger.NoParkingZoneRuleAssigned:
                    return new ViolationDetectedByConvenienceTimeExpired();
                case SessionTrigger.GracePeriodExpired:
                    return new ViolationDetectedByGracePeriodExpired();
                case SessionTrigger.PaidTimeInvalid:
                    return new ViolationDetectedByPaidTimeInvalid();
                default:
                    return new ViolationDetected();
            }
        }

        /// <summary>
        /// Builds a <see cref="GracePeriodStarted"/> inheritor, according to the activating trigger
        /// </summary>
        /// <param name="trigger">The activating trigger of the state</param>
        /// <returns>The built <see cref="GracePeriodStarted"/> according to the trigger</returns>
        public GracePeriodStarted BuildGracePeriodStartedEvent(SessionTrigger trigger)
        {
            // Any trigger other than the two listed produces the base GracePeriodStarted.
            switch (trigger)
            {
                case SessionTrigger.ConvenienceTimeExpired:
                    return new GracePeriodStartedByConvenienceTimeExpired();
                case SessionTrigger.PaidTimeInvalid:
                    return new GracePeriodStartedByPaidTimeInvalid();
                default:
                    return new GracePeriodStarted();
            }
        }

        /// <summary>
        /// Builds a <see cref="PaidTimeStarted"/> inheritor, according to the activating trigger
        /// </summary>
        /// <param name="trigger">The activating trigger of the state</param>
        /// <returns>The built <see cref="PaidTimeStarted"/> according to the trigger</returns>
        public PaidTimeStarted BuildPaidTimeStartedEvent(SessionTrigger trigger)
        {
            // A validation error still starts paid time, reported through its own subclass so it
            // can be distinguished from a valid payment.
            switch (trigger)
            {
                case SessionTrigger.PaidTimeValid:
                    return new PaidTimeStartedByPaidTimeValid();
                case SessionTrigger.ValidationError:
                    return new PaidTimeStartedByValidationError();
                default:
                    return new PaidTimeStarted();
            }
        }

        /// <summary>
        /// Builds a <see cref="ValidatingPaidTime"/> inheritor, according to the activating trigger
        /// </summary>
        /// <param name="trigger">The activating trigger of the state</param>
        /// <returns>The built <see cref="ValidatingPaidTime"/> according to the trigger</returns>
        public ValidatingPaidTime BuildValidatingPaidTimeEvent(SessionTrigger trigger)
        {
            // Only the two expiration triggers get a specific subclass; others produce the base
            // ValidatingPaidTime.
            switch (trigger)
            {
                case SessionTrigger.ConvenienceTimeExpired:
                    return new ValidatingPaidTimeByConvenienceTimeExpired();
                case SessionTrigger.PaidTimeExpired:
                    return new ValidatingPaidTimeByPaidTimeExpired();
                default:
                    return new ValidatingPaidTime();
            }
        }

        /// <summary>
        /// Builds a <see cref="ConvenienceTimeStarted"/> inheritor, according to the activating trigger
        /// </summary>
        /// <param name="trigger">The activating trigger of the state</param>
        /// <returns>The built <see cref="ConvenienceTimeStarted"/> according to the trigger</returns>
        public ConvenienceTimeStarted BuildConvenienceTimeStartedEvent(SessionTrigger trigger)
        {
            // The trigger is ignored; convenience time always starts with the same event type.
            return new ConvenienceTimeStarted();
        }

        /// <summary>
        /// Builds a <see cref="SessionStarted"/> inheritor, according to the trigger
        /// </summary>
        /// <param name="trigger">The trigger<see cref="SessionTrigger"/></param>
        /// <returns>The <see cref="SessionStarted"/> inheritor</returns>
        public SessionStarted BuildSessionStartedEvent(SessionTrigger trigger)
        {
            // An unknown vehicle exit can also start a session, which is then reported with its
            // own subclass.
            switch (trigger)
            {
                case SessionTrigger.VehicleEntered:
                    return new SessionStartedByVehicleEntered();
                case SessionTrigger.UnknownVehicleExited:
                    return new SessionStartedByUnknownVehicleExit();
                default:
                    return new SessionStarted();
            }
        }
    }
}
