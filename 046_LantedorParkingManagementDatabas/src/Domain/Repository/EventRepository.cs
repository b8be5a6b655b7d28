/*
 * Reads ParkingEvents rows through the base Repository's RunQueryAsync, looking them up by
 * session, by zone, or by a ParkingReportQuery whose generated SQL is run as given. The
 * query-driven methods check ReturnsEmptySet first and skip the database when it is true. The
 * transaction given to the constructor goes to the base class, and the parameterless constructor
 * passes null.
 */
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
	public class EventRepository : Repository<Model.Event>, IEventRepository
	{
		public EventRepository()
			: base(null)
		{
		}

		public EventRepository(IDbTransaction transaction)
			: base(transaction)
		{
		}

		public async Task<IEnumerable<Model.Event>> GetBySessionAsync(Guid sessionId)
		{
			var sql = $"SELECT {ParkingReportQuery.SelectColumns} " +
			          "FROM [ParkingEvents] WHERE [SessionId] = @sessionId;";

			// The anonymous object supplies the value for the @sessionId parameter.
			return await RunQueryAsync<Model.Event>(sql, new {sessionId});
		}

		public async Task<IEnumerable<Model.Event>> GetByZoneAsync(Guid zoneId)
		{
			// Only zone events not attached to any session are returned.
			var sql = $"SELECT {ParkingReportQuery.SelectColumns} " +
			          "FROM [ParkingEvents] WHERE [ZoneId] = @zoneId AND [SessionId] IS NULL;";

			return await RunQueryAsync<Model.Event>(sql, new {zoneId});
		}

		public async Task<IEnumerable<Model.Event>> GetBySessionAsync(IEnumerable<Guid> sessionIds)
		{
			// Empty input returns an empty list without a query, so an empty IN () list is never
			// written.
			if (!sessionIds.Any())
				return new List<Model.Event>();

			// The ids are written into the SQL text as quoted literals, which is why no parameter
			// object is passed.
			var ids = string.Join(", ", sessionIds.Select(id=>$"'{id}'"));
			var sql = $"SELECT {ParkingReportQuery.SelectColumns} " +
			          $"FROM [ParkingEvents] WHERE [SessionId] IN ({ids});";

			return await RunQueryAsync<Model.Event>(sql, null);
		}

		public async Task<IEnumerable<Model.Event>> GetAsync(ParkingReportQuery query)
		{
			// don't even bother querying the database, we return no data.
			if (query.ReturnsEmptySet)
				return new List<Model.Event>();

			return await RunQueryAsync<Model.Event>(query.ToSql(), null);
		}

		public async Task<ReadsTimeRange> GetReadsTimeRange(ParkingReportQuery query)
		{
			// don't even bother querying the database, we return no data.
			if (query.ReturnsEmptySet)
				return new ReadsTimeRange();

			// The MIN/MAX query yields a single aggregate row, and FirstOrDefault takes it.
			return (await RunQueryAsync<ReadsTimeRange>(query.ToReadTimeRangeSql(), null))
				.FirstOrDefault();
		}
	}
}
