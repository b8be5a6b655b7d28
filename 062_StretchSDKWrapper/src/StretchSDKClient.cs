/*
 * Exposes one capture board to a unit driver by turning each call into a request on the shared
 * wrapper singleton and handing the result back through the caller's callback. Start-up runs in
 * order: InitializeBoard connects and subscribes to the singleton's events, OpenBoard reads the
 * attributes that the capability, video-standard and resolution queries depend on, and
 * InitAllChannels creates the channel records that every stream, audio and image-setting call
 * looks up. One integer key per channel and stream is shared by the channel, stream, forwarder and
 * resolution tables. CloseBoard and Dispose undo this.
 */
using System;
using System.Collections.Generic;
using Lantedor.Memory;
using UnitDriverBase;
using UnitDriverCommon;

namespace StretchSDKWrapper
{
    /// <summary>
    /// The public face of the wrapper for one board (the board number the SDK enumerates). Every
    /// call goes through the StretchSDKWrapper singleton to the native SDK; results come back
    /// through the callbacks the driver passes, as the driver expects.
    /// </summary>
    public class StretchSDKClient : IDisposable
    {
        public delegate void InputPinEventDelegate(int inputPinNumber, bool isTriggered);
        public delegate void VideoSignalChangeEventDelegate(int channelNumber, bool hasSignal);
        public delegate void MotionDetectionEventDelegate(int channelNumber, int zoneNumber, bool hasMotion, int motionValue);
        public delegate void ReadUartDataEventDelegate(int nBoardIndex, int dataCount, byte[] data);

        /// <summary>
        /// Caps the streams created per channel, whatever count the caller asks for.
        /// </summary>
        const int StreamsPerChannel = 2;
        readonly int m_boardId;
        /// <summary>
        /// Set only by a successful connect and cleared by CloseBoard; it gates OpenBoard, the
        /// event subscription and the disconnect.
        /// </summary>
        bool m_connected;
        /// <summary>
        /// Filled by OpenBoard; until then its fields keep their default values, and IsNtsc and
        /// GetCapabilities read them as they are.
        /// </summary>
        _sdvr_board_attrib_t m_attributes;
        /// <summary>
        /// The last sensor map seen for this board, so that only pins whose state changed are
        /// reported.
        /// </summary>
        ulong m_inputPinMap;
        /// <summary>
        /// Channel records keyed by Key(channel, stream); both streams of one channel hold the same
        /// SDK handle.
        /// </summary>
        readonly Dictionary<int, StretchVideoChannelInfo> m_channels = new Dictionary<int, StretchVideoChannelInfo>();
        /// <summary>
        /// Stream objects created by StartVideoStream, kept until CloseBoard disposes them.
        /// </summary>
        readonly Dictionary<int, StretchSDKStreamChannel> m_streams = new Dictionary<int, StretchSDKStreamChannel>();
        /// <summary>
        /// Video forwarders use Key values, which are zero or more for non-negative channels, and
        /// audio forwarders use AudioKey values, which are negative, so both share one table
        /// without clashing.
        /// </summary>
        readonly Dictionary<int, IStreamForwarder> m_forwarders = new Dictionary<int, IStreamForwarder>();
        /// <summary>
        /// Holds only resolutions the board accepted through SetConfig_VideoStream.
        /// </summary>
        readonly Dictionary<int, string> m_resolutions = new Dictionary<int, string>();

        public event InputPinEventDelegate InputPinEventReceived;
        public event VideoSignalChangeEventDelegate VideoSignalChangeEventReceived;
        public event MotionDetectionEventDelegate MotionDetectionEventReceived;
        public event ReadUartDataEventDelegate ReadUartDataEventReceived;

        /// <summary>
        /// All clients share this one instance, so its events carry every board's notifications and
        /// the handlers below filter by board id.
        /// </summary>
        static StretchSDKWrapper Sdk { get { return StretchSDKWrapper.Instance; } }

        public StretchSDKClient(int boardId)
        {
            m_boardId = boardId;
        }

        public static void GetNumberOfBoards(Action<int> numberOfBoards)
        {
            numberOfBoards(Sdk.GetNumberOfBoards());
        }

