/*
 * Immutable pair of retention periods, one for parking zone data and one for occupancy sessions.
 * Its value equality lets ConfigurationManager tell whether a reload changed either period.
 */
using System;

namespace Lantedor.ParkingManagement.Configuration
{
    /// <summary>
    /// Contains the data retention values for the parking management role.
    /// </summary>
    public class DataRetentionConfiguration
    {
        /// <summary>
        /// Length of time to keep parking zone data.
        /// </summary>
        public TimeSpan ParkingZoneDataRetention { get; }

        /// <summary>
        /// Length of time to keep parking occupancy sessions.
        /// </summary>
        public TimeSpan OccupancyDataRetention { get; }

        public DataRetentionConfiguration(TimeSpan parkingZoneDataRetention, TimeSpan occupancyDataRetention)
        {
            ParkingZoneDataRetention = parkingZoneDataRetention;
            OccupancyDataRetention = occupancyDataRetention;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required, so an instance of a derived class never equals a
            // base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            // Calls the protected overload, which compares both TimeSpans. The checks above
            // guarantee its argument is non-null.
            return Equals((DataRetentionConfiguration)obj);
        }

        public override int GetHashCode()
        {
            // The first period's hash is multiplied by 397 before the XOR, so the two periods are
            // not combined symmetrically.
            return (ParkingZoneDataRetention.GetHashCode() * 397) ^ OccupancyDataRetention.GetHashCode();
        }

        protected bool Equals(DataRetentionConfiguration other)
        {
            return ParkingZoneDataRetention.Equals(other.ParkingZoneDataRetention) &&
                   OccupancyDataRetention.Equals(other.OccupancyDataRetention);
        }

        public override string ToString()
        {
            return $"ParkingZoneDataRetention {ParkingZoneDataRetention}: OccupancyDataRetention {OccupancyDataRetention}";
        }
    }
}
