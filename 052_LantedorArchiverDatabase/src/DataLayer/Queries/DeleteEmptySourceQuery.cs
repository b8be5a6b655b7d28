/*
 * Requests removal of a source if it is empty. A duplicate request for an equal source folds into
 * the newer query, and the result exposes an error flag.
 */
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Deletes a source if it is empty
    /// </summary>
    public class DeleteEmptySourceQuery : SqlQuery
    {
        public UniqueSource SourceToDelete { get; private set; }

        public DeleteEmptySourceQuery(UniqueSource emptySource)
        {
            SourceToDelete = emptySource;
            QueryType = SqlQueryType.DeleteEmptySource;
        }

        internal override bool MergeWithNewerQuery(SqlQuery newQuery)
        {
            var newerQuery = newQuery as DeleteEmptySourceQuery;
            // Uses the static Equals, so a null source on either side causes no exception, and two
            // null sources count as equal and are merged.
            if (newerQuery != null && Equals(SourceToDelete, newerQuery.SourceToDelete))
            {
                newerQuery.InheritResultPorts(this);
                return true;
            }
            return false;
        }
    }

    public class DeleteEmptySourceQueryResult : SqlQueryResult
    {
        public bool HadAnyError { get; private set; }

        public DeleteEmptySourceQueryResult(SqlQuery query, bool hadAnyError)
            : base(query)
        {
            HadAnyError = hadAnyError;
        }
    }
}
