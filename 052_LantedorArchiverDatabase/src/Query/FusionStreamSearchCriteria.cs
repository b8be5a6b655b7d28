using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Criteria for fusion stream search.
    /// </summary>
    public sealed class FusionStreamSearchCriteria : QueryCriteria
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FusionStreamSearchCriteria" /> class.
        /// </summary>
        public FusionStreamSearchCriteria() : this(new List<Guid>(), new List<Guid>()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FusionStreamSearchCriteria" /> class.
        /// </summary>
        /// <param name="fusionStreamId">The fusion stream id to search for.</param>
        /// <param name="ownerId">The owner Id (Fusion id) to search for.</param>
        public FusionStreamSearchCriteria(Guid fusionStreamId, Guid ownerId) : this(fusionStreamId.ObjectToList(), ownerId.ObjectToList()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FusionStreamSearchCriteria" /> class.
        /// </summary>
        /// <param name="ownerId">The owner Id (Fusion id) to search for.</param>
        public FusionStreamSearchCriteria(Guid ownerId) : this(new List<Guid>(), ownerId.ObjectToList()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FusionStreamSearchCriteria" /> class.
        /// </summary>
        /// <param name="fusionStreamId">The fusion stream id to search for.</param>
        /// <param name="ownerId">The owner Id (Fusion id) to search for.</param>
        public FusionStreamSearchCriteria(IEnumerable<Guid> fusionStreamId, IEnumerable<Guid> ownerId)
        {
            // Empty Guids are removed after copying. The single-owner constructor therefore gives
            // an empty FusionStreamId list, which means any fusion stream of that owner. A null
            // sequence throws.
            this.FusionStreamId = fusionStreamId.ToList();
            this.FusionStreamId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
            this.OwnerId = ownerId.ToList();
            this.OwnerId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The fusion stream id to search for or an empty collection to search for all fusion strams.
        /// </summary>
        public List<Guid> FusionStreamId { get; private set; }

        /// <summary>
        /// The owner id to search for or an empty collection to search for all owners.
        /// </summary>
        public List<Guid> OwnerId { get; private set; }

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

            // TOP applies only when no id filter is set. With any filter, all matches are
            // returned.
            if (this.MaximumResultsCount > 0 && this.FusionStreamId.Count == 0 && this.OwnerId.Count == 0)
            {
                builder.Append($"SELECT TOP {this.MaximumResultsCount}");
            }
            else
            {
                builder.Append("SELECT");
            }

            builder.Append(" No, Id, OwnerId, Name, Retention, UserConfig  FROM [FusionStream]");

            bool whereClauseNotAdded = true;

            // The fusion stream id filter goes first and owns WHERE when present.
            if (this.FusionStreamId.Count > 0)
            {
                builder.Append($" WHERE Id IN (N'{this.FusionStreamId.StringJoin("',N'")}')");
                whereClauseNotAdded = false;
            }
            // The owner filter uses WHERE or AND depending on the fusion stream filter. With both
            // set, a row must match one id from each list.
            if (this.OwnerId.Count > 0)
            {
                if (whereClauseNotAdded)
                {
                    builder.Append(" WHERE OwnerId IN (N'" + this.OwnerId.StringJoin("',N'") + "')");
                }
                else
                {
                    builder.Append(" AND OwnerId IN (N'" + this.OwnerId.StringJoin("',N'") + "')");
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
