using System;
using System.IO;
using System.Threading;
using PacketForwarder;

namespace GalbeTro
{
    /// <summary>
    /// The other half of Depacketizer (the C++/CLI part that was not kept): the worker loop that
    /// reads the recorder's frames and feeds each camera's RTP builder, Attach, the time-gated
    /// attach and detach, and the release of native memory.
    /// </summary>
    public partial class Depacketizer
    {
        ~Depacketizer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Sets (or, with null, removes) the forwarder that gets camera camId's packets; the
        /// forwarder it replaces is closed. A forwarder given after disposal, or for a camera this
        /// depacketizer does not carry, is closed and dropped.
        /// </summary>
        public unsafe void Attach(int camId, Forwarder target)
        {
            Forwarder previous = null;
            bool rejected = false;
            lock (m_DepacketizerLock)
            {
                if (m_Disposed || camId < 0 || camId >= m_numberOfStreams || m_rtpBuilders == null)
                {
                    rejected = true;
                }
                else
                {
                    previous = m_forwarders[camId];
                    if (target != null)
                    {
                        target.Connect();
                        if (m_rtpBuilders[camId] == null)
                        {
                            TIxdalinDivarH264ToRTP* builder = (TIxdalinDivarH264ToRTP*)Module1.@new((uint)sizeof(TIxdalinDivarH264ToRTP));
                            if (builder != null)
                            {
                                builder->Init((uint)(m_depacketizerId + camId), m_depacketizerId + camId);
                            }
                            m_rtpBuilders[camId] = builder;
                        }
                    }
                    m_forwarders[camId] = target;
                    int count = 0;
                    for (int t = 0; t < m_forwarders.Length; t++)
                    {
                        if (m_forwarders[t] != null)
                        {
                            count++;
                        }
                    }
                    m_forwardersCount = count;
                }
            }
            if (rejected && target != null)
            {
                target.Close();
            }
            if (previous != null && !ReferenceEquals(previous, target))
            {
                previous.Close();
            }
        }

        /// <summary>
        /// The worker loop (on the thread Start made): while not stopped, waits while paused, reads
        /// one frame header and its H.264 access unit, reports the frame's time to the pending
        /// update and compare callbacks, then packetizes the frame for its camera when a forwarder
        /// is attached. It ends when the stream ends or fails or Stop is called, and then releases
        /// the stream, the forwarders and the native builders.
        /// </summary>
        private unsafe void Control()
        {
            try
            {
                while (!m_stop)
                {
                    ManualResetEvent pauseEvent = m_pauseEvent;
                    if (pauseEvent == null)
                    {
                        break;
                    }
                    pauseEvent.WaitOne();
                    if (m_stop || !ReadFrameHeader())
                    {
                        break;
                    }
                    TRTPDecoderPassthroughMsg* header = m_passthroughPacket;
                    int camera = header->Camera;
                    TmStamp stamp = header->TimeStamp;
                    if (!Pull(header->PayloadSize))
                    {
                        break;
                    }
                    UInt64 ticks = ConvertTimeStampToUtc(&stamp);
                    DateTime frameTime = ConvertTicksToDateTime(ticks);

                    DateTimeUpdateCallback update = m_timestampCallBack;
                    if (update != null && update(frameTime))
                    {
                        ClearUpdateCallback(update);
                    }
                    DateTimeCompareCallback compare = m_compareCallback;
                    if (compare != null && compare(ticks))
                    {
                        ClearCompareCallback(compare);
                    }

                    if (m_forwardersCount > 0 && camera >= 0 && camera < m_numberOfStreams && m_rtpBuilders != null)
                    {
                        TIxdalinDivarH264ToRTP* builder = m_rtpBuilders[camera];
                        if (builder != null && m_forwarders[camera] != null)
                        {
                            builder->Packetize(m_buffer, header->PayloadSize, (uint)ticks, frameTime);
                        }
                    }
                }
            }
            catch (IOException)
            {
                // The recorder closed the stream or stopped sending for 30 s.
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                // Any other failure (a WebException from the response stream) ends this stream
                // alone, never the host process.
                System.Diagnostics.Trace.WriteLine("GalbeTro.Depacketizer: " + e.Message);
            }
            finally
            {
                m_stop = true;
                // A start that never saw a frame is reported with DateTime.MinValue.
                DateTimeUpdateCallback update = m_timestampCallBack;
                if (update != null)
                {
                    try
                    {
                        update(DateTime.MinValue);
                    }
                    catch (Exception)
                    {
                    }
                }
                Dispose();
            }
        }

