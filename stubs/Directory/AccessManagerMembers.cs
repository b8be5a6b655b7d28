// Stand-in for the Directory server's request routing and report-query completion that the Access
// Manager role (037) uses: a role's request handlers are kept by recipient, and a role's "query
// completed" counts as its answer to a routed query.
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.ServiceModel;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryProxy : IRequestManager
    {
        public IRequestManager RequestManager => this;

        public void AddRequestHandler<TRequest, TResponse>(Guid recipient, Action<TRequest, IRequestCompletion<TResponse>> handler)
        {
            m_server.AddRequestHandler(recipient, typeof(TRequest), handler);
        }

        public void SendQueryCompleted(int uniqueId, Guid querySource, Guid role, bool success, ReportError error, string message, int resultCount)
        {
            m_server.CompleteQuery(uniqueId, role);
        }
    }

    public partial class DirectoryServer
    {
        private readonly Dictionary<Tuple<Guid, Type>, Delegate> m_requestHandlers = new Dictionary<Tuple<Guid, Type>, Delegate>();

        internal void AddRequestHandler(Guid recipient, Type request, Delegate handler)
        {
            lock (m_requestHandlers)
                m_requestHandlers[Tuple.Create(recipient, request)] = handler;
        }

        /// <summary>Hands the request to the handler its recipient registered for its type; false when none did.</summary>
        public bool SendRequest<TRequest, TResponse>(Guid recipient, TRequest request, IRequestCompletion<TResponse> completion)
        {
            Delegate handler;
            lock (m_requestHandlers)
                if (!m_requestHandlers.TryGetValue(Tuple.Create(recipient, typeof(TRequest)), out handler))
                    return false;
            ((Action<TRequest, IRequestCompletion<TResponse>>)handler)(request, completion);
            return true;
        }

        /// <summary>The role has answered all it will for the routed query.</summary>
        internal void CompleteQuery(int uniqueId, Guid role)
        {
            QueryAnswers answers;
            lock (m_pendingQueries)
                if (!m_pendingQueries.TryGetValue(uniqueId, out answers))
                    return;
            answers.Finish();
        }
    }
}
