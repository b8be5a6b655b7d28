/*
 * Creates a generic stream writer that sends content through a JPEG adapter to the shared output
 * stream. It attaches the writer to the media source and returns it as an already-completed task.
 */
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source.Writers.Jpeg
{
    internal class JpegStreamWriterFactory : IStreamWriterFactory
    {
        private readonly IOutputStream m_outputStream;
        private readonly StringId<SessionId> m_sessionId;
        private readonly AgentConfiguration m_configuration;

        public JpegStreamWriterFactory(IOutputStream outputStream, StringId<SessionId> sessionId, AgentConfiguration configuration)
        {
            m_outputStream = outputStream;
            m_sessionId = sessionId;
            m_configuration = configuration;
        }

        public Task<IStreamWriter> CreateOutputAsync(IMediaSource mediaSource, StringId<SessionId> sessionId)
        {
            var result = new GenericStreamWriter(m_configuration, m_sessionId, m_outputStream, new JpegOutputStreamAdapter(m_outputStream));
            // The writer is attached here, so callers receive one already wired to its media
            // source.
            mediaSource.SetWriter(result);
            return Task.FromResult<IStreamWriter>(result);
        }
    }
}
