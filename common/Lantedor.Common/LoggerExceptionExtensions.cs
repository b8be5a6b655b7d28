/*
 * Extension methods that trace an exception on one of an ILogger's level channels, each read with
 * ?. so that a null channel means nothing is traced and Trace never runs. The overloads without a
 * format use the exception's message as the text, or an empty string for a null exception, which
 * is still passed on.
 */
using System;
using Lantedor.Diagnostics.Logging;

namespace Lantedor
{
    /// <summary>Traces about an exception, for any code of the platform (whatever namespaces it imports).</summary>
    public static class LoggerExceptionExtensions
    {
        public static void TraceInformation(this ILogger logger, Exception exception, string format, params object[] args)
        {
            // The arguments are still evaluated and packed into args at the call site even when
            // Info is null.
            logger.Info?.Trace(exception, format, args);
        }

        public static void TraceDebug(this ILogger logger, Exception exception, string format, params object[] args)
        {
            logger.Debug?.Trace(exception, format, args);
        }

        public static void TraceDebug(this ILogger logger, Exception exception)
        {
            logger.Debug?.Trace(exception, exception == null ? string.Empty : exception.Message);
        }

        public static void TraceInformation(this ILogger logger, Exception exception)
        {
            logger.Info?.Trace(exception, exception == null ? string.Empty : exception.Message);
        }

        public static void TraceError(this ILogger logger, Exception exception)
        {
            logger.Error?.Trace(exception, exception == null ? string.Empty : exception.Message);
        }

        public static void TraceWarning(this ILogger logger, Exception exception)
        {
            logger.Warning?.Trace(exception, exception == null ? string.Empty : exception.Message);
        }
    }
}
