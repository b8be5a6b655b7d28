using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>Severity of a trace, from the most verbose to the most severe.</summary>
    public enum LogLevel
    {
        Debug = 0,
        Performance = 1,
        Information = 2,
        Warning = 3,
        Error = 4,
        Fatal = 5,
    }

    /// <summary>
    /// One trace message: a composite format with its arguments, and an optional detailed message
    /// (a stack, a dump) written under it.
    /// </summary>
    public class TraceEntry
    {
        public TraceEntry(string format, params object[] args)
        {
            Format = format ?? string.Empty;
            Args = args ?? new object[0];
        }

        public TraceEntry()
            : this(string.Empty)
        {
        }

        public TraceEntry(Exception exception, string format, params object[] args)
            : this(format, args)
        {
            Exception = exception;
        }

        public string Format { get; private set; }
        public object[] Args { get; private set; }
        public string DetailedMessage { get; set; }

        /// <summary>The arguments of <see cref="DetailedMessage"/> when it is a composite format.</summary>
        public object[] DetailedMessageArguments { get; set; }

        /// <summary>The exception the entry is about, written under it.</summary>
        public Exception Exception { get; set; }

        /// <summary>What the entry was traced about (051's backup queries give the query), written after the message.</summary>
        public string Context { get; set; }

        /// <summary>The arguments of the message's format.</summary>
        public object[] MessageArguments
        {
            get { return Args; }
            set { Args = value ?? new object[0]; }
        }

        public TraceEntry SetDetailedMessage(string detailedMessage)
        {
            DetailedMessage = detailedMessage;
            return this;
        }

        public TraceEntry SetDetailedMessage(string format, params object[] args)
        {
            DetailedMessage = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            return this;
        }

        /// <summary>The formatted message; setting it replaces the format.</summary>
        public string Message
        {
            get { return Args.Length == 0 ? Format : string.Format(CultureInfo.InvariantCulture, Format, Args); }
            set { Format = value ?? string.Empty; }
        }

        public override string ToString()
        {
            var detail = DetailedMessage == null || DetailedMessageArguments == null || DetailedMessageArguments.Length == 0
                ? DetailedMessage
                : string.Format(CultureInfo.InvariantCulture, DetailedMessage, DetailedMessageArguments);
            var message = string.IsNullOrEmpty(Context) ? Message : Message + " [" + Context + "]";
            var text = detail == null ? message : message + Environment.NewLine + detail;
            return Exception == null ? text : text + Environment.NewLine + Exception;
        }
    }

    /// <summary>
    /// A logger's output at one level. A logger hands one out only while that level is enabled,
    /// so <c>logger.Debug?.Trace(...)</c> costs nothing when it is off.
    /// </summary>
    public sealed class LogChannel
    {
        private readonly InstanceLogger m_logger;

        internal LogChannel(InstanceLogger logger, LogLevel level)
        {
            m_logger = logger;
            Level = level;
        }

        public LogLevel Level { get; private set; }

        public void Trace(string format, params object[] args) { m_logger.Write(Level, null, new TraceEntry(format, args)); }
        public void Trace(Exception exception, string format, params object[] args) { m_logger.Write(Level, exception, new TraceEntry(format, args)); }
        public void Trace(TraceEntry entry) { m_logger.Write(Level, entry.Exception, entry); }
        public void Trace(Exception exception, TraceEntry entry) { m_logger.Write(Level, exception, entry); }
    }

    public interface ILogger : IDisposable
    {
        string Name { get; }

        bool IsDebugEnabled { get; }
        bool IsPerformanceEnabled { get; }
        bool IsInformationEnabled { get; }
        bool IsWarningEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }

        /// <summary>Null while the level is disabled.</summary>
        LogChannel Debug { get; }
        LogChannel Performance { get; }
        LogChannel Info { get; }
        LogChannel Warning { get; }
        LogChannel Error { get; }
        LogChannel Fatal { get; }

        void TraceDebug(string format, params object[] args);
        void TraceDebug(TraceEntry entry);
        void TraceDebug(Exception exception, string format, params object[] args);
        void TraceInformation(TraceEntry entry);
        void TracePerformance(string format, params object[] args);
        void TracePerformance(TraceEntry entry);
        void TraceInformation(string format, params object[] args);
        void TraceInformation(Exception exception, string format, params object[] args);
        void TraceWarning(string format, params object[] args);
        void TraceWarning(Exception exception, string format, params object[] args);
        void TraceWarning(TraceEntry entry);
        void TraceError(string format, params object[] args);
        void TraceError(Exception exception, string format, params object[] args);
        void TraceError(TraceEntry entry);
        void TraceFatal(string format, params object[] args);

        /// <summary>Traces the entry at the severity.</summary>
        void Trace(Core.LogSeverity severity, TraceEntry entry);

        /// <summary>Traces the message when disposed, with the time since the call (at debug level).</summary>
        IDisposable TraceStopWatch(string message);

        /// <summary>Traces an error naming the failed condition when it is false.</summary>
        void Assert(bool condition, string message);
    }

    /// <summary>A logger made for one object: its name is the owner's plus an instance number.</summary>
    public interface IInstanceLogger : ILogger
    {
        object Owner { get; }
    }

    /// <summary>The logger the manager hands out; <see cref="Core.ClassLogger"/> is the one named after a class.</summary>
    public class InstanceLogger : IInstanceLogger
    {
        private bool m_disposed;

        internal InstanceLogger(string name, object owner)
        {
            Name = name;
            Owner = owner;
        }

        public string Name { get; private set; }
        public object Owner { get; private set; }

        private bool IsEnabled(LogLevel level)
        {
            return !m_disposed && (level >= GlobalLogManager.MinimumLevel
                || DebugMethodContext.IsSubscribed(Owner == null ? Name : Owner.GetType().FullName, level));
        }

        private LogChannel Channel(LogLevel level)
        {
            return IsEnabled(level) ? new LogChannel(this, level) : null;
        }

        public bool IsDebugEnabled { get { return IsEnabled(LogLevel.Debug); } }
        public bool IsPerformanceEnabled { get { return IsEnabled(LogLevel.Performance); } }
        public bool IsInformationEnabled { get { return IsEnabled(LogLevel.Information); } }
        public bool IsWarningEnabled { get { return IsEnabled(LogLevel.Warning); } }
        public bool IsErrorEnabled { get { return IsEnabled(LogLevel.Error); } }
        public bool IsFatalEnabled { get { return IsEnabled(LogLevel.Fatal); } }
        public LogChannel Debug { get { return Channel(LogLevel.Debug); } }
        public LogChannel Performance { get { return Channel(LogLevel.Performance); } }
        public LogChannel Info { get { return Channel(LogLevel.Information); } }
        public LogChannel Warning { get { return Channel(LogLevel.Warning); } }
        public LogChannel Error { get { return Channel(LogLevel.Error); } }
        public LogChannel Fatal { get { return Channel(LogLevel.Fatal); } }

        public void TraceDebug(string format, params object[] args) { Write(LogLevel.Debug, null, new TraceEntry(format, args)); }
        public void TraceDebug(TraceEntry entry) { Write(LogLevel.Debug, null, entry); }
        public void TraceDebug(Exception exception, string format, params object[] args) { Write(LogLevel.Debug, exception, new TraceEntry(format, args)); }
        public void TraceInformation(TraceEntry entry) { Write(LogLevel.Information, null, entry); }
        public void TracePerformance(string format, params object[] args) { Write(LogLevel.Performance, null, new TraceEntry(format, args)); }
        public void TracePerformance(TraceEntry entry) { Write(LogLevel.Performance, null, entry); }
        public void TraceInformation(string format, params object[] args) { Write(LogLevel.Information, null, new TraceEntry(format, args)); }
        public void TraceInformation(Exception exception, string format, params object[] args) { Write(LogLevel.Information, exception, new TraceEntry(format, args)); }
        public void TraceWarning(string format, params object[] args) { Write(LogLevel.Warning, null, new TraceEntry(format, args)); }
        public void TraceWarning(Exception exception, string format, params object[] args) { Write(LogLevel.Warning, exception, new TraceEntry(format, args)); }
        public void TraceWarning(TraceEntry entry) { Write(LogLevel.Warning, entry.Exception, entry); }
        public void TraceError(string format, params object[] args) { Write(LogLevel.Error, null, new TraceEntry(format, args)); }
        public void TraceError(Exception exception, string format, params object[] args) { Write(LogLevel.Error, exception, new TraceEntry(format, args)); }
        public void TraceError(TraceEntry entry) { Write(LogLevel.Error, null, entry); }
        public void TraceFatal(string format, params object[] args) { Write(LogLevel.Fatal, null, new TraceEntry(format, args)); }
        public void Trace(Core.LogSeverity severity, TraceEntry entry) { Write(ToLevel(severity), null, entry); }

        private static LogLevel ToLevel(Core.LogSeverity severity)
        {
            if ((severity & Core.LogSeverity.ERROR) != 0) return LogLevel.Error;
            if ((severity & Core.LogSeverity.WARNING) != 0) return LogLevel.Warning;
            if ((severity & Core.LogSeverity.INFORMATION) != 0) return LogLevel.Information;
            if ((severity & Core.LogSeverity.PERFORMANCE) != 0) return LogLevel.Performance;
            return LogLevel.Debug;
        }

        public IDisposable TraceStopWatch(string message)
        {
            var stopwatch = Stopwatch.StartNew();
            return new StopWatchTrace(() => Write(LogLevel.Debug, null, new TraceEntry("{0}: {1} ms", message, stopwatch.ElapsedMilliseconds)));
        }

        private sealed class StopWatchTrace : IDisposable
        {
            private Action m_onDispose;

            public StopWatchTrace(Action onDispose)
            {
                m_onDispose = onDispose;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref m_onDispose, null)?.Invoke();
            }
        }

        public void Assert(bool condition, string message)
        {
            if (!condition)
                Write(LogLevel.Error, null, new TraceEntry("Assertion failed: {0}", message));
        }

        internal void Write(LogLevel level, Exception exception, TraceEntry entry)
        {
            if (!IsEnabled(level))
                return;
            string text;
            try
            {
                text = entry.ToString();
            }
            catch (FormatException)
            {
                // A message whose arguments do not fit its format is written as it stands.
                text = entry.Format;
            }
            exception = exception ?? entry.Exception;
            if (exception != null)
                text += Environment.NewLine + exception;
            GlobalLogManager.Write(level, Name, text);
        }

        public void Dispose()
        {
            m_disposed = true;
        }
    }

    /// <summary>
    /// Hands out loggers and writes what they trace to System.Diagnostics.Trace, with the time,
    /// level and logger name, for every level at or above <see cref="MinimumLevel"/>.
    /// </summary>
    public static class GlobalLogManager
    {
        private static int s_instanceCount;

        static GlobalLogManager()
        {
            MinimumLevel = LogLevel.Information;
        }

        public static LogLevel MinimumLevel { get; set; }

        /// <summary>A logger that writes nothing (a disposed one).</summary>
        public static readonly ILogger NullLogger = CreateNullLogger();

        private static ILogger CreateNullLogger()
        {
            var logger = new InstanceLogger("Null", null);
            logger.Dispose();
            return logger;
        }

        public static ILogger GetClassLogger(Type type)
        {
            return new Core.ClassLogger(type.FullName);
        }

        /// <summary>A logger named after the owner's type (or the given name) and numbered.</summary>
        public static IInstanceLogger CreateInstanceLogger(object owner, string name = null)
        {
            var baseName = name ?? (owner == null ? "Instance" : owner.GetType().Name);
            return new InstanceLogger(baseName + "#" + Interlocked.Increment(ref s_instanceCount), owner);
        }

        internal static void Write(LogLevel level, string loggerName, string text)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1,-11} [{2}] {3}",
                DateTime.Now, level, loggerName, text));
        }
    }

    /// <summary>Base of classes that log through their own instance logger.</summary>
    public abstract class Loggable : IDisposable
    {
        private readonly string m_name;
        private IInstanceLogger m_logger;
        private bool m_disposed;

        protected Loggable(string name = null)
        {
            m_name = name;
        }

        protected IInstanceLogger Logger
        {
            get { return m_logger ?? (m_logger = GlobalLogManager.CreateInstanceLogger(this, m_name)); }
        }

        private readonly System.Collections.Generic.List<IDisposable> m_members = new System.Collections.Generic.List<IDisposable>();

        public bool IsDisposed
        {
            get { return m_disposed; }
        }

        /// <summary>Adds an object disposed with this one (after <see cref="OnDispose"/>, in reverse order); added after disposal, it is disposed at once.</summary>
        protected void AddDisposableMember(IDisposable member)
        {
            if (member == null) return;
            lock (m_members)
            {
                if (!m_disposed)
                {
                    m_members.Add(member);
                    return;
                }
            }
            member.Dispose();
        }

        /// <summary>Runs <see cref="OnDispose"/> once, disposes the members, then closes the logger.</summary>
        public void Dispose()
        {
            lock (m_members)
            {
                if (m_disposed)
                    return;
                m_disposed = true;
            }
            OnDispose();
            for (int i = m_members.Count - 1; i >= 0; i--)
                m_members[i].Dispose();
            if (m_logger != null)
                m_logger.Dispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
