// Part of the Directory server stand-in: the Directory's visitor manager (IVisitorManager, what 040's visitor reports,
// filters and merge methods call), answering from the Directory file's visitors. Every entity of the file is loaded,
// so a cached visitor is the visitor itself.
using System;
using System.Linq;
using Lantedor.Directory.Proxy;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.StandIn
{
    internal sealed class VisitorManager : IVisitorManager
    {
        private readonly DirectoryServer m_server;
        private readonly Func<BOUser> m_user;
        private readonly Action<Action> m_answer;

        /// <summary>The manager of a connection, which raises the queries' answers (answer: DirectoryProxy.Answer).</summary>
        public VisitorManager(DirectoryServer server, Func<BOUser> user, Action<Action> answer)
        {
            m_answer = answer;
            m_server = server;
            m_user = user;
        }

        public event EventHandler<VisitorQueryCompletedEventArgs> VisitorQueryCompleted;

        /// <summary>The file's visitor of that id; null for an id of no visitor.</summary>
        public IVisitorInfo GetVisitor(Guid visitorGuid)
        {
            var visitor = m_server.Find(visitorGuid) as BOVisitor;
            return visitor == null || visitor.Deleted ? null : visitor;
        }

        public IVisitorInfo GetCachedVisitor(Guid visitorGuid)
        {
            return GetVisitor(visitorGuid);
        }

        /// <summary>Runs the query on the file's visitors the user reaches; they come by VisitorQueryCompleted with the id returned.</summary>
        public int BeginVisitorQuery(VisitorPageQuery query)
        {
            var id = m_server.NextQueryId();
            var user = m_user();
            m_answer(() => VisitorQueryCompleted?.Invoke(this, new VisitorQueryCompletedEventArgs(id, true,
                EntityPageQueries.Run(m_server, query, user).Select(GetVisitor).ToList())));
            return id;
        }
    }
}
