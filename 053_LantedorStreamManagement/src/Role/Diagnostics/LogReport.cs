/*
 * Collects messages in insertion order, each stamped with the UTC time at creation, and renders
 * them for a diagnostic tool as one line per entry. Entries stay queued until Clear is called.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lantedor.StreamManagement.Role.Diagnostics
{
    /// <summary>
    /// A log of messages to share with the diagnostic tool.
    /// </summary>
    internal class LogReport
    {
        private readonly Queue<LogEntry> m_entries;

        public string Name { get; private set; }

        internal LogReport(string name)
        {
            Name = name;

            m_entries = new Queue<LogEntry>();
        }

        public void Add(string message)
        {
            m_entries.Enqueue(new LogEntry(message));
        }

        public void Clear()
        {
            m_entries.Clear();
        }

        public override string ToString()
        {
            return $"{nameof(LogReport)} ({Name})";
        }

        public string GetFormattedOutput()
        {
            var builder = new StringBuilder();
            foreach (LogEntry entry in m_entries)
            {
                // The timestamp is UTC, while the short date and time strings are formatted with
                // the current culture, so the output looks local but is not.
                builder.AppendLine($"{entry.Timestamp.ToShortDateString()} {entry.Timestamp.ToShortTimeString()}: {entry.Message}");
            }
            return builder.ToString();
        }

        private class LogEntry
        {
            public string Message { get; private set; }
            public DateTime Timestamp { get; private set; }

            public LogEntry(string message)
            {
                Timestamp = DateTime.UtcNow;
                Message = message;
            }
        }
    }
}
