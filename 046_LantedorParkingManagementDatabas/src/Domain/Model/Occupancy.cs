/*
 * Records one occupancy snapshot of a parking zone: capacity and counts of vehicles, violations
 * and enforced violations, taken at a local and a UTC timestamp with the time zone id.
 */
using System;
using Lantedor.ParkingManagement.Database.Repository;
using MicroOrm.Pocos.SqlGenerator.Attributes;

namespace Lantedor.ParkingManagement.Database.Domain.Model
{
    [StoredAs("ParkingOccupancies")]
    public class Occupancy : BaseModel
    {
        /// <summary>
        /// The NonStored attribute leaves Id out of what is stored for this model.
        /// </summary>
        [NonStored]
        public override Guid Id { get; set; }

        public int Capacity { get; set; }

        public DateTime Timestamp { get; set; }

        public DateTime TimestampUtc { get; set; }

        public string TimeZoneId { get; set; }

        public int Vehicles { get; set; }

        public int Violations { get; set; }

        public int ViolationsEnforced { get; set; }

        public Guid ZoneId { get; set; }
    }
}
