// Written from its callers in 045 (the parking reports the LPR role answers).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ReportQueryType
    {
        None = 0,
        ParkingSessionsReportQuery,
        ParkingEventsReportQuery,
        ParkingOccupancyReportQuery,
        /// <summary>One session, by its id.</summary>
        ParkingSessionById,
        /// <summary>The parking zone activities (the events) report.</summary>
        ParkingSummaryReport = ParkingEventsReportQuery,
        ParkingSessions = ParkingSessionsReportQuery,
        ParkingEvents = ParkingEventsReportQuery,
        ParkingOccupancy = ParkingOccupancyReportQuery,
    }
}