        public void InitializeBoard(bool restartArchiverOnError, Action<bool> initialized)
        {
            // Handlers are attached only after a successful connect; Dispose detaches them whether
            // or not they were attached, which C# events allow.
            m_connected = Sdk.ConnectBoard(m_boardId, restartArchiverOnError);
            if (m_connected)
            {
                Sdk.InputPinEventReceived += OnInputPins;
                Sdk.VideoSignalChangeEventReceived += OnVideoSignal;
                Sdk.MotionDetectionEventReceived += OnMotion;
                Sdk.ReadUartDataEventReceived += OnUart;
            }
            initialized(m_connected);
        }

        public void OpenBoard(Action<bool> opened)
        {
            // Reports false without touching the SDK when the board is not connected; on success
            // the attributes are kept for later queries.
            opened(m_connected && Sdk.GetBoardAttributes(m_boardId, out m_attributes));
        }

        public void GetBoardSerialNumber(Action<string> serialNumber)
        {
            serialNumber(Sdk.GetBoardSerialNumber(m_boardId));
        }

        public string GetBoardProductName()
        {
            // A board_type of zero is taken to mean the attributes were not read yet, so they are
            // fetched on first use.
            if (m_attributes.board_type == 0)
                Sdk.GetBoardAttributes(m_boardId, out m_attributes);
            return StretchSDKWrapper.GetBoardProductName((int)m_attributes.board_type);
        }

        public string GetFirmwareVersion() { return Sdk.GetFirmwareVersion(m_boardId); }

        public bool IsAudioSupported() { return Sdk.IsAudioSupported(); }

        public bool IsNtsc() { return StretchSDKWrapper.IsNtsc(m_attributes.supported_video_stds); }

        /// <summary>Video inputs, audio inputs, sensors, relays and whether the UART exists.</summary>
        public void GetCapabilities(Action<int, int, int, int, bool> capabilities)
        {
            // The microphone count is reported as zero when the SDK says audio is unsupported,
            // whatever the board attributes list.
            capabilities((int)m_attributes.num_cameras_supported, IsAudioSupported() ? (int)m_attributes.num_microphones_supported : 0,
                (int)m_attributes.num_sensors, (int)m_attributes.num_relays, m_attributes.has_uart != 0);
        }

        /// <summary>Creates every channel and its streams and enables the board's input pins.</summary>
        public bool InitAllChannels(int numberOfVideoInputs, int numberOfVideoStreams, int numberOfAudioInputs, int numberOfInputPins)
        {
            // Stops at the first channel the SDK cannot create and returns false; channels created
            // before it stay recorded, so CloseBoard still destroys them.
            for (int channel = 0; channel < numberOfVideoInputs; channel++)
            {
                int handle = Sdk.CreateChannel(m_boardId, channel);
                if (handle == 0)
                    return false;
                // Asking for three streams still creates two records; each gets its own Key but
                // the channel's one handle, and registering it lets the singleton map callbacks
                // for that handle back to a record.
                for (int stream = 0; stream < numberOfVideoStreams && stream < StreamsPerChannel; stream++)
                {
                    var info = new StretchVideoChannelInfo { m_nBoardId = m_boardId, m_nChannelNumber = channel, m_nStreamNumber = stream, m_channelHandle = handle };
                    m_channels[Key(channel, stream)] = info;
                    Sdk.RegisterChannel(info);
                }
            }
            // The mask has the low numberOfInputPins bits set, e.g. 4 pins give (1 << 4) - 1 =
            // 0xF. Sixty-four or more needs the all-ones case because C# masks a ulong shift count
            // to six bits, so 1UL << 64 would equal 1 and the mask would become 0.
            Sdk.EnableInputPins(m_boardId, numberOfInputPins >= 64 ? ulong.MaxValue : (1UL << numberOfInputPins) - 1);
            return true;
        }

        public string GetSupportedResolutions() { return IsNtsc() ? "704x480,352x240" : "704x576,352x288"; }
        public string GetMaxResolutionString() { return IsNtsc() ? "704x480" : "704x576"; }
        public string GetMinResolutionString() { return IsNtsc() ? "352x240" : "352x288"; }

        public void GetResolution(int channelId, int streamId, Action<string> resolution)
        {
            string value;
            // A resolution stored by a successful SetConfig_VideoStream wins; otherwise stream 0
            // reports the full size and any other stream the reduced one, e.g. stream 1 on a PAL
            // board reads 352x288.
            resolution(m_resolutions.TryGetValue(Key(channelId, streamId), out value) ? value : (streamId == 0 ? GetMaxResolutionString() : GetMinResolutionString()));
        }

