using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Defines the criteria for searching the recorded time range of each source.
    /// </summary>
    public sealed class EncoderStatSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Gets the disks to observer.
        /// </summary>
        public List<string> Disks { get; private set; }

        /// <param name="disks">optional argument; we can query for a set of disk or all disk if this is not specified.</param>
        public EncoderStatSearchCriteria(List<String> disks = null)
        {
            this.Disks = disks;
        }

        /// <summary>
        /// Returns the SqlCommand for the query.
        /// </summary>
        /// <param name="connection">Connection to Sql database to use for query.</param>
        /// <param name="sourceIdsToQuery">Unused.</param>
        /// <returns>Sql query command.</returns>
        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            StringBuilder sb = new StringBuilder();
            if (MaximumResultsCount > 0)
            {
                sb.Append("SELECT TOP " + MaximumResultsCount.ToString() + "");
            }
            else
            {
                sb.Append("SELECT");
            }

            // Every selected column that is not an aggregate must also appear in the GROUP BY
            // below.
            sb.Append(" S.[No], S.[Collection], S.[Encoder], S.[Usage], S.[Origin], S.[OriginType], S.[MediaType],");
            // A source's range runs from its earliest file start to its latest file end, including
            // any gaps between them.
            sb.Append(" V.[SourceNo], MIN(V.[StartDateTime]) AS StartDateTime, MAX(V.[EndDateTime]) AS EndDateTime");
            sb.Append(" FROM [Source] S INNER JOIN [View_VideoFile] V ON [SourceNo]=S.[No]");

            // An empty list adds no filter here, so every drive is counted. AddDiskParameters then
            // adds nothing.
            if (Disks != null && Disks.Count > 0)
            {
                sb.Append(" WHERE Drive IN (" + ToDiskParameterList(Disks) + ")");
            }
			
            sb.Append(" GROUP BY S.[No], S.[Collection], S.[Encoder], S.[Usage], S.[Origin], S.[OriginType], S.[MediaType], V.[SourceNo]");
            // Without this ordering, TOP would cut an arbitrary set of sources.
            sb.Append(" ORDER BY SourceNo ASC");

            SqlCommand com = new SqlCommand();
            com.CommandType = CommandType.Text;
            com.CommandText = sb.ToString();
            com.Connection = connection;

            if (Disks != null)
            {
                AddDiskParameters(com, Disks);
            }

            return com;
        }
    }
}
