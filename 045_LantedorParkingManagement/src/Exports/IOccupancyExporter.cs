using System.Collections.Generic;
using Lantedor.ParkingManagement.Models;

namespace Lantedor.ParkingManagement.Exports
{
    /// <summary>
    /// Exports the occupancy of the parking zones, one statistic per zone.
    /// </summary>
    public interface IOccupancyExporter : IParkingDataExporter<ICollection<ParkingStatistic>>
    {
    }
}
