// Written from its callers in 045 (the severities a trace subscription takes).
using System;

namespace Lantedor.Diagnostics.Logging.Core
{
    [Flags]
    public enum LogSeverity
    {
        NONE = 0,
        DEBUG = 1,
        PERFORMANCE = 2,
        INFORMATION = 4,
        WARNING = 8,
        ERROR = 16,
        ALL = DEBUG | PERFORMANCE | INFORMATION | WARNING | ERROR,
        // The names a trace's own severity is chosen by.
        Debug = DEBUG,
        Error = ERROR,
        // Named by 054.
        Information = INFORMATION,
        Performance = PERFORMANCE,
    }
}
