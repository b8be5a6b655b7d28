/*
 * Turns a DateTime into the text of a SQL Server CONVERT expression, so it can be placed directly
 * into SQL built as a string.
 */
using System;
using System.Globalization;

namespace Lantedor.ParkingManagement.Database.Repository
{
    /// <summary>
    /// DateTime extension methods.
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// Converts timestamp to sql format.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns></returns>
        public static string ToSqlString(this DateTime timestamp)
        {
            // Invariant culture keeps the separators the same under any thread culture, and
            // CONVERT style 21 reads exactly this yyyy-MM-dd HH:mm:ss.fff layout with
            // milliseconds.
            return $"CONVERT(DATETIME, '{timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}', 21)";
        }

        /// <summary>
        /// Converts nullable timestamp to sql format.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns></returns>
        public static string ToSqlString(this DateTime? timestamp)
        {
            // A missing value yields an empty string, not the SQL keyword NULL, so the caller must
            // handle it.
            if (!timestamp.HasValue)
                return string.Empty;

            return $"CONVERT(DATETIME, '{timestamp.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}', 21)";
        }
    }
}
