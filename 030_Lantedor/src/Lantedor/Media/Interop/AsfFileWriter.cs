using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Interop;

namespace Lantedor.Media.Interop
{
    public unsafe partial class AsfFileWriter : IDisposable
    {
        // Timecode are stored in 100-nanoseconds
        ulong TicksPerSecond = 10000000;

        private IWMWriter** m_ppWriter;
        private IWMProfile** m_ppProfile;
        private int m_audioIndex;
        private int m_videoIndex;
        private int m_samplingRate;
        private int m_bitsPerChannel;
        private int m_numberOfChannels;
        private Boolean m_isInitialized;

        // Timestamp in ticks of the first video frame detected
        private ulong m_firstSampleTick;

        // Timestamp in ticks of the video frame just before the current video frame
        // We use this time to detect if there is a gap in the sequence. If gap
        // is detected, we shift the audio and video timestamps of m_SequenceGap ticks
        // to correct the gap.
        private ulong m_previousVideoTick;
        private ulong m_videoSequenceGap;
        private ulong m_audioSequenceGap;
        private ulong m_nextAudioSampleTime;

        private Boolean m_isDisposed;

        // Buffers that contains compressed audio or video samples resulting from a compression
        // operation are being reused afterwards.
        private List<PooledNSSBuffer> m_videoBuffers;
        private List<PooledNSSBuffer> m_audioBuffers;

        private ILogger m_Logger;

        /// <summary>
        /// Both native pointer slots are allocated with AllocHGlobal and start out null, so no
        /// stale pointer is read before WMCreateWriter fills the writer slot.
        /// </summary>
        public unsafe AsfFileWriter(ILogger logger)
        {
            m_ppWriter = (IWMWriter**)Marshal.AllocHGlobal(IntPtr.Size).ToPointer();
            *m_ppWriter = null;
            m_ppProfile = (IWMProfile**)Marshal.AllocHGlobal(IntPtr.Size).ToPointer();
            *m_ppProfile = null;

            m_audioIndex = -1;
            m_videoIndex = -1;
            m_samplingRate = 0;
            m_bitsPerChannel = 0;
            m_numberOfChannels = 0;
            m_isInitialized = false;

            m_firstSampleTick = UInt64.MaxValue;
            m_previousVideoTick = UInt64.MaxValue;
            m_videoSequenceGap = (ulong)0;
            m_audioSequenceGap = (ulong)0;
            m_nextAudioSampleTime = (ulong)0;

            m_isDisposed = false;

            m_Logger = logger;

            Int32 tHr = 0;
            // The HRESULT is only traced below. Creation goes on whatever its value.
            tHr = PInvokeTypes.WMCreateWriter(null, m_ppWriter);

            m_videoBuffers = (new List<PooledNSSBuffer>());
            m_audioBuffers = (new List<PooledNSSBuffer>());

            m_Logger.TraceDebug("Constructor >> Internal writer created. HRESULT: " + tHr);
        }

        // clean up unmanaged resources
        ~AsfFileWriter()
        {
            Dispose(false);
        }

        /// <summary>
        /// Maps an absolute tick time onto the output timeline: time since the first video frame,
        /// minus every gap removed so far. It throws if the first frame is unknown or if ticks
        /// comes before it.
        /// </summary>
        private ulong ComputeSample(ulong ticks)
        {
            ulong tFirstSampleTick = m_firstSampleTick;
            if (tFirstSampleTick == UInt64.MaxValue)
            {
                throw new Exception("The first video frame time must be set first");
            }
            else if (ticks < tFirstSampleTick)
            {
                throw new Exception("frameTime can't be smaller than the first video frame of the sequence");
            }

            return ticks - tFirstSampleTick - m_videoSequenceGap;
        }

        private ulong ComputeVideoSample(ulong ticks)
        {
            if (m_firstSampleTick == UInt64.MaxValue)
            {
                m_firstSampleTick = ticks;
            }

            ulong tPreviousVideoTick = m_previousVideoTick;
            // A jump of more than 4 seconds (40,000,000 ticks) between video frames counts as a
            // pause. The pause is cut down so the frame lands half a second after the previous
            // one. For example, with the previous frame at 1,000,000,000 and this one at
            // 1,100,000,000, the gap grows by 95,000,000, so the output time advances by only
            // 5,000,000 ticks.
            if (tPreviousVideoTick != UInt64.MaxValue
                && ticks - tPreviousVideoTick > (ulong)40000000)
            {
                // Update the sequence gap to take into account the duration
                // between previous and current frame. No video and audio
                // coding contain the same number of sample so we'll take
                // a little shortcut by shifting the audio of only half
                // a second !
                m_videoSequenceGap = ticks - (TicksPerSecond >> 1) - tPreviousVideoTick + m_videoSequenceGap;
            }
            // This must be updated before ComputeSample, because ComputeAudioSample compares
            // against it.
            m_previousVideoTick = ticks;

            return ComputeSample(ticks);
        }

