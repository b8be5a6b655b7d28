using System;
using System.Collections.Generic;
using System.Linq;

using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.ParkingManagement.Database.Repository;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
  /// <summary>
  /// Builds SQL that selects all events of the sessions matching the zone, read, state,
  /// specific-time, time-range and duration filters.
  /// </summary>
  public class SessionQuery : ParkingReportQuery
  {
    public TimeSpan Duration { get; set; }
    public IEnumerable<SessionState> SessionStates { get; set; }
    public DateTime? SpecificTime { get; set; }

    public override bool ReturnsEmptySet
    {
      get
      {
        // A specific time before the retention cutoff can have no stored events, so the query is
        // answered empty without reaching the database.
        if (SpecificTime.HasValue && SpecificTime < RetentionCutoff)
        {
          return true;
        }

        return base.ReturnsEmptySet;
      }
    }

    public SessionQuery()
    {
      SessionStates = new List<SessionState>();
    }
    /// <summary>
    /// The null check runs after the base constructor, which already receives the query.
    /// </summary>
    public SessionQuery(IParkingZoneSessionsQuery query)
      : base(query)
    {
      if (query == null)
      {
        throw new ArgumentNullException(nameof(query));
      }

      SessionStates = query.SessionStates;
      SpecificTime = query.IsSpecificTime ? (DateTime?)query.GetAdjustedSpecificTime() : null;
      Duration = query.Duration;
    }

    public override string ToSql()
    {
      var sqlWhereClause = GetSqlWhereClause(RowCount);
      return $"SELECT {SelectColumns} FROM [ParkingEvents] {sqlWhereClause};";
    }

    public override string ToReadTimeRangeSql()
    {
      var sqlWhereClause = GetSqlWhereClause(null);
      return $"SELECT {SelectReadTimeRangeColumns} FROM [ParkingEvents] {sqlWhereClause};";
    }

    private string GetSqlWhereClause(int? rowCount)
    {
      // The row limit applies to distinct session ids, not to events, so each returned session
      // keeps all of its events.
      var top = rowCount != null ? $"TOP {rowCount}" : string.Empty;
      string sql = $"SELECT DISTINCT {top} [SessionId] " +
                   "FROM [ParkingEvents] innerEvents ";

      var whereClauses = new List<string>() { "[SessionId] IS NOT NULL" };

      if (ZoneIds.Any())
      {
        var zoneIds = string.Join(", ", ZoneIds.Select(id => $"'{id}'"));
        whereClauses.Add($"[innerEvents].[ZoneId] IN ({zoneIds})");
      }

      if (ReadIds.Any())
      {
        var readIds = string.Join(", ", ReadIds.Select(id => $"'{id}'"));
        whereClauses.Add($"[innerEvents].[SessionId] IN (SELECT DISTINCT [SessionId] FROM [ParkingEvents] pe WHERE pe.[InternalReadId] IN ({readIds}))");
      }

      // With a specific time and states, a session matches when its latest event up to the earlier
      // of that time and its exit has a type mapped from one of the states. Ties on time are
      // broken by the higher event type.
      if (SpecificTime.HasValue)
      {
        if (SessionStates.Any())
        {
          whereClauses.Add($"(SELECT TOP 1 [EventType] FROM [ParkingEvents] pe WHERE pe.[SessionId] = innerEvents.[SessionId] AND pe.[{TimestampColumn}] <= (SELECT Min([{TimestampColumn}]) " +
                                                        $"FROM (SELECT {SpecificTime.ToSqlString()} AS [{TimestampColumn}] " +
                                                        $"UNION SELECT [{TimestampColumn}] FROM [ParkingEvents] pze WHERE [pze].[SessionId] = [pe].[SessionId] AND [pze].[EventType] = {(int)EventType.ParkingAreaExit}) AS Cutoff) " + // starting now and going back in history: find the last time in history when departed and use it as a cut-off
                                                        $"ORDER BY pe.[TimestampUtc] DESC, pe.[EventType] DESC) IN ({GetStatesFilter(SessionStates.ToList())})");
        }
        else
        {
          // Without states, a session matches when it had parked by the specific time and had not
          // exited strictly before it.
          whereClauses.Add($"EXISTS(SELECT [EventId] FROM [ParkingEvents] se WHERE [innerEvents].[SessionId] = [se].[SessionId] AND [se].[EventType] = {(int)EventType.ParkingAreaParked} AND [se].[{TimestampColumn}] <= {SpecificTime.ToSqlString()}) "); //first park is before specified time
          whereClauses.Add($"NOT EXISTS(SELECT [EventId] FROM [ParkingEvents] se WHERE [innerEvents].[SessionId] = [se].[SessionId] AND [se].[EventType] = {(int)EventType.ParkingAreaExit} AND [se].[{TimestampColumn}] < {SpecificTime.ToSqlString()})"); //last exit is not before specified time - time comparison is exclusive because if someone left exactly on that specific time, they shouldn't be included
        }
      }

      // States here filter which events must fall in the range, not the session's state at any
      // moment.
      if (IsTimeRangeSet)
      {
        string eventTypesFilter = string.Empty;
        if (SessionStates != null && SessionStates.Any())
          {
            var stateList = SessionStates.ToList();
            var eventTypes = GetStatesFilter(stateList);
            eventTypesFilter = $" pe.[EventType] IN ({eventTypes}) AND ";
          }

          // when filtering on timerange, tighten the query to Sessions with at least one event matching the event types and within the timerange
          whereClauses.Add($"[SessionId] IN (SELECT DISTINCT [SessionId] FROM [ParkingEvents] pe WHERE {eventTypesFilter} [pe].[{TimestampColumn}] BETWEEN {LowerTimeRange.ToSqlString()} " +
                                  $"AND (SELECT MIN([{TimestampColumn}]) FROM (SELECT {UpperTimeRange.ToSqlString()} AS [{TimestampColumn}] " +  // if a session is cut off withing the timerange specified, upper bound it to the exit event in the query's timerange
                                  $"UNION SELECT [{TimestampColumn}] FROM [ParkingEvents] pze WHERE [pze].[SessionId] = [pe].[SessionId] AND [pze].[EventType] = {(int)EventType.ParkingAreaExit}) AS EndTime))");
      }

      // Duration is measured in whole seconds from the parked event to the exit, or to the current
      // UTC time if that is earlier or there is no exit. Zero or negative turns this filter off.
      if (Duration > TimeSpan.Zero)
      {
        whereClauses.Add($"DATEDIFF(second, (SELECT TimestampUtc FROM [ParkingEvents] se WHERE [innerEvents].[SessionId] = [se].[SessionId] AND [se].[EventType] = {(int)EventType.ParkingAreaParked}), " +
                         "(SELECT TOP 1 TimestampUtc FROM " +
                               $"(SELECT TimestampUtc FROM [ParkingEvents] se WHERE [innerEvents].[SessionId] = [se].[SessionId] AND [se].[EventType] = {(int)EventType.ParkingAreaExit} UNION SELECT GETUTCDATE() as TimestampUtc) AS EventEndTime " + // session may or may not have and end; either way, cutoff at current time
                          $"ORDER BY TimestampUtc ASC)) > {Duration.TotalSeconds}");
      }

      sql += $"WHERE {string.Join(" AND ", whereClauses)}"; // avoid outer joins that are slower; combine the results in a condition instead

      // The outer filter returns every event of each matching session, including events outside
      // the range.
      return $"WHERE [SessionId] IN ({sql})";
    }

    /// <summary>
    /// A state may map to several event types; all of them are flattened into one comma-separated
    /// list of integers.
    /// </summary>
    private string GetStatesFilter(ICollection<SessionState> states)
    {
      var events = states.SelectMany(StateEventTypeMapper.GetEventsForState);
      return string.Join(", ", events.Select(t => (int)t));
    }
  }
}
