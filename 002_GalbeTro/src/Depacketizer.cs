/*
 * Reads a video stream from an HTTP response on a worker thread and routes it to per-camera
 * forwarders. Each instance takes an id in steps of 256 and registers itself in a static
 * dictionary. The static lookups can then split a combined key into instance id and camera index.
 * Pause and Resume gate the worker through a manual-reset event, and Stop raises a volatile flag
 * that the read loop checks. Timestamps are 90,000-per-second ticks counted from baseDateTime.
 * Disposal unregisters the instance and closes the stream, response, event, forwarders and buffer
 * pool.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using PacketForwarder;
using Lantedor.Memory;

namespace GalbeTro
{
    public partial class Depacketizer : IDisposable
    {
        /// <summary>
        /// The bool return is marshalled as a single byte, so native callers see a one-byte true or
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool DateTimeUpdateCallback(DateTime utcTime);
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool DateTimeCompareCallback(ulong tstampLow);

        public string JobId
        {
            get { return m_jobId; }
            set { m_jobId = value; }
        }

        public unsafe Depacketizer(int camNum)
        {
            m_stop = true;
            m_Running = false;
            m_Disposed = false;
            m_buffer = new Byte[2048];

            // A negative camNum throws here, before the native allocation below is reached.
            m_forwarders = new Forwarder[camNum];

            int buildersSize;
            if ((uint) camNum <= (uint) (int.MaxValue / sizeof(TIxdalinDivarH264ToRTP*)))
                buildersSize = camNum * sizeof(TIxdalinDivarH264ToRTP*);
            else
                buildersSize = -1;

            // One pointer per camera (4 bytes in a 32-bit process, 8 in a 64-bit one), only when
            // the product cannot overflow; larger or negative counts pass -1, which becomes
            // 0xFFFFFFFF when cast to uint. For example, camNum 16 asks for 128 bytes in 64 bits.
            m_rtpBuilders = (TIxdalinDivarH264ToRTP**) Module1.newArray((uint) buildersSize);
            // Every slot starts as null, so a camera with no RTP builder yet reads as empty.
            for (int t = 0; t < camNum; t++)
            {
                m_rtpBuilders[t] = null;
            }
            m_numberOfStreams = camNum;

            // Interlocked.Add gives each instance a distinct id even when several are built at
            // once: 256, then 512, and so on, with the low byte left zero to carry a camera index.
            m_depacketizerId = Interlocked.Add(ref s_nextKey, KEY_STEP);

            if (s_depacketizers != null)
            {
                s_depacketizers.TryAdd(m_depacketizerId, this);
            }

            m_DepacketizerLock = new Object();

            // The 224-byte block is native memory; the finally frees it if the constructor call
            // throws, and a null allocation leaves the passthrough packet null.
            TRTPDecoderPassthroughMsg* rawPacket = (TRTPDecoderPassthroughMsg*) Module1.@new(224u);
            TRTPDecoderPassthroughMsg* passthroughPacket;
            Boolean constructed = false;

            try
            {
                if (rawPacket != null)
                    passthroughPacket = Module1.ConstructPassthroughMsg(rawPacket);
                else
                    passthroughPacket = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(rawPacket, 224u);
            }
            m_passthroughPacket = passthroughPacket;

            // The event starts signalled, so the worker runs unpaused until Pause resets it.
            m_pauseEvent = new ManualResetEvent(true);
            m_bufferPool = new MemoryBufferPool("GalbeTro RTP Buffer pool");
        }

        public void Stop()
        {
            m_stop = true;

            // A local copy is taken because ReleaseResources may null the field; setting the event
            // releases a worker blocked on pause so it can see m_stop.
            ManualResetEvent pauseEvent = m_pauseEvent;

            if (pauseEvent != null)
                pauseEvent.Set();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean IsRunning()
        {
            return m_Running;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean IsStopped()
        {
            return m_stop;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean Resume()
        {
            // m_stop stays true from construction until the worker thread starts, so Resume and
            // Pause return false before Start and after Stop.
            Boolean result = !m_Disposed && !m_stop;

            if (result)
                result = m_pauseEvent.Set();

            return result;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean Pause()
        {
            Boolean result = !m_Disposed && !m_stop;

            if (result)
                result = m_pauseEvent.Reset();

            return result;
        }

        /// <summary>
        /// The attacher's callback replaces whatever update callback was set before, because only
        /// one is held.
        /// </summary>
        public void DelayAttach(int camId, Forwarder target, DateTime attachTime, DateTimeUpdateCallback callback)
        {
            DelayAttacher attacher = new DelayAttacher(camId, target, this, attachTime, callback);

            DateTimeUpdate(attacher.AttachCallback);
        }

        public void DelayDetach(int camId, DateTime detachTime, DateTimeUpdateCallback callback, [MarshalAs(UnmanagedType.U1)] Boolean forward)
        {
            DelayDetacher detacher = new DelayDetacher(camId, this, detachTime, callback, forward);

            DateTimeCompare(detacher.DetachCallback);
        }

        /// <summary>
        /// Under the lock so it cannot interleave with ReleaseResources; once disposed the call is
        /// silently ignored.
        /// </summary>
        public void DateTimeUpdate(DateTimeUpdateCallback updateCallback)
        {
            lock (m_DepacketizerLock)
            {
                if (!m_Disposed)
                    m_timestampCallBack = updateCallback;
            }
        }

        public void DateTimeCompare(DateTimeCompareCallback updateCallback)
        {
            lock (m_DepacketizerLock)
            {
                if (!m_Disposed)
                    m_compareCallback = updateCallback;
            }
        }

        public void Start(Object client)
        {
            // A thread object is created on every call but only started when not already running;
            // Server_Start clears m_Running when its loop returns.
            Thread t = new Thread(Server_Start);

            if (!m_Running)
            {
                t.Start(client);
                m_Running = t.IsAlive;
            }
        }

        public void Detach(int camId)
        {
            // Detaching is attaching a null forwarder for that camera.
            Attach(camId, null);
        }

        public static Forwarder GetForwarderForKey(UInt32 targetKey)
        {
            Depacketizer depacketizer = null;
            Forwarder forwarder = null;
            // Example: targetKey 515 (0x203) gives camId 3 and key 512, so forwarder 3 of the
            // instance with id 512 is returned; an unknown key or out-of-range camId returns null.
            Int32 camId = CAMERA_MAP_MASK & (Int32) targetKey;
            Int32 key = (Int32) targetKey - camId;

            if (s_depacketizers != null && s_depacketizers.TryGetValue(key, out depacketizer) && depacketizer != null)
            {
                Forwarder[] forwarders = depacketizer.m_forwarders;

                if (camId < forwarders.Length)
                    forwarder = forwarders[camId];
            }

            return forwarder;
        }

        public static IBufferPool GetBufferPool(UInt32 packetizerId)
        {
            Depacketizer depacketizer = null;
            IBufferPool pool = null;
            // Example: 515 masks to 512, the id of the owning instance.
            Int32 lookupKey = (Int32) packetizerId & ~CAMERA_MAP_MASK; // remove camera mapping

            if (s_depacketizers != null && s_depacketizers.TryGetValue(lookupKey, out depacketizer) && depacketizer != null)
            {
                pool = depacketizer.m_bufferPool;
            }

            return pool;
        }

        public static unsafe DateTime ConvertTimeStamp(TmStamp* timeStamp)
        {
            // Only the low 55 bits are ticks; 90,000 ticks is one second after baseDateTime.
            UInt64 value = (UInt64) (*(Int64*) timeStamp & 0x7FFFFFFFFFFFFFL);
            DateTime dateTime = baseDateTime;

            return dateTime.AddSeconds(value / 90000d);
        }

        public static unsafe UInt64 ConvertTimeStampToUtc(TmStamp* timeStamp)
        {
            UInt64 rawValue = (UInt64) (*(Int64*) timeStamp);
            UInt64 ticks = rawValue & 0x7FFFFFFFFFFFFFUL;
            // The top seven bits hold a signed drift; when bit 6 is set the value is
            // sign-extended, so bits 0x7F become -1.
            SByte drift = (SByte) ((rawValue >> 57) & 127);

            if ((drift & 64) != 0)
            {
                // Propagate negative value
                drift = (SByte) (drift | -128);
            }
            // Each drift unit is 81,000,000 ticks (900 s at 90,000 per second), and bits 55-56
            // subtract 162,000,000 ticks per unit; negative drift wraps through the unsigned
            // arithmetic.
            return (UInt64) (drift * 81000000) - ((rawValue >> 55) & 3UL) * 162000000UL + ticks;
        }

        public static UInt64 ConvertDateTimeToTicks(DateTime timeStamp)
        {
            // A DateTime of unspecified kind is treated as local by ToUniversalTime; the
            // fractional tick is truncated, so one second after baseDateTime gives 90,000.
            TimeSpan difference = timeStamp.ToUniversalTime() - baseDateTime;

            return (UInt64) (difference.TotalSeconds * 90000d);
        }

        public static DateTime ConvertTicksToDateTime(UInt64 timeStamp)
        {
            DateTime dateTime = baseDateTime;

            return dateTime.AddSeconds(timeStamp / 90000d);
        }

        private void ReleaseResources()
        {
            Depacketizer depacketizer = null;

            lock (m_DepacketizerLock)
            {
                // Marking disposed first, under the lock, stops further callback registration
                // before anything is torn down.
                m_Disposed = true;
            }

            if (s_depacketizers != null)
            {
                // Removing the entry stops GetForwarderForKey and GetBufferPool from returning
                // parts of this instance.
                s_depacketizers.TryRemove(m_depacketizerId, out depacketizer);
                depacketizer = null;
            }

            m_buffer = null;

            Stream divarStream = m_divarStream;
            if (divarStream != null)
            {
                // Close Ixdalin data stream
                divarStream.Close();
                m_divarStream = null;
            }

            HttpWebResponse divarOutput = m_divarOutput;
            if (divarOutput != null)
            {
                divarOutput.Close();
                m_divarOutput = null;
            }

            ManualResetEvent pauseEvent = m_pauseEvent;
            if (pauseEvent != null)
            {
                pauseEvent.Close();
                m_pauseEvent = null;
            }

            for (int t = 0; t < m_forwarders.Length; t++)
            {
                Forwarder forwarder = m_forwarders[t];

                if (forwarder != null)
                {
                    forwarder.Close();
                    m_forwarders[t] = null;
                }
            }

            IDisposable bufferPool = m_bufferPool;
            if (bufferPool != null)
                bufferPool.Dispose();

            // Managed objects are closed first and native memory last.
            UnmanagedDispose();
        }

        private void ReleaseUnmanagedResources()
        {
            UnmanagedDispose();
        }

        private void Server_Start(Object client)
        {
            // Clearing m_stop here, on the worker thread, is what makes Pause, Resume and Pull
            // active.
            m_stop = false;
            m_divarOutput = (HttpWebResponse) client;
            Stream stream = m_divarOutput.GetResponseStream();

            m_divarStream = stream;
            // A 30,000 ms read timeout bounds how long a single Read on the response stream can
            // wait.
            m_divarStream.ReadTimeout = 30000;

            Control();
            // Reached once Control returns, which lets Start launch a new worker.
            m_Running = false;
        }

        /// <summary>
        /// Fills m_buffer from offset 0 with exactly sz bytes and returns true only when all
        /// arrived; stopped on entry, it returns true only for sz 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private Boolean Pull(Int32 sz)
        {
            if (!m_stop)
            {
                // Example: sz 3000 with a 2048-byte buffer grows it to 3200; Array.Resize keeps
                // the existing bytes.
                if (sz > m_buffer.Length)
                    Array.Resize(ref m_buffer, sz + 200);

                Int32 size, off;

                off = 0;
                if (sz > 0)
                {
                    while (!m_stop)
                    {
                        size = m_divarStream.Read(m_buffer, off, sz);
                        sz -= size;
                        off += size;

                        // A zero-byte read means the stream ended, so Stop sets m_stop, the loop
                        // exits and the method returns false.
                        if (size == 0)
                        {
                            Stop();
                        }
                        if (sz <= 0)
                            break;
                    }
                }
            }

            return sz == 0;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // true releases managed and native resources; false releases only the native ones.
            if (disposing)
            {
                ReleaseResources();
            }
            else
            {
                ReleaseUnmanagedResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The step and mask pair means ids keep the low byte free for camera indices 0 to 255.
        /// </summary>
        private static Int32 KEY_STEP = 256;
        private static Int32 CAMERA_MAP_MASK = 255;
        private static Int32 s_nextKey;
        // Thread-safe collection shared by all Depacketizers
        private static ConcurrentDictionary<Int32, Depacketizer> s_depacketizers = new ConcurrentDictionary<Int32, Depacketizer>();

        /// <summary>
        /// Epoch shared by all four tick conversions.
        /// </summary>
        public static DateTime baseDateTime = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private Byte[] m_buffer;
        /// <summary>
        /// Volatile because Stop is called from other threads while the worker polls it.
        /// </summary>
        private volatile Boolean m_stop;
        private ManualResetEvent m_pauseEvent;
        private HttpWebResponse m_divarOutput;
        private Stream m_divarStream;
        private Forwarder[] m_forwarders;
        private volatile Int32 m_forwardersCount;
        /// <summary>
        /// Native array of one builder pointer per camera, sized by the constructor.
        /// </summary>
        private unsafe TIxdalinDivarH264ToRTP** m_rtpBuilders;
        private Int32 m_numberOfStreams;
        private Object m_DepacketizerLock;
        private unsafe TRTPDecoderPassthroughMsg* m_passthroughPacket;
        private Int32 m_depacketizerId;
        private String m_jobId;
        /// <summary>
        /// Single slots: each new registration replaces the previous callback.
        /// </summary>
        private DateTimeUpdateCallback m_timestampCallBack = null;
        private DateTimeCompareCallback m_compareCallback = null;
        private volatile Boolean m_Running;
        private volatile Boolean m_Disposed;
        private IBufferPool m_bufferPool;
    } // class Depacketizer
} // namespace GalbeTro
