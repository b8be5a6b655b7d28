/*
 * Requests removal of a collection if it is empty. Repeated requests for the same Guid fold into
 * the newest one, and the result reports whether any error occurred.
 */
using System;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Deletes a collection if it is empty
    /// </summary>
    public class DeleteEmptyCollectionQuery : SqlQuery
    {
        public Guid CollectionToDelete { get; private set; }

        public DeleteEmptyCollectionQuery(Guid emptyCollection)
        {
            CollectionToDelete = emptyCollection;
            QueryType = SqlQueryType.DeleteEmptyCollection;
        }

        internal override bool MergeWithNewerQuery(SqlQuery newQuery)
        {
            var newerQuery = newQuery as DeleteEmptyCollectionQuery;
            // Merges only when both queries name the same collection. The newer query then also
            // answers on this query's ResultPort and extra ports, so every waiting caller still
            // gets a result.
            if (newerQuery != null && newerQuery.CollectionToDelete == CollectionToDelete)
            {
                newerQuery.InheritResultPorts(this);
                return true;
            }
            return false;
        }
    }

    public class DeleteEmptyCollectionQueryResult : SqlQueryResult
    {
        public bool HadAnyError { get; private set; }

        public DeleteEmptyCollectionQueryResult(SqlQuery query, bool hadAnyError)
            : base(query)
        {
            // Copied from the caller, because the base SqlQueryResult copies only QueryType,
            // Source and UserData.
            HadAnyError = hadAnyError;
        }
    }
}
