/*
 * A plain record that a log target receives for each entry. Every property is settable and none is
 * checked, so a target has to cope with null strings and a null Exception.
 */
using System;
using Lantedor.Diagnostics.Logging;
namespace Lantedor.Diagnostics.Logging.Targets.Core
{
    /// <summary>One entry of a log as a target receives it.</summary>
    public class LogEntry
    {
        public LogLevel LogSeverity { get; set; }
        public string AppDomainName { get; set; }
        public string LoggerFullName { get; set; }
        public string LoggerName { get; set; }
        public string Message { get; set; }
        public string DetailedMessage { get; set; }
        public Exception Exception { get; set; }
        public string Context { get; set; }
        /// <summary>
        /// Nothing here fixes the DateTimeKind; it is whatever the producer set.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public int ThreadId { get; set; }
        public string ThreadName { get; set; }
        public int Indentation { get; set; }
    }
}
