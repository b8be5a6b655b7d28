using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Lantedor.Data;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Returns a SqlCommand to find the all invalid videos.
    /// </summary>
    /// <exclude/>
    public sealed class InvalidVideoFileSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Returns a sql command based on sourceIdsToQuery for view or specified source
        /// </summary>
        /// <param name="connection">Connection to Sql database to use for query.</param>
        /// <param name="sourceIdsToQuery">Ids of sources to filter result.</param>
        /// <returns>Sql query command.</returns>
        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT * ");

            if (sourceIdsToQuery.Count > 0)
            {
                //Try to query for a single partition when we can based on the sourceIds we are given
                var tableName = "View_VideoFile";
                // Sources are spread over 32 partitions by SourceNo modulo 32. When every id has
                // the same remainder (5, 37 and 69 all give 5), the query reads VideoFile5
                // directly instead of the combined view.
                if (sourceIdsToQuery.Select(id => id % 32).Distinct().Count() == 1)
                {
                    //If all sourceIds are in the same partition, we can query straight from the partition
                    tableName = "VideoFile" + (sourceIdsToQuery.FirstOrDefault() % 32);
                }
                sb.Append(" FROM " + tableName);
                // The clause ends with AND so the final condition can always be appended.
                // sourceIdsToQuery must not be null, because Count is read first.
                sb.Append(" WHERE [SourceNo] IN (" + sourceIdsToQuery.StringJoin(",") + ") AND ");
            }
            else
            {
                // With no ids, every source is joined to its files, so all sources are searched.
                sb.AppendFormat("FROM [{0}] S INNER JOIN [{1}] ON [{2}]=S.[{3}] WHERE ",
                    "Source", "View_VideoFile", "SourceNo", "No");
            }

            // A recording counts as invalid when its start equals its end and its size is zero.
            sb.Append("[StartDateTime] = [EndDateTime] AND [Size] = 0");

            var command = new SqlCommand
            {
                CommandType = System.Data.CommandType.Text,
                CommandText = sb.ToString(),
                Connection = connection
            };

            return command;
        }
    }
}
