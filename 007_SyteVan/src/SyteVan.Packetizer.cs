// The other half of SyteVan (the C++/CLI half, with its native TVideo2RTP and TRTPDataBuffer, is
// not in the first commit): written from its callers in 006_LanleZa and from SyteVan.cs.
using System;
using System.Runtime.InteropServices;
using UnitDriverBase;

namespace SyteVan
{
    /// <summary>
    /// One RTP packet as a native packetizer hands it over: the packet's bytes start here, their
    /// count travels beside the pointer.
    /// </summary>
    internal struct TRTPDataBuffer
    {
        public byte FirstByte;
    }

    /// <summary>
    /// The unmanaged state of one channel's packetizer: a handle on the managed packetizer that
    /// cuts the channel's pictures into RTP packets for its forwarder.
    /// </summary>
    internal unsafe struct TVideo2RTP
    {
        private IntPtr m_packetizerHandle;

        public static TVideo2RTP* Create(IPacketizer packetizer)
        {
            var pVideo2Rtp = (TVideo2RTP*)Marshal.AllocHGlobal(sizeof(TVideo2RTP));
            pVideo2Rtp->m_packetizerHandle = GCHandle.ToIntPtr(GCHandle.Alloc(packetizer));
            return pVideo2Rtp;
        }

        public IPacketizer Packetizer
        {
            get { return (IPacketizer)GCHandle.FromIntPtr(m_packetizerHandle).Target; }
        }

        public static void Destroy(TVideo2RTP* pVideo2Rtp)
        {
            var handle = GCHandle.FromIntPtr(pVideo2Rtp->m_packetizerHandle);
            ((IPacketizer)handle.Target).Dispose();
            handle.Free();
            Marshal.FreeHGlobal((IntPtr)pVideo2Rtp);
        }
    }

    public partial class SyteVan
    {
        /// <summary>
        /// Sends the pictures of a channel (the encoder's zero-based number) to the forwarder as
        /// RTP, creating the channel's packetizer on first use.
        /// </summary>
        public unsafe void SetVideoForwarder(int channel, IStreamForwarder streamForwarder)
        {
            m_destructionLock.EnterWriteLock();
            try
            {
                if (m_disposed)
                    return;
                var channelInfo = m_videoChannelsInfo.GetOrAdd(channel, number => new ZalsanixVideoChannelInfo { m_nChannelnumber = number });
                channelInfo.m_streamForwarder = streamForwarder;
                if (channelInfo.m_pH264ToRTP == null)
                    channelInfo.m_pH264ToRTP = TVideo2RTP.Create(new global::JPEGPacketizer.JPEGPacketizer());
                channelInfo.m_pH264ToRTP->Packetizer.SetForwarder(streamForwarder);
            }
            finally
            {
                m_destructionLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// One whole picture of a channel; pData is only valid during the call, so it is copied.
        /// Pictures of a channel with no forwarder are dropped.
        /// </summary>
        public unsafe void OnReceiveData(byte* pData, uint size, uint channel)
        {
            if (m_disposed || pData == null || size == 0)
                return;
            m_destructionLock.EnterReadLock();
            try
            {
                ZalsanixVideoChannelInfo channelInfo;
                if (m_disposed || !m_videoChannelsInfo.TryGetValue((int)channel, out channelInfo)
                    || channelInfo.m_pH264ToRTP == null || channelInfo.m_streamForwarder == null)
                    return;
                var buffer = m_bufferPool.GetBuffer((int)size, "SyteVan");
                try
                {
                    Marshal.Copy((IntPtr)pData, buffer.Data, buffer.DataOffset, (int)size);
                    channelInfo.m_pH264ToRTP->Packetizer.Packetize(buffer.Data, (int)size);
                }
                finally
                {
                    buffer.Release();
                }
            }
            finally
            {
                m_destructionLock.ExitReadLock();
            }
        }

        /// <summary>
        /// One RTP packet of nSize bytes for the channel whose number is the context: copied and
        /// sent to that channel's forwarder, which releases the copy.
        /// </summary>
        private unsafe void OnRTPPacketReceived(TRTPDataBuffer* pRtpPacket, uint nSize, void* pContext)
        {
            if (m_disposed || pRtpPacket == null || nSize == 0)
                return;
            m_destructionLock.EnterReadLock();
            try
            {
                ZalsanixVideoChannelInfo channelInfo;
                if (m_disposed || !m_videoChannelsInfo.TryGetValue((int)(long)pContext, out channelInfo) || channelInfo.m_streamForwarder == null)
                    return;
                var buffer = m_bufferPool.GetBuffer((int)nSize, "SyteVan");
                Marshal.Copy((IntPtr)pRtpPacket, buffer.Data, buffer.DataOffset, (int)nSize);
                channelInfo.m_streamForwarder.Send(buffer);
            }
            finally
            {
                m_destructionLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Waits for the pictures being packetized, then frees every channel's packetizer and the
        /// buffer pool; later pictures are dropped.
        /// </summary>
        private unsafe void DisposeManagedResources()
        {
            m_destructionLock.EnterWriteLock();
            try
            {
                if (m_disposed)
                    return;
                m_disposed = true;
                foreach (var channelInfo in m_videoChannelsInfo.Values)
                {
                    if (channelInfo.m_pH264ToRTP != null)
                    {
                        TVideo2RTP.Destroy(channelInfo.m_pH264ToRTP);
                        channelInfo.m_pH264ToRTP = null;
                    }
                    channelInfo.Dispose();
                }
                m_videoChannelsInfo.Clear();
                m_bufferPool.Dispose();
            }
            finally
            {
                m_destructionLock.ExitWriteLock();
            }
        }
    }
}
