/*
 * Routes incoming stream data and outgoing RTP packets between a driver and per-channel
 * DahuaChannel objects kept in a concurrent dictionary keyed by Guid. Data entering through
 * OnDataReceived is handed to the matching channel under a read lock. Forwarder removal and resets
 * go through an upgradeable read lock and then the write lock, so a channel's parser is never
 * replaced while OnDataReceived is feeding it. Native code reports RTP packets through the two
 * Cdecl delegates, passing a GUID pointer as context; the callbacks convert it to a Guid, look up
 * the channel without the lock and hand the packet to its video or audio forwarder. The locked
 * entry points check m_disposed after acquiring the lock and do nothing once it is set.
 */
using Lantedor.Dap.CodecViewModel;
using Lantedor.Memory;
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using UnitDriverBase;
using UnitDriverCommon;

namespace DahuaPacketizer
{
    public unsafe partial class DahuaPacketizer : IDisposable
    {
        /// <summary>
        /// The concurrent dictionary lets the native packet callbacks read channels without taking
        /// m_lock.
        /// </summary>
        private ConcurrentDictionary<Guid, DahuaChannel> m_channels;
        /// <summary>
        /// Readers feed data to channels; writers remove forwarders or reset parsers. Recursive
        /// acquisition is permitted.
        /// </summary>
        private ReaderWriterLockSlim m_lock;

        private IBufferPool  m_bufferPool;
        
        /// <summary>
        /// Volatile so a value set by another thread is seen at once; the locked methods read it
        /// only after acquiring the lock.
        /// </summary>
        private volatile bool m_disposed;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void RTPPacketReceiverDelegate(TRTPDataBuffer* pRtpPacket, uint nSize, void* pContext);
        /// <summary>
        /// Holding the delegates in fields keeps them alive as long as the packetizer, which
        /// matters while they are marshalled as unmanaged function pointers.
        /// </summary>
        readonly RTPPacketReceiverDelegate m_videoRTPPacketReceiverDelegate;
        readonly RTPPacketReceiverDelegate m_audioRTPPacketReceiverDelegate;

        public DahuaPacketizer()
        {
            m_channels  = new ConcurrentDictionary<Guid, DahuaChannel>();
            
            m_videoRTPPacketReceiverDelegate = OnVideoRTPPacketReceived;
            m_audioRTPPacketReceiverDelegate = OnAudioRTPPacketReceived;

            m_bufferPool = new MemoryBufferPool("DahuaPacketizer RTP Buffer pool");
            m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            m_disposed = false;
        }

        /// <summary>
        /// Sets a Live forwarder
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="guid"></param>
        /// <param name="streamForwarder"></param>
        public void SetForwarder(EntityType entityType, Guid guid, IStreamForwarder streamForwarder)
        {
            SetForwarder(entityType, guid, streamForwarder, null);
        }

        /// <summary>
        /// Sets a Playback forwarder
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="streamForwarder"></param>
        /// <param name="firstFrameTimeCallback"></param>
        public void SetPlaybackForwarder(Guid guid, IStreamForwarder streamForwarder, Action<DateTime> firstFrameTimeCallback)
        {
            // Playback always registers under the video stream entity type, whatever the channel
            // carries.
            SetForwarder(EntityType.VideoStream, guid, streamForwarder, firstFrameTimeCallback);
        }