        /// <summary>
        /// Reads the next frame header into the passthrough message, skipping bytes up to the next
        /// sync word when the stream is not on a frame boundary.
        /// </summary>
        private unsafe bool ReadFrameHeader()
        {
            int size = TRTPDecoderPassthroughMsg.FrameHeader.Size;
            if (!Pull(size))
            {
                return false;
            }
            while (true)
            {
                fixed (byte* header = m_buffer)
                {
                    if (m_passthroughPacket == null)
                    {
                        return false;
                    }
                    if (m_passthroughPacket->Read(header))
                    {
                        return true;
                    }
                }
                // Slide one byte: keep the last size-1 bytes and read one more.
                byte[] window = new byte[size];
                Buffer.BlockCopy(m_buffer, 1, window, 0, size - 1);
                if (!Pull(1))
                {
                    return false;
                }
                window[size - 1] = m_buffer[0];
                Buffer.BlockCopy(window, 0, m_buffer, 0, size);
            }
        }

        private void ClearUpdateCallback(DateTimeUpdateCallback done)
        {
            lock (m_DepacketizerLock)
            {
                // A callback set meanwhile by another DateTimeUpdate call is kept.
                if (m_timestampCallBack == done)
                {
                    m_timestampCallBack = null;
                }
            }
        }

        private void ClearCompareCallback(DateTimeCompareCallback done)
        {
            lock (m_DepacketizerLock)
            {
                if (m_compareCallback == done)
                {
                    m_compareCallback = null;
                }
            }
        }

        /// <summary>
        /// Frees the per-camera RTP builders, their table and the passthrough message; safe to call
        /// more than once.
        /// </summary>
        private unsafe void UnmanagedDispose()
        {
            lock (s_unmanagedLock)
            {
                if (m_rtpBuilders != null)
                {
                    for (int t = 0; t < m_numberOfStreams; t++)
                    {
                        if (m_rtpBuilders[t] != null)
                        {
                            Module1.delete(m_rtpBuilders[t], (uint)sizeof(TIxdalinDivarH264ToRTP));
                            m_rtpBuilders[t] = null;
                        }
                    }
                    Module1.deleteArray(m_rtpBuilders);
                    m_rtpBuilders = null;
                }
                if (m_passthroughPacket != null)
                {
                    Module1.delete(m_passthroughPacket, 224u);
                    m_passthroughPacket = null;
                }
            }
        }

        private static readonly object s_unmanagedLock = new object();

        /// <summary>
        /// Attaches a camera's forwarder at the first frame at or after attachTime, then calls the
        /// caller's callback with that frame's time.
        /// </summary>
        private sealed class DelayAttacher
        {
            private readonly int m_camId;
            private readonly Forwarder m_target;
            private readonly Depacketizer m_owner;
            private readonly DateTime m_attachTime;
            private readonly DateTimeUpdateCallback m_callback;

            public DelayAttacher(int camId, Forwarder target, Depacketizer owner, DateTime attachTime, DateTimeUpdateCallback callback)
            {
                m_camId = camId;
                m_target = target;
                m_owner = owner;
                m_attachTime = attachTime.ToUniversalTime();
                m_callback = callback;
            }

            public bool AttachCallback(DateTime utcTime)
            {
                if (utcTime == DateTime.MinValue)
                {
                    // The stream ended before the time came: nothing is attached.
                    if (m_callback != null)
                    {
                        m_callback(utcTime);
                    }
                    return true;
                }
                if (utcTime < m_attachTime)
                {
                    return false;
                }
                m_owner.Attach(m_camId, m_target);
                if (m_callback != null)
                {
                    m_callback(utcTime);
                }
                return true;
            }
        }

        /// <summary>
        /// Detaches a camera once the frames pass detachTime: at or after it when playing forward,
        /// at or before it when playing backward; then calls the caller's callback with
        /// detachTime.
        /// </summary>
        private sealed class DelayDetacher
        {
            private readonly int m_camId;
            private readonly Depacketizer m_owner;
            private readonly DateTime m_detachTime;
            private readonly UInt64 m_detachTicks;
            private readonly DateTimeUpdateCallback m_callback;
            private readonly bool m_forward;

            public DelayDetacher(int camId, Depacketizer owner, DateTime detachTime, DateTimeUpdateCallback callback, bool forward)
            {
                m_camId = camId;
                m_owner = owner;
                m_detachTime = detachTime.ToUniversalTime();
                m_detachTicks = ConvertDateTimeToTicks(detachTime);
                m_callback = callback;
                m_forward = forward;
            }

            public bool DetachCallback(UInt64 tstampLow)
            {
                bool passed = m_forward ? tstampLow >= m_detachTicks : tstampLow <= m_detachTicks;
                if (!passed)
                {
                    return false;
                }
                m_owner.Detach(m_camId);
                if (m_callback != null)
                {
                    m_callback(m_detachTime);
                }
                return true;
            }
        }
    }
}
