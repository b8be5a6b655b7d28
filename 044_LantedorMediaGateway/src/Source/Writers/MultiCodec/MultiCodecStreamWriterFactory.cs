/*
 * Builds a multi-codec writer that handles MPEG4 video through the MSE adapter and JPEG through
 * the JPEG adapter, both writing to the same output stream. The writer is attached to the media
 * source before the codecs are registered, and it is returned as an already-completed task.
 */
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Source.Writers.Jpeg;
using Lantedor.Media.Gateway.Source.Writers.Mse;
using Lantedor.Media.Gateway.Utility;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Media.Gateway.Source.Writers.MultiCodec
{
    internal class MultiCodecStreamWriterFactory : IStreamWriterFactory
    {
        private readonly IOutputStream m_outputStream;
        private readonly StringId<SessionId> m_sessionId;
        private readonly AgentConfiguration m_configuration;
        private readonly StreamRequest m_streamRequest;

        public MultiCodecStreamWriterFactory(IOutputStream outputStream, StringId<SessionId> sessionId, AgentConfiguration configuration, StreamRequest streamRequest)
        {
            m_outputStream = outputStream;
            m_sessionId = sessionId;
            m_configuration = configuration;
            m_streamRequest = streamRequest;
        }

        public Task<IStreamWriter> CreateOutputAsync(IMediaSource mediaSource, StringId<SessionId> sessionId)
        {
            var result = new MultiCodecStreamWriter(m_configuration, m_sessionId, m_outputStream);
            mediaSource.SetWriter(result);
            // Any other encoding type that reaches this writer throws NotSupportedException, so
            // supporting a new codec means registering another adapter here.
            result.AddSupportedCodec(EncodingType.MPEG4Video, new MseOutputStreamAdapter(sessionId, m_outputStream, m_streamRequest));
            result.AddSupportedCodec(EncodingType.JPEG, new JpegOutputStreamAdapter(m_outputStream));
            return Task.FromResult<IStreamWriter>(result);
        }
    }
}
