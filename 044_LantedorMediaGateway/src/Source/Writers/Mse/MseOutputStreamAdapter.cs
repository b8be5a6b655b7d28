/*
 * Turns encoded video frames into MP4 fragments for Media Source Extensions and writes them to the
 * output stream. Each frame goes through an MseFragmentProducer. When the generation, sequence id
 * or resolution changes, any pending fragment is flushed first, and the producer may be replaced
 * so that a fresh initialization segment follows. The initialization segment is sent once before
 * the first fragment after construction or a reset, tagged true in the tuple, while media
 * fragments carry false. A static debug command can set a directory so that adapters created
 * afterwards also append the same bytes to a local MP4 file.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.IO;
using Lantedor.Media.Activities;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Video.IO.MP4;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source.Writers.Mse
{
    using Directory = System.IO.Directory;

    internal class MseOutputStreamAdapter : Loggable, IOutputStreamAdapter
    {
        private readonly StringId<SessionId> m_sessionId;
        private readonly IOutputStream m_outputStream;
        /// <summary>
        /// When true, a change of generation also resets the producer, not only a resolution
        /// change.
        /// </summary>
        private readonly bool m_resetOnSeek;
        private MseFragmentProducer m_fragmentProducer;
        private readonly FileStream m_file;
        /// <summary>
        /// Set once the initialization segment for the current producer has been handled; Reset
        /// clears it so the next fragment is preceded by a new one.
        /// </summary>
        private bool m_isInitSent;
        /// <summary>
        /// Shared by all instances; it is read in the constructor to decide whether to open a dump
        /// file, so changing it affects only adapters created afterwards.
        /// </summary>
        private static string s_writeToDirectory;

        private int m_currentSequenceId;
        private Generation m_currentGeneration = Generation.None;

        /// <summary>
        /// Last non-zero resolution seen; Zero means none yet, which keeps the first frame from
        /// counting as a resolution change.
        /// </summary>
        private Resolution m_lastResolution = Resolution.Zero;

        public MseOutputStreamAdapter(StringId<SessionId> sessionId, IOutputStream outputStream, StreamRequest streamRequest)
        {
            m_sessionId = sessionId;
            m_outputStream = outputStream;
            m_resetOnSeek = streamRequest.ResetMseOnSeek;

            m_fragmentProducer = new MseFragmentProducer(sessionId.ToString());
            AddDisposableMember(m_fragmentProducer);
            
            if (!string.IsNullOrEmpty(s_writeToDirectory))
            {
                // The loop tries segments_<session>.mp4, then _1, _2 and so on; when _99 also
                // exists the loop stops and _99 is opened anyway.
                int count = 0;
                string file = "segments_" + m_sessionId + ".mp4";
                while (File.Exists(Path.Combine(s_writeToDirectory, file)) && ++count < 100)
                {
                    file = $"segments_{m_sessionId}_{count}.mp4";
                }

                m_file = File.OpenWrite(Path.Combine(s_writeToDirectory, file));
                AddDisposableMember(m_file);
            }
        }

        public string GetStatus(int tabCount)
        {
            StringBuilder output = new StringBuilder();
            if (!string.IsNullOrEmpty(s_writeToDirectory))
            {
                output.AppendLine(tabCount, "Debug output to {0}", s_writeToDirectory);
            }
            output.AppendLine(tabCount, "{0} Initialization: {1} Sequence: {2} Generation: {3}", GetType().Name, m_isInitSent ? "sent" : "not sent", m_currentSequenceId, m_currentGeneration);
            output.AppendLine(m_outputStream.GetStatus(tabCount + 1));
            return output.ToString();
        }

        public async Task SendPrimaryData(StreamableContent content)
        {
            var encodedFrame = content.To<WrappedEncodedFrame>();
            var payloadAnalysis = encodedFrame.EncodedFrame.EncodingInfo?.PayloadAnalysis as VideoPayloadAnalysis;

            // A change is reported only after a resolution has been recorded and the frame carries
            // a payload analysis with a different one; for example, 1280x720 followed by 1920x1080
            // counts.
            bool resolutionChanged = payloadAnalysis != null
                                     && m_lastResolution != Resolution.Zero
                                     && payloadAnalysis.Resolution != m_lastResolution;

            // Zero resolutions are not stored, so the field keeps the last real size.
            if (payloadAnalysis != null && payloadAnalysis.Resolution != Resolution.Zero)
            {
                m_lastResolution = payloadAnalysis.Resolution;
            }

            if (resolutionChanged || m_currentGeneration != encodedFrame.Generation || m_currentSequenceId != encodedFrame.SequenceId)
            {
                // The generation is still the old one here, so a live run is flushed with
                // PlaySpeed.Live and any other run with PlaySpeed.Normal.
                Mp4Fragment flushedFragment = m_fragmentProducer.SignalSequenceChange(m_currentGeneration == Generation.Live ? PlaySpeed.Live : PlaySpeed.Normal);
                if (flushedFragment != null)
                {
                    // The flushed fragment's stream is disposed after sending and dumping, even
                    // when the output stream was not ready.
                    using (flushedFragment.Stream)
                    {
                        if (await m_outputStream.IsReady())
                        {
                            await m_outputStream.WriteAsync(new StreamableContent(Tuple.Create(flushedFragment, false, m_currentGeneration), StreamChannel.PrimaryData));
                        }
                        await WriteToFile(flushedFragment.Stream);
                    }
                }
                
                // A resolution change always resets the producer, and a generation change resets
                // it only when the request asked for reset on seek. A change of sequence id alone
                // keeps the producer and its initialization state.
                if (resolutionChanged || (m_resetOnSeek && m_currentGeneration != encodedFrame.Generation))
                {
                    Reset();
                }

                // These are updated only after the flush, so the flushed fragment is labelled with
                // the previous generation.
                m_currentSequenceId = encodedFrame.SequenceId;
                m_currentGeneration = encodedFrame.Generation;
            }

            var fragment = m_fragmentProducer.ProcessData(encodedFrame.EncodedFrame, encodedFrame.SequenceId);
            // The producer returns null while it is still collecting data for a fragment, and
            // nothing is sent then.
            if (fragment == null)
                return;

            using (fragment.Stream)
            {
                if (!m_isInitSent)
                {
                    using (var init = m_fragmentProducer.GetInitialization())
                    {
                        // With no initialization segment yet, the fragment is dropped and the flag
                        // stays false, so the next fragment tries again.
                        if (init == null)
                        {
                            return;
                        }

                        if (await m_outputStream.IsReady())
                        {
                            // The initialization segment is wrapped as a fragment with zero
                            // duration, the current frame's timestamp and sequence id, and the tag
                            // true, where media fragments use false.
                            Mp4Fragment initFrag = new Mp4Fragment(0, init, encodedFrame.Timestamp, TimeSpan.Zero, 0, 0, encodedFrame.SequenceId, false, false);
                            await m_outputStream.WriteAsync(new StreamableContent(Tuple.Create(initFrag, true, encodedFrame.Generation), StreamChannel.PrimaryData));
                        }
                        await WriteToFile(init);
                    }
                    // The flag is set even if the output stream was not ready, so a segment
                    // skipped that way is not resent until the next Reset.
                    m_isInitSent = true;
                }

                if (await m_outputStream.IsReady())
                {
                    await m_outputStream.WriteAsync(new StreamableContent(Tuple.Create(fragment, false, encodedFrame.Generation), StreamChannel.PrimaryData));
                }

                await WriteToFile(fragment.Stream);
            }
        }

        public async Task SendEvent(StreamableContent streamableContent)
        {
            if (await m_outputStream.IsReady())
            {
                await m_outputStream.WriteAsync(streamableContent);
            }
        }

        /// <summary>
        /// Disposes the producer and replaces it with a fresh one for the same session; any data it
        /// buffered is discarded, and the next fragment will be preceded by a new initialization
        /// segment.
        /// </summary>
        public void Reset()
        {
            m_fragmentProducer.Dispose();
            m_fragmentProducer = new MseFragmentProducer(m_sessionId.ToString());
            m_isInitSent = false;
        }

        private async Task WriteToFile(Stream stream)
        {
            if (m_file != null)
            {
                // Rewinds to the start before copying, so the whole segment is dumped whatever the
                // stream's current position.
                stream.Seek(0, SeekOrigin.Begin);
                var bytes = stream.ReadAllBytes();
                await m_file.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        [DebugMethod(DisplayName = "Dump Mse Segments", Description = "Dump segments in Mp4 file on disk", IsHidden = false, IsSecured = true)]
        [UserCommand("Media Gateway Commands")]
        public string DumpMseSegments(string directory)
        {
            // A null or empty directory turns dumping off for adapters created afterwards. If the
            // directory cannot be created, the exception text is returned and the setting is left
            // unchanged.
            if (!string.IsNullOrEmpty(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception e)
                {
                    return e.ToString();
                }
            }

            s_writeToDirectory = directory;
            return "Files will be created in " + s_writeToDirectory;
        }
    }
}
