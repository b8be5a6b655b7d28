/*
 * Turns raw stream data for one channel into RTP timing state. Each instance owns native H.264 and
 * G.711 RTP converters created from a channel identifier, plus its own native stream parser, and
 * holds the video and audio forwarders that receive the output. A process-wide counter loads the
 * parser library only when the first channel is constructed. GetRtpTimestampHeuristic derives a 90
 * kHz RTP timestamp from each parsed frame's wall-clock time and its millisecond counter, which is
 * treated as wrapping at 65535. It keeps the previous values in instance fields, so each call
 * depends on the one before it for the same channel.
 */
using System;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Lantedor.Dap.CodecViewModel;
using UnitDriverBase;
using UnitDriverCommon;

namespace DahuaPacketizer
{
    unsafe partial class DahuaChannel : IDisposable
    {
        private IStreamForwarder  m_videoforwarder;
        private IStreamForwarder  m_audioforwarder;
        private bool              m_isPlayback;
        private DahuaH264ToRTP*   m_pH264ToRtp;
        private DahuaG711ToRtp*   m_pG711ToRtp;
        private void* m_pStreamParser;

        /// <summary>
        /// Running RTP clock in milliseconds; 0 means no frame has been timed yet, so the next
        /// frame seeds it from wall-clock time.
        /// </summary>
        private uint m_nLastRtpTimeStamp;
        /// <summary>
        /// Frame counter from the previous accepted frame, used to compute the delta for the next
        /// one.
        /// </summary>
        private uint m_nLastDahuaTimeStamp;
        private DateTime m_lastFrameTime;
        private Action<DateTime> m_oFirstFrameTimeCallback;

        public DahuaChannel(_GUID* guid, Action<DateTime> firstFrameTimeCallback)
        {
            m_pH264ToRtp = Factory.NewDahuaH264ToRtp(guid);
            m_pG711ToRtp = Factory.NewDahuaG711ToRtp(guid);

            // A playback channel is recognised solely by having a first-frame callback; live
            // channels pass null.
            m_isPlayback = (firstFrameTimeCallback != null);
            m_oFirstFrameTimeCallback = firstFrameTimeCallback;
            m_nLastRtpTimeStamp = 0;
            m_nLastDahuaTimeStamp = 0;
            m_lastFrameTime = DateTime.MinValue;

            // Only the instance that raises the shared count from 0 to 1 loads the parser library,
            // so concurrent constructors load it once.
            if (Interlocked.Increment(ref s_nStreamParserUserCount) == 1)
            {
                NativeMethods.SP_LoadLibrary();
            }

            m_pStreamParser = NativeMethods.SP_CreateStreamParser(1024 * 1024);
        }

        public void Reset()
        {
            // Replaces the parser with a new one built with the same size argument as the
            // constructor; the timestamp fields are left untouched, so RTP timing continues across
            // the reset.
            NativeMethods.SP_Destroy(m_pStreamParser);
            m_pStreamParser = NativeMethods.SP_CreateStreamParser(1024 * 1024);
        }

        #region Frame forwarder

        public IStreamForwarder VideoStreamForwarder
        {
            get { return m_videoforwarder; }
            set { m_videoforwarder = value; }
        }

        public IStreamForwarder AudioStreamForwarder
        {
            get { return m_audioforwarder; }
            set { m_audioforwarder = value; }
        }

        public bool IsPlayback
        {
            get { return m_isPlayback; }
            set { m_isPlayback = value; }
        }

        public bool IsStreaming
        {
            // True while at least one forwarder is attached; the packetizer removes the channel
            // once both are null.
            get { return (m_videoforwarder != null) || (m_audioforwarder != null); }
        }

