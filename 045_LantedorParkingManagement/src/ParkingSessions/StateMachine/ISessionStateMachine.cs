/*
 * Defines the triggers and states of a parking session and the contract of the state machine that
 * drives them. Callers start or resume it, then push vehicle exit, vehicle reentry, inventory
 * reset and enforcement triggers. It reports each state change through SessionStateChanged and
 * signals the end of a session with ParkingSessionCompleted, which carries a Guid.
 */
using System;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Models;

namespace Lantedor.ParkingManagement.ParkingSessions.StateMachine
{
    public enum SessionTrigger
    {
        VehicleEntered,
        ConvenienceTimeExpired,
        GracePeriodExpired,
        PaidTimeExpired,
        PaidTimeInvalid,
        PaidTimeValid,
        ValidationError,
        VehicleEnforced,
        VehicleExited,
        UnknownVehicleExited,
        InventoryReset,
        VehicleReentered,
        MaxSessionTimeExceeded,
        ParkingZoneRuleAssigned,
        NoParkingZoneRuleAssigned,
        ParkingRuleDeleted,
        Resume,
    }

    /// <summary>
    /// Initial is declared first, so it has the value zero and is what an uninitialized
    /// SessionState holds.
    /// </summary>
    public enum SessionState
    {
        Initial,
        Started,
        Active,
        Valid,
        Invalid,
        ConvenienceTime,
        ValidatingPaidTime,
        PaidTime,
        GracePeriod,
        InViolation,
        Enforced,
        Completed
    }

    public interface ISessionStateMachine : IDisposable
    {
        event EventHandler<EventArgs<Guid>> ParkingSessionCompleted;
        event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        void StartOrResume();

        void TriggerVehicleExited(Vehicle vehicle);

        void TriggerVehicleReentry(Vehicle vehicle);

        Task TriggerInventoryResetAsync();

        Task TriggerViolationEnforcedAsync();

        SessionState CurrentState { get; }
    }
}
