/*
 * Wraps a native sdvr capture-board SDK in one process-wide instance that passes compressed
 * frames, input-pin, video-alarm and UART notifications to managed subscribers and runs board
 * commands. Native callbacks enter through processFrame and the OnReceive handlers. Frames are
 * looked up by stream key in m_streamingBoards and handed to the matching stream channel, or given
 * back to the SDK at once. The shown Server_ methods check the SDK result code, skip their native
 * call when fDelete is set, and log on entry and exit. SDK failures can be counted per board and
 * per call, so a run of consecutive errors ends the process when that board allows it.
 */
#pragma warning disable 1591

namespace StretchSDKWrapper
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Lantedor.Memory;
    using UnitDriverBase;
    using System.Diagnostics;
    using System.Threading;

    internal partial class StretchSDKWrapper : IDisposable
    {
        #region DELEGATES

        /// <summary>
        /// Uses Cdecl, unlike the StdCall Server_ delegates below. A function pointer built from a
        /// delegate must match the native caller's calling convention, or the stack is left
        /// unbalanced on x86.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnChannelReceiveDelegate(Int32 handle, byte frameType, UInt32 streamId);

        /// <summary>
        /// Server_ProcessInputPinEvent passes the 64-bit map to subscribers unchanged.
        /// </summary>
        public delegate void InputPinEventReceivedDelegate(int nBoardId, UInt64 nInputPinTriggeredMap);
        /// <summary>
        /// U1 marshals the flag as a single byte, so any nonzero byte reads as true.
        /// </summary>
        public delegate void VideoSignalChangeEventReceivedDelegate(int nBoardId, int nChannelId, [MarshalAs(UnmanagedType.U1)] bool fHasSignal);
        public delegate void MotionDetectionEventReceivedDelegate(int nBoardId, int nChannelId, _sdvr_video_alarm_e eAlarmType, int nMotionZone, int nMotionQty);
        public delegate void ReadUartDataEventReceivedDelegate(int nBoardId, int dataCount, byte[] data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnReceiveInputPinEventDelegate(UInt32 nBoardId, UInt64 nInputPinTriggerMap);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnReceiveVideoEventDelegate(Int32 channelhandle, _sdvr_video_alarm_e alarm_type, UInt32 data);

        /// <summary>
        /// Every Server_ delegate ends with fDelete. The shown Server_ methods skip their SDK call
        /// when fDelete is true and only write their traces.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_InitAllChannelsDelegate(int boardId, int numberVideoInputs, int numberOfVideoStreams, dx* videoChannelsInfo, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_DestroyAllChannelsDelegate(int boardId, dy* videoChannelsInfo, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_StartVideoStreamDelegate(uint streamKey, dz* channelInfo, ea* frameReceiver, ds* returnStartVideoStream, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_StopVideoStreamDelegate(uint streamKey, dz* channelInfo, ds* returnStopVideoStream, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_OpenBoardDelegate(int boardId, _sdvr_video_std_e* pMaxResolution, _sdvr_firmware_ver_ex_t *pFirmwareNumber, ds* returnOpenBoard, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_CloseBoardDelegate(int boardId, [MarshalAs(UnmanagedType.U1)] Boolean wasOpened, ds* returnCloseBoard, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_InitializeBoardDelegate(int boardId, [MarshalAs(UnmanagedType.U1)] Boolean restartArchiverOnError, ds* returnInitializeBoard, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_GetNumberOfBoardsDelegate(du* returnNumberOfBoards, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_GetBoardSerialNumberDelegate(int boardId, dv* returnBoardSerialNumber, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_GetCapabilitiesDelegate(int boardId, dw* returnGetcapabilities, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        /// <summary>
        /// Set takes the encoder parameters by value and Get takes a pointer to fill, so the struct
        /// layout must match on both sides of each call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_SetEncoderConfigDelegate(_sdvr_video_enc_chan_params_t pEncParams, dz* channelInfo, ds* setEncoderConfigCallback, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_GetEncoderConfigDelegate(_sdvr_video_enc_chan_params_t* pEncParams, dz* channelInfo, ds* setEncoderConfigCallback, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void Server_TriggerRelayDelegate(int nBoardId, int nRelayId, [MarshalAs(UnmanagedType.U1)] Boolean fTriggered, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void Server_EnableInputPinsDelegate(int nBoardId, UInt64 ullInputPinEnabledMask, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void Server_ProcessInputPinEventDelegate(int nBoardId, UInt64 ullInputPinTriggeredMap, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_GetInputPinStateMapDelegate(int nBoardId, UInt64* pInputPinStateMap, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_GetVideoAttributesDelegate(StretchContext oContext, int channelHandle, _sdvr_image_ctrl_t* pVideoAttributes, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_SetVideoAttributesDelegate(StretchContext oContext, int channelHandle, _sdvr_image_ctrl_t oVideoAttributes, ds* successFunctionReturn, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void Server_ProcessVideoEventDelegate(Int32 channelhandle, _sdvr_video_alarm_e alarm_type, UInt32 data, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_SetMotionDetectionDelegate(int channelHandle, UInt32 zoneCount, _sdvr_motion_detect* motionConfig, byte* regionsMap, ds* successFunctionReturn, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_InitUartDelegate(UInt32 boardIndex, UInt32 baudRate, byte dataBits, byte stopBits, byte parityEnable, byte parityEven, ds* successFunctionReturn, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_ReadUartDelegate(UInt32 boardIndex, ds* successFunctionReturn, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private unsafe delegate void Server_WriteUartDelegate(UInt32 boardIndex, dt* data, ds* successFunctionReturn, [MarshalAs(UnmanagedType.U1)] Boolean fDelete);

        #endregion

        #region NATIVECALL

        /// <summary>
        /// Set by the static constructor and returned by Instance.
        /// </summary>
        private static StretchSDKWrapper m_instance = null;

        /// <summary>
        /// Runs once, before the type is first used, so the instance already exists when any caller
        /// reads Instance.
        /// </summary>
        static StretchSDKWrapper()
        {
            m_instance = new StretchSDKWrapper();
        }

        /// <summary>
        /// Any call throws, so an instance cannot be copied from another one.
        /// </summary>
        private StretchSDKWrapper(StretchSDKWrapper other)
        {
            throw new InvalidOperationException("singleton cannot be copy-constructed");
        }

        public static StretchSDKWrapper Instance { get { return m_instance; } }

        /// <summary>
        /// Maps a device-type code to its model string by comparing it with each _sdvr_dtype_e
        /// member cast to int. Members whose case only breaks, and any value not listed, leave the
        /// result as string.Empty, so callers get an empty name rather than an exception.
        /// </summary>
        public static string GetBoardProductName(int deviceType)
        {
            string retVal = string.Empty;
            switch (deviceType)
            {
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7016L: retVal = "VRC7016L"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VDC7002L: retVal = "VDC7002L"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7008LD: break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7008L: retVal = "VRC7008L"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7004HD: retVal = "VRC7004HD"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7032: retVal = "VRC7032"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7016LX: retVal = "VRC7016LX"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VDC7004L: retVal = "VDC7004L"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7002HD: retVal = "VRC7002HD"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7001H: break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7008E: retVal = "VRC7008E"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7016XE: retVal = "VRC7016XE"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7032E: retVal = "VRC7032E"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VDC7010: break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7016E: break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_VRC7001HD: break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_XR5R921: retVal = "XR5R921"; break;
                case (int)_sdvr_dtype_e.SDVR_DTYPE_XR5R931: retVal = "XR5R931"; break;
            }

            return retVal;
        }

        /// <summary>
        /// Handlers run synchronously on whichever thread raises the event.
        /// </summary>
        public event InputPinEventReceivedDelegate InputPinEventReceived;
        public event VideoSignalChangeEventReceivedDelegate VideoSignalChangeEventReceived;
        public event MotionDetectionEventReceivedDelegate MotionDetectionEventReceived;
        public event ReadUartDataEventReceivedDelegate ReadUartDataEventReceived;

        #endregion
        #region VOIDCALLBACK_FROM_WOPEN
        /// <summary>
        /// Receives one frame buffer for the stream whose key is userData. The buffer goes to the
        /// stream channel only if that key is in m_streamingBoards and the channel reports that it
        /// is streaming. If the key is unknown, the channel is idle or ProcessFrame throws, the
        /// finally block returns the buffer to the SDK so it is not held.
        /// </summary>
        public unsafe void processFrame(UInt32 userData, _sdvr_av_buffer_t *h264Buffer)
        {
            bool streamingWasAlreadySetup = false;
            try
            {
                if (h264Buffer == null)
                    return;

                StretchSDKStreamChannel oStreamingChannel = null;
                if (m_streamingBoards.TryGetValue(userData, out oStreamingChannel))
                {
                    if (oStreamingChannel.IsStreaming())
                    {
                        oStreamingChannel.ProcessFrame(h264Buffer, userData);
                        // Set only after ProcessFrame returns, so a throw leaves the flag false
                        // and the buffer is released below. On success this method does not
                        // release the buffer itself.
                        streamingWasAlreadySetup = true;
                    }
                }
            }
            finally
            {
                if (!streamingWasAlreadySetup)
                    ReleaseFrame(h264Buffer);
            }
        }

        protected void raise_InputPinEventReceived(int nBoardId, UInt64 nInputPinTriggeredMap)
        {
            // Copying the event into a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            var handler = InputPinEventReceived;
            if (handler != null) { handler(nBoardId, nInputPinTriggeredMap); }
        }
        protected void raise_VideoSignalChangeEventReceived(int nBoardId, int nChannelId, [MarshalAs(UnmanagedType.U1)] bool fHasSignal)
        {
            var handler = VideoSignalChangeEventReceived;
            if (handler != null) { handler(nBoardId, nChannelId, fHasSignal); }
        }
        protected void raise_MotionDetectionEventReceived(int nBoardId, int nChannelId, _sdvr_video_alarm_e eAlarmType, int nMotionZone, int nMotionQty)
        {
            var handler = MotionDetectionEventReceived;
            if (handler != null) { handler(nBoardId, nChannelId, eAlarmType, nMotionZone, nMotionQty); }
        }
        protected void raise_ReadUartDataEventReceived(int nBoardId, int dataCount, byte[] data)
        {
            var handler = ReadUartDataEventReceived;
            if (handler != null) { handler(nBoardId, dataCount, data); }
        }
        #endregion
        /// <summary>
        /// Gives the buffer back to the SDK. A nonzero SDK code is only logged by CheckError and is
        /// not thrown.
        /// </summary>
        public unsafe void ReleaseFrame(_sdvr_av_buffer_t * h264Buffer)
        {
            CheckError(Module1.sdvr_release_av_buffer(h264Buffer));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAudioSupported()
        {
            // Fixed at false, so callers never see audio as supported.
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsNtsc(_sdvr_video_std_e resolution)
        {
            // This is a bit test, so a standard value that combines the NTSC flag with other bits
            // also counts as NTSC. Zero, or any value without that bit, returns false.
            if ((resolution & _sdvr_video_std_e.SDVR_VIDEO_STD_NTSC) != 0)
                return true;

            return false;
        }

        public IBufferPool BufferPool
        {
            get { return m_bufferPool; }
            set { m_bufferPool = value; }
        }

        /// <summary>
        /// Switches the calling thread's COM apartment to multithreaded.
        /// m_isActiveObjectInitialized keeps later calls from repeating the uninitialize and
        /// initialize pair.
        /// </summary>
        unsafe void Server_InitActiveObject()
        {

            if (m_isActiveObjectInitialized == false)
            {
                //Need to Uninitialize in case Active Object is on STA.
                Module1.CoUninitialize();
                // Flag 0 is COINIT_MULTITHREADED.
                Module1.CoInitializeEx(null, 0);

                m_isActiveObjectInitialized = true;
                DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "Server_InitActiveObject: Active object thread initialized to MTA");
            }
        }

        /// <summary>
        /// Disposes the buffer pool first, then closes the SDK and logs the outcome. The pool is
        /// disposed even when the close fails.
        /// </summary>
        int Server_CloseSDK()
        {
            if (m_bufferPool != null)
                m_bufferPool.Dispose();

            // Board key SDKBoardId (-1) files SDK close failures under their own
            // counter. That key must be present in both dictionaries. The result is 1 on success
            // and 0 on failure, the reverse of the SDK's zero-means-success code.
            int retVal = CheckError(SDKBoardId, StretchCalls.sdvr_sdk_close, Module1.sdvr_sdk_close()) ? 1 : 0;
            if (retVal != 0)
            {
                DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "sdvr_sdk_close succeeded");
            }
            else
            {
                DebugTrace.Error(StretchDebugTraceSource, Guid.Empty, "sdvr_sdk_close failed");
            }

            return retVal;
        }

        /// <summary>
        /// Forwards a native input-pin notification. The unsigned board id is cast to int, so an id
        /// above int.MaxValue would wrap to a negative number.
        /// </summary>
        void OnReceiveInputPinEvent(UInt32 nBoardId, UInt64 nInputPinTriggerMap)
        {
            ProcessInputPinEvent((int)nBoardId, nInputPinTriggerMap);
        }

        /// <summary>
        /// Forwards a native video alarm with its arguments unchanged.
        /// </summary>
        void OnReceiveVideoEvent(Int32 channelhandle, _sdvr_video_alarm_e alarm_type, UInt32 data)
        {
            ProcessVideoEvent(channelhandle, alarm_type, data);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool CheckError(int error)
        {
            if (error != 0)
            {
                DebugTrace.Error(StretchDebugTraceSource, Guid.Empty, "stretch sdvr_err_e code: " + error);
            }
            else
            {
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool CheckError(int boardId, StretchCalls stretchCall, int error)
        {
            // This uses the indexer rather than TryGetValue, so a board id that was never added
            // throws KeyNotFoundException here. The same holds for
            // m_restartArchiverOnErrorsForBoard below.
            var callErrorCounter = m_callErrorCounts[boardId];
            if (error == 0)
            {
                callErrorCounter[(int)stretchCall] = 0; //Reset Counter
            }
            else
            {
                // A missing entry leaves errorCount at 0, so the first failure stores 1. Failures
                // then store 2 and 3, and the fourth one sees 3 and takes the restart branch.
                int errorCount = 0;
                if (callErrorCounter.TryGetValue((int)stretchCall, out errorCount))
                {
                    if (errorCount == 3 && m_restartArchiverOnErrorsForBoard[boardId])
                    {
                        DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "Call " + stretchCall + " returned an error 4 times in a row. Restarting the agent process. Board:" + boardId);
                        // Kill ends the process abruptly, so finally blocks and Dispose do not run
                        // after it.
                        Thread.Sleep(2000);
                        Process.GetCurrentProcess().Kill();
                        Module1.abort();
                    }
                }

                errorCount++;
                callErrorCounter[(int)stretchCall] = errorCount;
            }
            // The result still comes from the one-argument overload, so the error is logged once
            // and mapped to true or false.
            return CheckError(error);
        }

        /// <summary>
        /// Destroys one channel's native handle and logs the outcome. Failures count toward the
        /// board's sdvr_destroy_chan streak, so repeated failures can end the process.
        /// </summary>
        void Server_DestroyVideoChannelInternal(StretchVideoChannelInfo channelInfo)
        {
            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "+++Server_DestroyVideoChannelInternal. Board: " + channelInfo.m_nBoardId + " Channel: " + channelInfo.m_nChannelNumber + " Stream: " + channelInfo.m_nStreamNumber);
            try
            {
                if (CheckError(channelInfo.m_nBoardId, StretchCalls.sdvr_destroy_chan, Module1.sdvr_destroy_chan(channelInfo.m_channelHandle)) == true)
                {
                    DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "sdvr_destroy_chan succeeded. Board: " + channelInfo.m_nBoardId + " Channel: " + channelInfo.m_nChannelNumber + " Stream: " + channelInfo.m_nStreamNumber);
                }
                else
                {
                    DebugTrace.Error(StretchDebugTraceSource, Guid.Empty, "sdvr_destroy_chan failed. Board: " + channelInfo.m_nBoardId + " Channel: " + channelInfo.m_nChannelNumber + " Stream: " + channelInfo.m_nStreamNumber);
                }
            }
            finally
            {
                // Because it sits in finally, the exit trace is written even when CheckError
                // throws, for example on an unregistered board id.
                DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "---Server_DestroyVideoChannelInternal. Board: " + channelInfo.m_nBoardId + " Channel: " + channelInfo.m_nChannelNumber + " Stream: " + channelInfo.m_nStreamNumber);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool Server_StopVideoStreamInternal(UInt32 streamKey, StretchVideoChannelInfo channelInfo)
        {
            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "+++Server_StopVideoStreamInternal. Board: " + channelInfo.m_nBoardId + " Channel: " + channelInfo.m_nChannelNumber + " Stream: " + channelInfo.m_nStreamNumber);
            try
            {
                StretchSDKStreamChannel oStreamingChannel = null;
                if (channelInfo.m_channelHandle != 0 && m_streamingBoards.TryGetValue(streamKey, out oStreamingChannel))
                {
                    oStreamingChannel.StopStreaming();

                    // The finally block still writes the exit trace before this return takes
                    // effect.
                    return true;
                }
                else
                {
                    DebugTrace.Error(StretchDebugTraceSource, Guid.Empty, "Channel was not streaming. Board: " + channelInfo.m_nBoardId + " Channel: " + channelInfo.m_nChannelNumber + " Stream: " + channelInfo.m_nStreamNumber);
                }
            }
            finally
            {
                DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "---Server_StopVideoStreamInternal. Board: " + channelInfo.m_nBoardId + " Channel: " + channelInfo.m_nChannelNumber + " Stream: " + channelInfo.m_nStreamNumber);
            }

            return false;
        }

        /// <summary>
        /// Sets one relay's state. With fDelete true, only the entry and exit traces are written.
        /// </summary>
        void Server_TriggerRelay(int nBoardId, int nRelayId, [MarshalAs(UnmanagedType.U1)] Boolean fTriggered, [MarshalAs(UnmanagedType.U1)] Boolean fDelete)
        {
            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "+++Server_TriggerRelay:" + " Board: " + nBoardId + " Relay: " + nRelayId + " Triggered: " + fTriggered);

            if (fDelete == false)
            {
                // The ids are cast to uint, so -1 becomes 4294967295, and the state is sent as 1
                // or 0. This uses the uncounted CheckError, so relay failures never trigger a
                // restart.
                if(CheckError(Module1.sdvr_trigger_relay((uint)nBoardId, (uint)nRelayId, (uint)(fTriggered ? 1 : 0))))
                {
                    DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "sdvr_trigger_relay succeeded. Board: " + nBoardId + " Relay: " + nRelayId+ " Triggered: " + fTriggered);
                }
                else
                {
                    DebugTrace.Error(StretchDebugTraceSource, Guid.Empty, "sdvr_trigger_relay failed. Board: " + nBoardId + " Relay: " + nRelayId+ " Triggered: " + fTriggered);
                }
            }

            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "---Server_TriggerRelay:" + " Board: " + nBoardId + " Relay: " + nRelayId + " Triggered: " + fTriggered);
        }

        /// <summary>
        /// Enables input pins from a 64-bit mask in one SDK call. A failure is logged but not
        /// counted per board.
        /// </summary>
        void Server_EnableInputPins(int nBoardId, UInt64 ullInputPinEnabledMask, [MarshalAs(UnmanagedType.U1)] Boolean fDelete)
        {
            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "+++Server_EnableInputPins:" + " Board: " + nBoardId + " EnabledMask: " + ullInputPinEnabledMask);

            if (fDelete == false)
            {
                if (CheckError(Module1.sdvr_config_sensors_64((uint)nBoardId, ullInputPinEnabledMask)) == true)
                {
                    DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "sdvr_config_sensors_64 succeeded. Board: " + nBoardId + " EnabledMask: " + ullInputPinEnabledMask);
                }
                else
                {
                    DebugTrace.Error(StretchDebugTraceSource, Guid.Empty, "sdvr_config_sensors_64 failed. Board: " + nBoardId + " EnabledMask: " + ullInputPinEnabledMask);
                }
            }

            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "---Server_EnableInputPins:" + " Board: " + nBoardId + " EnabledMask: " + ullInputPinEnabledMask);
        }

        /// <summary>
        /// Raises InputPinEventReceived directly, as raise_InputPinEventReceived does, unless
        /// fDelete is set.
        /// </summary>
        void Server_ProcessInputPinEvent(int nBoardId, UInt64 ullInputPinTriggeredMap, [MarshalAs(UnmanagedType.U1)] Boolean fDelete)
        {
            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "+++Server_ProcessInputPinEvent:" + " Board: " + nBoardId + " EnabledMask: " + ullInputPinTriggeredMap);

            if (fDelete == false)
            {
                var handler = InputPinEventReceived;
                if (handler != null)
                {
                    handler(nBoardId, ullInputPinTriggeredMap);
                }
            }

            DebugTrace.Info(StretchDebugTraceSource, Guid.Empty, "---Server_ProcessInputPinEvent:" + " Board: " + nBoardId + " EnabledMask: " + ullInputPinTriggeredMap);
        }


        /// <summary>
        /// Implements the Dispose functionality.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true" /> whether from the Dispose methods; otherwise, <see langword="false" />.
        /// </param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // Only the Dispose() path calls ReleaseResources. A false value does nothing here.
            if (disposing)
            {
                ReleaseResources();
            }
        }

        /// <summary>
        /// Releases resources through Dispose(true) and then tells the garbage collector not to run
        /// a finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region OVERRIDES
        /// <summary>
        /// Each delegate field has a matching IntPtr field below. A function pointer made from a
        /// delegate is valid only while that delegate is reachable, so these fields keep the
        /// delegates alive for as long as native code may call them.
        /// </summary>
        private StretchSDKWrapper.OnChannelReceiveDelegate m_onReceiveData;

        private StretchSDKWrapper.OnReceiveInputPinEventDelegate m_onReceiveInputPinEvent;

        private StretchSDKWrapper.OnReceiveVideoEventDelegate m_onReceiveVideoEvent;

        private StretchSDKWrapper.Server_InitAllChannelsDelegate m_initAllChannels;

        private StretchSDKWrapper.Server_DestroyAllChannelsDelegate m_destroyAllChannels;

        private StretchSDKWrapper.Server_StartVideoStreamDelegate m_startVideoStream;

        private StretchSDKWrapper.Server_StopVideoStreamDelegate m_stopVideoStream;

        private StretchSDKWrapper.Server_OpenBoardDelegate m_openBoard;

        private StretchSDKWrapper.Server_CloseBoardDelegate m_closeBoard;

        private StretchSDKWrapper.Server_InitializeBoardDelegate m_initializeBoard;

        private StretchSDKWrapper.Server_GetNumberOfBoardsDelegate m_getNumberOfBoards;

        private StretchSDKWrapper.Server_GetBoardSerialNumberDelegate m_getBoardSerialNumber;

        private StretchSDKWrapper.Server_GetCapabilitiesDelegate m_getCapabilities;

        private StretchSDKWrapper.Server_SetEncoderConfigDelegate m_setEncoderConfig;

        private StretchSDKWrapper.Server_GetEncoderConfigDelegate m_getEncoderConfig;

        private StretchSDKWrapper.Server_TriggerRelayDelegate m_triggerRelay;

        private StretchSDKWrapper.Server_EnableInputPinsDelegate m_enableInputPins;

        private StretchSDKWrapper.Server_ProcessInputPinEventDelegate m_processInputPinEvent;

        private StretchSDKWrapper.Server_GetInputPinStateMapDelegate m_getInputPinStateMap;

        private StretchSDKWrapper.Server_GetVideoAttributesDelegate m_getVideoAttributes;

        private StretchSDKWrapper.Server_SetVideoAttributesDelegate m_setVideoAttributes;

        private StretchSDKWrapper.Server_ProcessVideoEventDelegate m_processVideoEvent;

        private StretchSDKWrapper.Server_SetMotionDetectionDelegate m_setMotionDetection;

        private StretchSDKWrapper.Server_InitUartDelegate m_initUart;

        private StretchSDKWrapper.Server_ReadUartDelegate m_readUart;

        private StretchSDKWrapper.Server_WriteUartDelegate m_writeUart;

        /// <summary>
        /// Function pointers paired with the delegate fields above, in the same order.
        /// </summary>
        private IntPtr m_onReceiveDataPtr;

        private IntPtr m_onReceiveInputPinEventPtr;

        private IntPtr m_onReceiveVideoEventPtr;

        private IntPtr m_initAllChannelsPtr;

        private IntPtr m_destroyAllChannelsPtr;

        private IntPtr m_startVideoStreamPtr;

        private IntPtr m_stopVideoStreamPtr;

        private IntPtr m_openBoardPtr;

        private IntPtr m_closeBoardPtr;

        private IntPtr m_initializeBoardPtr;

        private IntPtr m_getNumberOfBoardsPtr;

        private IntPtr m_getBoardSerialNumberPtr;

        private IntPtr m_getCapabilitiesPtr;

        private IntPtr m_setEncoderConfigPtr;

        private IntPtr m_getEncoderConfigPtr;

        private IntPtr m_triggerRelayPtr;

        private IntPtr m_enableInputPinsPtr;

        private IntPtr m_processInputPinEventPtr;

        private IntPtr m_getInputPinStateMapPtr;

        private IntPtr m_getVideoAttributesPtr;

        private IntPtr m_setVideoAttributesPtr;

        private IntPtr m_processVideoEventPtr;

        private IntPtr m_setMotionDetectionPtr;

        private IntPtr m_initUartPtr;

        private IntPtr m_readUartPtr;

        private IntPtr m_writeUartPtr;
        #endregion

        #region FIELDS
        /// <summary>
        /// Used to determine if Dispose has been called.
        /// </summary>
        private volatile bool m_disposed;
        #endregion

        #region CONSTANTS
        /// <summary>
        /// Pseudo board id under which SDK-wide calls such as sdvr_sdk_close are counted. Its
        /// entries in m_callErrorCounts and m_restartArchiverOnErrorsForBoard must exist before
        /// those calls are checked.
        /// </summary>
        const int SDKBoardId = -1;
        const string StretchDebugTraceSource = "Stretch";
        #endregion

        #region FIELDS
        /// <summary>
        /// Guards Server_InitActiveObject so the COM apartment is switched only once.
        /// </summary>
        bool m_isActiveObjectInitialized;
        HashSet<int> m_activeBoards = new HashSet<int>();
        /// <summary>
        /// Keyed by the stream key that arrives as userData in processFrame and as streamKey in
        /// Server_StopVideoStreamInternal. It is a concurrent dictionary so lookups can run
        /// alongside additions and removals.
        /// </summary>
        ConcurrentDictionary<uint, StretchSDKStreamChannel> m_streamingBoards = new ConcurrentDictionary<uint, StretchSDKStreamChannel>();
        HashSet<byte> m_zonesWithMotion;

        IBufferPool m_bufferPool;
        /// <summary>
        /// The outer key is the board id (SDKBoardId for SDK-wide calls). The inner key is a
        /// StretchCalls value cast to int, and its value is the current run of consecutive failures
        /// for that call.
        /// </summary>
        ConcurrentDictionary<int, ConcurrentDictionary<int, int>> m_callErrorCounts = new ConcurrentDictionary<int, ConcurrentDictionary<int, int>>();
        /// <summary>
        /// Per-board switch read by CheckError. When it is false, failure streaks are counted but
        /// never end the process.
        /// </summary>
        ConcurrentDictionary<int, bool> m_restartArchiverOnErrorsForBoard = new ConcurrentDictionary<int, bool>();
        #endregion

        unsafe TActiveObjectDeluxe* m_pStretchSDKActiveObjectDeluxe;
    }
}

#pragma warning restore 1591
