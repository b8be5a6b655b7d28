/*
 * Requests the sources that match a filter. While disconnected, it answers with an empty source
 * list instead of null.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the sources which meet the filter
    /// </summary>
    public class GetSourcesQuery : SqlQuery
    {
        public SourceFilter SourceFilter { get; set; }

        public GetSourcesQuery(SourceFilter filter)
        {
            QueryType = SqlQueryType.GetSources;
            SourceFilter = filter;
        }

        internal override SqlQueryResult GetResultIfDisconnected()
        {
            // Overrides the base's null so receivers can enumerate Sources without a null check
            // when disconnected.
            return new GetSourcesQueryResult(this, new List<UniqueSourceWithEmptinessState>());
        }
    }

    public class GetSourcesQueryResult : SqlQueryResult
    {
        public List<UniqueSourceWithEmptinessState> Sources { get; set; }

        public GetSourcesQueryResult(GetSourcesQuery query, List<UniqueSourceWithEmptinessState> sources)
            : base(query)
        {
            // Stored as is, so a caller passing null yields null Sources.
            Sources = sources;
        }
    }
}
