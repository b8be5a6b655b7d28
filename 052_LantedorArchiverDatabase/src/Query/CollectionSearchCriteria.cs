namespace Lantedor.Archiver.Database.Query
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    /// <summary>
    /// Criteria for <see cref="Collection" /> search
    /// </summary>
    public sealed class CollectionSearchCriteria : QueryCriteria
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionSearchCriteria"/> class.
        /// </summary>
        /// <param name="collectionsToFind">existing collections to find</param>
        /// <param name="emptinessState">whether collections are required to be used or not used.</param>
        public CollectionSearchCriteria(IEnumerable<Guid> collectionsToFind, SourceEmptiness emptinessState = SourceEmptiness.All)
        {
            // A set that is passed in is kept as it is, not copied. Any other sequence is copied
            // into a HashSet, which drops duplicates. A null sequence throws.
            this.CollectionsToFind = (collectionsToFind as ISet<Guid>) ?? new HashSet<Guid>(collectionsToFind);
            this.EmptinessState = emptinessState;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets whether we want to look at only the collections that used or not used.
        /// </summary>
        public SourceEmptiness EmptinessState { get; private set; }

        /// <summary>
        /// Gets the list of collections to search for.
        /// </summary>
        public ISet<Guid> CollectionsToFind { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Build a Sql select query based on the search criteria.
        /// </summary>
        /// <param name="connection">The Sql connection.</param>
        /// <param name="sourceIdsToQuery">The list of sources to search for.</param>
        /// <returns>A SQL command.</returns>
        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT ");

            // In All mode the query returns the distinct collections from Source. The other modes
            // use GROUP BY instead, so DISTINCT is not added for them.
            if (this.EmptinessState == SourceEmptiness.All)
            {
                builder.Append("DISTINCT ");
            }

            if (this.MaximumResultsCount > 0)
            {
                builder.Append("TOP " + this.MaximumResultsCount + " ");
            }

            if (this.EmptinessState == SourceEmptiness.All)
            {
                builder.AppendFormat("[{0}] FROM [{1}] ", "Collection", "Source");
            }
            else
            {
                // Per collection, MAX(isnull(E.SourceNo,-1)) is -1 when none of its sources has
                // any event or video file.
                builder.AppendFormat("[{0}].[{1}],MAX(isnull(E.{2},-1)) ",
                    "Source", "Collection", "SourceNo");

                // The UNION merges source numbers from events and video files. The LEFT JOIN keeps
                // sources that have neither, leaving E.SourceNo NULL for them.
                builder.AppendFormat("FROM [{0}] LEFT JOIN (SELECT {1} FROM {2} UNION SELECT {3} FROM {4}) E ",
                    "Source", "SourceNo", "View_Event", "SourceNo", "View_VideoFile");

                builder.AppendFormat("ON {0}.{1}=E.{2} ", "Source", "No", "SourceNo");
            }

            bool whereClause = false;

            if (this.CollectionsToFind != null && this.CollectionsToFind.Count > 0)
            {
                builder.AppendFormat("WHERE [{0}] IN (", "Collection");

                foreach (Guid id in this.CollectionsToFind)
                {
                    builder.AppendFormat("N'{0}',", id.ToString("D"));
                }

                // Remove the last extra coma
                builder.Length--;

                // The loop's trailing comma has just been removed, so two ids give IN (N'a',N'b').
                builder.Append(") ");
                whereClause = true;
            }

            if (this.EmptinessState != SourceEmptiness.All)
            {
                // Any other non-All state adds no NULL test but is still grouped below.
                if (this.EmptinessState == SourceEmptiness.OnlyUsedSources || this.EmptinessState == SourceEmptiness.OnlyUnusedSources)
                {
                    builder.Append(whereClause ? "AND " : "WHERE ");

                    builder.AppendFormat("E.[{0}] IS ", "SourceNo");
                    if (this.EmptinessState == SourceEmptiness.OnlyUsedSources)
                    {
                        builder.Append("NOT ");
                    }
                    builder.Append("NULL ");
                }

                // GROUP BY is required because the select list holds an aggregate next to
                // Collection.
                builder.AppendFormat("GROUP BY [{0}]", "Collection");
            }

            SqlCommand command = new SqlCommand
            {
                CommandType = CommandType.Text,
                CommandText = builder.ToString(),
                Connection = connection
            };
            return command;
        }

        /// <summary>
        /// Returns a string that represents the current query object.
        /// </summary>
        /// <returns>A string</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("Emptiness: {0}\r\n", this.EmptinessState);
            if (this.CollectionsToFind != null && this.CollectionsToFind.Count > 0)
            {
                builder.Append("Collections:");
                foreach (Guid collectionId in this.CollectionsToFind)
                {
                    builder.AppendFormat("  {0:D}\r\n", collectionId);
                }
            }
            else
            {
                builder.Append("No CollectionID filter");
            }

            return builder.ToString();
        }
        #endregion
    }
}
