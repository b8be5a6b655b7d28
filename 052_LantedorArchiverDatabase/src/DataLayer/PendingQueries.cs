using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.Database.DataLayer.Queries;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// The queries the SqlManager keeps back while the database is away or busy, oldest first.
    /// Adding a query lets each older one merge into it (<see cref="SqlQuery.MergeWithNewerQuery"/>),
    /// so a merged query runs once and answers every port that waited on it.
    /// </summary>
    public sealed class PendingQueries
    {
        private readonly List<SqlQuery> m_queries = new List<SqlQuery>();

        public int Count
        {
            get { lock (m_queries) return m_queries.Count; }
        }

        public void Add(SqlQuery query)
        {
            lock (m_queries)
            {
                m_queries.RemoveAll(older => older.MergeWithNewerQuery(query));
                m_queries.Add(query);
            }
        }

        /// <summary>The oldest query, taken out; null when there is none.</summary>
        public SqlQuery Pop()
        {
            lock (m_queries)
            {
                if (m_queries.Count == 0)
                    return null;
                var query = m_queries[0];
                m_queries.RemoveAt(0);
                return query;
            }
        }

        /// <summary>The oldest query that matches, taken out; null when none does.</summary>
        public SqlQuery Pop(Func<SqlQuery, bool> predicate)
        {
            return Pop(predicate, 1).FirstOrDefault();
        }

        /// <summary>Up to <paramref name="maximum"/> matching queries, oldest first, taken out.</summary>
        public List<SqlQuery> Pop(Func<SqlQuery, bool> predicate, int maximum)
        {
            lock (m_queries)
            {
                var taken = m_queries.Where(predicate).Take(maximum).ToList();
                foreach (var query in taken)
                    m_queries.Remove(query);
                return taken;
            }
        }
    }
}
