// Written from its callers in 045 (the severity of a report query's error).
namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public enum Severity
    {
        Information = 0,
        Warning,
        Error,
        // Named by 040 (the report tasks).
        WARNING = Warning,
        // Named by 054.
        Info = Information,
    }
}
