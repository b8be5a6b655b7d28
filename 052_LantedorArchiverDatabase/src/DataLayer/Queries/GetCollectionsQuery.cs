/*
 * Requests collections matching search criteria. The result carries either the list found or an
 * exception.
 */
using System;
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the collections which meet the specified conditions
    /// </summary>
    public class GetCollectionsQuery : SqlQuery
    {
        public CollectionSearchCriteria CollectionSearchCriteria { get; set; }

        public GetCollectionsQuery(CollectionSearchCriteria filter)
        {
            QueryType = SqlQueryType.GetCollections;
            CollectionSearchCriteria = filter;
        }

        internal override SqlQueryResult GetResultIfDisconnected()
        {
            // Returns null, as the base does, so there is no substitute result while disconnected.
            return null;
        }
    }

    public class GetCollectionsQueryResult : SqlQueryResult
    {
        public List<CollectionIdWithEmptinessState> Collections { get; private set; }

        /// <summary>
        /// Set only by the exception constructor, while Collections stays null there. Receivers
        /// check which of the two is set.
        /// </summary>
        public Exception Exception { get; private set; }

        public GetCollectionsQueryResult(GetCollectionsQuery query, List<CollectionIdWithEmptinessState> collections)
            : base(query)
        {
            // Stored as is, with no copy and no null check.
            Collections = collections;
        }

        public GetCollectionsQueryResult(GetCollectionsQuery query, Exception ex)
            : base(query)
        {
            Exception = ex;
        }
    }
}