        /// <summary>
        /// Removes the Forwarder for the specified channel
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="guid"></param>
        public void RemoveForwarder(EntityType entityType, Guid guid)
        {
            DahuaChannel pChannel = null;
            // The upgradeable read lets the lookup run alongside OnDataReceived readers and
            // switches to exclusive access only when a channel is found; only one thread can hold
            // the upgradeable lock at a time.
            m_lock.EnterUpgradeableReadLock();
            try
            {
                if (!m_disposed)
                {
                    pChannel = null;
                    if (m_channels.TryGetValue(guid, out pChannel))
                    {
                        m_lock.EnterWriteLock();
                        try
                        {
                            // Entity types other than video stream and audio encoder clear nothing
                            // but still reach the removal check.
                            if (entityType == EntityType.VideoStream)
                            {
                                pChannel.VideoStreamForwarder = null;
                            }
                            else if (entityType == EntityType.AudioEncoder)
                            {
                                pChannel.AudioStreamForwarder = null;
                            }

                            // Once neither forwarder remains, the channel leaves the dictionary;
                            // TryRemove's out argument overwrites pChannel.
                            if (pChannel.VideoStreamForwarder == null && pChannel.AudioStreamForwarder == null)
                            {
                                m_channels.TryRemove(guid, out pChannel);
                            }
                        }
                        finally
                        {
                            m_lock.ExitWriteLock();
                        }
                    }
                }
            }
            finally
            {
                m_lock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// /Called by DahuaDriver when it receives a new frame from the dll.
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="pBuffer"></param>
        /// <param name="nBufSize"></param>
        public void OnDataReceived(Guid guid, IntPtr pBuffer, uint nBufSize)
        {
            DahuaChannel pChannel = null;

            // If the lock can't be taken within 5000 ms, e.g. while a reset holds the write lock,
            // the buffer is dropped without notice.
            if (m_lock.TryEnterReadLock(5000))
            {
                try
                {
                    if (!m_disposed)
                    {

                        pChannel = null;
                        if (m_channels.TryGetValue(guid, out pChannel))
                        {
                            // Parsing runs under the read lock, so Reset and RemoveForwarder wait
                            // until it returns.
                            pChannel.OnDataReceived(pBuffer, nBufSize);
                        }
                    }
                }
                finally
                {
                    m_lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Resets the packetization done by this packetizer for the given guid
        /// </summary>
        /// <param name="guid"></param>
        public void Reset(Guid guid)
        {
            DahuaChannel pChannel = null;
            m_lock.EnterUpgradeableReadLock();
            try
            {
                if (!m_disposed)
                {
                    pChannel = null;
                    if (m_channels.TryGetValue(guid, out pChannel))
                    {
                        // Exclusive access ensures no OnDataReceived call is using the parser that
                        // the channel's Reset destroys and recreates.
                        m_lock.EnterWriteLock();
                        try
                        {
                            pChannel.Reset();
                        }
                        finally
                        {
                            m_lock.ExitWriteLock();
                        }
                    }
                }
            }
            finally
            {
                m_lock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// This is the callback that the Dahua SDK will call when it receives new RTP packets.
        /// </summary>
        /// <param name="pRtpPacket"></param>
        /// <param name="nSize"></param>
        /// <param name="pContext"></param>
        private void OnVideoRTPPacketReceived(TRTPDataBuffer* pRtpPacket, uint nSize, void* pContext)
        {
            DahuaChannel pChannel = null;
            // The context pointer is read as a GUID; no lock is taken here, so the lookup relies
            // only on the concurrent dictionary.
            var guid = ConvertGuid((_GUID*)pContext);

            pChannel = null;
            // Packets for unknown channels, or for channels without a video forwarder, are
            // discarded.
            if (m_channels.TryGetValue(guid, out pChannel) && (pChannel.VideoStreamForwarder != null))
            {
                OnRTPPacketReceived(pRtpPacket, nSize, pChannel.VideoStreamForwarder);
            }
        }
        private void OnAudioRTPPacketReceived(TRTPDataBuffer* pRtpPacket, uint nSize, void* pContext)
        {
            DahuaChannel pChannel = null;
            var guid = ConvertGuid((_GUID*)pContext);

            pChannel = null;
            // Packets for unknown channels, or for channels without an audio forwarder, are
            // discarded.
            if (m_channels.TryGetValue(guid, out pChannel) && (pChannel.AudioStreamForwarder != null))
            {
                OnRTPPacketReceived(pRtpPacket, nSize, pChannel.AudioStreamForwarder);
            }
        }

        private Guid ConvertGuid(_GUID* guid)
        {
            // Fields are read in native byte order: a 32-bit value at offset 0, two 16-bit values
            // at 4 and 6, then single bytes at 8 to 15, matching the Windows GUID memory layout
            // that this Guid constructor takes.
            Guid result = new Guid(*(uint*)guid, 
                                    *(ushort*)((byte*)guid + 4), 
                                    *(ushort*)((byte*)guid + 6), 
                                    *((byte*)guid + 8), 
                                    *((byte*)guid + 9),  
                                    *((byte*)guid + 10),  
                                    *((byte*)guid + 11),  
                                    *((byte*)guid + 12),  
                                    *((byte*)guid + 13),  
                                    *((byte*)guid + 14),  
                                    *((byte*)guid + 15));
            return result;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Cleanup runs only for an explicit Dispose; a false argument does nothing here.
            if (disposing)
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
