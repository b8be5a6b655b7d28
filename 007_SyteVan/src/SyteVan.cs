using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Concurrent;
using UnitDriverCommon;
using Lantedor.Memory;

namespace SyteVan
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once InconsistentNaming
    public partial class SyteVan : IDisposable
    {
        #region attributes

        private readonly ConcurrentDictionary<int, ZalsanixVideoChannelInfo> m_videoChannelsInfo;
        private IBufferPool m_bufferPool;
        private readonly RTPPacketReceiverDelegate m_RTPPacketReceiverDelegate;
        // lock to prevent race conditions on the SDK destruction
        private ReaderWriterLockSlim m_destructionLock;

        // true indicates that the class has been disposed, false indicates a healthy stream
        private volatile bool m_disposed;

        #endregion

        #region Constructors

        public unsafe SyteVan()
        {
            m_videoChannelsInfo = new ConcurrentDictionary<int, ZalsanixVideoChannelInfo>();
            // Kept in a readonly field so the delegate lives as long as this instance. A delegate
            // handed to native code as a function pointer must stay reachable, or the native
            // callback calls into freed code.
            m_RTPPacketReceiverDelegate = OnRTPPacketReceived;

            //Initializing bufferpool
            m_bufferPool = new MemoryBufferPool("Zalsanix RTP Buffer pool");
            // SupportsRecursion lets a thread that already holds the lock take it again instead of
            // getting LockRecursionException.
            m_destructionLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

            m_disposed = false; // True indicates that the class has been disposed, false indicates a healthy stream           
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Cdecl must match the convention the native caller uses; a mismatch corrupts the stack.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate int OnChannelReceiveDelegate(
          double dSampleTime,
          byte* pBuffer,
          uint nBufferLen,
          int bIsKeyFrame,
          void* pUserData
        );

        #region IDisposable

        #region Dispose pattern

        protected void UnmanagedDispose()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The finalizer path only runs UnmanagedDispose, because other managed objects may
            // already have been finalized.
            if (disposing)
                DisposeManagedResources();
            else
            {
                // Clean up unmanaged handler(s), if any
                UnmanagedDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion

        #endregion

        #region Callbacks

		/// <summary>
		/// Reception of a RTP packet will trigger a Stream forwarder Forward call.
		/// </summary>
		/// <param name="pRtpPacket">The RTP packet</param>
		/// <param name="nSize">BUffer size</param>
		/// <param name="pContext">Context</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void RTPPacketReceiverDelegate(TRTPDataBuffer* pRtpPacket, uint nSize, void* pContext);

        #endregion
    }
}
