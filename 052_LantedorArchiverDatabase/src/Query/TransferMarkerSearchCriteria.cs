using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Searches for TransferMarker entries.
    /// </summary>
    public sealed class TransferMarkerSearchCriteria : QueryCriteria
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
        /// Gets a unique identifier of the encoder.
        /// </summary>
        public Guid EncoderId { get; private set; }

        /// <summary>
        /// Gets a unique identifier of the source usage.
        /// </summary>
        public Guid UsageId { get; private set; }

        /// <summary>
        /// Gets a unique identifier of the source origin.
        /// </summary>
        public Guid OriginId { get; private set; }

        /// <summary>
        /// Gets a unique identifier of the source media type.
        /// </summary>
        public Guid MediaTypeId { get; private set; }

        /// <summary>
        /// Gets a unique identifier of the archive source (camera, archive).
        /// </summary>
        public Guid ArchiveSourceId { get; private set; }

        /// <summary>
        /// Constructor for search criteria with no filter.
        /// </summary>
        public TransferMarkerSearchCriteria()
        {
        }

        /// <summary>
        /// Constructor for Collection of TransferMarker.
        /// </summary>
        /// <param name="guidTransferGroup">TransferGroup identifier to search.(ignored if Guid.Empty)</param>
        /// <param name="guidCollection">Collection identifier to search.(ignored if Guid.Empty)</param>
        /// <param name="guidArchiveSource">archive source id. (ignored if Guid.Empty)</param>
        public TransferMarkerSearchCriteria(Guid guidTransferGroup,
                                        Guid guidCollection,
                                            Guid guidArchiveSource)
        {
            TransferGroupId = guidTransferGroup;
            CollectionId = guidCollection;
            ArchiveSourceId = guidArchiveSource;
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
                // Zero, or the default of -1, leaves out TOP so that all matching rows come back.
                sb.Append("SELECT TOP " + MaximumResultsCount.ToString(CultureInfo.InvariantCulture) + "");
            }
            else
            {
                sb.Append("SELECT");
            }

            sb.Append(" * FROM [TransferMarker]");
            // firstParam decides whether the next filter opens the WHERE clause or joins it with
            // AND. Every filter that is appended must clear it.
            bool firstParam = true;

            // Guid.Empty means no filter on that field. With all three empty, the whole table is
            // returned.
            if (TransferGroupId != Guid.Empty)
            {
                // The Guid is written in its default dashed form and compared as a string literal.
                sb.Append(" WHERE TransferGroupId=N'" + TransferGroupId + "'");
                firstParam = false;
            }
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
                firstParam = false;
            }

            // This is the last filter, so firstParam is not cleared afterwards. A filter added
            // after it must clear firstParam here first.
            if (ArchiveSourceId != Guid.Empty)
            {
                if (!firstParam)
                {
                    sb.Append(" AND ArchiveSource=N'" + ArchiveSourceId + "'");
                }
                else
                {
                    sb.Append(" WHERE ArchiveSource=N'" + ArchiveSourceId + "'");
                }
            }

            // The ordering is always applied, so TOP keeps the rows with the lowest group ids.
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
