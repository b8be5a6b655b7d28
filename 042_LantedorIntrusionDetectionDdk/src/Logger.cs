namespace Lantedor.IntrusionDetection.Ddk
{
    using System;
    using System.Linq;

    using Lantedor.Diagnostics;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Diagnostics.Logging.Core;
    using System.Diagnostics;

    /// <summary>
    ///     Safely Provides context aware logging capabilities.
    ///     It is threadsafe unless an overloaded member is not.
    /// </summary>
    public class Logger : IDisposable
    {
        /// <summary>
        /// Every public member forwards to this wrapped logger, so level filtering, formatting and
        /// thread safety all come from it. It is set once in the private constructor and never
        /// reassigned.
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// Flag indicating whether or not the object was disposed.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Indicates if debugging is enabled for current logger
        /// </summary>
        public bool IsDebugEnabled => m_logger.IsDebugEnabled;

        /// <summary>
        /// Indicates if error logging is enabled for current logger
        /// </summary>
        public bool IsErrorEnabled => m_logger.IsErrorEnabled;

        /// <summary>
        /// Indicates if fatal logging is enabled for current logger
        /// </summary>
        public bool IsFatalEnabled => m_logger.IsFatalEnabled;

        /// <summary>
        /// Indicates if information logging is enabled for current logger
        /// </summary>
        public bool IsInformationEnabled => m_logger.IsInformationEnabled;

        /// <summary>
        /// Indicates if performance logging is enabled for current logger
        /// </summary>
        public bool IsPerformanceEnabled => m_logger.IsPerformanceEnabled;

        /// <summary>
        /// Indicates if warning logging is enabled for current logger
        /// </summary>
        public bool IsWarningEnabled => m_logger.IsWarningEnabled;

        /// <summary>
        /// Private so that instances come only from the factory methods or the explicit conversions
        /// below, each of which supplies a logger from the diagnostics library.
        /// </summary>
        private Logger(ILogger logger)
        {
            // No null check is made here; a null logger would only fail later, at the first trace
            // or Is...Enabled call.
            m_logger = logger;
        }

        /// <summary>
        ///     Disposes the instance and the underlying logger
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls return here, so the wrapped logger is disposed at most once.
            if (Disposed)
                return;

            // The flag is set before the wrapped logger is disposed. If that disposal throws, a
            // later Dispose call still returns early and does not retry.
            Disposed = true;
            Dispose(true);
        }

        /// <summary>
        ///     Provides a way for a type to override default finalization behavior
        /// </summary>
        /// <param name="disposing">True if the instance is currently disposing, otherwise false</param>
        protected virtual void Dispose(bool disposing)
        {
            // No finalizer is declared in this class, so only Dispose() reaches this method with
            // true. A derived class with a finalizer that passes false skips the cast and the
            // disposal.
            if (disposing)
            {
                ((IDisposable)m_logger).Dispose();
            }
        }

        /// <summary>
        /// Creates an new logger that outputs traces similar to this logger but scoped on the given type.
        /// </summary>
        /// <param name="type">Type to scope </param>
        /// <returns>New class logger instance that will callback <paramref name="type"/> when creating traces.</returns>
        public static Logger CreateClassLogger(Type type)
        {
            // The logger is obtained from the global log manager, so the configured listeners and
            // levels for this type apply to it.
            var classLogger = GlobalLogManager.GetClassLogger(type);
            return new Logger(classLogger);
        }

        /// <summary>
        /// Creates an new logger that outputs traces similar to this logger but scoped on the given object instance.
        /// </summary>
        /// <param name="instance">Type to scope </param>
        /// <returns>New instance logger instance that will callback <paramref name="instance"/> when creating traces.</returns>
        public static Logger CreateInstanceLogger(object instance)
        {
            // Entries from this logger are tied to the given object instance, not just to its
            // type.
            var factory = GlobalLogManager.CreateInstanceLogger(instance);
            return new Logger(factory);
        }

        /// <summary>
        /// Performs an explicit conversion from <see cref="ClassLogger"/> to <see cref="Logger"/>.
        /// </summary>
        /// <param name="classLogger">The class logger to convert</param>
        public static explicit operator Logger(ClassLogger classLogger)
        {
            // Unlike the factory methods, this wraps an existing ClassLogger. Disposing the
            // wrapper also disposes that ClassLogger.
            return new Logger(classLogger);
        }

        /// <summary>
        /// Performs an explicit conversion from <see cref="InstanceLogger"/> to <see cref="Logger"/>.
        /// </summary>
        /// <param name="instanceLogger">The class logger to convert</param>
        public static explicit operator Logger(InstanceLogger instanceLogger)
        {
            // As with the ClassLogger conversion, the wrapper takes over disposal of the
            // InstanceLogger passed in.
            return new Logger(instanceLogger);
        }

        #region Debug
        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception to each listener with debug trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        public void TraceDebug(Exception exception)
        {
            m_logger.TraceDebug(exception);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with debug trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        public void TraceDebug(Exception exception, string message)
        {
            m_logger.TraceDebug(exception, message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with debug trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceDebug(Exception exception, string message, params object[] messageArguments)
        {
            m_logger.TraceDebug(exception, message, messageArguments);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with debug trace level
        /// </summary>
        /// <param name="message">The message to be logged</param>
        public void TraceDebug(string message)
        {
            m_logger.TraceDebug(message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with debug trace level
        /// </summary>
        /// <param name="message">A informative message describing the context in which the message was posted</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceDebug(string message, params object[] messageArguments)
        {
            m_logger.TraceDebug(message, messageArguments);
        }

        /// <summary>
        /// Writes the specified trace entry object to each listener with debug trace level
        /// </summary>
        /// <param name="traceEntry">The trace entry object to be logged</param>
        public void TraceDebug(TraceEntry traceEntry)
        {
            // The DDK TraceEntry is unwrapped to its internal library entry. A null traceEntry
            // throws NullReferenceException here, before the logger is reached.
            m_logger.TraceDebug(traceEntry.InternalTraceEntry);
        }
        #endregion

        #region Error
        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception to each listener with error trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        public void TraceError(Exception exception)
        {
            m_logger.TraceError(exception);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with error trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        public void TraceError(Exception exception, string message)
        {
            m_logger.TraceError(exception, message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with error trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceError(Exception exception, string message, params object[] messageArguments)
        {
            m_logger.TraceError(exception, message, messageArguments);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with error trace level
        /// </summary>
        /// <param name="message">The message to be logged</param>
        public void TraceError(string message)
        {
            m_logger.TraceError(message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with error trace level
        /// </summary>
        /// <param name="message">A informative message describing the context in which the message was posted</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceError(string message, params object[] messageArguments)
        {
            m_logger.TraceError(message, messageArguments);
        }

        /// <summary>
        /// Writes the specified trace entry object to each listener with error trace level
        /// </summary>
        /// <param name="traceEntry">The trace entry object to be logged</param>
        public void TraceError(TraceEntry traceEntry)
        {
            // Unwraps to the internal entry, so a null argument fails here rather than inside the
            // logger.
            m_logger.TraceError(traceEntry.InternalTraceEntry);
        }
        #endregion

        #region Fatal
        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception to each listener with fatal trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        public void TraceFatal(Exception exception)
        {
            m_logger.TraceFatal(exception);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with fatal trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        public void TraceFatal(Exception exception, string message)
        {
            m_logger.TraceFatal(exception, message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with fatal trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceFatal(Exception exception, string message, params object[] messageArguments)
        {
            m_logger.TraceFatal(exception, message, messageArguments);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with fatal trace level
        /// </summary>
        /// <param name="message">The message to be logged</param>
        public void TraceFatal(string message)
        {
            m_logger.TraceFatal(message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with fatal trace level
        /// </summary>
        /// <param name="message">A informative message describing the context in which the message was posted</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceFatal(string message, params object[] messageArguments)
        {
            m_logger.TraceFatal(message, messageArguments);
        }

        /// <summary>
        /// Writes the specified trace entry object to each listener with fatal trace level
        /// </summary>
        /// <param name="traceEntry">The trace entry object to be logged</param>
        public void TraceFatal(TraceEntry traceEntry)
        {
            // Unwraps to the internal entry, so a null argument fails here rather than inside the
            // logger.
            m_logger.TraceFatal(traceEntry.InternalTraceEntry);
        }
        #endregion

        #region Information
        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception to each listener with information trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        public void TraceInformation(Exception exception)
        {
            m_logger.TraceInformation(exception);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with information trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        public void TraceInformation(Exception exception, string message)
        {
            m_logger.TraceInformation(exception, message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with information trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceInformation(Exception exception, string message, params object[] messageArguments)
        {
            m_logger.TraceInformation(exception, message, messageArguments);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with information trace level
        /// </summary>
        /// <param name="message">The message to be logged</param>
        public void TraceInformation(string message)
        {
            m_logger.TraceInformation(message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with information trace level
        /// </summary>
        /// <param name="message">A informative message describing the context in which the message was posted</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceInformation(string message, params object[] messageArguments)
        {
            m_logger.TraceInformation(message, messageArguments);
        }
        #endregion

        #region Performance
        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception to each listener with performance trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        public void TracePerformance(Exception exception)
        {
            m_logger.TracePerformance(exception);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with performance trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        public void TracePerformance(Exception exception, string message)
        {
            m_logger.TracePerformance(exception, message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with performance trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TracePerformance(Exception exception, string message, params object[] messageArguments)
        {
            m_logger.TracePerformance(exception, message, messageArguments);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with performance trace level
        /// </summary>
        /// <param name="message">The message to be logged</param>
        public void TracePerformance(string message)
        {
            m_logger.TracePerformance(message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with performance trace level
        /// </summary>
        /// <param name="message">A informative message describing the context in which the message was posted</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TracePerformance(string message, params object[] messageArguments)
        {
            m_logger.TracePerformance(message, messageArguments);
        }

        /// <summary>
        /// Writes the specified trace entry object to each listener with performance trace level
        /// </summary>
        /// <param name="traceEntry">The trace entry object to be logged</param>
        public void TracePerformance(TraceEntry traceEntry)
        {
            // Unwraps to the internal entry, so a null argument fails here rather than inside the
            // logger.
            m_logger.TracePerformance(traceEntry.InternalTraceEntry);
        }
        #endregion

        #region Warning
        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception to each listener with warning trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        public void TraceWarning(Exception exception)
        {
            m_logger.TraceWarning(exception);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with warning trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        public void TraceWarning(Exception exception, string message)
        {
            m_logger.TraceWarning(exception, message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object containing the specified exception and message to each listener with warning trace level
        /// </summary>
        /// <param name="exception">The exception to be logged</param>
        /// <param name="message">A informative message describing the context in which the exception was thrown</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceWarning(Exception exception, string message, params object[] messageArguments)
        {
            m_logger.TraceWarning(exception, message, messageArguments);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with warning trace level
        /// </summary>
        /// <param name="message">The message to be logged</param>
        public void TraceWarning(string message)
        {
            m_logger.TraceWarning(message);
        }

        /// <summary>
        /// Creates and writes a TraceEntry object with the specified message to each listener with warning trace level
        /// </summary>
        /// <param name="message">A informative message describing the context in which the message was posted</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public void TraceWarning(string message, params object[] messageArguments)
        {
            m_logger.TraceWarning(message, messageArguments);
        }

        /// <summary>
        /// Writes the specified trace entry object to each listener with warning trace level
        /// </summary>
        /// <param name="traceEntry">The trace entry object to be logged</param>
        public void TraceWarning(TraceEntry traceEntry)
        {
            // Unwraps to the internal entry, so a null argument fails here rather than inside the
            // logger.
            m_logger.TraceWarning(traceEntry.InternalTraceEntry);
        }
        #endregion

        #region Information
        /// <summary>
        /// Writes the specified trace entry object to each listener with information trace level
        /// </summary>
        /// <param name="traceEntry">The trace entry object to be logged</param>
        public void TraceInformation(TraceEntry traceEntry)
        {
            // This overload sits apart from the other Information members but behaves the same: a
            // null argument fails on the unwrap.
            m_logger.TraceInformation(traceEntry.InternalTraceEntry);
        }
        #endregion

        #region Assert
        /// <summary>
        /// Checks for a condition; if the condition is false, outputs a message and displays a message box
        /// </summary>
        /// <param name="condition">The conditional expression to evaluate. If the condition is true, a message is not sent and the message box is not displayed</param>
        /// <param name="message">The message to send to debug</param>
        [Conditional("DEBUG")]
        public void Assert(bool condition, string message)
        {
            // Because of [Conditional("DEBUG")], call sites compiled without DEBUG drop the whole
            // call, including evaluation of its arguments.
            m_logger.Assert(condition, message);
        }
        #endregion
    }
}
