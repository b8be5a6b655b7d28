/*
 * Creates a generic stream writer backed by an MSE adapter on the shared output stream. It
 * attaches the writer to the media source and returns it as an already-completed task.
 */
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source.Writers.Mse
{
    internal class MseStreamWriterFactory : IStreamWriterFactory
    {
        private readonly IOutputStream m_outputStream;
        private readonly StringId<SessionId> m_sessionId;
        private readonly AgentConfiguration m_configuration;
        private readonly StreamRequest m_streamRequest;

        public MseStreamWriterFactory(IOutputStream outputStream, StringId<SessionId> sessionId, AgentConfiguration configuration, StreamRequest streamRequest)
        {
            m_outputStream = outputStream;
            m_sessionId = sessionId;
            m_configuration = configuration;
            m_streamRequest = streamRequest;
        }

        public Task<IStreamWriter> CreateOutputAsync(IMediaSource mediaSource, StringId<SessionId> sessionId)
        {
            // The adapter gets the sessionId passed to this call, which names its fragment
            // producer and dump file, while the writer gets the one given to the constructor. The
            // stream request supplies the reset-on-seek setting.
            var result = new GenericStreamWriter(m_configuration, m_sessionId, m_outputStream, new MseOutputStreamAdapter(sessionId, m_outputStream, m_streamRequest));
            mediaSource.SetWriter(result);
            return Task.FromResult<IStreamWriter>(result);
        }
    }
}
