/*
 * Result for a query that returns no data; it holds the exception caught while running it, or null
 * when none was passed.
 */
using System;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    public class VoidQueryResult : SqlQueryResult
    {
        public Exception CaughtException { get; private set; }

        public VoidQueryResult(SqlQuery query, Exception caughtEx = null)
            :base(query)
        {
            CaughtException = caughtEx;
        }
    }
}
