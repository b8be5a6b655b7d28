/*
 * Asynchronously produces the parking sessions of one zone as an enumerable, while
 * IParkingOperator.Restore takes an IList.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.ParkingManagement.ParkingZone
{
    public interface IParkingSessionRestorer
    {
        Task<IEnumerable<IParkingSession>> RestoreAsync(IBOParkingZone parkingZone);
    }
}
