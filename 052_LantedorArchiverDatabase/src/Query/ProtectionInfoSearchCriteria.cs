using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Defines the criteria for searching disk information.
    /// </summary>
    public sealed class ProtectionInfoSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Gets the disks to observer.
        /// </summary>
        public List<string> Disks { get; private set; }

        /// <param name="disks">optional argument; we can query for a set of disk or all disk if this is not specified.</param>
        public ProtectionInfoSearchCriteria(List<String> disks = null)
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
                sb.Append("SELECT TOP " + MaximumResultsCount.ToString() + " *");
            }
            else
            {
                sb.Append("SELECT *");
            }

            sb.Append(" FROM [View_VideoFileInfo]");
            // A null list queries every drive. An empty list produces IN (''), which matches only
            // rows whose Drive is an empty string.
            if (Disks != null)
            {
                sb.Append( " WHERE Drive IN (" + ToDiskParameterList(Disks) + ")");
            }

            SqlCommand com = new SqlCommand();
            com.CommandType = CommandType.Text;
            com.CommandText = sb.ToString();
            com.Connection = connection;

            if (Disks != null)
            {
                // The parameter names must match the @Disk0..@DiskN-1 names that
                // ToDiskParameterList wrote into the text. sourceIdsToQuery plays no part in this
                // query.
                AddDiskParameters(com, Disks);
            }

            return com;
        }


    }
}
