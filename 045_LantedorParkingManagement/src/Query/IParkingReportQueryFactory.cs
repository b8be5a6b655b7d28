/*
 * Turns platform report queries into typed database queries. It also converts sessions, events and
 * occupancies into DataSet results and can build an empty result.
 */
using System.Collections.Generic;
using System.Data;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.ParkingManagement.Database.Domain.Repository;
using Lantedor.ParkingManagement.Database.Domain.Model;

namespace Lantedor.ParkingManagement.Query
{
    /// <summary>
    /// Enables <see cref="IParkingQueryBuilder"/> to create custom queries and query results.
    /// </summary>
    public interface IParkingReportQueryFactory
    {
         /// <summary>
         /// T must derive from ParkingReportQuery, so the caller picks the concrete database query
         /// type built from the platform query.
         /// </summary>
         T CreateDatabaseQuery<T>(IReportQuery platformQuery)
            where T : ParkingReportQuery;

        DataSet CreateSessionQueryResult(IEnumerable<Session> sessions);

        DataSet CreateEventQueryResult(IEnumerable<Event> events);

        DataSet CreateEmptyResult();

        DataSet CreateOccupancyQueryResult(IEnumerable<Occupancy> occupancies);
    }
}
