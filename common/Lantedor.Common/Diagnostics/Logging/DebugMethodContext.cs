// Written from its callers in 041 and 045 (debug commands that write their output and switch traces on).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Diagnostics.Logging.Core;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>
    /// The context of a debug command: the text it answers with, and the trace subscriptions it
    /// makes. A subscription to a name (a type's full name or a namespace) turns on the levels it
    /// names for every logger whose owner's type is that name or lies under it.
    /// </summary>
    public static class DebugMethodContext
    {
        private static readonly Dictionary<string, LogSeverity> s_subscriptions = new Dictionary<string, LogSeverity>();

        [ThreadStatic]
        private static StringBuilder s_output;

        /// <summary>The output of the debug method running on this thread: a console that calls a
        /// <see cref="DebugMethodAttribute"/> method reads what it appended here.</summary>
        public static StringBuilder Output
        {
            get { return s_output ?? (s_output = new StringBuilder()); }
        }

        /// <summary>What the debug method wrote on this thread; the output starts empty again.</summary>
        public static string TakeOutput()
        {
            var text = Output.ToString();
            s_output = null;
            return text;
        }

        public static void SubscribeLogger(LogSeverity severity, string loggerName)
        {
            lock (s_subscriptions)
            {
                s_subscriptions.TryGetValue(loggerName, out var current);
                s_subscriptions[loggerName] = current | severity;
            }
        }

        public static void UnsubscribeLogger(LogSeverity severity, string loggerName)
        {
            lock (s_subscriptions)
            {
                if (s_subscriptions.TryGetValue(loggerName, out var current))
                {
                    current &= ~severity;
                    if (current == LogSeverity.NONE)
                        s_subscriptions.Remove(loggerName);
                    else
                        s_subscriptions[loggerName] = current;
                }
            }
        }

        internal static bool IsSubscribed(string name, LogLevel level)
        {
            var severity = (LogSeverity)(1 << (int)level);
            lock (s_subscriptions)
            {
                return s_subscriptions.Any(s => (s.Value & severity) != 0 &&
                    (name == s.Key || name.StartsWith(s.Key + ".")));
            }
        }
    }
}
