using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Returns a SqlCommand to call the transfer video command which transfers archive data from one collection id to another.
    /// </summary>
    /// <exclude/>
    public sealed class TransferVideoCriteria : QueryCriteria
    {
        public int CollectionSourceId { get; private set; }
        public int CollectionDestId { get; private set; }

        /// <summary>
        /// Only the RowNo of each source is kept, so both arguments must be non-null.
        /// </summary>
        public TransferVideoCriteria(UniqueSource source, UniqueSource dest)
        {
            CollectionSourceId = source.RowNo;
            CollectionDestId = dest.RowNo;
        }

        /// <summary>
        /// Returns the SqlCommand for the query.
        /// </summary>
        /// <param name="connection">Connection to Sql database to use for query.</param>
        /// <param name="sourceIdsToQuery">Ids of sources to filter result.</param>
        /// <returns>Sql query command.</returns>
        public override SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery)
        {
            // The procedure reports its outcome through @err. The trailing SELECT returns it as a
            // single-row, single-column result. sourceIdsToQuery plays no part in this command.
            string query = string.Format("DECLARE @err int; exec TransferVideo {0}, {1}, @err OUTPUT; " +
                                            "  SELECT @err", CollectionSourceId, CollectionDestId);


            var command = new SqlCommand
            {
                CommandType = CommandType.Text,
                CommandText = query,
                Connection = connection
            };
            return command;
        }

        public override string ToString()
        {
            return string.Format("Transfer archives from source#{0} to #{1}",
                CollectionSourceId, CollectionDestId);
        }
    }
}
