using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Criteria for Elementary Stream search.
    /// </summary>
    public sealed class ElementaryStreamSearchCriteria : QueryCriteria
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ElementaryStreamSearchCriteria" /> class.
        /// </summary>
        public ElementaryStreamSearchCriteria() : this(new List<Guid>(), new List<Guid>()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementaryStreamSearchCriteria" /> class.
        /// </summary>
        /// <param name="elementaryStreamId">The elementary stream id to search for.</param>
        /// <param name="fusionStreamId">The owner Id (Fusion id) to search for.</param>
        public ElementaryStreamSearchCriteria(Guid elementaryStreamId, Guid fusionStreamId) : this(elementaryStreamId.ObjectToList(), fusionStreamId.ObjectToList()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementaryStreamSearchCriteria" /> class.
        /// </summary>
        /// <param name="elementaryStreamIds">The elementary stream id to search for.</param>
        /// <param name="fusionStreamIds">The owner Id (Fusion id) to search for.</param>
        public ElementaryStreamSearchCriteria(IEnumerable<Guid> elementaryStreamIds, IEnumerable<Guid> fusionStreamIds)
        {
            // Guid.Empty entries are dropped after copying, so the single-id constructor with
            // Guid.Empty means no filter on that id. The caller's sequences are left as they were.
            // A null sequence throws.
            this.FusionStreamId = fusionStreamIds.ToList();
            this.ElementaryStreamId = elementaryStreamIds.ToList();
            this.FusionStreamId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
            this.ElementaryStreamId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The fusion stream id to search for or an empty collection to search for all fusion strams.
        /// </summary>
        public List<Guid> FusionStreamId { get; private set; }

        /// <summary>
        /// The elementary stream id to search for or an empty collection to search for all fusion strams.
        /// </summary>
        public List<Guid> ElementaryStreamId { get; private set; }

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

            // TOP applies only when both id lists are empty. Any id filter returns every matching
            // row.
            if (this.MaximumResultsCount > 0 && this.FusionStreamId.Count == 0 && this.ElementaryStreamId.Count == 0)
            {
                builder.Append($"SELECT TOP {this.MaximumResultsCount}");
            }
            else
            {
                builder.Append("SELECT");
            }

            builder.Append(" No, Id, FusionStreamId, MediaType, Name FROM [ElementaryStream]");

            bool whereClauseNotAdded = true;

            // The fusion stream filter is emitted first and owns the WHERE keyword when present.
            if (this.FusionStreamId.Count > 0)
            {
                builder.Append($" WHERE FusionStreamId IN (N'{this.FusionStreamId.StringJoin("',N'")}')");
                whereClauseNotAdded = false;
            }
            // The elementary stream filter uses WHERE or AND depending on whether the fusion
            // stream filter was emitted. When both are set, the two lists are combined with AND.
            if (this.ElementaryStreamId.Count > 0)
            {
                if (whereClauseNotAdded)
                {
                    builder.Append(" WHERE Id IN (N'" + this.ElementaryStreamId.StringJoin("',N'") + "')");
                }
                else
                {
                    builder.Append(" AND Id IN (N'" + this.ElementaryStreamId.StringJoin("',N'") + "')");
                }
            }

            // Results are always ordered by Id.
            builder.Append(" ORDER BY Id");

            SqlCommand command = new SqlCommand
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
