/*
 * Sends queued content through an adapter, forwarding primary data and events to it unchanged. The
 * writer owns both the output stream and the adapter and disposes them along with itself.
 */
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Source.Writers
{
    internal class GenericStreamWriter : ContentStreamWriter
    {
        private readonly IOutputStream m_outputStream;
        private readonly IOutputStreamAdapter m_adapter;

        public GenericStreamWriter(AgentConfiguration configuration, StringId<SessionId> sessionId, IOutputStream outputStream, IOutputStreamAdapter adapter) : base(configuration, sessionId)
        {
            Guard.ArgumentNotNull(outputStream, "outputStream");
            Guard.ArgumentNotNull(adapter, "adapter");

            m_outputStream = outputStream;
            m_adapter = adapter;
        }

        protected override void OnDispose()
        {
            // Base disposal runs first, so the queue is cleared and its waiting loop cancelled
            // before the stream and adapter are disposed.
            base.OnDispose();
            m_outputStream.Dispose();
            m_adapter.Dispose();
        }

        protected override Task SendPrimaryData(StreamableContent content)
        {
            return m_adapter.SendPrimaryData(content);
        }

        protected override Task SendEvent(StreamableContent content)
        {
            return m_adapter.SendEvent(content);
        }
    }
}
