/*
 * Passes content and events unchanged to the output stream, and only when the stream reports it is
 * ready. Content that arrives while the stream is not ready is dropped, not queued.
 */
using Lantedor.Media.Activities;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source.Writers.Jpeg
{
    internal class JpegOutputStreamAdapter : IOutputStreamAdapter
    {
        private readonly IOutputStream m_outputStream;
        public JpegOutputStreamAdapter(IOutputStream outputStream)
        {
            m_outputStream = outputStream;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The class name is indented by tabCount tabs, and the output stream's status follows one
        /// level deeper.
        /// </summary>
        public string GetStatus(int tabCount)
        {
            return $"{new string('\t', tabCount)}{GetType().Name}\r\n" + m_outputStream.GetStatus(tabCount + 1);
        }

        public async Task SendPrimaryData(StreamableContent content)
        {
            // Write video in the output stream
            if (await m_outputStream.IsReady())
            {
                await m_outputStream.WriteAsync(content);
            }
        }

        public async Task SendEvent(StreamableContent streamableContent)
        {
            // Write event in the output stream
            if (await m_outputStream.IsReady())
            {
                await m_outputStream.WriteAsync(streamableContent);
            }
        }

        /// <summary>
        /// Nothing is buffered between writes, so there is no state to clear when the multi-codec
        /// writer switches away from this adapter.
        /// </summary>
        public void Reset()
        {
        }
    }
}
