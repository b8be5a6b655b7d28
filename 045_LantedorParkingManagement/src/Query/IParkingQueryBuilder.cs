using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using System.Threading.Tasks;
using Lantedor.LicensePlateManagement.ExternalSystem.Ccr;

namespace Lantedor.ParkingManagement.Query
{
    /// <summary>
    /// Provides support to generate a <see cref="IQueryResult"/> result.
    /// </summary>
    public interface IParkingQueryBuilder
    {
        /// <summary>
        /// Asynchronous because the results come from a database query.
        /// </summary>
        Task<QueryResultWrapper> QueryAsync(IParkingZoneReportQuery query);
    }
}
