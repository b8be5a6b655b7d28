/*
 * Defines the event source that writes log entries as event 1, with all entries going through the
 * single static Log instance. Trace takes twelve fields and hands them to WriteEvent as the
 * event's payload.
 */
using System;
using Microsoft.Diagnostics.Tracing;

namespace Lantedor.AccessControl.AccessManager.Monitoring
{
    /// <summary>
    /// EventSource used by SourceLogTarget
    /// </summary>
    [EventSource(Name = "LantedorAccessManager", Guid = "4aeb59e6-e659-5c88-0695-6a652d856a9d")]
    public sealed class EventSource : Microsoft.Diagnostics.Tracing.EventSource
    {
        /// <summary>
        /// The unique instance
        /// </summary>
        public static readonly EventSource Log = new EventSource();

        /// <summary>
        /// Trace event
        /// </summary>
        [Event(1, Message = "[{0}] - {2} - [{8}] : {4}")]
        public void Trace(string LogSeverity, string AppDomainName, string LoggerFullName, string LoggerName, string Message, string DetailedMessage, string Exception, string Context, DateTime timestamp, int ThreadId, string ThreadName, int Indentation)
        {
            // Null strings become empty strings, so every string field of the payload is always
            // present. The Message template uses positional payload indexes 0, 2, 8 and 4, which
            // are severity, logger full name, timestamp and message.
            WriteEvent(1, LogSeverity ?? string.Empty, AppDomainName ?? string.Empty, LoggerFullName ?? string.Empty, LoggerName ?? string.Empty, Message ?? string.Empty, DetailedMessage ?? string.Empty, Exception ?? string.Empty, Context ?? string.Empty, timestamp, ThreadId, ThreadName ?? string.Empty, Indentation);
        }
    }
}
