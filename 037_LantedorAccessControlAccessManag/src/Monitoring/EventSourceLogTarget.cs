using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Diagnostics.Logging.Targets.Core;
using Microsoft.Diagnostics.Tracing;

namespace Lantedor.AccessControl.AccessManager.Monitoring
{
    /// <summary>
    /// Sends log to ETW trace
    /// Upon trace, whatever is tracing you should see events marked there:
    ///  $guid = [Guid]"4AEB59E6-E659-5C88-0695-6A652D856A9D"
    ///
    /// logman create trace AccessManager -ets -o access_manager.etl -p $guid
    /// logman stop AccessManager -ets
    /// </summary>
    public class EventSourceLogTarget : LogTarget
    {
        /// <summary>
        /// Constructor. <see cref="EventSourceLogTarget"/>
        /// </summary>
        public EventSourceLogTarget()
        {
        }

        /// <summary>
        /// Initialize target from its configuration
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// Process a log entry
        /// </summary>
        /// <param name="logEntry">Log to process</param>
        protected override void OnLogReceived(LogEntry logEntry)
        {
            // The exception is turned into text here because the event carries only primitive and
            // string fields.
            EventSource.Log.Trace(logEntry.LogSeverity.ToString(),
                logEntry.AppDomainName,
                logEntry.LoggerFullName,
                logEntry.LoggerName,
                logEntry.Message,
                logEntry.DetailedMessage,
                logEntry.Exception?.ToString() ?? string.Empty,
                logEntry.Context,
                logEntry.Timestamp,
                logEntry.ThreadId,
                logEntry.ThreadName,
                logEntry.Indentation);
        }

        /// <summary>
        /// Dispose of the target
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
        }
    }
}
