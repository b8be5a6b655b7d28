/*
 * An immutable statistic whose constructors all chain to the three-argument one, filling whatever
 * is left out with an empty text, a value of -1 or the current UTC time.
 */
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Unit
{
    /// <summary>One statistic of a unit (a count, a text or a time) as its entity stores it.</summary>
    public class UnitStatisticsEntry
    {
        public UnitStatisticsEntry(DateTime timestamp)
            : this(string.Empty, -1, timestamp)
        {
        }

        public UnitStatisticsEntry(int value)
            : this(string.Empty, value, DateTime.UtcNow)
        {
        }

        public UnitStatisticsEntry(int value, DateTime timestamp)
            : this(string.Empty, value, timestamp)
        {
        }

        public UnitStatisticsEntry(string text, int value, DateTime timestamp)
        {
            Text = text;
            Value = value;
            Timestamp = timestamp;
        }

        public string Text { get; private set; }

        public int Value { get; private set; }

        public DateTime Timestamp { get; private set; }

        public override string ToString()
        {
            // A timestamp-only entry prints -1, then two spaces around the empty text, then the
            // round-trip ISO 8601 time in parentheses.
            return $"{Value} {Text} ({Timestamp:o})";
        }
    }
}
