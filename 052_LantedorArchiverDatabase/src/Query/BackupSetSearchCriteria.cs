namespace Lantedor.Archiver.Database.Query
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    /// <summary>
    /// Criteria for backup set search.
    /// </summary>
    public sealed class BackupSetSearchCriteria : QueryCriteria
    {
        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether results are ordered by ascending time.
        /// If the property is null, the result are not ordered.
        /// </summary>
        public bool? DateTimeAscending { get; set; }

        /// <summary>
        /// Start lower time of the backupset.
        /// </summary>
        public DateTime StartTimeLower { get; set; }

        /// <summary>
        /// Comparison
        /// </summary>
        public SearchComparison StartTimeLowerSearchComparison { get; set; }

        /// <summary>
        /// Comparison
        /// </summary>
        public SearchComparison EndTimeSearchComparison { get; set; }

        /// <summary>
        /// Unset sentinels: every time uses DateTime.MinValue, and StartTimeLower also treats
        /// DateTime.MaxValue as unset, which is the value the default constructor passes as the end
        /// time.
        /// </summary>
        public bool IsStartTimeLowerSet => StartTimeLower < DateTime.MaxValue && StartTimeLower != DateTime.MinValue;
        public bool IsStartTimeSet => StartTime != DateTime.MinValue;
        public bool IsEndTimeSet => EndTime != DateTime.MinValue;
        public bool IsCreationTimeSet => CreationTime != DateTime.MinValue;

        /// <summary>
        /// Start time of the backupset.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// End time of the backupset.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Comparison
        /// </summary>
        public SearchComparison StartTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets the Ids of Collection
        /// </summary>
        public List<Guid> CollectionIds { get; set; }

        /// <summary>
        /// Indicates if backup set is in CUSTOM location
        /// </summary>
        public bool CustomLocation { get; set; }

        /// <summary>
        /// Gets the file path of the backup set
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Indicate backup set creation date
        /// </summary>
        public DateTime CreationTime { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public BackupSetSearchCriteria() : this(DateTime.MinValue, DateTime.MaxValue, DateTime.MinValue, false, null, string.Empty) { }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="startTime">Timespan of the backup set</param>
        /// <param name="endTime">Timespan of the backup set</param>
        /// <param name="customLoc">Indicate if backupset is located in Custom location</param>
        /// <param name="collectionIds">Collection Ids</param>
        /// <param name="filePath">File path of the backup set</param>
        /// <param name="creationTime">Backup set creation date</param>
        /// <param name="startTimeComp">Start time search comparison</param>
        /// <param name="endTimeComp">End time search comparison</param>
        public BackupSetSearchCriteria(
            DateTime startTime,
            DateTime endTime,
            DateTime creationTime,
            bool customLoc,
            List<Guid> collectionIds,
            string filePath,
            SearchComparison startTimeComp = SearchComparison.GreaterOrEqual,
            SearchComparison endTimeComp = SearchComparison.Less)
        {
            this.StartTime = startTime;
            this.StartTimeSearchComparison = startTimeComp;
            // The endTime argument becomes a second bound on StartTime, not on EndTime. With the
            // default comparisons, startTime and endTime select sets whose start falls in
            // [startTime, endTime).
            this.StartTimeLower = endTime;
            this.StartTimeLowerSearchComparison = endTimeComp;
            // EndTime starts unset, so no EndTime condition is emitted unless a caller sets it
            // after construction.
            this.EndTime = DateTime.MinValue;
            this.EndTimeSearchComparison = SearchComparison.Less;
            this.CustomLocation = customLoc;
            this.CollectionIds = collectionIds ?? new List<Guid>();
            this.FilePath = filePath;
            this.CreationTime = creationTime;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Build a Sql select query based on the search criteria.
        /// </summary>
        /// <param name="connection">Connection the command will use</param>
        /// <param name="sourceIdsToQuery">List of sources number, to find corresponding videofiles into</param>
        /// <returns>A select command</returns>
        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            StringBuilder builder = new StringBuilder();
            // Zero or a negative value means no TOP and no row limit.
            if (this.MaximumResultsCount > 0)
            {
                builder.Append($"SELECT TOP {this.MaximumResultsCount} *");
            }
            else
            {
                builder.Append("SELECT *");
            }

            builder.Append(" FROM [BackupSets]");

            // The CustomLoc condition is always present, so every later condition can start with
            // AND.
            builder.Append(" WHERE [CustomLoc]=" + (this.CustomLocation ? "1" : "0"));

            if (this.IsStartTimeSet)
            {
                builder.Append(" AND [StartTime] " + ToString(this.StartTimeSearchComparison) + "'" + this.StartTime.ToStringSql() + "'");
            }

            if (this.IsStartTimeLowerSet)
            {
                builder.Append(" AND [StartTime] " + ToString(this.StartTimeLowerSearchComparison) + "'" + this.StartTimeLower.ToStringSql() + "'");
            }

            if (this.IsEndTimeSet)
            {
                builder.Append(" AND [EndTime] " + ToString(this.EndTimeSearchComparison) + "'" + this.EndTime.ToStringSql() + "'");
            }

            if (this.IsCreationTimeSet)
            {
                builder.Append(" AND [CreatedTime] < '" + this.CreationTime.ToStringSql() + "'");
            }

            if (this.CollectionIds.Count > 0)
            {
                // Ids are emitted as N'...' literals joined by "',N'", so two ids give IN
                // (N'a',N'b'). The constructor never leaves the list null.
                builder.Append(" AND [Collection] IN (N'" + this.CollectionIds.StringJoin("',N'") + "')");
            }

            bool filterByPath = !string.IsNullOrEmpty(this.FilePath);
            if (filterByPath)
            {
                builder.Append(" AND [Path]=@path");
            }

            // A creation time filter takes precedence over DateTimeAscending for ordering. With
            // neither set, no ORDER BY is added and the row order is not defined.
            if (this.IsCreationTimeSet)
            {
                builder.Append(" ORDER BY [CreatedTime] ASC");
            }
            else if (this.DateTimeAscending.HasValue)
            {
                builder.Append(" ORDER BY [StartTime] " + (this.DateTimeAscending.Value ? "ASC" : "DESC"));
            }

            SqlCommand command = new SqlCommand
            {
                CommandType = CommandType.Text,
                CommandText = builder.ToString(),
                Connection = connection
            };

            // The parameter is added only when the text references @path. Both steps test the same
            // filterByPath flag, so they stay in step.
            if (filterByPath)
            {
                command.Parameters.AddWithValue("@path", this.FilePath);
            }

            return command;
        }
        #endregion
    }
}
