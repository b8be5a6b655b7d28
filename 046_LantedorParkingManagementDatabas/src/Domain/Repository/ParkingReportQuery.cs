/*
 * Holds the filter state shared by parking report queries: zones, read ids, a time range, a row
 * limit and a retention cutoff. From that state it derives the values that subclasses turn into
 * SQL. Time bounds are clamped to RetentionCutoff, and ReturnsEmptySet lets callers skip the query
 * when the filters cannot match anything. Subclasses supply ToSql and ToReadTimeRangeSql, while
 * the static column lists are also used directly by repository lookups.
 */
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
	public abstract class ParkingReportQuery
	{
		/// <summary>
		/// With MinValue, clamping never raises a bound, so in effect no retention limit applies.
		/// </summary>
		public DateTime RetentionCutoff { get; set; } = DateTime.MinValue;

		/// <summary>
		/// EventId is aliased as Id, and the other columns keep their own names.
		/// </summary>
		public static readonly string SelectColumns = "[ParkingEvents].[EventId] AS Id, " +
		                                              "[ParkingEvents].[EventSubType], " +
		                                              "[ParkingEvents].[EventType], " +
		                                              "[ParkingEvents].[InternalReadId], " +
		                                              "[ParkingEvents].[RuleId], " +
		                                              "[ParkingEvents].[SessionId], " +
		                                              "[ParkingEvents].[Timestamp], " +
		                                              "[ParkingEvents].[TimestampUtc], " +
		                                              "[ParkingEvents].[TimezoneId], " +
		                                              "[ParkingEvents].[ZoneId], " +
		                                              "[ParkingEvents].[ReadTimestampUtc], " +
		                                              "[ParkingEvents].[ExpirationUtc], " +
		                                              "[ParkingEvents].[AttributesXml]";

		/// <summary>
		/// The aliases come from nameof on ReadsTimeRange's properties, so the result columns carry
		/// exactly those property names.
		/// </summary>
		public static readonly string SelectReadTimeRangeColumns =
			$"MIN([ParkingEvents].[ReadTimestampUtc]) AS {nameof(Model.ReadsTimeRange.MinReadTimestampUtc)}, " +
			$"MAX([ParkingEvents].[ReadTimestampUtc]) AS {nameof(Model.ReadsTimeRange.MaxReadTimestampUtc)}";

		/// <summary>
		/// Starts with no zone or read filters, no row limit and a default DataRange.
		/// </summary>
		protected ParkingReportQuery()
		{
			ReadIds = new List<long>();
			ZoneIds = new List<Guid>();
			TimeRange = new DataRange<DateTime>();
		}

		/// <summary>
		/// Create an instance of <see cref="ParkingReportQuery"/> with an <see cref="IParkingReportPlateFilterQuery"/> query
		/// query.
		/// </summary>
		/// <param name="query"><see cref="IParkingReportPlateFilterQuery"/> instance</param>
		/// <exception cref="ArgumentNullException">If <paramref name="query"/> is <c>null</c></exception>
		protected ParkingReportQuery(IParkingReportPlateFilterQuery query)
		{
			if (query == null)
				throw new ArgumentNullException("query");

			ReadIds = query.ReadIds ?? new List<long>();
			ZoneIds = query.ParkingZones ?? new List<Guid>();
			// A value of zero or below means no limit: 0 gives null, and 50 gives 50.
			RowCount = query.MaxResultsCount <= 0 ? default(int?) : query.MaxResultsCount;
			// The range comes from GetAdjustedQueryRange rather than from raw bounds.
			TimeRange = query.GetAdjustedQueryRange();
			UseDeviceTimeZone = query.UseDeviceTimeZone;
			IsPlateFilterSet = query.IsPlateFilterSet;
		}

		public bool IsPlateFilterSet { get; set; }

		public IEnumerable<long> ReadIds { get; set; }

		/// <summary>
		/// Single place to store the query result's limit.
		/// </summary>
		public int? RowCount { get; set; }

		public DataRange<DateTime> TimeRange { get; set; }

		public bool UseDeviceTimeZone { get; set; }

		public IEnumerable<Guid> ZoneIds { get; set; }

		public abstract string ToReadTimeRangeSql();
		public abstract string ToSql();

		/// <summary>
		/// A null TimeRange counts as not set.
		/// </summary>
		public bool IsTimeRangeSet => TimeRange != null && TimeRange.IsSet;

		public DateTime LowerTimeRange
		{
			get { return GetRetentionModifiedTime(TimeRange?.LowerBound); }
		}

		/// <summary>
		/// Two cases give no rows. First, a plate filter that matched no read ids. Second, a set
		/// range lying wholly before the cutoff: with the cutoff at day 10, a range from day 2 to
		/// day 8 is empty. A range from day 8 to day 12 is not empty, and its lower bound is later
		/// raised to day 10.
		/// </summary>
		public virtual bool ReturnsEmptySet
		{
			get
			{
				// NOTE we only check the retention if the time range is specified
				// when it isn't the default [MinValue to MaxValue].            
				return IsPlateFilterSet && !ReadIds.Any() ||
				       IsTimeRangeSet && TimeRange.LowerBound < RetentionCutoff && TimeRange.UpperBound < RetentionCutoff;
			}
		}

		public string TimestampColumn
		{
			// The Timestamp column holds device-local time, and TimestampUtc holds UTC.
			get { return UseDeviceTimeZone ? "Timestamp" : "TimestampUtc"; }
		}

		public DateTime UpperTimeRange
		{
			get { return GetRetentionModifiedTime(TimeRange?.UpperBound); }
		}

		/// <summary>
		/// A lifted comparison with a null bound is false, so a null bound yields RetentionCutoff.
		/// With the cutoff at day 10, day 5 gives day 10 and day 12 stays day 12.
		/// </summary>
		protected DateTime GetRetentionModifiedTime(DateTime? boundBeforeRetention)
		{
			return boundBeforeRetention > RetentionCutoff
				? boundBeforeRetention.Value
				: RetentionCutoff;
		}
	}
}
