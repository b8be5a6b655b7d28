using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Defines the criteria for searching archived disk usage.
    /// </summary>
    public sealed class DiskUsageSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Gets the disks to observer.
        /// </summary>
        public List<string> Disks { get; private set; }


        /// <param name="disks">optional argument to query a set of disks. We can query for a set of disk or all disk if this is not specified.</param>
        public DiskUsageSearchCriteria(List<String> disks = null)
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

            // Total is the sum of file sizes per drive. For example, files of 100 and 250 on one
            // drive give 350.
            sb.Append(" Drive, SUM(Size) AS [Total] FROM [View_VideoFile]");

            // Null or empty lists sum every drive. The parameters added below must match the names
            // in the text.
            if (Disks != null && Disks.Count > 0)
            {
                sb.Append(" WHERE Drive IN (" + ToDiskParameterList(Disks) + ")");
            }

            // The ordering makes TOP keep the drives that sort first.
            sb.Append(" GROUP BY Drive ORDER BY Drive ASC");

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
