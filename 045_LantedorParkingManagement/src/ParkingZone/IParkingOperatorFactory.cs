/*
 * Asynchronously builds the operator for one parking zone entity.
 */
using System.Threading.Tasks;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.ParkingManagement.ParkingZone
{
    public interface IParkingOperatorFactory
    {
        Task<IParkingOperator> BuildAsync(IBOParkingZone parkingZone);
    }
}
