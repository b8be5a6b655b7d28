/*
 * Writes traces about one request on the logger's Info or Warning channel. The request's debug
 * context is put in brackets in front of the format string, or a dump of the request or RTSP
 * message is hung under the trace as its detailed message. The ILogger overloads either build a
 * TraceEntry themselves or forward to the LogChannel helpers at the end. Because of the
 * null-conditional calls, a null channel skips the whole call, including building the entry.
 */
using System;
using Lantedor.Net.Streaming.Rtsp;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>
    /// Traces about one request: the request's debug context (who asked, which session) or the
    /// RTSP message's sequence number leads the message.
    /// </summary>
    public static class ContextLoggerExtensions
    {
        /// <summary>A trace about one request whose details (a dump of the request) go under it.</summary>
        public static void TraceContextInformation(this ILogger logger, string debugContext, System.Text.StringBuilder details, string format, params object[] args)
        {
            // The context becomes part of the format itself: with debugContext "s1" and format
            // "Got {0}", the entry's format is "[s1] Got {0}". A null StringBuilder leaves
            // DetailedMessage null.
            logger.Info?.Trace(new TraceEntry("[" + debugContext + "] " + format, args) { DetailedMessage = details == null ? null : details.ToString() });
        }

        /// <summary>
        /// Same prefixing as the overload above, but routed through TraceContext and with no
        /// detailed message.
        /// </summary>
        public static void TraceContextInformation(this ILogger logger, string debugContext, string format, params object[] args)
        {
            logger.Info?.TraceContext(debugContext, format, args);
        }

        public static void TraceContextWarning(this ILogger logger, string debugContext, string format, params object[] args)
        {
            logger.Warning?.TraceContext(debugContext, format, args);
        }

        public static void TraceContextWarning(this ILogger logger, string debugContext, Exception exception, string format, params object[] args)
        {
            logger.Warning?.TraceContext(debugContext, exception, format, args);
        }

        /// <summary>
        /// No bracketed prefix here: the format is used as given, and the message's text goes into
        /// DetailedMessage.
        /// </summary>
        public static void TraceRtspInformation(this ILogger logger, RtspMessage message, string format, params object[] args)
        {
            logger.Info?.Trace(RtspEntry(message, format, args));
        }

        public static void TraceRtspWarning(this ILogger logger, RtspMessage message, string format, params object[] args)
        {
            logger.Warning?.Trace(RtspEntry(message, format, args));
        }

        /// <summary>
        /// The shared prefixing step for the context overloads, usable on any channel and not only
        /// Info or Warning.
        /// </summary>
        public static void TraceContext(this LogChannel channel, string debugContext, string format, params object[] args)
        {
            channel.Trace(new TraceEntry("[" + debugContext + "] " + format, args));
        }

        public static void TraceContext(this LogChannel channel, string debugContext, Exception exception, string format, params object[] args)
        {
            channel.Trace(exception, new TraceEntry("[" + debugContext + "] " + format, args));
        }

        private static TraceEntry RtspEntry(RtspMessage message, string format, object[] args)
        {
            var entry = new TraceEntry(format, args);
            // A null message still produces an entry, just without a detailed message.
            if (message != null)
                entry.DetailedMessage = message.ToString();
            return entry;
        }
    }
}