        /// <summary>
        /// UInt64.MaxValue means "drop this sample". That happens before any video frame has set
        /// the timeline origin, and for audio more than half a second ahead of the last video
        /// frame. The audio uses the video gap, so it shifts along with the video.
        /// </summary>
        private ulong ComputeAudioSample(ulong ticks)
        {
            if (m_firstSampleTick == UInt64.MaxValue)
            {
                return UInt64.MaxValue;
            }

            if (ticks - (TicksPerSecond >> 1) > m_previousVideoTick)
            {
                return UInt64.MaxValue;
            }

            return ComputeSample(ticks);
        }

        private INSSBuffer* GetVideoBuffer(uint sampleSize)
        {
            PooledNSSBuffer tBuffer = null;

            // Search for a free buffer that can be reused.
            int tBufferIndex = 0;
            // Takes the first pooled buffer that is not in use. If it is smaller than sampleSize,
            // it is removed from the pool and disposed, and a new buffer is allocated instead of
            // growing it.
            for (; tBufferIndex < m_videoBuffers.Count; tBufferIndex++)
            {
                tBuffer = m_videoBuffers[tBufferIndex];
                if (!tBuffer.IsInUse())
                {
                    m_Logger.TracePerformance("Reusing a video buffer. Currently " + m_videoBuffers.Count + " buffers created.");
                    break;
                }
                tBuffer = null;
            }

            INSSBuffer* tNSSBuffer = null;

            if (tBuffer == null)
            {
                // We need to allocate a new buffer.
                tNSSBuffer = AllocateVideoBuffer(sampleSize);
            }
            else if (tBuffer.Length() < sampleSize)
            {
                m_Logger.TraceInformation("Video buffer is too small (" + tBuffer.Length() + " < " + sampleSize + ").");
                // Free the current buffer and create a new buffer.
                m_videoBuffers.RemoveAt(tBufferIndex);
                ((IDisposable)(tBuffer)).Dispose();
                tNSSBuffer = AllocateVideoBuffer(sampleSize);
            }
            else
            {
                tNSSBuffer = tBuffer.NSSBuffer();
            }

            return tNSSBuffer;
        }

        private INSSBuffer* GetAudioBuffer(uint sampleSize)
        {
            PooledNSSBuffer tBuffer = null;

            // Search for a free buffer that can be reused.
            int tBufferIndex = 0;
            // Same reuse rule as the video pool, applied to audio buffers.
            for (; tBufferIndex < m_audioBuffers.Count; tBufferIndex++)
            {
                tBuffer = m_audioBuffers[tBufferIndex];
                if (!tBuffer.IsInUse())
                {
                    m_Logger.TracePerformance("Reusing an audio buffer. Currently " + m_audioBuffers.Count + " buffers created.");
                    break;
                }
                tBuffer = null;
            }

            INSSBuffer* tNSSBuffer = null;

            if (tBuffer == null)
            {
                // We need to allocate a new buffer.
                tNSSBuffer = AllocateAudioBuffer(sampleSize);
            }
            else if (tBuffer.Length() < sampleSize)
            {
                m_Logger.TraceInformation("Audio buffer is too small (" + tBuffer.Length() + " < " + sampleSize + ").");
                // Free the current buffer and create a new buffer.
                m_audioBuffers.RemoveAt(tBufferIndex);
                ((IDisposable)(tBuffer)).Dispose();
                tNSSBuffer = AllocateAudioBuffer(sampleSize);
            }
            else
            {
                tNSSBuffer = tBuffer.NSSBuffer();
            }

            return tNSSBuffer;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // The buffer lists are touched only when disposing. On the finalizer path they may
            // already be finalized, and each PooledNSSBuffer has its own finalizer that releases
            // its native buffer.
            if (disposing)
            {
                if (!m_isDisposed)
                {
                    ReleaseWriter();

                    // Delete buffers
                    foreach (IDisposable tBufferIt in m_videoBuffers)
                    {
                        if (tBufferIt != null)
                        {
                            tBufferIt.Dispose();
                        }
                    }
                    m_videoBuffers.Clear();

                    foreach (IDisposable tBufferIt in m_audioBuffers)
                    {
                        if (tBufferIt != null)
                        {
                            tBufferIt.Dispose();
                        }
                    }
                    m_audioBuffers.Clear();

                    m_isDisposed = true;
                }
            }
            else
            {
                ReleaseWriter();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