        public void SetVideoForwarder(int channelId, int streamId, IStreamForwarder forwarder) { m_forwarders[Key(channelId, streamId)] = forwarder; }
        public void SetAudioForwarder(int channelId, IStreamForwarder forwarder) { m_forwarders[AudioKey(channelId)] = forwarder; }

        public void StartVideoStream(int channelId, int streamId, Action<bool> started)
        {
            StretchVideoChannelInfo info;
            IStreamForwarder forwarder;
            bool ok = false;
            // Both a channel record and a forwarder set by SetVideoForwarder are needed; without
            // either the callback gets false and no stream object is made.
            if (m_channels.TryGetValue(Key(channelId, streamId), out info) && m_forwarders.TryGetValue(Key(channelId, streamId), out forwarder))
            {
                var stream = new StretchSDKStreamChannel(Sdk.BufferPool, new ForwarderFrameReceiver(forwarder));
                // The stream is recorded before the SDK start, so CloseBoard disposes it even when
                // starting fails.
                m_streams[Key(channelId, streamId)] = stream;
                ok = Sdk.StartVideoStream(info, stream);
            }
            // The callback may be null.
            started?.Invoke(ok);
        }

        public void StopVideoStream(int channelId, int streamId, Action<bool> stopped)
        {
            StretchVideoChannelInfo info;
            bool ok = m_channels.TryGetValue(Key(channelId, streamId), out info) && Sdk.StopVideoStream(info);
            // The forwarder is dropped even when the stop fails, so starting this stream again
            // needs SetVideoForwarder first.
            m_forwarders.Remove(Key(channelId, streamId));
            stopped?.Invoke(ok);
        }

        public void StartAudioStream(int channelId)
        {
            StretchVideoChannelInfo info;
            // Audio is switched on the handle of the channel's stream 0 record; an unknown channel
            // is ignored without any report.
            if (m_channels.TryGetValue(Key(channelId, 0), out info))
                Sdk.EnableAudioEncoder(info.m_channelHandle, true);
        }

        public void StopAudioStream(int channelId)
        {
            StretchVideoChannelInfo info;
            if (m_channels.TryGetValue(Key(channelId, 0), out info))
                Sdk.EnableAudioEncoder(info.m_channelHandle, false);
            m_forwarders.Remove(AudioKey(channelId));
        }

        public bool GetInputPinState(int inputPinNumber)
        {
            ulong map;
            // False covers both a failed read and a clear bit; pin 5, for example, tests the bit
            // value 0x20.
            return Sdk.GetInputPinStateMap(m_boardId, out map) && (map & (1UL << inputPinNumber)) != 0;
        }

        public void TriggerOutputPin(int outputPinNumber, bool triggered) { Sdk.TriggerRelay(m_boardId, outputPinNumber, triggered); }

        public void WriteUart(byte[] data, Action<bool> written) { written(Sdk.WriteUart(m_boardId, data)); }

        /// <summary>The encoder's image settings as the VideoInput_* parameters.</summary>
        public ParamValuePairContainer GetVideoAttributesConfig(int channelId)
        {
            StretchVideoChannelInfo info;
            _sdvr_image_ctrl_t a;
            // Image settings belong to the channel handle, so the stream 0 record stands for the
            // whole channel; null means the channel is unknown or the read failed.
            if (!m_channels.TryGetValue(Key(channelId, 0), out info) || !Sdk.GetVideoAttributes(info.m_channelHandle, out a))
                return null;
            var parameters = new ParamValuePairContainer();
            parameters.UpdateOrAdd(ParameterType.VideoInput_Brightness, a.brightness);
            parameters.UpdateOrAdd(ParameterType.VideoInput_Contrast, a.contrast);
            parameters.UpdateOrAdd(ParameterType.VideoInput_Saturation, a.saturation);
            parameters.UpdateOrAdd(ParameterType.VideoInput_Hue, a.hue);
            parameters.UpdateOrAdd(ParameterType.VideoInput_Sharpness, a.sharpness);
            return parameters;
        }

