namespace Lantedor.Archiver.Database.Query
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Criteria for fusion stream and certificate relationship search.
    /// </summary>
    public sealed class FusionStreamCertificateRelationshipSearchCriteria : QueryCriteria
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FusionStreamCertificateRelationshipSearchCriteria" /> class.
        /// </summary>
        public FusionStreamCertificateRelationshipSearchCriteria() : this(new List<Guid>(), new List<Guid>()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FusionStreamCertificateRelationshipSearchCriteria" /> class.
        /// </summary>
        /// <param name="fusionStreamId">The fusion stream id to search for.</param>
        /// <param name="CertificateId">The Certificate id to search for.</param>
        public FusionStreamCertificateRelationshipSearchCriteria(Guid fusionStreamId, Guid CertificateId) : this(fusionStreamId.ObjectToList(), CertificateId.ObjectToList()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FusionStreamCertificateRelationshipSearchCriteria" /> class.
        /// </summary>
        /// <param name="fusionStreamIds">The fusion stream id to search for.</param>
        /// <param name="certificateIds">The Certificate id to search for.</param>
        public FusionStreamCertificateRelationshipSearchCriteria(IEnumerable<Guid> fusionStreamIds, IEnumerable<Guid> certificateIds)
        {
            // Guid.Empty entries are removed after copying, so passing Guid.Empty to the single-id
            // constructor means no filter on that side. The caller's sequences are left as they
            // were, and a null sequence throws.
            this.FusionStreamId = fusionStreamIds.ToList();
            this.CertificateId = certificateIds.ToList();
            this.FusionStreamId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
            this.CertificateId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The fusion stream id to search for or an empty collection to search for all fusion strams.
        /// </summary>
        public List<Guid> FusionStreamId { get; private set; }

        /// <summary>
        /// The certificate id to search for or an empty collection to search for all certificates.
        /// </summary>
        public List<Guid> CertificateId { get; private set; }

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

            // The TOP limit applies only when both id lists are empty. With any filter, all
            // matching relationships are returned.
            if (this.MaximumResultsCount > 0 && this.FusionStreamId.Count == 0 && this.CertificateId.Count == 0)
            {
                builder.Append($"SELECT TOP {this.MaximumResultsCount}");
            }
            else
            {
                builder.Append("SELECT");
            }

            builder.Append(" No, FusionStreamId, CertificateId FROM [FusionStreamCertificateRelationship]");

            bool whereClauseNotAdded = true;

            // The fusion stream filter is emitted first and takes the WHERE keyword when present.
            if (this.FusionStreamId.Count > 0)
            {
                builder.Append($" WHERE FusionStreamId IN (N'{this.FusionStreamId.StringJoin("',N'")}')");
                whereClauseNotAdded = false;
            }
            // The certificate filter starts with WHERE or AND depending on whether a fusion stream
            // filter exists. With both lists set, a row must match one id from each list.
            if (this.CertificateId.Count > 0)
            {
                if (whereClauseNotAdded)
                {
                    builder.Append(" WHERE CertificateId IN (N'" + this.CertificateId.StringJoin("',N'") + "')");
                }
                else
                {
                    builder.Append(" AND CertificateId IN (N'" + this.CertificateId.StringJoin("',N'") + "')");
                }
            }

            // Rows are ordered by FusionStreamId, so the relationships of one fusion stream come
            // out together.
            builder.Append(" ORDER BY FusionStreamId");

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
