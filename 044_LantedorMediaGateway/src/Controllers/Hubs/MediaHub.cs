/*
 * SignalR hub that, when a client connection drops, finds the streaming sessions tied to that
 * connection through the injected REST streaming listener and stops them. It also disposes its
 * logger along with the hub.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Microsoft.AspNet.SignalR;

namespace Lantedor.Media.Gateway.Controllers.Hubs
{
    public class MediaHub : Hub
    {
        private readonly IRestStreamingListener m_restListener;
        private readonly ILogger m_logger;

        internal MediaHub( IRestStreamingListener restListener, ILogger logger )
        {
            m_restListener = restListener;
            m_logger = logger;
        }

        protected override void Dispose(bool disposing)
        {
            ((IDisposable)m_logger).Dispose();
            base.Dispose(disposing);
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            // A session matches only if its custom state has a "SignalR" entry equal to this
            // connection id; sessions without that key are skipped.
            var sessions = m_restListener.GetSessionsInformations(info => info.CustomState.TryGetValue("SignalR", out var signalrSession) && signalrSession.Equals(Context.ConnectionId));
            m_logger.Info?.Trace($"SignalR disconnected for sessions {sessions.Select(s => s.Id).StringJoin(", ")}");
            // The stops run concurrently, and the returned task completes once all have finished,
            // or at once if no session matched.
            return Task.WhenAll(sessions.Select(s => m_restListener.StopAsync(s.Id, stopCalled)));
        }
    }
}
