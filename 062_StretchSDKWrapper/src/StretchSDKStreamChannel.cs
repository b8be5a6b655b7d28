/*
 * Declares per-channel state for a Stretch stream and part of a stream channel class that receives
 * data through native SDK callbacks. StretchChannelInfo holds a channel's handle, number, board id
 * and streaming flag, and leaves key lookup to subclasses. The stream channel keeps stdcall
 * delegates and their pointers for native callbacks, and switches the callback thread to the
 * multithreaded COM apartment. Disposing the channel closes its stream.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.Cryptography;
using System.Diagnostics.Eventing;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.SymbolStore;
using System.Diagnostics.CodeAnalysis;
using System.Xml.XPath;
using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common;

namespace StretchSDKWrapper
{
    abstract internal class StretchChannelInfo : IDisposable
    {
        public IStreamForwarder m_streamForwarder;
        public int m_channelHandle;
        public int m_nChannelNumber;
        public int m_nBoardId;
        public Boolean m_fStreaming;

        public unsafe abstract StretchContext* GetStreamKey(StretchContext* UB);

        public StretchChannelInfo()
        {
        }

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~StretchChannelInfo()
        {
            UnmanagedDispose();
        }
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void UnmanagedDispose() 
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // Both branches call UnmanagedDispose, so cleanup is the same from Dispose and from
            // the finalizer.
            if (disposing) {
                // Dispose in the managed code.
                UnmanagedDispose();
            } else {
                // Dispose in the unmanaged code.
                UnmanagedDispose();
            }
        }    
    }

    public partial class StretchSDKStreamChannel : IDisposable
    {
        //  ------------------------------------- Stream callback data
        private IFrameReceiver m_frameReceiver;
        private Boolean m_fStream;

        //  ------------------------------------- StretchSDK callback data
        unsafe private TActiveObjectDeluxe* m_pStretchSDKActiveObjectDeluxe;
        /// <summary>
        /// The calling convention must match the native caller, or the stack is left unbalanced on
        /// each callback.
        /// </summary>
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        private delegate void Server_InitActiveObjectDelegate([MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        /// <summary>
        /// Holding the delegate in a field keeps it reachable, so a function pointer made from it
        /// stays valid while native code can call it.
        /// </summary>
        private Server_InitActiveObjectDelegate m_initActiveObject;
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        unsafe private delegate void Server_ProcessFrameDelegate(UInt32 nContext, _sdvr_av_buffer_t* pH264Buffer, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        private Server_ProcessFrameDelegate m_serverProcess;
        private IntPtr m_initActiveObjectPtr;
        private IntPtr m_serverProcessFramePtr;
        private Semaphore m_activeObjectSemaphore;

        private DynamicBuffer m_frameBuffer;

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean IsStreaming()
        {
            return m_fStream;
        }
        public IFrameReceiver FrameReceiver { get { return m_frameReceiver; } set { m_frameReceiver = value; } }

        unsafe void Server_InitActiveObject([MarshalAs(UnmanagedType.U1)] Boolean fDelete)
        {
            // CoInitializeEx fails if the thread is already in a different apartment, so COM is
            // uninitialized first; both return values are ignored.
            Module1.CoUninitialize();
            Module1.CoInitializeEx(0, 0u); // COINIT_MULTITHREADED
            DebugTrace.Info("Stretch", Guid.Empty, "StretchSDKStreamChannel::Server_InitActiveObject: Active object thread initialized to MTA");
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // Only an explicit Dispose closes the stream; with disposing false nothing is done.
            if (disposing) {
                // Dispose in the managed code.
                CloseStream();
            }
        }
        public void Dispose()
        {           
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
