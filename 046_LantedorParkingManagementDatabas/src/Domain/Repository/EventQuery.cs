/*
 * Builds SQL text that reads the ParkingEvents table, returning either full event rows or only the
 * minimum and maximum read timestamps. It uses the filters inherited from ParkingReportQuery plus
 * a list of event type and subtype pairs. Both statements share one WHERE clause, made from
 * whichever filters are non-empty and joined with AND.
 */
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.ParkingManagement.Database.Repository;
using Lantedor.Synergis.Common.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
	public class EventQuery : ParkingReportQuery
	{
		public EventQuery()
		{
			EventTypes = new List<EventTypeData>();
		}

		/// <summary>
		/// Create a <see cref="EventQuery"/> based off a <see cref="IParkingZoneEventsQuery"/> object.
		/// </summary>
		/// <param name="query"><see cref="IParkingZoneEventsQuery"/> query object.</param>
		public EventQuery(IParkingZoneEventsQuery query) : base(query)
		{
			if (query == null)
				throw new ArgumentNullException("query");

			// A null selection becomes an empty list, so no event-type condition is added.
			EventTypes = query.EventsSelected ?? new List<EventTypeData>();
		}

		public IEnumerable<EventTypeData> EventTypes { get; set; }

		public override string ToSql()
		{
			// RowCount is null when the source query asked for zero or fewer results, and then no
			// TOP limit is written.
			var top = RowCount.HasValue
				? $"TOP {RowCount}"
				: string.Empty;

			return $"SELECT {top} {SelectColumns} FROM [ParkingEvents] {GetSqlWhereClause()};";
		}

		public override string ToReadTimeRangeSql()
		{
			return $"SELECT {SelectReadTimeRangeColumns} FROM [ParkingEvents] {GetSqlWhereClause()};";
		}

		private string GetSqlWhereClause()
		{
			var list = new List<string>();
			if (ZoneIds.Any())
			{
				var ids = string.Join(", ", ZoneIds.Select(id => $"'{id}'"));
				list.Add($"[ZoneId] IN ({ids})");
			}

			if (ReadIds.Any())
			{
				var ids = string.Join(", ", ReadIds.Select(id => $"'{id}'"));
				list.Add($"[InternalReadId] IN ({ids})");
			}

			// LowerTimeRange and UpperTimeRange are already clamped to RetentionCutoff, so the
			// BETWEEN never starts before the cutoff.
			if (IsTimeRangeSet)
			{
				list.Add(
					$"[{TimestampColumn}] BETWEEN {LowerTimeRange.ToSqlString()} AND {UpperTimeRange.ToSqlString()}");
			}

			if (EventTypes != null && EventTypes.Any())
			{
				// Each pair is matched as one string: a pair with Type T and SubType S becomes
				// 'T-S'. It is compared with the two columns, which are cast and joined with a
				// hyphen in the same way.
				list.Add($"CAST([EventType] AS VARCHAR(16)) + '-' + CAST([EventSubType] AS VARCHAR(16)) " +
				         $"IN ({string.Join(", ", EventTypes.Select(x => $"'{x.Type}-{x.SubType}'"))})");
			}

			return $"WHERE {string.Join(" AND ", list)}";
		}
	}
}
