using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Lantedor.Data;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Specifies filter parameters for performing VideoFile object search.
    /// </summary>
    public sealed class VideoFileSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Gets or sets the sort order of the result set.
        /// <b>True</b> for ascending, <b>False</b> for descending.
        /// </summary>
        public bool DateTimeAscending { get; set; }

        /// <summary>
        /// Gets a value indicating if the start time should be taken into account for the search.
        /// </summary>
        public bool IsStartTimeSet
        {
            get 
            { 
                // Both MinValue and MaxValue mean unset, so the constructors' defaults switch this
                // filter off.
                return StartTime != DateTime.MinValue && StartTime != DateTime.MaxValue; 
            }
        }

        /// <summary>
        /// Gets value indicating if the end time should be taken into account for the search.
        /// </summary>
        public bool IsEndTimeSet
        {
            get
            {
                return EndTime != DateTime.MinValue && EndTime != DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Gets a value indicating if the upper start time should be taken into account for the search.
        /// </summary>
        public bool IsStartTimeUpperSet
        {
            get
            {
                // StartTimeUpper defaults to MaxValue, so this filter stays off until a value is
                // assigned.
                return StartTimeUpper != DateTime.MinValue && StartTimeUpper < DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Gets or sets a time specifying the beginning of the time interval.
        /// It can start before or at the same time and finish after or at the same time as the timestamp.  
        /// </summary>
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public bool InfiniteProtection { get; set; }

        /// <summary>
        /// Gets or sets the end time search comparison operator.
        /// </summary>
        public SearchComparison EndTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets or sets the start time search comparison operator.
        /// </summary>
        public SearchComparison StartTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets a time limiting the upper bound, starting before the timestamp.
        /// </summary>
        public DateTime StartTimeUpper { get; set; }

        /// <summary>
        /// Gets or sets the upper start time search comparison operator.
        /// </summary>
        public SearchComparison StartTimeUpperSearchComparison { get; set; }

        public DateTime ProtectionEndTime { get; set; }

        public SearchComparison ProtectionEndTimeSearchComparison { get; set; }

        public bool IsProtectionEndTimeSet
        {
            get
            {
                return ProtectionEndTime != DateTime.MaxValue && ProtectionEndTime != DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets or sets an array of file states.
        /// </summary>
        public int[] ProtectionStates { get; set; }

        /// <summary>
        /// Get or sets path to retrieve from the database. (exact match).
        /// </summary>
        public String Path { get; set; }

        public List<string> Disks { get; set; }
        public bool? Lost { get; set; }

        /// <summary>
        /// Gets a time specifying the time when the disk was lost.
        /// </summary>
        public DateTime LostTime { get; set; }

        public bool IsLostTimeSet
        {
            get
            {
                return LostTime != DateTime.MaxValue && LostTime != DateTime.MinValue;
            }
        }

        public bool Unclosed { get; set; }

        /// <summary>
        /// All time filters start unset. The comparisons still get valid operators, because
        /// ToString throws on Invalid once a time is set.
        /// </summary>
        public VideoFileSearchCriteria()
        {
            DateTimeAscending = true;

            StartTime = DateTime.MinValue;
            StartTimeSearchComparison = SearchComparison.GreaterOrEqual;

            StartTimeUpper = DateTime.MaxValue;
            StartTimeUpperSearchComparison = SearchComparison.Less;

            EndTime = DateTime.MinValue;
            EndTimeSearchComparison = SearchComparison.Less;

            ProtectionEndTime = DateTime.MinValue;
            ProtectionEndTimeSearchComparison = SearchComparison.Less;
        }

        /// <summary>
        /// Passing MinValue or MaxValue for any of the times disables that filter.
        /// </summary>
        public VideoFileSearchCriteria(DateTime startTime,
                                        DateTime endTime,
                                            DateTime protectEndTime,
                                                SearchComparison startTimeComp = SearchComparison.GreaterOrEqual,
                                                    SearchComparison endTimeComp = SearchComparison.LessOrEqual,
                                                        SearchComparison protectEndTimeComp = SearchComparison.Less)
        {
            DateTimeAscending = true;

            StartTime = startTime;
            StartTimeSearchComparison = startTimeComp;

            StartTimeUpper = DateTime.MaxValue;
            StartTimeUpperSearchComparison = SearchComparison.Less;

            EndTime = endTime;
            EndTimeSearchComparison = endTimeComp;

            ProtectionEndTime = protectEndTime;
            ProtectionEndTimeSearchComparison = protectEndTimeComp;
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
                sb.Append("SELECT TOP "+MaximumResultsCount+" * ");
            }
            else
            {
                sb.Append("SELECT * ");
            }
            // index marks the position right after " WHERE " in the join branch. It stays 0 when
            // ids are given, because that branch always leaves a trailing AND.
            int index = 0;
            if (sourceIdsToQuery.Count > 0)
            {
                //Try to query for a single partition when we can based on the sourceIds we are given
                var tableName = "View_VideoFile";
                if (sourceIdsToQuery.Select( id => id % 32).Distinct().Count() == 1)
                {
                    //If all sourceIds are in the same partition, we can query straight from the partition
                    tableName = "VideoFile"+(sourceIdsToQuery.FirstOrDefault() % 32);
                }
                sb.Append(" FROM "+tableName);
                sb.Append(" WHERE [SourceNo] IN (" + sourceIdsToQuery.StringJoin(",") + ") AND ");
            }
            else
            {
                sb.AppendFormat("FROM [{0}] S INNER JOIN [{1}] ON [{2}]=S.[{3}] WHERE ",
                    "Source", "View_VideoFile", "SourceNo", "No");
                index = sb.Length;

            }

            if (!string.IsNullOrEmpty(Path))
            {
                sb.Append("[Path]=@Path AND ");
            }

            if (IsStartTimeSet)
            {
                sb.Append("[StartDateTime] " + ToString(StartTimeSearchComparison) + "'" + StartTime.ToStringSql() + "' AND ");
            }

            if (IsStartTimeUpperSet)
            {
                sb.Append("[StartDateTime] " + ToString(StartTimeUpperSearchComparison) + "'" + StartTimeUpper.ToStringSql() + "' AND ");
            }

            if (IsEndTimeSet)
            {
                sb.Append("[EndDateTime] " + ToString(EndTimeSearchComparison) + "'" + EndTime.ToStringSql() + "' AND ");
            }

            if (ProtectionStates != null && ProtectionStates.Any())
            {
                if (IsProtectionEndTimeSet || InfiniteProtection)
                {
                    // If a protection end time is set, then the protection status will be considered ongoing.
                    // Finished protections will be excluded via the protection end time condition, however
                    // incomplete protections will remain in the expected states list and will be picked up.
                    sb.Append("(");
                    // Statuses 2 and 3 match only when the protection end time or infinite flag
                    // also holds. The other requested statuses match on status alone. For example,
                    // states {1,2} give "[ProtectionStatus] IN (1) OR (... IN (2,3) AND ...)".
                    var statesAllExceptOngoing = ProtectionStates.Except(new[] { 2, 3 }).ToArray();

                    if (statesAllExceptOngoing.Any())
                    {
                        sb.Append("[ProtectionStatus] IN (" + String.Join(",", statesAllExceptOngoing)+ ") OR ");
                    }

                    // Both 2 and 3 are always listed here, even if only one of them was requested.
                    sb.Append("([ProtectionStatus] IN (2,3) AND ");

                    if (IsProtectionEndTimeSet)
                    {
                        sb.Append("[ProtectionEndDateTime] " + ToString(ProtectionEndTimeSearchComparison) + "'" + ProtectionEndTime.ToStringSql() + "')");
                    }
                    else
                    {
                        // This branch is reached only through InfiniteProtection, so status 2 or 3
                        // matches only when the flag is 1.
                        sb.Append("[InfiniteProtection] IN (1))");
                    }

                    sb.Append(") AND ");
                }
                else
                {
                    sb.Append("[ProtectionStatus] IN (" + String.Join(",", ProtectionStates) + ") AND ");
                }
            }
            else if (IsProtectionEndTimeSet)
            {
                // A direct protection end time condition will only be used when not specifically querying
                // ongoing protections.
                sb.Append("[ProtectionEndDateTime] " + ToString(ProtectionEndTimeSearchComparison) + "'" + ProtectionEndTime.ToStringSql() + "' AND ");
            }


            if (Disks != null && Disks.Any())
            {
                sb.Append("[Drive] IN (" + ToDiskParameterList(Disks) + ") AND ");
            }

            if (Lost.HasValue)
            {
                sb.Append("[LostDateTime] IS " + (Lost.Value ? "NOT NULL" : "NULL" )+ " AND " );
            }

            if (IsLostTimeSet)
            {
                // The lost time bound is inclusive.
                sb.Append("[LostDateTime] <= '" + LostTime.ToStringSql() + "' AND ");
            }

            if (Unclosed)
            {
                // This matches end times at minute 59, second 59, millisecond 997 of any hour. 997
                // is the last millisecond a SQL datetime can hold within a second.
                sb.Append("DATEPART(mi, EndDateTime) = 59 AND DATEPART(ss, EndDateTime) = 59 AND DATEPART(ms, EndDateTime) = 997 AND ");
            }

            // When nothing follows " WHERE ", the keyword is removed. Otherwise the trailing " AND
            // " is removed. Either way, each filter must end with "AND ".
            if (sb.Length == index)
            {
                sb.Length -= (" WHERE ".Length);
            }
            else 
            { 
                sb.Length -= (" AND ".Length); 
            }

            // Always sort by the StartTime
            sb.Append(" ORDER BY [StartDateTime] " + (DateTimeAscending ? "ASC" : "DESC" ));

            SqlCommand com = new SqlCommand();
            com.CommandType = System.Data.CommandType.Text;
            com.CommandText = sb.ToString();
            com.Connection = connection;

            if (!string.IsNullOrEmpty(Path))
            {
                // This must stay in step with the [Path]=@Path condition above. Path is matched
                // exactly.
                com.Parameters.AddWithValue("@Path", Path);
            }

            if (Disks != null)
            {
                // The names must match those that ToDiskParameterList wrote into the text.
                AddDiskParameters(com, Disks);
            }

            return com;
        }

    }
}
