/*
 * Builds the SQL text that reads parking occupancy rows for a report, filtered by zone and by a
 * timestamp range. The constructor copies zone ids, granularity and range bounds from an incoming
 * zone occupancy query. ToSql then joins the column list, table name and WHERE clause.
 */
using System.Collections.Generic;
using System.Linq;

using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.ParkingManagement.Database.Repository;
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
  public class OccupancyQuery : ParkingReportQuery
  {
    /// <summary>
    /// The SQL never uses this value; OccupancyRepository.GetAsync reads it to choose the bucket
    /// size when it groups the results.
    /// </summary>
    public ParkingOccupancyGranularity Granularity { get; set; }

    public OccupancyQuery()
    {
    }

    public OccupancyQuery(IParkingZoneOccupancyQuery query)
    {
      if (query == null)
      {
        throw new ArgumentNullException(nameof(query));
      }

      ZoneIds = query.QueryEntities.Select(e => e.Value.EntityIdentifier);
      Granularity = query.Granularity;
      TimeRange.LowerBound = query.TimeRange.LowerBound;
      TimeRange.UpperBound = query.TimeRange.UpperBound;
    }

    public override string ToReadTimeRangeSql()
    {
      return string.Empty;
    }

    public static readonly string SelectColumns = "[ParkingOccupancies].[Capacity], [ParkingOccupancies].[Timestamp], [ParkingOccupancies].[TimestampUtc], [ParkingOccupancies].[TimeZoneId], [ParkingOccupancies].[Vehicles], [ParkingOccupancies].[Violations], [ParkingOccupancies].[ViolationsEnforced], [ParkingOccupancies].[ZoneId]";
    public static readonly string TableName = "[ParkingOccupancies]";

    public override string ToSql()
    {
      return $"SELECT {SelectColumns} FROM {TableName} {GetSqlWhereClause()};";
    }

    private string GetSqlWhereClause()
    {
      var clauses = new List<string>();

      // With no ids the zone filter is dropped and every zone matches. Ids are quoted inline, so
      // ids a and b give [ZoneId] IN ('a', 'b').
      if (ZoneIds.Any())
      {
        var zoneIds = string.Join(", ", ZoneIds.Select(id => $"'{id}'"));
        clauses.Add($"[ZoneId] IN ({zoneIds})");
      }

      // The time clause is always added, so the WHERE keyword never stands alone.
      clauses.Add($"[{TimestampColumn}] BETWEEN {LowerTimeRange.ToSqlString()} AND {UpperTimeRange.ToSqlString()}");

      return $"WHERE {string.Join(" AND ", clauses)}";
    }
  }
}
