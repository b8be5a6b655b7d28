/*
 * Routes an exception, a format or a ready TraceEntry to one of the logger's level channels, and
 * skips the call when that channel is null. The exception-only overloads pass an empty format, so
 * the trace carries only the exception. It also offers two owner-side helpers: one creates an
 * instance logger for an owner, the other disposes a logger while tolerating one that is already
 * disposed.
 */
using System;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>The trace overloads that take an exception or an entry, written through the logger's level channels.</summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// With the null-conditional, a logger whose Debug channel is null evaluates nothing, not
        /// even string.Empty.
        /// </summary>
        public static void TraceDebug(this ILogger logger, Exception exception) { logger.Debug?.Trace(exception, string.Empty); }
        public static void TraceDebug(this ILogger logger, Exception exception, string format, params object[] args) { logger.Debug?.Trace(exception, format, args); }
        public static void TracePerformance(this ILogger logger, Exception exception) { logger.Performance?.Trace(exception, string.Empty); }
        public static void TracePerformance(this ILogger logger, Exception exception, string format, params object[] args) { logger.Performance?.Trace(exception, format, args); }
        public static void TraceInformation(this ILogger logger, Exception exception) { logger.Info?.Trace(exception, string.Empty); }
        public static void TraceInformation(this ILogger logger, Exception exception, string format, params object[] args) { logger.Info?.Trace(exception, format, args); }
        public static void TraceInformation(this ILogger logger, TraceEntry entry) { logger.Info?.Trace(entry); }
        public static void TraceWarning(this ILogger logger, Exception exception) { logger.Warning?.Trace(exception, string.Empty); }
        public static void TraceError(this ILogger logger, Exception exception) { logger.Error?.Trace(exception, string.Empty); }
        public static void TraceError(this ILogger logger, TraceEntry entry) { logger.Error?.Trace(entry); }
        public static void TraceFatal(this ILogger logger, Exception exception) { logger.Fatal?.Trace(exception, string.Empty); }
        public static void TraceFatal(this ILogger logger, Exception exception, string format, params object[] args) { logger.Fatal?.Trace(exception, format, args); }
        /// <summary>
        /// Fatal is the only level in this class with a format-only overload, taking neither an
        /// exception nor an entry.
        /// </summary>
        public static void TraceFatal(this ILogger logger, string format, params object[] args) { logger.Fatal?.Trace(format, args); }
        public static void TraceFatal(this ILogger logger, TraceEntry entry) { logger.Fatal?.Trace(entry); }

        /// <summary>A logger of the owner's, under the name given (the same as <see cref="GlobalLogManager.CreateInstanceLogger"/>).</summary>
        public static IInstanceLogger CreateInstanceLogger(this object owner, string name)
        {
            // The owner is passed on as given, which lets a caller write
            // this.CreateInstanceLogger(name).
            return GlobalLogManager.CreateInstanceLogger(owner, name);
        }

        /// <summary>Disposes the logger, if any, when its owner goes away; a failure to do so is not the owner's.</summary>
        public static void SafeDispose(this ILogger logger)
        {
            // Only ObjectDisposedException is swallowed; any other exception thrown by Dispose
            // reaches the caller.
            try
            {
                // A null logger is a no-op, so SafeDispose can run on a logger that was never
                // created.
                logger?.Dispose();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
