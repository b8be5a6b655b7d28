/*
 * Holds the board side of the singleton that talks to the native capture SDK. The constructor
 * turns the three native callbacks into function pointers. InitializeSdk starts the SDK once and
 * installs them, and ConnectBoard registers per-board error tracking before it connects. Channels
 * created for a board are registered by handle. That table is how frame, sensor and video-alarm
 * callbacks from native code are mapped back to a board and channel, then raised as events or
 * passed on as frames.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Lantedor.Memory;
using UnitDriverBase;

namespace StretchSDKWrapper
{
    /// <summary>
    /// The board half of the wrapper: SDK start-up with its callbacks, board connection, channels
    /// and streams, and the event dispatch the native callbacks end in.
    /// </summary>
    internal partial class StretchSDKWrapper
    {
        /// <summary>
        /// Guards the one-time SDK start against concurrent callers.
        /// </summary>
        readonly object m_sdkLock = new object();
        bool m_sdkInitialized;
        /// <summary>
        /// Filled by RegisterChannel and emptied by DestroyChannel; callbacks for a handle missing
        /// here are dropped.
        /// </summary>
        readonly ConcurrentDictionary<int, StretchVideoChannelInfo> m_channelsByHandle = new ConcurrentDictionary<int, StretchVideoChannelInfo>();

        private StretchSDKWrapper()
        {
            // The SDK-wide id gets its counters and restart flag here, so calls not tied to a
            // board can be checked from the start.
            m_callErrorCounts[SDKBoardId] = new ConcurrentDictionary<int, int>();
            m_restartArchiverOnErrorsForBoard[SDKBoardId] = false;
            m_bufferPool = new MemoryBufferPool("StretchSDK");
            // The delegates stay referenced in fields for the singleton's lifetime because the
            // garbage collector does not track function pointers handed to native code; a
            // collected delegate would leave the SDK calling freed code.
            m_onReceiveData = OnChannelReceive;
            m_onReceiveInputPinEvent = OnReceiveInputPinEvent;
            m_onReceiveVideoEvent = OnReceiveVideoEvent;
            m_onReceiveDataPtr = Marshal.GetFunctionPointerForDelegate(m_onReceiveData);
            m_onReceiveInputPinEventPtr = Marshal.GetFunctionPointerForDelegate(m_onReceiveInputPinEvent);
            m_onReceiveVideoEventPtr = Marshal.GetFunctionPointerForDelegate(m_onReceiveVideoEvent);
        }

        /// <summary>Starts the SDK once and hands it the three callbacks; true when it runs.</summary>
        public bool InitializeSdk()
        {
            lock (m_sdkLock)
            {
                // A failed start leaves the flag false, so the next call tries again; the callback
                // installs are checked, but their results do not stop the flag from being set.
                if (!m_sdkInitialized && CheckError(SDKBoardId, StretchCalls.sdvr_sdk_init, Module1.sdvr_sdk_init()))
                {
                    CheckError(Module1.sdvr_set_stream_callback(m_onReceiveDataPtr));
                    CheckError(Module1.sdvr_set_sensor_callback(m_onReceiveInputPinEventPtr));
                    CheckError(Module1.sdvr_set_video_alarm_callback(m_onReceiveVideoEventPtr));
                    m_sdkInitialized = true;
                }
                return m_sdkInitialized;
            }
        }

        public int GetNumberOfBoards()
        {
            // Reports zero boards when the SDK cannot be started.
            return InitializeSdk() ? (int)Module1.sdvr_get_board_count() : 0;
        }

        /// <summary>Registers the board's error counters and restart flag, then connects it.</summary>
        public bool ConnectBoard(int boardId, bool restartArchiverOnError)
        {
            // Counters and the restart flag are in place before the connect, so a failed connect
            // can be recorded for this board; GetOrAdd keeps existing counters on reconnect.
            m_callErrorCounts.GetOrAdd(boardId, id => new ConcurrentDictionary<int, int>());
            m_restartArchiverOnErrorsForBoard[boardId] = restartArchiverOnError;
            if (!InitializeSdk() || !CheckError(boardId, StretchCalls.sdvr_board_connect, Module1.sdvr_board_connect((uint)boardId)))
                return false;
            // Only a board that connected is listed as active.
            lock (m_activeBoards) { m_activeBoards.Add(boardId); }
            return true;
        }

        public bool DisconnectBoard(int boardId)
        {
            lock (m_activeBoards)
            {
                // An inactive or already disconnected board returns false without a native call.
                if (!m_activeBoards.Remove(boardId))
                    return false;
            }
            return CheckError(boardId, StretchCalls.sdvr_board_disconnect, Module1.sdvr_board_disconnect((uint)boardId));
        }

        public unsafe bool GetBoardAttributes(int boardId, out _sdvr_board_attrib_t attributes)
        {
            // The native call writes into a zero-initialized local whose address can be taken, and
            // the copy is assigned even on failure, so the caller then gets zeroed attributes.
            _sdvr_board_attrib_t attrib = new _sdvr_board_attrib_t();
            bool ok = CheckError(boardId, StretchCalls.sdvr_get_board_attributes, Module1.sdvr_get_board_attributes((uint)boardId, &attrib));
            attributes = attrib;
            return ok;
        }

        public unsafe string GetBoardSerialNumber(int boardId)
        {
            _sdvr_pci_attrib_t attrib = new _sdvr_pci_attrib_t();
            if (!CheckError(boardId, StretchCalls.sdvr_get_pci_attrib, Module1.sdvr_get_pci_attrib((uint)boardId, &attrib)))
                return string.Empty;
            // The native serial number is read as a null-terminated ANSI string.
            return Marshal.PtrToStringAnsi((IntPtr)attrib.serial_number);
        }

        public unsafe string GetFirmwareVersion(int boardId)
        {
            _sdvr_firmware_ver_ex_t version = new _sdvr_firmware_ver_ex_t();
            if (!CheckError(Module1.sdvr_get_firmware_version_ex((uint)boardId, &version)))
                return string.Empty;
            return version.fw_major + "." + version.fw_minor + "." + version.fw_revision + "." + version.fw_build;
        }

        /// <summary>Creates one SDK channel for a board input; its streams share the handle.</summary>
        public unsafe int CreateChannel(int boardId, int channelNumber)
        {
            int handle = 0;
            // Zero is returned on failure, which callers treat as no channel.
            return CheckError(boardId, StretchCalls.sdvr_create_chan, Module1.sdvr_create_chan((uint)boardId, (uint)channelNumber, &handle)) ? handle : 0;
        }

        public void RegisterChannel(StretchVideoChannelInfo channelInfo)
        {
            // A second record with the same handle replaces the first, so one record per handle
            // answers callbacks.
            m_channelsByHandle[channelInfo.m_channelHandle] = channelInfo;
        }

        public void DestroyChannel(StretchVideoChannelInfo channelInfo)
        {
            StretchVideoChannelInfo removed;
            // The record leaves the lookup first, so callbacks arriving during teardown are
            // dropped.
            m_channelsByHandle.TryRemove(channelInfo.m_channelHandle, out removed);
            Server_DestroyVideoChannelInternal(channelInfo);
        }

        /// <summary>Registers the stream's channel under its key and asks the board to encode it.</summary>
        public bool StartVideoStream(StretchVideoChannelInfo channelInfo, StretchSDKStreamChannel streamChannel)
        {
            // The stream is registered and started before the encoder is switched on; if enabling
            // fails it is stopped again and m_fStreaming stays false.
            m_streamingBoards[channelInfo.StreamKey] = streamChannel;
            streamChannel.StartStreaming();
            bool ok = CheckError(channelInfo.m_nBoardId, StretchCalls.sdvr_enable_encoder, Module1.sdvr_enable_encoder(channelInfo.m_channelHandle, (uint)channelInfo.m_nStreamNumber, 1));
            channelInfo.m_fStreaming = ok;
            if (!ok)
                streamChannel.StopStreaming();
            return ok;
        }

        public bool StopVideoStream(StretchVideoChannelInfo channelInfo)
        {
            channelInfo.m_fStreaming = false;
            // The encoder result is only checked for error tracking; the returned value comes from
            // the internal stop.
            CheckError(channelInfo.m_nBoardId, StretchCalls.sdvr_enable_encoder, Module1.sdvr_enable_encoder(channelInfo.m_channelHandle, (uint)channelInfo.m_nStreamNumber, 0));
            return Server_StopVideoStreamInternal(channelInfo.StreamKey, channelInfo);
        }

        public bool EnableAudioEncoder(int channelHandle, bool enable)
        {
            return CheckError(Module1.sdvr_enable_audio_encoder(channelHandle, (byte)(enable ? 1 : 0)));
        }

        public void TriggerRelay(int boardId, int relayId, bool triggered)
        {
            Server_TriggerRelay(boardId, relayId, triggered, false);
        }

        public void EnableInputPins(int boardId, ulong enabledMask)
        {
            Server_EnableInputPins(boardId, enabledMask, false);
        }

        public unsafe bool GetInputPinStateMap(int boardId, out ulong stateMap)
        {
            ulong map = 0;
            bool ok = CheckError(Module1.sdvr_get_sensors_64((uint)boardId, &map));
            stateMap = map;
            return ok;
        }

        public unsafe bool GetEncoderParams(int channelHandle, int streamId, out _sdvr_video_enc_chan_params_t parameters)
        {
            _sdvr_video_enc_chan_params_t p = new _sdvr_video_enc_chan_params_t();
            bool ok = CheckError(Module1.sdvr_get_video_encoder_channel_params(channelHandle, (uint)streamId, &p));
            parameters = p;
            return ok;
        }

        public unsafe bool SetEncoderParams(int channelHandle, int streamId, _sdvr_video_enc_chan_params_t parameters)
        {
            return CheckError(Module1.sdvr_set_video_encoder_channel_params(channelHandle, (uint)streamId, &parameters));
        }

        public unsafe bool GetVideoAttributes(int channelHandle, out _sdvr_image_ctrl_t attributes)
        {
            _sdvr_image_ctrl_t a = new _sdvr_image_ctrl_t();
            bool ok = CheckError(Module1.sdvr_get_video_in_params(channelHandle, &a));
            attributes = a;
            return ok;
        }

        public unsafe bool SetVideoAttributes(int channelHandle, _sdvr_image_ctrl_t attributes)
        {
            return CheckError(Module1.sdvr_set_video_in_params(channelHandle, &attributes));
        }

        public bool InitUart(int boardId, StretchSerialPortConfig config)
        {
            return CheckError(Module1.sdvr_init_uart((uint)boardId, config.baudRate, config.dataBits, config.stopBits, config.parityEnabled, config.parityEven));
        }

        public unsafe bool WriteUart(int boardId, byte[] data)
        {
            // Pins the array so the native write sees a fixed address while the call runs.
            fixed (byte* p = data)
            {
                return CheckError(Module1.sdvr_write_uart((uint)boardId, (uint)data.Length, p));
            }
        }

        /// <summary>The SDK says a frame is ready on a channel: it is fetched and handed to processFrame.</summary>
        unsafe void OnChannelReceive(int handle, byte frameType, uint streamId)
        {
            StretchVideoChannelInfo channelInfo;
            // Frames for handles that are not registered, or already destroyed, are ignored
            // without fetching a buffer.
            if (!m_channelsByHandle.TryGetValue(handle, out channelInfo))
                return;
            _sdvr_av_buffer_t* buffer = null;
            StretchContext context;
            if (CheckError(Module1.sdvr_get_av_buffer(handle, frameType, streamId, &buffer)))
            {
                channelInfo.GetStreamKey(&context);
                // The channel's key keeps its upper 24 bits and takes the SDK stream id in its low
                // byte, e.g. key 0x00012300 with stream 1 becomes 0x00012301.
                processFrame((context.StreamKey & 0xFFFFFF00u) | streamId, buffer);
            }
        }

        void ProcessInputPinEvent(int nBoardId, UInt64 nInputPinTriggerMap)
        {
            Server_ProcessInputPinEvent(nBoardId, nInputPinTriggerMap, false);
        }

        /// <summary>Signal loss and recovery, and motion, for the channel behind the handle.</summary>
        void ProcessVideoEvent(int channelHandle, _sdvr_video_alarm_e alarmType, UInt32 data)
        {
            StretchVideoChannelInfo channelInfo;
            if (!m_channelsByHandle.TryGetValue(channelHandle, out channelInfo))
                return;
            // Alarm types other than the three below are ignored.
            switch (alarmType)
            {
                case _sdvr_video_alarm_e.SDVR_VIDEO_ALARM_LOSS:
                    raise_VideoSignalChangeEventReceived(channelInfo.m_nBoardId, channelInfo.m_nChannelNumber, false);
                    break;
                case _sdvr_video_alarm_e.SDVR_VIDEO_ALARM_DETECTED:
                    raise_VideoSignalChangeEventReceived(channelInfo.m_nBoardId, channelInfo.m_nChannelNumber, true);
                    break;
                // For example, data 0x00030040 gives zone 3 and quantity 64.
                case _sdvr_video_alarm_e.SDVR_VIDEO_ALARM_MOTION:
                    // data carries the zone in its high half and the motion quantity in its low half.
                    raise_MotionDetectionEventReceived(channelInfo.m_nBoardId, channelInfo.m_nChannelNumber, alarmType, (int)(data >> 16), (int)(data & 0xFFFF));
                    break;
            }
        }

        /// <summary>Raised by the board's UART reader with the bytes it read.</summary>
        internal void ProcessUartData(int boardId, byte[] data)
        {
            // The count passed on is always the full array length.
            raise_ReadUartDataEventReceived(boardId, data.Length, data);
        }

        void ReleaseResources()
        {
            // Repeat calls do nothing, and the SDK is closed only if it was started.
            if (m_disposed)
                return;
            m_disposed = true;
            if (m_sdkInitialized)
                Server_CloseSDK();
        }
    }
}
