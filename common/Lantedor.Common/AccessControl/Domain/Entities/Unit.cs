using System;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>An access-control unit (door controller) the role owns: its settings, its state and its clock.</summary>
    public class Unit
    {
        public Unit(Guid entityGuid, string name, UnitConfiguration configuration, TimeZoneInfo timeZone = null)
        {
            EntityGuid = entityGuid;
            Name = name;
            Configuration = configuration;
            TimeZone = timeZone ?? TimeZoneInfo.Utc;
        }

        public Guid EntityGuid { get; }
        public string Name { get; }
        public UnitConfiguration Configuration { get; }
        public UnitState State { get; } = new UnitState();
        /// <summary>The time zone of the unit's clock.</summary>
        public TimeZoneInfo TimeZone { get; }

        /// <summary>The unit's local time of a UTC time.</summary>
        public DateTime ToLocalTime(DateTime utc)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), TimeZone);
        }

        /// <summary>The UTC time of a time of the unit's clock.</summary>
        public DateTime ToUniversalTime(DateTime local)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), TimeZone);
        }

        public override string ToString() => $"{Name} ({EntityGuid})";
    }
}
