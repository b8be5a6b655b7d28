/*
 * Routes each encoded frame to an output adapter chosen by the frame's encoding type, with all
 * adapters sharing one output stream. Adapters are registered through AddSupportedCodec, and every
 * access to the adapter map takes a lock on the map. When the encoding switches, the previously
 * used adapter is reset before the new one receives data. Events skip the adapters and go straight
 * to the output stream when it is ready.
 */
using Lantedor.Media.Activities;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Video.IO.MP4;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source.Writers.MultiCodec
{
    internal class MultiCodecStreamWriter : ContentStreamWriter
    {
        private readonly IOutputStream m_outputStream;
        private readonly Dictionary<EncodingType, IOutputStreamAdapter> m_adapters = new Dictionary<EncodingType, IOutputStreamAdapter>();
        /// <summary>
        /// Adapter that handled the last frame; it is null until the first frame and serves both to
        /// detect a codec switch and to report status.
        /// </summary>
        private IOutputStreamAdapter m_lastUsedAdapter;

        public MultiCodecStreamWriter(AgentConfiguration configuration, StringId<SessionId> sessionId, IOutputStream outputStream) : base(configuration, sessionId)
        {
            Guard.ArgumentNotNull(outputStream, nameof(outputStream));
            m_outputStream = outputStream;
        }

        /// <summary>
        /// Disposes the shared output stream, then every registered adapter.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            m_outputStream.Dispose();
            lock (m_adapters)
            {
                foreach (var adapter in m_adapters.Values)
                {
                    adapter.Dispose();
                }
            }
        }

        public override string GetStatus(int tabCount)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(base.GetStatus(tabCount));

            string supported;
            EncodingType current;
            lock (m_adapters)
            {
                supported = m_adapters.Keys.StringJoin(", ");
                // Finds the encoding whose adapter was used last; before any frame this gives the
                // default EncodingType.
                current = m_adapters.Where(kvp => kvp.Value == m_lastUsedAdapter).Select(kvp => kvp.Key).SingleOrDefault();
            }
            sb.AppendLine(tabCount + 1, $"Current codec: {current} (Supported: {supported})");
            sb.Append(m_lastUsedAdapter?.GetStatus(tabCount + 1));

            return sb.ToString();
        }

        public void AddSupportedCodec(EncodingType encoding, IOutputStreamAdapter writer)
        {
            lock (m_adapters)
            {
                // Dictionary.Add throws ArgumentException if the encoding is already registered.
                m_adapters.Add(encoding, writer);
            }
        }

        protected override async Task SendPrimaryData(StreamableContent content)
        {
            var wrappedContent = content.Try<WrappedEncodedFrame>();
            // Only wrapped encoded frames are accepted; anything else throws, naming the content's
            // runtime type.
            if (wrappedContent == null)
            {
                throw new NotSupportedException("Content is not supported in multi-codec stream writer " + content.To<object>().GetType().FullName);
            }

            IOutputStreamAdapter adapter;
            lock (m_adapters)
            {
                // A frame whose encoding has no registered adapter throws rather than being
                // dropped.
                if (!m_adapters.TryGetValue(wrappedContent.EncodedFrame.EncodingInfo.EncodingType, out adapter))
                {
                    throw new NotSupportedException($"Encoding type {wrappedContent.EncodedFrame.EncodingInfo.EncodingType} is not suported in multi-codec stream writer");
                }
            }
            // Example: after JPEG frames, the first MPEG4 frame resets the JPEG adapter, and the
            // MPEG4 adapter becomes current. The very first frame resets nothing because there is
            // no previous adapter.
            if (m_lastUsedAdapter != adapter)
            {
                Logger.Info?.Trace($"Starting to send {wrappedContent.EncodedFrame.EncodingInfo.EncodingType} content");
                m_lastUsedAdapter?.Reset(); // Signal the writer that content will switch to another format
            }

            m_lastUsedAdapter = adapter;
            await adapter.SendPrimaryData(content);
        }

        protected override async Task SendEvent(StreamableContent streamableContent)
        {
            if (await m_outputStream.IsReady())
            {
                await m_outputStream.WriteAsync(streamableContent);
            }
        }
    }
}
