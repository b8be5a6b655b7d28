// Written from its callers in 045: the trigger that moved a parking session, as an event subtype.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ParkingSessionEventSubType
    {
        None = 0,
        /// <summary>The subtypes that carry the session's entry or exit read have the values of ReadSubType (046's Session finds the reads by them).</summary>
        VehicleEntered = (int)ReadSubType.ENTRY,
        VehicleExited = (int)ReadSubType.EXIT,
        UnknownVehicleExit = (int)ReadSubType.EXIT_PAID,
        PaidTimeExpired,
        ConvenienceTimeExpired,
        PaidTimeValid,
        ValidationError,
        PaidTimeInvalid,
        GracePeriodExpired,
        InventoryReset,
        MaxSessionTimeExceeded,
        VehicleReentered,
        UnknownVehicle,
    }
}
