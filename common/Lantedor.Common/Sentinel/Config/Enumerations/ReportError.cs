// Written from its callers in 045 (how a report query ended).
namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public enum ReportError
    {
        Success = 0,
        ServerError,
        ReconciliationFailed,
        TooMuchData,
        // Named by 054.
        NoMatch,
        Timeout,
    }
}
