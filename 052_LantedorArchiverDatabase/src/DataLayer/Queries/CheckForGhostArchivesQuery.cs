/*
 * Asks for a ghost-archive check on one or more collection Guids. Pending queries of this kind
 * fold into a newer one, which takes over both the older query's collections and its result ports.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Checks for archive folders that are not in the database
    /// </summary>
    public class CheckForGhostArchivesQuery : SqlQuery
    {
        public List<Guid> Collections { get; private set; }

        public CheckForGhostArchivesQuery(Guid collection)
        {
            Guard.NotEmptyGuid(collection, "collection");
            QueryType = SqlQueryType.CheckForGhostArchives;
            // Starts as a one-element list that a later merge can append to.
            Collections = new List<Guid>(1) { collection };
        }

        public CheckForGhostArchivesQuery(List<Guid> collections)
        {
            QueryType = SqlQueryType.CheckForGhostArchives;
            // Stored without a copy or a null check, so a merge appends to the caller's own list.
            Collections = collections;
        }

        internal override bool MergeWithNewerQuery(SqlQuery newQuery)
        {
            var newerQuery = newQuery as CheckForGhostArchivesQuery;
            if (newerQuery != null)
            {
                // Example: older {A} merged into newer {B} leaves newer with {B, A}, and the older
                // query's ports are added to its ExtraResultPorts. Duplicates are kept, so {A}
                // merged into {A} gives {A, A}.
                newerQuery.Collections.AddRange(Collections);
                newerQuery.InheritResultPorts(this);
                return true;
            }
            return false;
        }
    }
}