        [HandleProcessCorruptedStateExceptions]
        protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Unmanaged cleanup runs on both paths, whether called through Dispose() or with
            // disposing false.
            if (disposing)
            {
                UnmanagedDispose();
            }
            else
            {
                UnmanagedDispose();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool GetRtpTimestampHeuristic(SP_FRAME_INFO* frame, uint* outTimestamp)
        {
            // The frame's time structure is read from byte offset 32 of the frame info; if it
            // can't be converted, no timestamp is produced and all state stays unchanged.
            DateTime frameTime = ConvertTime((SP_TIME*)((IntPtr)frame + 32));

            if (frameTime == DateTime.MinValue)
            {
                return false;
            }

            uint ntpTimestamp = (uint)frame->nTimeStamp;
            // First frame: seed the clock with milliseconds since the last 12-hour boundary plus
            // the frame counter, e.g. 14:05:30 with counter 250 gives ((2*60+5)*60+30)*1000+250 =
            // 7,530,250.
            if (m_nLastRtpTimeStamp == 0)
            {
                uint seconds = (uint)((frameTime.Hour % 12) * 60 + frameTime.Minute) * 60u;
                m_nLastRtpTimeStamp = ((uint)frameTime.Second + seconds) * 1000u + ntpTimestamp;
            }
            else
            {
                // Counter delta modulo 65535, e.g. previous 1000 and current 1040 give 40.
                uint deltaTimestamp = ((ntpTimestamp - m_nLastDahuaTimeStamp) + 65535u) % 65535u;
                if (m_lastFrameTime != DateTime.MinValue)
                {
                    TimeSpan diff = frameTime - m_lastFrameTime;
                    uint diffInMs = (uint)diff.TotalMilliseconds;

                    // For a wall-clock gap under 65535 ms the counter delta is used unless it
                    // exceeds both 1000 and the gap plus 1000; e.g. a 40 ms gap with a delta of
                    // 5000 is rejected, and a rejected frame updates neither the last time nor the
                    // last counter.
                    if (diffInMs < 65535u)
                    {
                        if (deltaTimestamp > 1000 && deltaTimestamp > diffInMs + 1000)  // Ignore rollever and suspiciously big jump in ntp timestamp
                        {
                            return false;
                        }
                        m_nLastRtpTimeStamp += deltaTimestamp;
                    }
                    else
                    {
                        // For a longer gap the clock advances by the wall-clock gap and is floored
                        // to a whole second, e.g. 7,530,250 plus 70,000 gives 7,600,000.
                        uint divider = (m_nLastRtpTimeStamp + diffInMs) / 1000u;
                        m_nLastRtpTimeStamp = divider * 1000u;
                    }
                }
                else
                {
                    m_nLastRtpTimeStamp += deltaTimestamp;
                }
            }

            m_lastFrameTime = frameTime;

            m_nLastDahuaTimeStamp = ntpTimestamp;
            *outTimestamp = (m_nLastRtpTimeStamp * 90); //90 KHz

            return true;
        }

        protected static unsafe DateTime ConvertTime(SP_TIME* time)
        {
            // Seven consecutive 32-bit fields at offsets 0 to 24 are read as year, month, day,
            // hour, minute, second and millisecond; each is checked only against its lower bound,
            // so a value above its range makes the DateTime constructor throw instead of returning
            // MinValue.
            int nYear = (int)*(int*)time;
            if(nYear >= 1)
            {
                int nMonth = (int)*(int*)((byte*)time + 4);
                if(nMonth >= 1)
                {
                    int nDay = (int)*(int*)((byte*)time + 8); 
                    if (nDay >= 1)
                    {
                        int nHour = (int)*(int*)((byte*)time + 12);
                        if (nHour >= 0)
                        {
                            int nMinute = (int)*(int*)((byte*)time + 16);
                            if (nMinute >= 0)
                            {
                                int nSecond = (int)*(int*)((byte*)time + 20);
                                if (nSecond >= 0)
                                {
                                    int nMilliSecond = (int)*(int*)((byte*)time + 24);
                                    if (nMilliSecond >= 0)
                                    {
                                        return new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond, nMilliSecond, DateTimeKind.Local);
                                    }   
                                }
                            }
                        }
                    }
                }
            }

            // Any field below its minimum ends here, and DateTime.MinValue signals failure to the
            // caller.
            DebugTrace.Warning("Dahua Driver",
                               Guid.Empty,
                               "Failed to convert the frame time.");
            return DateTime.MinValue;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Frame forwarder

        /// <summary>
        /// Number of channel constructions that have registered as parser library users, changed
        /// with Interlocked so constructors on different threads agree.
        /// </summary>
        static int s_nStreamParserUserCount = 0;
    }
}
