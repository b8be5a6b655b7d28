using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Searches for TransferResult entries.
    /// </summary>
    public sealed class TransferResultSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Gets a unique transfer group identifier.
        /// </summary>
        public Guid TransferGroupId { get; private set; }

        /// <summary>
        /// Gets the unique identifier of the collection (Lantedor unit).
        /// </summary>
        public Guid CollectionId { get; private set; }

        /// <summary>
        /// Constructor for search criteria with no filter.
        /// </summary>
        public TransferResultSearchCriteria()
        {
        }

        /// <summary>
        /// Constructor for Collection of TransferResult.
        /// </summary>
        /// <param name="guidTransferGroup">TransferGroup identifier to search.(ignored if Guid.Empty)</param>
        /// <param name="guidCollection">Collection identifier to search.(ignored if Guid.Empty)</param>
        public TransferResultSearchCriteria(Guid guidTransferGroup, Guid guidCollection)
        {
            TransferGroupId = guidTransferGroup;
            CollectionId = guidCollection;
        }

        /// <summary>
        /// Returns the SqlCommand for the query.
        /// </summary>
        /// <param name="connection">Connection to Sql database to use for query.</param>
        /// <param name="sourceIdsToQuery">Ids of sources to filter result.</param>
        /// <returns>Sql query command.</returns>
        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            var sb = new StringBuilder();

            if (MaximumResultsCount > 0)
            {
                // Zero, or the default of -1, leaves out TOP so that every matching row is
                // returned.
                sb.Append("SELECT TOP " + MaximumResultsCount.ToString(CultureInfo.InvariantCulture) + "");
            }
            else
            {
                sb.Append("SELECT");
            }

            sb.Append(" * FROM [TransferResult]");
            // firstParam picks between WHERE and AND for the next filter. Each filter that is
            // added must clear it.
            bool firstParam = true;

            // Guid.Empty skips the filter. With both ids empty, the whole table is returned.
            if (TransferGroupId != Guid.Empty)
            {
                sb.Append(" WHERE TransferGroupId=N'" + TransferGroupId + "'");
                firstParam = false;
            }
            // This is the last filter, so firstParam is left as is. A new filter placed after it
            // must clear firstParam here.
            if (CollectionId != Guid.Empty)
            {
                if (!firstParam)
                {
                    sb.Append(" AND CollectionId=N'" + CollectionId + "'");
                }
                else
                {
                    sb.Append(" WHERE CollectionId=N'" + CollectionId + "'");
                }
            }
            // The ordering is always applied, so TOP keeps the lowest group ids.
            sb.Append(" ORDER BY TransferGroupId");

            var command = new SqlCommand
            {
                CommandType = CommandType.Text,
                CommandText = sb.ToString(),
                Connection = connection
            };

            return command;
        }
    }
}
