// Written from its callers in 051: times compared as a database's datetime keeps them.
using System;

namespace Lantedor.Utils
{
    public static class SqlDateTimeExtensions
    {
        /// <summary>SQL Server's datetime keeps a time to 1/300 of a second.</summary>
        public static readonly TimeSpan SqlPrecision = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 300 + 1);

        /// <summary>Whether the two times are the same time once stored in the database.</summary>
        public static bool FuzzyEqualsSQL(this DateTime time, DateTime other)
        {
            return (time - other).Duration() <= SqlPrecision;
        }
    }
}
