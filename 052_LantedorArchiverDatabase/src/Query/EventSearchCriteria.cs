using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using Lantedor.Data;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Specifies filter parameters for event object searches.
    /// </summary>
    public sealed class EventSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Gets or sets the sort order of the result set.
        /// <b>True</b> for ascending, <b>False</b> for descending.
        /// </summary>
        public bool DateTimeAscending { get; set; }

        /// <summary>
        /// Helper field for generic search purpose, indicating maximum error in time querying when the endTime doesn't exist because
        /// event happened to fast (Some event only have start and no end time).
        /// 
        /// Usage of a wide range could impact the Index query optimization.
        ///  - Mainly, only the DateTime range instead of the Exact value
        ///  - the range shouldn't be to big to avoid losing opportunity to remove any data (DateTime is a primary key so index not so useful
        ///  after a certain range limit)
        /// </summary>
        public TimeSpan DateTimePrecision { get { return new TimeSpan(0, 0, 0, 1); } }

        /// <summary>
        /// Gets or sets a time specifying the end of the query interval. Results are expected
        /// to start and end at or before the specified 
        /// interval end and start at or after interval begin.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the end time search comparison operator.
        /// </summary>
        public SearchComparison EndTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets a value indicating if the end time should be taken into account for the search.
        /// </summary>
        public bool IsEndTimeSet
        {
            // The bounds come from the SQL datetime range, so DateTime.MinValue and MaxValue,
            // which lie outside it, count as unset.
            get { return EndTime > SqlDateTime.MinValue.Value && EndTime < SqlDateTime.MaxValue.Value; }
        }

        /// <summary>
        /// Gets a value indicating if the start time should be taken into account for the search.
        /// </summary>
        public bool IsStartTimeSet
        {
            get { return StartTime > SqlDateTime.MinValue.Value && StartTime < SqlDateTime.MaxValue.Value; }
        }

        /// <summary>
        /// Gets or sets the description of the events we want to search.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets a time specifying the start of the query interval. Results are expected
        /// to start and end at or after the specified 
        /// interval begin and start at or before interval end.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the start time search comparison operator.
        /// </summary>
        public SearchComparison StartTimeSearchComparison { get; set; }
        
        /// <summary>
        /// Gets or sets an array type ids.
        /// </summary>
        public int[] Types { get; set; }

        /// <summary>
        /// Gets or sets the value of the events we want to search.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// The defaults leave both time filters off while still giving each one a valid operator.
        /// </summary>
        public EventSearchCriteria()
        {
            DateTimeAscending = true;

            StartTime = DateTime.MinValue;
            StartTimeSearchComparison = SearchComparison.GreaterOrEqual;

            EndTime = DateTime.MaxValue;
            EndTimeSearchComparison = SearchComparison.LessOrEqual;
        }

        public EventSearchCriteria(DateTime startTime,
                                    DateTime endTime,
                                        int[] aTypes = null,
                                            int aValues = 0,
                                                SearchComparison startTimeComp = SearchComparison.GreaterOrEqual,
                                                    SearchComparison endTimeComp = SearchComparison.LessOrEqual)
        {
            DateTimeAscending = true;

            Types = aTypes;
            Value = aValues;

            StartTime = startTime;
            StartTimeSearchComparison = startTimeComp;

            EndTime = endTime;
            EndTimeSearchComparison = endTimeComp;
        }

        /// <summary>
        /// Returns the SqlCommand for the query.
        /// </summary>
        /// <param name="connection">Connection to Sql database to use for query.</param>
        /// <param name="sourceIdsToQuery">Ids of sources to filter result.</param>
        /// <returns>Sql query command.</returns>
        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            StringBuilder sb = new StringBuilder();

            if (MaximumResultsCount > 0)
            {
                sb.Append("SELECT TOP " + MaximumResultsCount+ " *");
            }
            else
            {
                sb.Append("SELECT *");
            }

            // A null collection is accepted here and treated like an empty one, which throws.
            if (sourceIdsToQuery != null && sourceIdsToQuery.Count > 0)
            {
                //Try to query for a single partition when we can based on the sourceIds we are given
                var tableName = "View_Event";
                // This uses the same modulo 32 partitioning as the video files. Ids 3 and 35 both
                // read Event3.
                if (sourceIdsToQuery.Select(id => id % 32).Distinct().Count() == 1)
                {
                    //If all sourceIds are in the same partition, we can query straight from the partition
                    tableName = "Event" + (sourceIdsToQuery.FirstOrDefault() % 32);
                }
                sb.Append(" FROM "+ tableName);
                sb.Append(" WHERE [SourceNo] IN (" + sourceIdsToQuery.StringJoin(",") + ")");
            }
            else
            {
                throw new ArgumentException("No UniqueSource(s) defined, you must query them first.");
            }

            if (Types != null && Types.Length > 0)
            {
                // Types is joined directly into an IN list. A null or empty array means any type.
                sb.Append(" AND [Type] IN (" + Types.StringJoin(",") + ")");
            }

            // Zero means no filter. Any other value sets a minimum, so 5 keeps events whose Value
            // is 5 or more.
            if (Value != 0)
            {
                sb.Append(" AND [Value] >= " + Value);
            }

            // Notes match as a substring because of the % added on both sides. A % or _ inside
            // Notes also acts as a wildcard.
            if (!string.IsNullOrEmpty(Notes))
            {
                // Note that we can't use the StringSql for security reason
                sb.Append(" AND [Notes] LIKE @Notes");
            }

            if (IsStartTimeSet)
            {
                // Both bounds compare the single [DateTime] column, since events store one
                // timestamp.
                sb.Append(" AND [DateTime] " + ToString(StartTimeSearchComparison) + "'" + StartTime.ToStringSql() + "'");
            }

            if (IsEndTimeSet)
            {
                sb.Append(" AND [DateTime] " + ToString(EndTimeSearchComparison) + "'" + EndTime.ToStringSql() + "'");
            }

            sb.Append(" ORDER BY [DateTime] " + (DateTimeAscending ? "ASC" : "DESC"));


            SqlCommand com = new SqlCommand();
            com.CommandType = System.Data.CommandType.Text;
            com.CommandText = sb.ToString();
            com.Connection = connection;

            // This is added even when Notes is empty and the text has no @Notes. A null Notes
            // gives the pattern "%%".
            com.Parameters.AddWithValue("@Notes", "%" + Notes + "%");

            return com;
        }
    }
}
