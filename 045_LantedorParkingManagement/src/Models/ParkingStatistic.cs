/*
 * Holds one lot's capacity and vehicle counts, with value equality over every property except
 * TimestampUtc, so snapshots with equal counts taken at different times compare and hash alike.
 */
using System;

namespace Lantedor.ParkingManagement.Models
{
    public class ParkingStatistic
    {
        public int Capacity { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public DateTime TimestampUtc { get; set; }

        public int VehiclesEnforced { get; set; }

        public int VehiclesTotal { get; set; }

        public int VehiclesWithInLotViolation { get; set; }

        /// <summary>
        /// Shallow copy; every property is a value type or a string, so the copy shares no mutable
        /// state with the source.
        /// </summary>
        public ParkingStatistic Clone()
        {
            return (ParkingStatistic)MemberwiseClone();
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

            // Requires the exact runtime type, so a subclass instance never equals a base instance
            // with identical values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ParkingStatistic)obj);
        }

        public override int GetHashCode()
        {
            // Folds the six properties Equals compares, multiplying by 397 before each XOR; a null
            // Name contributes 0.
            return ((((Capacity * 397 ^ Id.GetHashCode()) * 397 ^ (Name != null ? Name.GetHashCode() : 0)) * 397 ^ VehiclesTotal) * 397 ^ VehiclesWithInLotViolation) * 397 ^ VehiclesEnforced;
        }

        protected bool Equals(ParkingStatistic other)
        {
            return Capacity == other.Capacity && Id.Equals(other.Id) && string.Equals(Name, other.Name)
                   && VehiclesTotal == other.VehiclesTotal && VehiclesWithInLotViolation == other.VehiclesWithInLotViolation
                   && VehiclesEnforced == other.VehiclesEnforced;
        }
    }
}
