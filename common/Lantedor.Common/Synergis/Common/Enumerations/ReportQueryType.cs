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
        /// <summary>Pictures of cameras at times (the archivers answer it).</summary>
        Thumbnail = 100,
        /// <summary>The video events (bookmarks) of cameras.</summary>
        VideoEvent,
        // The access-control report queries of 040 (the access manager answers them).
        DoorActivity = 200,
        ElevatorActivity,
        AreaActivity,
        CardholderActivity,
        CredentialActivity,
        UnitActivity,
        AssetActivity,
        AssetAreaPresence,
        TimeAttendance,
        IOConfiguration,
        CardRequest,
        UnusedCredentials,
        UnusedCardholders,
        // The video archive transfer queries of 054 (the archivers answer them).
        VideoTransferState = 300,
        VideoBackup,
        // The camera timeline's queries of 054 (the archivers answer them).
        MotionEvent = 400,
        VideoSequence,
    }
}
