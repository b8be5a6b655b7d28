// Written from its implementer and callers (QueryManager, the "Queryable" service, and the
// backends it hands queries to).
using System;

namespace Lantedor.Archiver.Entities.Interfaces
{
    /// <summary>Takes archiver queries and answers each with a completion.</summary>
    public interface IQueryable
    {
        event EventHandler<ArchiverQueryCompletedEventArgs> QueryCompleted;

        void LaunchQuery(IArchiverQuery query);

        void CancelQuery(IArchiverQuery query);
    }
}
