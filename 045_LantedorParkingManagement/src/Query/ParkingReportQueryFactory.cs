/*
 * Builds parking database queries from platform report queries, and turns session, event and
 * occupancy model sequences into report datasets. CreateDatabaseQuery chooses a concrete query by
 * matching the platform query's interface, then runs every pre-filter in
 * m_creationPostModfifications over it in list order before casting to T. The three
 * Create...QueryResult methods follow one path: make a new AutoVuDataSet, project each model
 * through a private Convert...ToRow helper that creates a row from that same dataset's table, add
 * each row, then call AcceptChanges. The proxy and configuration manager are used only to build
 * the pre-filters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Domain.Repository;
using Lantedor.ParkingManagement.Database.Repository;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.ParkingManagement.Query.PreFilters;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;

namespace Lantedor.ParkingManagement.Query
{
    /// <summary>
    /// Builds the report datasets for the different PM reports.
    /// </summary>
    public class ParkingReportQueryFactory : IParkingReportQueryFactory
    {
        private readonly IConfigurationManager m_configurationManager;
        private readonly IParkingManagementProxy m_proxy;
        private readonly ICollection<IParkingQueryModification> m_creationPostModfifications;

        #region Construction

        /// <summary>
        /// Create a new instance of <see cref="ParkingReportQueryFactory"/>.
        /// </summary>
        public ParkingReportQueryFactory(IParkingManagementProxy proxy, IConfigurationManager configurationManager)
        {
            if (proxy == null)
                throw new ArgumentNullException(nameof(proxy));

            if (configurationManager == null)
                throw new ArgumentNullException(nameof(configurationManager));

            m_proxy = proxy;
            m_configurationManager = configurationManager;

            // The filter list is built once and reused for every query this factory creates. Its
            // order is the order of application: deleted zones are pruned first, then the
            // retention cutoff is set.
            m_creationPostModfifications = new List<IParkingQueryModification>
            {
                new PruneDeletedZonesFilter(m_proxy),
                new SetTimeRangeForRsetentionFilter(m_configurationManager)
            };
        }

        #endregion

        /// <summary>
        /// Converts the given session sequence into a dataset ready for reporting.
        /// </summary>
        /// <param name="sessions">A sequence of sessions</param>
        /// <returns>A report dataset containing session information.</returns>
        /// <summary>
        /// The database query for a platform report query, by the report's own interface, with the
        /// pre-filters applied in their order.
        /// </summary>
        public T CreateDatabaseQuery<T>(IReportQuery platformQuery)
            where T : ParkingReportQuery
        {
            ParkingReportQuery databaseQuery;
            // Type patterns never match null, so a null platformQuery falls to the default branch
            // and raises ArgumentException. The ?. in the message keeps that from becoming a
            // NullReferenceException.
            switch (platformQuery)
            {
                case IParkingZoneSessionsQuery sessionsQuery:
                    databaseQuery = new SessionQuery(sessionsQuery);
                    break;
                case IParkingZoneEventsQuery eventsQuery:
                    databaseQuery = new EventQuery(eventsQuery);
                    break;
                case IParkingZoneOccupancyQuery occupancyQuery:
                    databaseQuery = new OccupancyQuery(occupancyQuery);
                    break;
                default:
                    throw new ArgumentException($"No parking database query for {platformQuery?.ReportQueryType}", nameof(platformQuery));
            }

            // Each filter changes databaseQuery in place. That is why the loop comes before the
            // cast and return.
            foreach (var modification in m_creationPostModfifications)
            {
                modification.Adjust(databaseQuery);
            }

            // T must match the query type chosen by the switch. For example, asking for EventQuery
            // with a sessions query throws InvalidCastException here, after the filters have
            // already run.
            return (T)databaseQuery;
        }

        public DataSet CreateSessionQueryResult(IEnumerable<Session> sessions)
        {
            var queryResult = new AutoVuDataSet();
            // Select is deferred, so each ConvertSessionToRow call happens inside the foreach
            // below. NewRow only creates a row bound to the table's schema; the row is not in the
            // table until AddParkingSessionsRow runs.
            var rows = sessions.Select(s => ConvertSessionToRow(queryResult, s));
            foreach (AutoVuDataSet.ParkingSessionsRow row in rows)
            {
                queryResult.ParkingSessions.AddParkingSessionsRow(row);
            }

            // AcceptChanges moves every added row to the Unchanged state, so the returned dataset
            // carries no pending changes.
            queryResult.AcceptChanges();
            return queryResult;
        }

        /// <summary>
        /// Converts the given event sequence into a dataset ready for reporting.
        /// </summary>
        /// <param name="events">A sequence of events</param>
        /// <returns>A report dataset containing event information.</returns>
        public DataSet CreateEventQueryResult(IEnumerable<Event> events)
        {
            var queryResult = new AutoVuDataSet();
            // This follows the same deferred pattern as CreateSessionQueryResult: rows are built
            // one at a time during the loop and added to ParkingZoneActivities.
            var rows = events.Select(e => ConvertEventToRow(queryResult, e));
            foreach (AutoVuDataSet.ParkingZoneActivitiesRow row in rows)
            {
                queryResult.ParkingZoneActivities.AddParkingZoneActivitiesRow(row);
            }

            queryResult.AcceptChanges();
            return queryResult;
        }

        /// <summary>
        /// Create an empty report dataset.
        /// </summary>
        /// <returns>An empty report dataset</returns>
        public DataSet CreateEmptyResult()
        {
            // This is a fresh dataset with no rows added, for callers that have nothing to report.
            return new AutoVuDataSet();
        }

        /// <summary>
        /// Convert a given PM event model to a dataset row
        /// </summary>
        /// <param name="dataSet">Container of the new row</param>
        /// <param name="event">Event to convert</param>
        /// <returns><see cref="AutoVuDataSet.ParkingZoneActivitiesRow"/></returns>
        private static AutoVuDataSet.ParkingZoneActivitiesRow ConvertEventToRow(
            AutoVuDataSet dataSet, Event @event)
        {
            if (@event == null)
            {
                return null;
            }
            // NewRow gives a row that already has this dataset's column layout. Columns skipped
            // below keep whatever default that layout gives them.
            var result = (AutoVuDataSet.ParkingZoneActivitiesRow)dataSet.ParkingZoneActivities.NewRow();

            result.Id = @event.Id;
            result.EventTimestamp = @event.TimestampUtc;
            result.EventType = @event.EventType;
            result.EventSubType = @event.EventSubType;
            // A missing expiration is stored as DateTime.MinValue, not left unset. A reader
            // therefore sees MinValue where the model had null; ReadTimestamp below works the same
            // way.
            result.ExpirationUtc = @event.ExpirationUtc ?? DateTime.MinValue;
            result.ParkingZoneId = @event.ZoneId;
            // A missing session id becomes Guid.Empty, so the column is always written.
            result.SessionId = @event.SessionId ?? Guid.Empty;
            // The read id is written only when present; otherwise the column keeps its NewRow
            // default.
            if (@event.InternalReadId.HasValue)
            {
                result.InternalReadId = @event.InternalReadId.Value;
            }
            // Null and empty time zones both leave the column unset. Occupancy rows instead store
            // an empty string.
            if (!string.IsNullOrEmpty(@event.TimeZoneId))
            {
                result.TimeZoneId = @event.TimeZoneId;
            }
            result.AttributesXml = @event.AttributesXml;
            result.ReadTimestamp = @event.ReadTimestampUtc ?? DateTime.MinValue;
            return result;
        }

        /// <summary>
        /// Convert a given PM occupancy model to a dataset row
        /// </summary>
        /// <param name="dataSet">Container of the new row</param>
        /// <param name="occupancy">Occupancy to convert</param>
        /// <returns><see cref="AutoVuDataSet.ParkingOccupanciesRow"/></returns>
        private static AutoVuDataSet.ParkingOccupanciesRow ConvertOccupancyToRow(
            AutoVuDataSet dataSet, Occupancy occupancy)
        {
            if (occupancy == null)
            {
                return null;
            }
            var result = (AutoVuDataSet.ParkingOccupanciesRow)dataSet.ParkingOccupancies.NewRow();

            result.Timestamp = occupancy.Timestamp;
            result.TimestampUtc = occupancy.TimestampUtc;
            // Unlike the event and session rows, a null time zone here is written as an empty
            // string, so this column is always assigned.
            result.TimeZoneId = occupancy.TimeZoneId ?? string.Empty;
            result.ZoneId = occupancy.ZoneId;
            result.Capacity = occupancy.Capacity;
            result.Vehicles = occupancy.Vehicles;
            result.Violations = occupancy.Violations;
            result.ViolationsEnforced = occupancy.ViolationsEnforced;
            return result;
        }

        /// <summary>
        /// Convert a given PM session model to a dataset row
        /// </summary>
        /// <param name="dataSet">Container of the new row</param>
        /// <param name="session">Session to convert</param>
        /// <returns><see cref="AutoVuDataSet.ParkingSessionsRow"/></returns>
        private static AutoVuDataSet.ParkingSessionsRow ConvertSessionToRow(
            AutoVuDataSet dataSet, Session session)
        {
            if (session == null)
            {
                return null;
            }
            // Every optional timestamp below is copied only when the model has a value. A session
            // with just a start time fills StartTimestamp and leaves the other timestamp columns
            // at their defaults.
            AutoVuDataSet.ParkingSessionsRow result = (AutoVuDataSet.ParkingSessionsRow)dataSet.ParkingSessions.NewRow();

            result.ParkingZoneId = session.ZoneId;
            result.ParkingRuleId = session.RuleId;
            if (session.StartTime.HasValue)
            {
                result.StartTimestamp = session.StartTime.Value;
            }
            if (session.ConvenienceTime.HasValue)
            {
                result.ConvenienceTimeTimestamp = session.ConvenienceTime.Value;
            }
            if (session.FirstPaidTime.HasValue)
            {
                result.PaidTimestamp = session.FirstPaidTime.Value;
            }
            if (session.GraceTime.HasValue)
            {
                result.GracePeriodTimestamp = session.GraceTime.Value;
            }
            if (session.ViolationTime.HasValue)
            {
                result.ViolationTimestamp = session.ViolationTime.Value;
            }
            if (session.EnforcedTime.HasValue)
            {
                result.EnforcedTimestamp = session.EnforcedTime.Value;
            }
            if (session.CompletedTime.HasValue)
            {
                result.CompletedTimestamp = session.CompletedTime.Value;
            }
            // The stored state comes from mapping session.State through StateEventTypeMapper and
            // is then saved as its integer value.
            result.SessionState = (int)StateEventTypeMapper.GetStateOfEvent(session.State);
            // The reason is the sub-type of the session's last event, or 0 when there is no last
            // event.
            result.StateReason = session.LastEvent?.EventSubType ?? default(int);
            // The duration fields are copied without any null check, unlike the timestamps above.
            result.ConvenienceDuration = session.ConvenienceDuration;
            result.GracePeriodDuration = session.GraceDuration;
            result.PaidDuration = session.PaidDuration;
            result.EnforcedDuration = session.EnforcedDuration;
            result.ViolationDuration = session.ViolationDuration;
            result.TotalDuration = session.TotalDuration;
            if (session.EntryReadInternalId.HasValue)
            {
                result.EntryReadInternalId = session.EntryReadInternalId.Value;
            }
            if (session.ExitReadInternalId.HasValue)
            {
                result.ExitReadInternalId = session.ExitReadInternalId.Value;
            }
            result.SessionId = session.Id;
            if (session.EntryReadTimestamp.HasValue)
            {
                result.EntryReadTimestamp = session.EntryReadTimestamp.Value;
            }
            if (session.ExitReadTimestamp.HasValue)
            {
                result.ExitReadTimestamp = session.ExitReadTimestamp.Value;
            }
            if (!string.IsNullOrEmpty(session.TimeZoneId))
            {
                result.TimeZoneId = session.TimeZoneId;
            }
            return result;
        }

        /// <summary>
        /// Converts the given occupancy sequence into a dataset ready for reporting.
        /// </summary>
        /// <param name="occupancies">A sequence of occupancies</param>
        /// <returns>A report dataset containing occupancies information.</returns>
        public DataSet CreateOccupancyQueryResult(IEnumerable<Occupancy> occupancies)
        {
            AutoVuDataSet queryResult = new AutoVuDataSet();
            // This follows the same deferred projection as the other result builders, adding each
            // converted row to ParkingOccupancies before AcceptChanges.
            var rows = occupancies.Select(e => ConvertOccupancyToRow(queryResult, e));
            foreach (AutoVuDataSet.ParkingOccupanciesRow row in rows)
            {
                queryResult.ParkingOccupancies.AddParkingOccupanciesRow(row);
            }

            queryResult.AcceptChanges();
            return queryResult;
        }

    }
}
