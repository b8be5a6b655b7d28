using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Repository;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
    public interface IOccupancyRepository : IRepository<Occupancy>
    {
        /// <summary>
        /// Get all Occupancies matching the filter
        /// </summary>
        /// <param name="filters">filters matching occupancies</param>
        /// <returns>Occupancies matching the filters</returns>
        Task<IEnumerable<Occupancy>> GetAsync(OccupancyQuery filters);
    }
}
