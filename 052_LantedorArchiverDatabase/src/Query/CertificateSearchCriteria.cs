namespace Lantedor.Archiver.Database.Query
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Criteria for certificate search.
    /// </summary>
    public sealed class CertificateSearchCriteria : QueryCriteria
    {
        #region Properties

        /// <summary>
        /// The certificate id to search for or an empty list to search for all certificates.
        /// </summary>
        public List<Guid> CertificateId { get; }

        /// <summary>
        /// The fusion stream id to search for or an empty collection to search for all fusion strams.
        /// </summary>
        public List<Guid> FusionStreamId { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateSearchCriteria" /> class.
        /// </summary>
        public CertificateSearchCriteria() : this(new List<Guid>(), new List<Guid>()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateSearchCriteria" /> class.
        /// </summary>
        /// <param name="certificateId">The certificate id to search for.</param>
        /// <param name="fusionStreamId">The fusion strm id to search for.</param>
        public CertificateSearchCriteria(Guid certificateId, Guid fusionStreamId) : this(certificateId.ObjectToList(), fusionStreamId.ObjectToList()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateSearchCriteria" /> class.
        /// </summary>
        /// <param name="certificateId">The certificate id to search for.</param>
        /// <param name="fusionStreamId">The fusion strm id to search for.</param>
        public CertificateSearchCriteria(IEnumerable<Guid> certificateId, IEnumerable<Guid> fusionStreamId)
        {
            // Guid.Empty entries are dropped, so the single-id constructor with Guid.Empty gives
            // an empty list, which means no filter on that id. ToList copies the input, so the
            // caller's sequence is left as it was. A null sequence throws.
            this.CertificateId = certificateId.ToList();
            this.CertificateId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
            this.FusionStreamId = fusionStreamId.ToList();
            this.FusionStreamId.RemoveAll(x => x.CompareTo(Guid.Empty) == 0);
        }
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

            // TOP is applied only when no id filter is set. Once any id list has entries, the
            // result count is not limited.
            if (this.MaximumResultsCount > 0 && this.CertificateId.Count == 0 && this.FusionStreamId.Count == 0)
            {
                builder.Append($"SELECT TOP {this.MaximumResultsCount}");
            }
            else
            {
                builder.Append("SELECT");
            }

            builder.Append(" [Certificate].[No], [Certificate].[Id], [Certificate].[Thumbprint], [Certificate].[RawData]");
            
            // The extra column and the extra table both depend on FusionStreamId and must be added
            // together. The relationship table is joined by the condition in the WHERE clause
            // below, not by a JOIN clause.
            if (this.FusionStreamId.Count > 0)
            {
                builder.Append(", [FusionStreamCertificateRelationship].[FusionStreamId]");
            }

            builder.Append(" FROM [Certificate]");

            if (this.FusionStreamId.Count > 0)
            {
                builder.Append(" ,[FusionStreamCertificateRelationship]");
            }

            bool whereClauseNotAdded = true;

            if (this.CertificateId.Count > 0)
            {
                builder.Append($" WHERE [Certificate].[Id] IN (N'{this.CertificateId.StringJoin("',N'")}')");
                whereClauseNotAdded = false;
            }

            if (this.FusionStreamId.Count > 0)
            {
                // WHERE or AND is chosen by whether the certificate id filter was already emitted.
                builder.AppendFormat(" {0}", whereClauseNotAdded ? "WHERE" : "AND");
                builder.Append(" [Certificate].[Id] = [FusionStreamCertificateRelationship].[CertificateId] " +
                               $"AND [FusionStreamCertificateRelationship].[FusionStreamId] IN (N'{this.FusionStreamId.StringJoin("',N'")}')");
            }

            // Results are always ordered by Id, whatever filters apply.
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