        public void SetConfig_VideoEncoder(int channelId, SetConfigParams setConfigParams, Action<bool> success)
        {
            StretchVideoChannelInfo info;
            _sdvr_image_ctrl_t a;
            // Reads the current settings first, so the write-back keeps every value the parameters
            // leave out.
            if (!m_channels.TryGetValue(Key(channelId, 0), out info) || !Sdk.GetVideoAttributes(info.m_channelHandle, out a))
            {
                success(false);
                return;
            }
            // A value that is not a number from 0 to 255 makes byte.Parse throw before anything
            // reaches the board.
            a.brightness = ByteParam(setConfigParams, ParameterType.VideoInput_Brightness, a.brightness);
            a.contrast = ByteParam(setConfigParams, ParameterType.VideoInput_Contrast, a.contrast);
            a.saturation = ByteParam(setConfigParams, ParameterType.VideoInput_Saturation, a.saturation);
            a.hue = ByteParam(setConfigParams, ParameterType.VideoInput_Hue, a.hue);
            a.sharpness = ByteParam(setConfigParams, ParameterType.VideoInput_Sharpness, a.sharpness);
            success(Sdk.SetVideoAttributes(info.m_channelHandle, a));
        }

        /// <summary>Resolution, frame rate, bit rate and GOP of one stream; a resolution the board does not list fails.</summary>
        public void SetConfig_VideoStream(int channelId, int streamId, SetConfigParams setConfigParams, Action<bool> success)
        {
            StretchVideoChannelInfo info;
            _sdvr_video_enc_chan_params_t p;
            if (!m_channels.TryGetValue(Key(channelId, streamId), out info) || !Sdk.GetEncoderParams(info.m_channelHandle, streamId, out p))
            {
                success(false);
                return;
            }
            ParamValuePair pair;
            string resolution = null;
            // The resolution must match an entry of the supported list exactly, e.g. "704x480" on
            // an NTSC board; "704x576" there fails without changing any setting.
            if (setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_Resolution, out pair))
            {
                resolution = pair.Value;
                if (Array.IndexOf(GetSupportedResolutions().Split(','), resolution) < 0)
                {
                    success(false);
                    return;
                }
                // Each standard has only two sizes, so anything but the full size selects the CIF
                // setting.
                bool full = resolution == GetMaxResolutionString();
                p.res_decimation = IsNtsc() ? (full ? _sdvr_video_std_e.SDVR_VIDEO_STD_D1_NTSC : _sdvr_video_std_e.SDVR_VIDEO_STD_CIF_NTSC)
                                            : (full ? _sdvr_video_std_e.SDVR_VIDEO_STD_D1_PAL : _sdvr_video_std_e.SDVR_VIDEO_STD_CIF_PAL);
            }
            if (setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_FrameRate, out pair))
                p.frame_rate = byte.Parse(pair.Value);
            if (setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_BitRate, out pair))
                p.avg_bitrate = uint.Parse(pair.Value);
            if (setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_MaxBitRate, out pair))
                p.max_bitrate = uint.Parse(pair.Value);
            if (setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_GopSize, out pair))
                p.gop = uint.Parse(pair.Value);
            bool ok = Sdk.SetEncoderParams(info.m_channelHandle, streamId, p);
            // The resolution is remembered only when the board accepted it, so GetResolution never
            // reports a rejected size.
            if (ok && resolution != null)
                m_resolutions[Key(channelId, streamId)] = resolution;
            success(ok);
        }

        /// <summary>Audio has no settings of its own on these boards: it succeeds when audio is supported.</summary>
        public void SetConfig_AudioEncoder(int channelId, SetConfigParams setConfigParams, Action<bool> success)
        {
            success(IsAudioSupported());
        }

        public void SetConfig_SerialPort(SetConfigParams setConfigParams, Action<bool> success)
        {
            var config = new StretchSerialPortConfig();
            ParamValuePair pair;
            if (setConfigParams.Params.TryGetValue(ParameterType.SerialPort_Speed, out pair))
                config.baudRate = uint.Parse(pair.Value);
            if (setConfigParams.Params.TryGetValue(ParameterType.SerialPort_DataBits, out pair))
                config.dataBits = byte.Parse(pair.Value);
            if (setConfigParams.Params.TryGetValue(ParameterType.SerialPort_StopBits, out pair))
                config.stopBits = byte.Parse(pair.Value);
            if (setConfigParams.Params.TryGetValue(ParameterType.SerialPort_Parity, out pair))
            {
                // "none" clears both flags, "even" sets both, and any other text, such as "odd",
                // enables parity with the even flag cleared; case is ignored.
                config.parityEnabled = (byte)(string.Equals(pair.Value, "none", StringComparison.OrdinalIgnoreCase) ? 0 : 1);
                config.parityEven = (byte)(string.Equals(pair.Value, "even", StringComparison.OrdinalIgnoreCase) ? 1 : 0);
            }
            // Only the parameters present are copied into the new config before it is sent.
            success(Sdk.InitUart(m_boardId, config));
        }

        /// <summary>Destroys the channels and disconnects the board.</summary>
        public void CloseBoard(Action<bool> closed)
        {
            // Streams are disposed before their channels are destroyed.
            foreach (var stream in m_streams.Values)
                stream.Dispose();
            m_streams.Clear();
            var destroyed = new HashSet<int>();
            // Both stream records of a channel hold the same handle, so the set ensures each
            // channel is destroyed once.
            foreach (var info in m_channels.Values)
                if (destroyed.Add(info.m_channelHandle))
                    Sdk.DestroyChannel(info);
            m_channels.Clear();
            // A board that is not connected reports false; the flag is cleared in both cases, so a
            // second close does not disconnect again.
            bool ok = m_connected && Sdk.DisconnectBoard(m_boardId);
            m_connected = false;
            closed?.Invoke(ok);
        }

        /// <summary>
        /// May run after CloseBoard; in that case it only detaches the handlers.
        /// </summary>
        public void Dispose()
        {
            Sdk.InputPinEventReceived -= OnInputPins;
            Sdk.VideoSignalChangeEventReceived -= OnVideoSignal;
            Sdk.MotionDetectionEventReceived -= OnMotion;
            Sdk.ReadUartDataEventReceived -= OnUart;
            if (m_connected)
                CloseBoard(null);
        }

        /// <summary>The board's sensor map becomes one event per pin whose state changed.</summary>
        void OnInputPins(int boardId, ulong triggeredMap)
        {
            if (boardId != m_boardId)
                return;
            // XOR keeps the bits that differ from the last map, e.g. old 0b0101 and new 0b0110
            // give 0b0011: pin 0 is reported off, pin 1 on, and pin 2 stays silent.
            ulong changed = triggeredMap ^ m_inputPinMap;
            // The map is stored even when nothing is subscribed, so a later subscriber hears only
            // changes from then on.
            m_inputPinMap = triggeredMap;
            var handler = InputPinEventReceived;
            for (int pin = 0; pin < 64 && handler != null; pin++)
                if ((changed & (1UL << pin)) != 0)
                    handler(pin, (triggeredMap & (1UL << pin)) != 0);
        }

        void OnVideoSignal(int boardId, int channel, bool hasSignal)
        {
            if (boardId == m_boardId)
                VideoSignalChangeEventReceived?.Invoke(channel, hasSignal);
        }

        void OnMotion(int boardId, int channel, _sdvr_video_alarm_e alarmType, int zone, int quantity)
        {
            if (boardId == m_boardId)
                MotionDetectionEventReceived?.Invoke(channel, zone, quantity > 0, quantity);
        }

        void OnUart(int boardId, int count, byte[] data)
        {
            if (boardId == m_boardId)
                ReadUartDataEventReceived?.Invoke(boardId, count, data);
        }

        /// <summary>
        /// Stream numbers stay below 16, so channel 3 stream 1 maps to 49 and keys of different
        /// channels never overlap.
        /// </summary>
        static int Key(int channel, int stream) { return channel * 16 + stream; }
        /// <summary>
        /// Channel 0 maps to -1 and channel 3 to -4, which keeps audio keys apart from the
        /// non-negative video keys.
        /// </summary>
        static int AudioKey(int channel) { return -1 - channel; }

        static byte ByteParam(SetConfigParams setConfigParams, ParameterType type, byte current)
        {
            ParamValuePair pair;
            // An absent parameter keeps the current value; a present one must parse as 0 to 255.
            return setConfigParams.Params.TryGetValue(type, out pair) ? byte.Parse(pair.Value) : current;
        }

        /// <summary>Sends each frame copied out of the SDK to the stream's forwarder.</summary>
        class ForwarderFrameReceiver : IFrameReceiver
        {
            readonly IStreamForwarder m_forwarder;
            public ForwarderFrameReceiver(IStreamForwarder forwarder) { m_forwarder = forwarder; }
            /// <summary>
            /// The stream key is ignored because each receiver is bound to the forwarder of a
            /// single stream.
            /// </summary>
            public void ReceiveFrame(IBuffer frame, uint streamKey) { m_forwarder.Send(frame); }
        }
    }
}
