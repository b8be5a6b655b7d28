/*
 * Requests encoder statistics for a given list of drives, and its result holds the statistics.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the encoder statistics
    /// </summary>
    public class GetEncoderStatsQuery : SqlQuery
    {
        public List<string> EnabledDisks { get; set; }

        public GetEncoderStatsQuery(List<string> drives)
        {
            Guard.ArgumentNotNull(drives, "drives");
            QueryType = SqlQueryType.GetEncoderStats;
            // Stored without copying, so the query and the caller share one list.
            EnabledDisks = drives;
        }
    }

    public class GetEncoderStatsQueryResult : SqlQueryResult
    {
        public List<EncoderStat> EncoderStats { get; set; }

        public GetEncoderStatsQueryResult(GetEncoderStatsQuery query, List<EncoderStat> infos)
            : base(query)
        {
            // Assigned as is, so EncoderStats is null if infos is null.
            EncoderStats = infos;
        }
    }
}
