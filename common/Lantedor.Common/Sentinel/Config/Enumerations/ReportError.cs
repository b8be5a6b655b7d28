// Written from its callers in 045 (how a report query ended).
namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public enum ReportError
    {
        Success = 0,
        ServerError,
        ReconciliationFailed,
        TooMuchData,
        UnknownError,
        // Named by 040 (the report tasks).
        EntityLimitReached,
        Error_TimeOut,
        NetworkError,
        OutOfMemoryExceptionTruncatedData,
        QueryConfigurationIssue,
        QueryError,
        QueryTimeout,
        SpecificError,
        DataNotAvailable,
        // Named by 054.
        NoMatch = 1000,
        Timeout,
    }
}
