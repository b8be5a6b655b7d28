/*
 * Builds a text SQL query that reads video file history rows from View_VideoFileHistory for a set
 * of source numbers, optionally bounded by a start-time window and sorted by start time. The
 * caller sets the time properties and sort flag through the constructor or setters.
 * ToSelectCommand reads them and returns an unexecuted command tied to the caller's connection.
 */
namespace Lantedor.Archiver.Database.Query
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    using System.Text;

    /// <summary>
    /// Criteria for archive history search
    /// </summary>
    public sealed class ArchiveHistoryCriteria : QueryCriteria
    {
        #region Properties
        public bool DateTimeAscending { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// A bound counts as set only when it lies strictly inside the SqlDateTime range, so
        /// passing DateTime.MinValue or DateTime.MaxValue leaves that side unfiltered.
        /// </summary>
        public bool IsEndTimeSet => this.EndTime > SqlDateTime.MinValue.Value && this.EndTime < SqlDateTime.MaxValue.Value;

        public bool IsStartTimeSet => this.StartTime > SqlDateTime.MinValue.Value && this.StartTime < SqlDateTime.MaxValue.Value;

        public DateTime StartTime { get; set; }
        #endregion

        #region Constructors
        public ArchiveHistoryCriteria(DateTime startTime, DateTime endTime, bool dateTimeAscending)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.DateTimeAscending = dateTimeAscending;
        }
        #endregion

        #region Methods

        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            Guard.ArgumentNotNull(sourceIdsToQuery, "listSourcesToQuery");

            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT [No],[SourceNo],[StartDateTime],[EndDateTime],[Path]");
            builder.Append(" FROM View_VideoFileHistory");
            builder.Append(" WHERE [SourceNo] IN (" + sourceIdsToQuery.StringJoin(",") + ")");

            if (this.IsStartTimeSet)
            {
                builder.Append(" AND [StartDateTime] >= '" + this.StartTime.ToStringSql() + "'");
            }

            if (this.IsEndTimeSet)
            {
                // The end bound is also compared against StartDateTime, so a file is kept when it
                // starts on or before EndTime, whatever its own end time.
                builder.Append(" AND [StartDateTime] <= '" + this.EndTime.ToStringSql() + "'");
            }

            builder.Append(" ORDER BY [StartDateTime] " + (this.DateTimeAscending ? "ASC" : "DESC"));

            return new SqlCommand
            {
                CommandType = CommandType.Text,
                CommandText = builder.ToString(),
                Connection = connection
            };
        }
        #endregion
    }
}
