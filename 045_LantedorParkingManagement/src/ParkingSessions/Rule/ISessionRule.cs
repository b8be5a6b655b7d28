/*
 * Gives a read-only view of a session's rule: the zone rule id and whether it is assigned or
 * removed, the grace and convenience durations, the UsePbp flag with PbPPermitId, and a default
 * expiration delay.
 */
using System;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.ParkingSessions.Rule
{
    public interface ISessionRule
    {
        Guid ParkingZoneRuleId { get; }

        bool HasParkingZoneRuleAssigned { get; }

        bool ParkingZoneRuleRemoved { get; }

        TimeSpan GracePeriod { get; }

        TimeSpan ConvenienceTime { get; }

        bool UsePbp { get; }

        TimeSpan DefaultExpirationDelay { get; }

        Guid PbPPermitId { get; }

        string Name { get; }
    }
}
