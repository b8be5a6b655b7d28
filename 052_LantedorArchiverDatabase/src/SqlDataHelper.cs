namespace Lantedor.Archiver.Database
{
    using System;
    using System.Data.SqlTypes;
    using System.Globalization;

    /// <summary>
    /// Helper class holding database-specific functions.
    /// </summary>
    public static class SqlDataHelper
    {
        #region Public Static Methods
        /// <summary>
        /// Converts a date time to a string using the
        /// SQL server from of yyyy-MM-ddTHH:mm:ss.fff.
        /// </summary>
        /// <param name="dateTime">The date time value.</param>
        /// <returns>Datetime to string using the SQL server format</returns>
        public static string ToStringSql(this DateTime dateTime)
        {
            // SQL Server datetime cannot hold dates before 1753-01-01, so earlier values such as
            // DateTime.MinValue are clamped to SqlDateTime.MinValue. The invariant culture keeps
            // the separators fixed whatever the thread culture is.
            DateTime dateToConvert = dateTime < SqlDateTime.MinValue.Value ? SqlDateTime.MinValue.Value : dateTime;
            return dateToConvert.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
