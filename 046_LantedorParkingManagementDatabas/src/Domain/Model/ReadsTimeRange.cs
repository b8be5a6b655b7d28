/*
 * Holds the earliest and latest UTC read timestamps found for a query.
 */
using System;

namespace Lantedor.ParkingManagement.Database.Domain.Model
{
    public class ReadsTimeRange
    {
        public DateTime MaxReadTimestampUtc { get; set; }

        public DateTime MinReadTimestampUtc { get; set; }
    }
}
