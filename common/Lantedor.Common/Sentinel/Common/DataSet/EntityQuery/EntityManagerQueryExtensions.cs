// Written from 039's callers (the I/O zone and area pages run a query with out arguments, where other callers pass
// the same three by ref): the entity manager's query in that form. C# cannot overload a method by ref and out alone,
// so this form is an extension, taken where the ref form does not apply.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public static class EntityManagerQueryExtensions
    {
        /// <summary>Runs the query and waits for it: the ids found and their count; false, with the error, when it fails.</summary>
        public static bool EntityQuery(this IEntityManager entityManager, EntityQuery query, out List<Guid> results, out SystemError error, out int count)
        {
            results = new List<Guid>();
            error = null;
            count = 0;
            return entityManager.EntityQuery(query, ref results, ref error, ref count);
        }

        /// <summary>Starts the query with no state for the callback (039's card requests dialog).</summary>
        public static IAsyncResult BeginEntityQuery(this IEntityManager entityManager, EntityQuery query, AsyncCallback callback)
        {
            return entityManager.BeginEntityQuery(query, callback, null);
        }
    }
}
