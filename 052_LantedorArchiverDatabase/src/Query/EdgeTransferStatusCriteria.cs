/*
 * Builds a text SQL query over EdgeTransferStatus rows joined to their Source row. Transfer group,
 * encoder and usage each narrow the result only when they are a non-empty Guid, and whether
 * TransferStart is null always does. ToSelectCommand reads the properties the caller has set and
 * returns an unexecuted command on the given connection.
 */
namespace Lantedor.Archiver.Database.Query
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    /// <summary>
    /// Criteria for EdgeTransfer search.
    /// </summary>
    public sealed class EdgeTransferStatusCriteria : QueryCriteria
    {
        #region Properties
        /// <summary>
        /// Gets or sets the transferGroupId to search edge transfer.
        /// </summary>
        public Guid TransferGroupId { get; set; }

        /// <summary>
        /// Gets or sets the encoder filter
        /// </summary>
        public Guid Encoder { get; set; }

        /// <summary>
        /// Gets or sets the usage filter
        /// </summary>
        public Guid Usage { get; set; }

        /// <summary>
        /// Gets or sets the value indicating if we want just the not yet processed entry
        /// </summary>
        public bool OnlyNullTransferStart { get; set; }
        #endregion

        #region Methods

        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            StringBuilder builder = new StringBuilder();
            // Zero or a negative count adds no TOP limit.
            if (MaximumResultsCount > 0)
            {
                builder.Append("SELECT TOP " + MaximumResultsCount ?? "");
            }
            else
            {
                builder.Append("SELECT");
            }

            builder.Append(" [EdgeTransferStatus].* FROM [EdgeTransferStatus] INNER JOIN [Source] ON [EdgeTransferStatus].SourceNo = [Source].No");

            // Tracks whether WHERE has been written yet, so each later filter starts with WHERE or
            // AND; every branch that emits a filter clears it.
            bool whereClauseNotAdded = true;
            if (TransferGroupId != Guid.Empty)
            {
                builder.Append(" WHERE [EdgeTransferStatus].TransferGroupId = N'" + TransferGroupId + "'");
                whereClauseNotAdded = false;
            }

            if (Encoder != Guid.Empty)
            {
                builder.AppendFormat(" {0} [Source].Encoder = N'{1}'", whereClauseNotAdded ? "WHERE" : "AND", Encoder);
                whereClauseNotAdded = false;
            }

            if (Usage != Guid.Empty)
            {
                builder.AppendFormat(" {0} [Source].Usage = N'{1}'", whereClauseNotAdded ? "WHERE" : "AND", Usage);
                whereClauseNotAdded = false;
            }

            // This filter is always appended, so the query always has a WHERE clause. With all
            // three Guids empty and OnlyNullTransferStart true, it reads WHERE
            // [EdgeTransferStatus].TransferStart IS NULL.
            builder.AppendFormat(" {0} [EdgeTransferStatus].TransferStart IS {1}", whereClauseNotAdded ? "WHERE" : "AND", OnlyNullTransferStart ? "NULL" : "NOT NULL");

            // Rows not yet started have no TransferStart to sort on, so they are ordered by row
            // number, highest first; started rows come most recent start first.
            if (OnlyNullTransferStart)
            {
                builder.Append(" ORDER BY [EdgeTransferStatus].No DESC");
            }
            else
            {
                builder.Append(" ORDER BY [EdgeTransferStatus].TransferStart DESC");
            }
            SqlCommand command = new SqlCommand()
            {
                CommandType = CommandType.Text,
                CommandText = builder.ToString(),
                Connection = connection
            };
            return command;
        }
        #endregion
    }
}
