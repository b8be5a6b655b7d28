/*
 * Exposes a connection string and hands out raw connections or units of work, the latter also
 * asynchronously.
 */
using System.Data;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Database.Repository;

namespace Lantedor.ParkingManagement.Database.Connection
{
    public interface IDatabaseConnectionFactory
    {
        string ConnectionString { get; }
        IDbConnection GetConnection();
        IUnitOfWork GetUnitOfWork();
        Task<IUnitOfWork> GetUnitOfWorkAsync();
    }
}
