/*
 * Stores and reads parking occupancy samples. A write replaces a placeholder in a bulk insert
 * template with generated value rows and runs it on the repository's connection and transaction. A
 * read runs an OccupancyQuery's SQL and reduces the rows to at most one per zone per time bucket
 * of the query's granularity. In each bucket it keeps the sample with the most vehicles and
 * restamps it with the bucket start.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using Dapper;

using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Repository;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
  public class OccupancyRepository : Repository<Model.Occupancy>, IOccupancyRepository
  {
    public OccupancyRepository() : this(null)
    {
    }

    public OccupancyRepository(IDbTransaction transaction) : base(transaction)
    {
    }

    public override async Task AddAsync(IEnumerable<Model.Occupancy> entities)
    {
      // The template's @VALUES placeholder is replaced as text rather than bound as a parameter,
      // so this log line still shows the placeholder.
      string sql = GenerateSql("GetInsertBulk", null);
      Console.WriteLine("OccupancyRepository.AddAsync (bulk): " + sql);

      // Reuses the caller's list when it is one; otherwise the sequence is copied into a list
      // once.
      IList<Model.Occupancy> occupancies = entities as IList<Model.Occupancy> ?? entities.ToList();
      sql = sql.Replace("@VALUES", GenerateValues(occupancies));

      await Connection.ExecuteAsync(sql, transaction: Transaction);
    }

    public override Task AddAsync(Model.Occupancy entity)
    {
      return AddAsync(new List<Model.Occupancy>() {entity});
    }

    public async Task<IEnumerable<Model.Occupancy>> GetAsync(OccupancyQuery filters)
    {
      // The bounds are captured here and later rounded outward to bucket edges before the buckets
      // are walked.
      var startDate = filters.LowerTimeRange;
      var endDate = filters.UpperTimeRange;

      string sql = filters.ToSql();
      var occupancies = (await RunQueryAsync<Model.Occupancy>(sql, null)).ToList();

      return FillTheGaps(occupancies, filters.Granularity, startDate, endDate);
    }

    private IEnumerable<Occupancy> FillTheGaps(ICollection<Occupancy> occupancies, ParkingOccupancyGranularity granularity, DateTime startDate, DateTime endDate)
    {
      // OneMinute steps by one minute, OneHour by one hour, and any other granularity by one day.
      var increment = granularity == ParkingOccupancyGranularity.OneMinute ? TimeSpan.FromMinutes(1) :
                      granularity == ParkingOccupancyGranularity.OneHour ? TimeSpan.FromHours(1) :
                      TimeSpan.FromDays(1);

      var filledOccupancy = new List<Occupancy>();

      // Example at OneHour: a start of 10:25:40 becomes 10:00:00 and an end of 13:10:05 becomes
      // 14:00:00, so the loop visits the 10:00, 11:00, 12:00 and 13:00 buckets.
      RoundDateRange(granularity, ref startDate, ref endDate);

      foreach (var zoneId in occupancies.Select(o => o.ZoneId).Distinct())
      {
        // A bucket with no row for the zone adds nothing, so the result holds only buckets that
        // had data. A zone missing from the rows gets no output at all.
        for (var date = startDate; date < endDate; date = date + increment)
        {
          var dtLowerBoundUtc = ZoomDate(date, granularity);
          var data = occupancies.Where(o => o.ZoneId == zoneId && IsDateInZoom(date, o.TimestampUtc, granularity));
          if (data.Any())
          {
            // Keeps the highest vehicle count in the bucket. The entity from the query result is
            // modified in place, not copied.
            var occupancy = data.Where(d => d.TimestampUtc >= dtLowerBoundUtc && d.TimestampUtc < dtLowerBoundUtc + increment).OrderByDescending(d => d.Vehicles).First();
            // The bucket start has DateTimeKind.Utc, so ToLocalTime converts it to the machine's
            // local time zone.
            occupancy.Timestamp = dtLowerBoundUtc.ToLocalTime();
            occupancy.TimestampUtc = dtLowerBoundUtc;

            filledOccupancy.Add(occupancy);
          }
        }
      }

      return filledOccupancy;
    }

    private static void RoundDateRange(ParkingOccupancyGranularity granularity, ref DateTime startDate, ref DateTime endDate)
    {
      switch (granularity)
      {
        case ParkingOccupancyGranularity.OneMinute:
          startDate = startDate.AddSeconds(-startDate.Second);
          // Only the seconds field changes. An end already on a whole minute stays as it is, while
          // 10:05:20 moves up to 10:06:00.
          if (endDate.Second > 0) endDate = endDate.AddSeconds(60 - endDate.Second);
          break;
        case ParkingOccupancyGranularity.OneHour:
          startDate = startDate.AddMinutes(-startDate.Minute).AddSeconds(-startDate.Second);
          if (endDate.Minute > 0 || endDate.Second > 0) endDate = endDate.AddMinutes(60 - endDate.Minute).AddSeconds(-endDate.Second);
          break;
        case ParkingOccupancyGranularity.OneDay:
          startDate = startDate.AddHours(-startDate.Hour).AddMinutes(-startDate.Minute).AddSeconds(-startDate.Second);
          if (endDate.Hour > 0 || endDate.Minute > 0 || endDate.Second > 0) endDate = endDate.AddHours(24 - endDate.Hour).AddMinutes(-endDate.Minute).AddSeconds(-endDate.Second);
          break;
      }
    }

    private bool IsDateInZoom(DateTime dateRange, DateTime dateData, ParkingOccupancyGranularity zoom)
    {
      // DateTime equality compares ticks and ignores Kind, so a data timestamp matches when its
      // truncated fields equal the bucket's.
      return ZoomDate(dateRange, zoom) == ZoomDate(dateData, zoom);
    }

    private DateTime ZoomDate(DateTime datetime, ParkingOccupancyGranularity zoom)
    {
      switch (zoom)
      {
        case ParkingOccupancyGranularity.OneMinute:
          return new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute, 0, DateTimeKind.Utc);
        case ParkingOccupancyGranularity.OneHour:
          return new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, 0, 0, DateTimeKind.Utc);
      }
      // OneDay and any other value are truncated to midnight.
      return new DateTime(datetime.Year, datetime.Month, datetime.Day, 0, 0, 0, DateTimeKind.Utc);
    }
  }
}
