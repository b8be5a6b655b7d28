/*
 * Connects one Dahua-family recorder to the unit driver framework, using a shared
 * DahuaNetSdkClient for all device work. GetCapabilities reads the system attributes and fills
 * m_capsBuilder, then builds m_Caps; DoPostGetCapabilitiesSetup and every later command read that
 * tree. DoSendCommand_UnitReady attaches to SDK events, and Stop detaches and logs out. Config
 * writes read the current SDK config object, overlay the requested values and write it back. Live
 * media comes in through the SDK's LiveDataReceived, is matched to a video stream guid by its play
 * handle and goes to the packetizer, which sends it to the TCP forwarders registered for that
 * stream. Each audio encoder rides on the play handle of its linked video stream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using DahuaUnitDriver.DahuaSdk;
using DahuaPacketizer;
using PacketForwarder;
using static DahuaUnitDriver.DahuaSdk.DahuaNetSdk;
using UPNPLib;

namespace DahuaUnitDriver
{
    /// <summary>
    /// The fields m_Caps, m_capsBuilder, m_connectParams, m_dispatcherQueue and m_driverCallbacks
    /// are not declared in this class and come from AbstractUnit. Long SDK calls are yielded as
    /// SafeIterativeTask wrapping AsyncAction.Execute, which records failures in the ResponseMsg.
    /// Later steps test that with IsOk, or clear it with ResetToOkStatus when a failure should not
    /// count.
    /// </summary>
    public class DahuaUnit : AbstractUnit
    {
        #region Private data

        /// <summary>
        /// Disposed by this unit in Dispose(true). Stop separately logs it out and removes it from
        /// the client registry, keyed by the unit guid.
        /// </summary>
        private readonly DahuaNetSdkClient m_netSdkClient;
        /// <summary>
        /// Built in the constructor with a reference back to this unit. All playback commands are
        /// handed to it unchanged.
        /// </summary>
        private readonly DahuaUnitPlayback m_unitPlayback;
        /// <summary>
        /// Parsed from the connect parameters. It decides whether GetUnitCaps tries UPnP discovery
        /// for the model name and how DahuaHelpers.ConvertModelName trims the device name.
        /// </summary>
        private readonly DahuaManufacturer m_manufacturer;
        /// <summary>
        /// Receives raw live buffers keyed by video stream guid. Forwarders are registered on it
        /// per entity type and video stream guid, so audio is registered under the video stream it
        /// shares.
        /// </summary>
        private readonly DahuaPacketizer.DahuaPacketizer m_packetizer;
        /// <summary>
        /// Holds one forwarder per started video stream or audio encoder, keyed by that entity's
        /// guid. The presence of a key is how StartStream refuses a duplicate start and how
        /// StopStream tells that a video stream is still in use.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IStreamForwarder> m_forwarders;
        /// <summary>
        /// Looked up in both directions. OnDataReceived and StopStream go from play handle to
        /// stream guid, and StartStream goes from guid to handle.
        /// </summary>
        private readonly ThreadSafeDualDictionary<Guid, int> m_videoPlayHandles; // key=videostream guid, value=playHandle
        /// <summary>
        /// The value is the play handle of the linked video stream, not a separate SDK connection.
        /// StopStream uses a reverse lookup by handle to see whether audio still depends on a video
        /// stream.
        /// </summary>
        private readonly ThreadSafeDualDictionary<Guid, int> m_audioPlayHandles; // key=audioencoder guid, value=playHandle

        /// <summary>
        /// Null until GetCapabilities stores the SDK's answer. Each caps step skips its
        /// attribute-based part while it is null, and IsNtsc treats null as NTSC.
        /// </summary>
        private DahuaSystemAttributes m_systemAttributes;
        /// <summary>
        /// One bit per zero-based input pin. A bit is set once SetConfig_InputPin has run for that
        /// pin, and ProcessAlarmEvent drops input pin changes for pins whose bit is clear.
        /// </summary>
        private readonly BitArray m_inputPinsConfigured;
        /// <summary>
        /// The last alarm-input snapshot, indexed by zero-based pin. Byte value 1 means active.
        /// ProcessAlarmEvent replaces the whole array with each new snapshot, and
        /// DoSendCommand_GetInputPinInitialState reads from it.
        /// </summary>
        private byte[] m_inputPinStates;
        /// <summary>
        /// One bit per zero-based video encoder, set from the MotionDetectionEnabled parameter.
        /// Motion changes are only reported for channels whose bit is set.
        /// </summary>
        private readonly BitArray m_motionDetectionEnabled;
        /// <summary>
        /// The last motion snapshot per zero-based channel. ProcessAlarmEvent compares against it
        /// so only changes raise events.
        /// </summary>
        private byte[] m_motionStates;
        /// <summary>
        /// The last video-lost snapshot per zero-based channel, used the same way as the motion
        /// states.
        /// </summary>
        private byte[] m_videoLostStates;
        /// <summary>
        /// Makes Dispose idempotent, so the SDK client is disposed at most once.
        /// </summary>
        private bool m_isDisposed;

        #endregion Private data

        #region Public data

        public DahuaNetSdkClient SdkClient => m_netSdkClient;
        
        /// <summary>
        /// The driver that created this unit
        /// </summary>
        public IUnitDriverCallbacks DriverCallbacks => m_driverCallbacks;

        /// <summary>
        /// Parameters used to connect to the unit
        /// </summary>
        public ConnectParams ConnectParameters => m_connectParams;

        /// <summary>
        /// Whether NTSC or PAL is used
        /// </summary>
        public bool IsNtsc => m_systemAttributes == null || m_systemAttributes.VideoStandard == "ntsc";

        #endregion Public data

        #region Construction & dispose

        /// <summary>
        /// Subscribes to live data immediately, but buffers are only used once a play handle is
        /// registered. Alarm events are not attached until DoSendCommand_UnitReady.
        /// </summary>
        public DahuaUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, DahuaNetSdkClient sdkClient)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_isAuthSchemeHardcoded = true;

            m_netSdkClient = sdkClient;
            m_systemAttributes = null;

            m_unitPlayback = new DahuaUnitPlayback(this);

            // All four state tables have a fixed size of 32. Event processing indexes them by
            // channel, up to the count reported by the SDK.
            m_inputPinsConfigured = new BitArray(32);
            m_inputPinStates = new byte[32];
            m_motionDetectionEnabled = new BitArray(32);
            m_motionStates = new byte[32];
            m_videoLostStates = new byte[32];

            m_forwarders = new ConcurrentDictionary<Guid, IStreamForwarder>();
            m_videoPlayHandles = new ThreadSafeDualDictionary<Guid, int>();
            m_audioPlayHandles = new ThreadSafeDualDictionary<Guid, int>();

            m_packetizer = new DahuaPacketizer.DahuaPacketizer();

            // The handler looks up the play handle in m_videoPlayHandles, so buffers arriving
            // before any StartStream are ignored.
            m_netSdkClient.LiveDataReceived += OnDataReceived;

            // Enum.TryParse here is case-sensitive, and a null or unmatched string fails. For
            // example, "Intelbras" selects Intelbras while "intelbras" falls back to Dahua.
            if (!Enum.TryParse(connectParams.Manufacturer, out m_manufacturer))
            {
                // Default to Dahua in case of errors
                m_manufacturer = DahuaManufacturer.Dahua;
            }
        }

        /// <summary>
        /// Only an explicit dispose releases the SDK client; the finalizer path just marks the unit
        /// disposed. The base class is always given its turn, even on a repeated call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    m_netSdkClient.Dispose();
                }

                m_isDisposed = true;
            }
            base.Dispose(disposing);
        }
        
        #endregion Construction & dispose
        
        /// <summary>
        /// The event handler is removed first so no new alarm tasks are queued during logout.
        /// Logout uses its own ResponseMsg, so its failure is not reported to any caller. The
        /// client is removed from the registry afterwards either way.
        /// </summary>
        public override IEnumerator<ITask> Stop()
        {
            m_netSdkClient.EventTriggered -= OnEventTriggered;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), m_netSdkClient.Logout));
            DahuaNetSdkClient.RemoveClient(UnitGuid);
        }

        /////////////////////
        // Unit commands
        
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            bool result = false;
            // A failed SDK call is already recorded by AsyncAction. The check below covers the
            // case where the call ran but the device did not answer the ping.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { result = m_netSdkClient.Ping(); }));
            if (responseMsg.IsOk() && !result)
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Ping failed");
            }
        }

        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, m_netSdkClient.Reboot));
        }
        
        /////////////////////
        // Get config

        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            // The return value of TryGetSystemAttributes is ignored, and m_systemAttributes simply
            // takes whatever the out parameter holds. Every step below copes with it being null.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, 
                () => { m_netSdkClient.TryGetSystemAttributes(out m_systemAttributes); }));
            // Each step only writes into m_capsBuilder.Configuration. The finished tree appears in
            // m_Caps only after the last step.
            yield return new SafeIterativeTask(() => GetUnitCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetVideoEncodersCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetAudioEncodersCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetInputPinCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetOutputPinCaps(responseMsg));
            yield return new SafeIterativeTask(() => GetSerialPortCaps(responseMsg));

            // Built with the AlwaysNewGuid scheme, so entity guids come from this build. Anything
            // keyed by entity guid, such as the VideoStreamGuid link or forwarder keys, must be
            // derived after this call.
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid, EntityCapsBuilder.GuidScheme.AlwaysNewGuid, null);
        }
        
        /// <summary>
        /// Writes Model, Entities and Firmware into the unit capabilities. Errors from discovery
        /// and from the firmware query are cleared with ResetToOkStatus, so neither fails the
        /// capabilities request.
        /// </summary>
        private IEnumerator<ITask> GetUnitCaps(ResponseMsg responseMsg)
        {
            if (m_systemAttributes != null)
            {
                string modelName = "";
                // Only Intelbras units try UPnP discovery. Every other manufacturer goes straight
                // to the trimmed device name.
                if (m_manufacturer == DahuaManufacturer.Intelbras)
                {
                    // Try to read model name from the upnp (net discovery) service
                    UPnPDeviceFinder finder = null;
                    // Creating the finder can throw when network discovery is unavailable. The
                    // exception is logged, and the device-name fallback below is used instead.
                    try
                    {
                        finder = new UPnPDeviceFinder();
                    }
                    catch (Exception)
                    {
                        // Since network discovery option is disabled by default, we don't retry
                        DebugTrace.Info("Dahua Driver", UnitGuid,"Network discovery services are not turned on.");
                    }

                    if (finder != null)
                    {
                        UPnPDevices devices = null;
                        yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, 15, () =>
                        {
                            // Searches for the one device type URN shown. Any other device type on
                            // the network is not considered.
                            devices = finder.FindByType("urn:schemas-upnp-org:device:IntelbrasSecurityManager:1", 0);
                        }));

                        if (responseMsg.IsOk() && devices != null)
                        {

                            // Picks the first discovered device whose presentation URL contains
                            // the unit's IPv4 text as a substring. Its friendly name becomes the
                            // model name.
                            var intelbras = devices.OfType<UPnPDevice>().FirstOrDefault(dev => dev.PresentationURL.Contains(m_connectParams.IPv4));
                            if (intelbras != null)
                            {
                                modelName = intelbras.FriendlyName;
                            }
                        }

                        // Clears any discovery error or timeout so the remaining capability steps
                        // still run with an OK response.
                        responseMsg.ResetToOkStatus();
                        KeepCurrentSessionTransactionAlive(responseMsg);
                    }

                    // An empty result covers three cases: no match, discovery failure, and a
                    // device with an empty friendly name. All three fall back to the trimmed
                    // device name.
                    if (string.IsNullOrEmpty(modelName))
                    {
                        // Fallback to trimming device name since we don't have info
                        modelName = DahuaHelpers.ConvertModelName(m_manufacturer, m_systemAttributes.DeviceName);
                    }
                }
                else
                {
                    modelName = DahuaHelpers.ConvertModelName(m_manufacturer, m_systemAttributes.DeviceName);
                }

                // Only written when system attributes were read. Without them the unit gets no
                // Model or Entities capability.
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Model, modelName);
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Entities, "DVR");
            }

            string firmware = null;
            // Firmware is optional. It is only recorded when the call succeeded and returned a
            // non-empty string.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { firmware = m_netSdkClient.GetFirmwareVersion(); }));
            if (responseMsg.IsOk() && !string.IsNullOrEmpty(firmware))
            {
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Firmware, firmware);
            }
            responseMsg.ResetToOkStatus();
        }

        /// <summary>
        /// Sets the instance counts for encoders, streams and PTZ motors from the attributes. No
        /// SDK call is made, so the method just yields break.
        /// </summary>
        private IEnumerator<ITask> GetVideoEncodersCaps(ResponseMsg responseMsg)
        {
            if (m_systemAttributes != null)
            {
                var videoEncoders = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
                // NbVideoEncoder drives three counts: video encoders, PTZ motors (one per channel)
                // and the NbOfVideoChannel capability.
                videoEncoders.NumberOfInstances = m_systemAttributes.NbVideoEncoder;
                videoEncoders.NumberOfInstancesSpecified = true;
                videoEncoders.Capabilities.UpdateOrAdd(ParameterType.VideoStandardSelected, m_systemAttributes.VideoStandard);

                var levels = videoEncoders.GetSubEntityCapsConfiguration(EntityType.VideoStream);
                levels.NumberOfInstances = m_systemAttributes.NbVideoStream;
                levels.NumberOfInstancesSpecified = true;
                //Define frame rate values
                levels.Capabilities.UpdateOrAdd(ParameterType.FramerateList, DahuaHelpers.GetFrameRateList(IsNtsc ? 30 : 25));

                //Define one ptz per video channel
                var ptzs = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
                ptzs.NumberOfInstances = m_systemAttributes.NbVideoEncoder;
                ptzs.NumberOfInstancesSpecified = true;

                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.NbOfVideoChannel, m_systemAttributes.NbVideoEncoder);
            }

            yield break;
        }

        /// <summary>
        /// Adds audio encoder capabilities only if the audio caps call succeeded, attributes exist
        /// and NbAudioEncoder is above zero. Unlike the unit step, it leaves any SDK error in the
        /// response.
        /// </summary>
        private IEnumerator<ITask> GetAudioEncodersCaps(ResponseMsg responseMsg)
        {
            bool success = false;
            DahuaAudioCaps audioCaps = null;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.TryGetAudioCaps(out audioCaps); }));
            if (responseMsg.IsOk() && success && m_systemAttributes != null && m_systemAttributes.NbAudioEncoder > 0)
            {
                int numberOfInstances = m_systemAttributes.NbAudioEncoder;
                // This branch runs only when NbAudioEncoder is above zero. For an NVR the count is
                // then replaced. For example, an NVR with 16 video encoders gets 16 audio encoders
                // whatever its own audio count is.
                if (m_systemAttributes.IsNvr)
                {
                    // seems to always be 0 for NVRs. Use number of video encoders for now.
                    numberOfInstances = m_systemAttributes.NbVideoEncoder;
                }
                var audioEncoders = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder);
                audioEncoders.NumberOfInstances = numberOfInstances;
                audioEncoders.NumberOfInstancesSpecified = true;
                audioEncoders.Capabilities.UpdateOrAdd(ParameterType.AudioCodecList, audioCaps.GetSupportedAudioFormat());
            }
        }

        private IEnumerator<ITask> GetInputPinCaps(ResponseMsg responseMsg)
        {
            if (m_systemAttributes != null)
            {
                var inputPins = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.InputPin);
                inputPins.NumberOfInstances = m_systemAttributes.NbInputPin;
                inputPins.NumberOfInstancesSpecified = true;
            }
            yield break;
        }

        private IEnumerator<ITask> GetOutputPinCaps(ResponseMsg responseMsg)
        {
            if (m_systemAttributes != null)
            {
                var outputPins = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.OutputPin);
                outputPins.NumberOfInstances = m_systemAttributes.NbOutputPin;
                outputPins.NumberOfInstancesSpecified = true;
            }
            yield break;
        }

        /// <summary>
        /// The serial port count is 1 when the SDK returns any mode string and 0 otherwise. The
        /// mode list is written even when empty.
        /// </summary>
        private IEnumerator<ITask> GetSerialPortCaps(ResponseMsg responseMsg)
        {
            string serialModes = "";
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { serialModes = m_netSdkClient.GetSerialPortModes(); }));

            var serialPorts = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.SerialPort);
            serialPorts.NumberOfInstancesSpecified = true;
            serialPorts.NumberOfInstances = string.IsNullOrEmpty(serialModes) ? 0 : 1;
            serialPorts.Capabilities.UpdateOrAdd(ParameterType.SerialDeviceTypeList, serialModes);
        }

        /// <summary>
        /// Runs after m_Caps exists. The audio-to-video links are set first because StartStream for
        /// audio depends on them. Network settings, device time, per-stream resolutions, PTZ
        /// channels and tampering events follow in that order, all sharing one response.
        /// </summary>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            LinkVideoStreamToAudioEncoder();

            yield return new SafeIterativeTask(() => GetNetworkSettings(responseMsg));

            // The returned time is discarded. Only the success or failure of the call reaches the
            // response.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.GetDeviceTime(); }));
            yield return new SafeIterativeTask(() => UpdateVideoEncoderCaps(responseMsg));
            yield return new SafeIterativeTask(() => UpdatePtzCaps(responseMsg));

            yield return new SafeIterativeTask(() => EnableEvents(responseMsg));
        }

        /// <summary>
        /// Events are attached only now, so alarm processing never runs before capabilities and the
        /// post-setup steps exist. Stop removes the same handler.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            m_netSdkClient.EventTriggered += OnEventTriggered;
            m_netSdkClient.SubscribeToEvents();

            yield break;
        }

        /// <summary>
        /// Fills each stream's ResolutionList from the SDK, using zero-based encoder and stream
        /// numbers. It then reads the encoder's motion detection config to publish its zone count
        /// and hardware motion flag.
        /// </summary>
        private IEnumerator<ITask> UpdateVideoEncoderCaps(ResponseMsg responseMsg)
        {
            var encoders = Caps.GetSubEntityCapsList(EntityType.VideoEncoder);
            foreach (var videoEncoderCaps in encoders)
            {
                foreach (var streamCaps in videoEncoderCaps.GetSubEntityCapsList(EntityType.VideoStream))
                {
                    var resolution = "";
                    yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                        () => { resolution = m_netSdkClient.GetResolutionList((int)videoEncoderCaps.NumberZeroBased, (int)streamCaps.NumberZeroBased); }));

                    streamCaps.Params.UpdateOrAdd(ParameterType.ResolutionList, resolution);

                    // A single stream with no resolutions marks its whole parent encoder Offline.
                    // SetConfig_VideoEncoder and SetConfig_VideoStream then skip that channel.
                    if (string.IsNullOrEmpty(resolution))
                    {
                        streamCaps.ParentCaps.InternalParams.UpdateOrAdd(ParameterType.Offline, true);
                    }
                }
                
                bool success = false;
                IDahuaMotionDetectionConfig motionDetectionConfig = null;
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                    () => { success = m_netSdkClient.TryGetMotionDetectionConfig((int)videoEncoderCaps.NumberZeroBased, out motionDetectionConfig); }));
                if (responseMsg.IsOk() && success)
                {
                    videoEncoderCaps.Params.UpdateOrAdd(ParameterType.NumberOfMotionDetZones, motionDetectionConfig.NbMotionZones);
                    // HardwareMotion is the inverse of threshold support. A config that supports a
                    // threshold is reported as non-hardware motion.
                    videoEncoderCaps.Params.UpdateOrAdd(ParameterType.HardwareMotion, !motionDetectionConfig.ThresholdSupported);
                }
            }
        }

        private IEnumerator<ITask> UpdatePtzCaps(ResponseMsg responseMsg)
        {
            foreach (var ptzCaps in Caps.GetSubEntityCapsList(EntityType.PtzMotor))
            {
                // The PTZ channel given to the SDK is the one-based entity number, so PTZ 1 sends
                // channel 1.
                ptzCaps.Params.UpdateOrAdd(ParameterType.PtzChannel, (int)ptzCaps.Number);
            }

            yield break;
        }

        private IEnumerator<ITask> EnableEvents(ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.EnableTamperingEvents(); }));
        }

        /// <summary>
        /// Pairs audio encoders with video encoders by position: the nth audio encoder in the list
        /// gets stream 1 of video encoder n. For example, audio encoder 3 stores the guid of video
        /// encoder 3's first stream. When no such encoder or stream exists, no link is stored, and
        /// StartStream for that audio encoder later logs an error.
        /// </summary>
        private void LinkVideoStreamToAudioEncoder()
        {
            int channel = 1;
            foreach (var audioEncoderCaps in Caps.GetSubEntityCapsList(EntityType.AudioEncoder))
            {
                // assuming a one to one match between video streams and audio encoders
                var videoEncoder = Caps.GetSubEntityCaps(EntityType.VideoEncoder, channel);
                if (videoEncoder != null)
                {
                    var videoStream = videoEncoder.GetSubEntityCaps(EntityType.VideoStream, 1);
                    if (videoStream != null)
                    {
                        audioEncoderCaps.InternalParams.UpdateOrAdd(ParameterType.VideoStreamGuid, videoStream.Guid.ToString());
                    }
                }
                channel++;
            }
        }

        /// <summary>
        /// Copies the current network configuration into the unit's parameters. A failed read
        /// leaves them unset and keeps the error in the response.
        /// </summary>
        private IEnumerator<ITask> GetNetworkSettings(ResponseMsg responseMsg)
        {
            bool success = false;
            DahuaNetworkConfig networkConfig = null;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.TryGetNetworkConfig(out networkConfig); }));
            if (responseMsg.IsOk() && success)
            {
                Caps.Params.UpdateOrAdd(ParameterType.IpDhcpSupported, networkConfig.DhcpSupported);
                Caps.Params.UpdateOrAdd(ParameterType.IpDhcp, networkConfig.Dhcp);
                Caps.Params.UpdateOrAdd(ParameterType.IpAddress, networkConfig.IpAddress);
                Caps.Params.UpdateOrAdd(ParameterType.IpDefaultGateway, networkConfig.DefaultGateway);
                Caps.Params.UpdateOrAdd(ParameterType.IpSubnetMask, networkConfig.SubnetMask);
            }
        }

        /// <summary>
        /// Answers from the last alarm snapshot, not from the device. A byte of 1 reports "active"
        /// and anything else "normal", so a pin that has had no event yet reads as normal.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetInputPinInitialState(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps inputPinCaps = m_Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (inputPinCaps != null)
            {
                var response = (OnCommand)responseMsg.ResponseParams;
                var initialState = m_inputPinStates[inputPinCaps.NumberZeroBased] == 1 ? "active" : "normal";
                response.Params.Add(new ParamValuePairResponse(ParameterType.AlarmInputPinState, initialState));
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Input pin not found: " + sendCommandParams.EntityGuid);
            }
            yield break;
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // The unit's own guid selects the root caps; any other guid is searched among
            // sub-entities.
            var currentEntityCaps = (m_Caps.Guid == setConfigParams.EntityGuid) ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (currentEntityCaps == null)
            {
                responseMsg.SetErrorEntityNotFound(setConfigParams.EntityGuid);
                yield break;
            }

            // Entity types without a case, such as PTZ motors or audio decoders, pass through with
            // an OK response and no change.
            switch (currentEntityCaps.Type)
            {
                case EntityType.Unit:
                    yield return new SafeIterativeTask(() => SetConfig_Unit(responseMsg, setConfigParams));
                    break;

                case EntityType.VideoEncoder:
                    yield return new SafeIterativeTask(() => SetConfig_VideoEncoder(responseMsg, setConfigParams, currentEntityCaps));
                    break;

                case EntityType.VideoStream:
                    yield return new SafeIterativeTask(() => SetConfig_VideoStream(responseMsg, setConfigParams, currentEntityCaps));
                    break;

                case EntityType.AudioEncoder:
                    yield return new SafeIterativeTask(() => SetConfig_AudioEncoder(responseMsg, setConfigParams, currentEntityCaps));
                    break;

                case EntityType.InputPin:
                    yield return new SafeIterativeTask(() => SetConfig_InputPin(responseMsg, setConfigParams, currentEntityCaps));
                    break;

                case EntityType.OutputPin:
                    yield return new SafeIterativeTask(() => SetConfig_OutputPin(responseMsg, setConfigParams, currentEntityCaps));
                    break;

                case EntityType.SerialPort:
                    yield return new SafeIterativeTask(() => SetConfig_SerialPort(responseMsg, setConfigParams, currentEntityCaps));
                    break;
            }
        }

        /// <summary>
        /// Reads the network config once, overlays every address field in the request and writes it
        /// back in a single call. It then reports UnitNeedsReconnection when DHCP, the IP address
        /// or CloseDelay was among the parameters.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_Unit(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            bool needToReconnect = false;
            bool success = false;
            DahuaNetworkConfig networkConfig = null;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.TryGetNetworkConfig(out networkConfig); }));
            if (responseMsg.IsOk() && success)
            {
                bool setNetworkConfig = false;
                foreach (ParamValuePair pair in setConfigParams.Params)
                {
                    switch (pair.ParamEnum)
                    {
                        case ParameterType.IpDhcp:
                            // bool.Parse accepts only "True" or "False", in any letter case. Any
                            // other text throws instead of being ignored.
                            networkConfig.Dhcp = bool.Parse(pair.Value);
                            needToReconnect = true;
                            setNetworkConfig = true;
                            break;

                        case ParameterType.IpAddress:
                            networkConfig.IpAddress = pair.Value;
                            needToReconnect = true;
                            setNetworkConfig = true;
                            break;

                        // Gateway and subnet mask changes are written but do not by themselves
                        // request a reconnection.
                        case ParameterType.IpDefaultGateway:
                            networkConfig.DefaultGateway = pair.Value;
                            setNetworkConfig = true;
                            break;

                        case ParameterType.IpSubnetMask:
                            networkConfig.SubnetMask = pair.Value;
                            setNetworkConfig = true;
                            break;

                        case ParameterType.CloseDelay:
                            needToReconnect = true;
                            break;

                        // Both server action delays are accepted without any change to the device.
                        case ParameterType.PrimaryServerActionDelay:
                            break;

                        case ParameterType.SecondaryServerActionDelay:
                            break;
                    }
                }

                if (setNetworkConfig)
                {
                    yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                        () => { m_netSdkClient.SetConfig(networkConfig); }));
                }
            }

            // Reconnection can only be requested after a successful network read. The status
            // overwrites any error from the write above.
            if (needToReconnect)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitNeedsReconnection, "Network config changed, attempting to reconnect.");
            }
        }

        /// <summary>
        /// Reads the color settings for the zero-based channel, overlays the requested values and
        /// writes them back. The write happens even when no color parameter was in the request.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_VideoEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps encoderCaps)
        {
            // An encoder marked Offline during post setup is skipped with an OK response, so the
            // caller sees no error.
            if (encoderCaps.InternalParams.TryGetValue(ParameterType.Offline, out var offlineState))
            {
                if (bool.Parse(offlineState.Value))
                {
                    DebugTrace.Info("Dahua Driver", UnitGuid, "Skipping configuration of this channel because it is offline.");
                    yield break;
                }
            }

            bool success = false;
            DahuaColorConfig colorConfig = null;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.TryGetConfig((int)encoderCaps.NumberZeroBased, out colorConfig); }));
            if (responseMsg.IsOk() && success)
            {
                foreach (ParamValuePair pair in setConfigParams.Params)
                {
                    switch (pair.ParamEnum)
                    {
                        case ParameterType.VideoInputBrightness:
                            colorConfig.Brightness = int.Parse(pair.Value);
                            break;
                        case ParameterType.VideoInputContrast:
                            colorConfig.Contrast = int.Parse(pair.Value);
                            break;
                        case ParameterType.VideoInputHue:
                            colorConfig.Hue = int.Parse(pair.Value);
                            break;
                        case ParameterType.VideoInputSaturation:
                            colorConfig.Saturation = int.Parse(pair.Value);
                            break;
                    }
                }
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.SetConfig(colorConfig); }));
            }
        }

        /// <summary>
        /// Applies either the motion detection settings or the stream encoding settings, never both
        /// in one request. All checks and writes use the zero-based encoder and stream numbers.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps streamCaps)
        {
            if (streamCaps.ParentCaps.InternalParams.TryGetValue(ParameterType.Offline, out var offlineState))
            {
                if (bool.Parse(offlineState.Value))
                {
                    DebugTrace.Info("Dahua Driver", UnitGuid, "Skipping configuration of this stream because the channel is offline.");
                    yield break;
                }
            }

            int encoderNum = (int)streamCaps.ParentCaps.NumberZeroBased;
            int streamNum = (int)streamCaps.NumberZeroBased;
            bool success = false;
            IDahuaChannelConfig channelConfig = null;

            // Motion detection config comes in stream config command
            if (setConfigParams.Params.Contains(ParameterType.MotionDetectionEnabled))
            {
                yield return new SafeIterativeTask(() => SetConfig_HardwareMotionDetection(responseMsg, setConfigParams, encoderNum));
            }
            else
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                    () => { success = m_netSdkClient.TryGetChannelConfig(encoderNum, out channelConfig); }));
                if (responseMsg.IsOk() && success)
                {
                    IDahuaStreamConfig streamConfig = channelConfig.GetStreamConfig(streamNum);
                    bool setStreamConfig = false;
                    
                    // Stores the requested fps and bitrate on the stream caps before the loop.
                    // ValidateStreamConfig then restores them after the resolution may have
                    // changed the allowed range.
                    SaveStreamConfig(streamCaps, setConfigParams);

                    foreach (ParamValuePair pair in setConfigParams.Params)
                    {
                        switch (pair.ParamEnum)
                        {
                            // Only a resolution, fps or bitrate change triggers the validation
                            // pass. Quality and bitrate control are applied without it.
                            case ParameterType.VideoFormat:
                                streamConfig.SetResolution(pair.Value, IsNtsc);
                                setStreamConfig = true;
                                break;
                            case ParameterType.FramesPerSecond:
                            case ParameterType.Bitrate:
                                setStreamConfig = true;
                                break;
                            case ParameterType.VideoQuality:
                                streamConfig.ImageQuality = DahuaHelpers.ConvertImageQuality(pair.Value);
                                break;
                            case ParameterType.BitRateControl:
                                // The comparison is case-sensitive: exactly "True" selects VBR,
                                // while "true" or anything else selects CBR.
                                streamConfig.BitRateControl = (pair.Value == "True") ? BitRateControl.Vbr : BitRateControl.Cbr;
                                break;
                        }
                    }

                    if (setStreamConfig)
                    {
                        yield return new SafeIterativeTask(() => ValidateStreamConfig(responseMsg, streamCaps, channelConfig, streamConfig));
                    }

                    // Always stored back into the channel config and written. This also commits
                    // any bitrate clamp that ValidateStreamConfig made only on the stream config.
                    channelConfig.SetStreamConfig(streamConfig);
                    yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.SetConfig(channelConfig); }));
                }
            }
        }

        /// <summary>
        /// Keeps the latest fps and bitrate on the stream caps between requests. A later request
        /// that only changes VideoFormat reuses them; for example, an earlier 15 fps is applied
        /// again with the new resolution.
        /// </summary>
        private static void SaveStreamConfig(EntityCaps streamCaps, SetConfigParams setConfigParams)
        {
            // Save off fps and bitrate because we have to check the rest of the config before changing the bitrate and fps
            foreach (ParamValuePair pair in setConfigParams.Params)
            {
                ParameterType type = pair.ParamEnum;
                if (type == ParameterType.FramesPerSecond ||
                    type == ParameterType.Bitrate)
                {
                    streamCaps.Params.UpdateOrAdd(pair.ParamEnum, pair.Value);
                }
            }
        }

        /// <summary>
        /// Parses the saved values into the SDK's field types. A value outside their ranges throws,
        /// such as an fps of "300" for a byte or a bitrate above 65535 for a ushort.
        /// </summary>
        private static void RestoreStreamConfig(EntityCaps streamCaps, IDahuaStreamConfig streamConfig)
        {
            if (streamCaps.Params.TryGetValue(ParameterType.Bitrate, out ParamValuePair bitratePair))
            {
                streamConfig.BitRate = ushort.Parse(bitratePair.Value);
            }
            if (streamCaps.Params.TryGetValue(ParameterType.FramesPerSecond, out ParamValuePair fpsPair))
            {
                streamConfig.FrameRate = byte.Parse(fpsPair.Value);
            }
        }

        /// <summary>
        /// Applies the saved fps and bitrate and pushes them into the channel config, so the device
        /// limits are computed for the new resolution. It then clamps both values to those limits.
        /// </summary>
        private IEnumerator<ITask> ValidateStreamConfig(ResponseMsg responseMsg, EntityCaps streamCaps, IDahuaChannelConfig channelConfig, IDahuaStreamConfig streamConfig)
        {
            int streamNum = (int)streamCaps.NumberZeroBased;

            RestoreStreamConfig(streamCaps, streamConfig);
            channelConfig.SetStreamConfig(streamConfig);

            byte maxFrameRate = 0;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { maxFrameRate = m_netSdkClient.GetMaxFrameRate(channelConfig, streamNum); }));
            // A maximum of 0 means no usable limit and leaves the frame rate as requested.
            // Otherwise a request of 30 against a maximum of 25 becomes 25 and is pushed into the
            // channel config again.
            if (maxFrameRate > 0 && streamConfig.FrameRate > maxFrameRate)
            {
                streamConfig.FrameRate = maxFrameRate;
                channelConfig.SetStreamConfig(streamConfig);
            }

            bool success = false;
            ushort minBitRate = 0;
            ushort maxBitRate = 0;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.GetReferenceBitRate(channelConfig, streamNum, ref minBitRate, ref maxBitRate); }));
            // With a reference range of 256 to 4096, a request of 8192 becomes 4096 and one of 100
            // becomes 256. When the reference query fails or throws, the config's own
            // ValidateBitRate is used instead.
            if (success)
            {
                if (streamConfig.BitRate < minBitRate)
                {
                    streamConfig.BitRate = minBitRate;
                }
                else if (streamConfig.BitRate > maxBitRate)
                {
                    streamConfig.BitRate = maxBitRate;
                }
            }
            else
            {
                streamConfig.ValidateBitRate(IsNtsc);
            }
        }

        /// <summary>
        /// Reads the channel's motion detection config, applies the enable flag, zone masks and
        /// sensitivities, and writes it back.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_HardwareMotionDetection(ResponseMsg responseMsg, SetConfigParams setConfigParams, int encoderNum)
        {
            bool success = false;
            IDahuaMotionDetectionConfig motionDetectionConfig = null;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.TryGetMotionDetectionConfig(encoderNum, out motionDetectionConfig); }));
            if (responseMsg.IsOk() && success)
            {
                foreach (ParamValuePair pair in setConfigParams.Params)
                {
                    int nIndex = 0;

                    // A one-based Num selects the zone; for example, Num 3 addresses zone index 2.
                    // Without Num, index 0 is used.
                    if (pair.NumSpecified)
                    {
                        nIndex = (int)pair.Num - 1;
                    }
                    switch (pair.ParamEnum)
                    {
                        case ParameterType.MotionDetectionEnabled:
                            // The local enable bit is set before the write to the device. It
                            // changes even if that write later fails.
                            m_motionDetectionEnabled[encoderNum] = bool.Parse(pair.Value);
                            motionDetectionConfig.Enable = bool.Parse(pair.Value);
                            break;

                        case ParameterType.MotionRegionMaskBlocks:
                            motionDetectionConfig.SetMotionZone(pair.Value, nIndex);
                            break;

                        case ParameterType.MotionDetSensitivity:
                            motionDetectionConfig.SetSensibility(pair.Value, nIndex);
                            break;
                    }
                }
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                    () => { m_netSdkClient.SetConfig(motionDetectionConfig); }));
            }
        }

        /// <summary>
        /// Reads the channel config at the audio encoder's zero-based number, sets the format from
        /// AudioCodec, enables audio and writes the config. Nothing is written when AudioCodec is
        /// absent.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_AudioEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps audioEncoderCaps)
        {
            bool success = false;
            bool configChanged = false;
            IDahuaChannelConfig channelConfig = null;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.TryGetChannelConfig((int)audioEncoderCaps.NumberZeroBased, out channelConfig); }));
            if (responseMsg.IsOk() && success)
            {
                foreach (ParamValuePair pair in setConfigParams.Params)
                {
                    ParameterType type = pair.ParamEnum;
                    if (type == ParameterType.AudioCodec)
                    {
                        // Any codec other than the two handled keeps the current format, but audio
                        // is still enabled and the config is still written.
                        switch (pair.Value)
                        {
                            case "g711":
                                channelConfig.AudioFormat = 2;
                                break;

                            // Only supported audio formats are g711 and aac (otherwise audio data is sent back as null and it's rendered in BOM)
                            case "aac":
                                channelConfig.AudioFormat = 4;
                                break;
                        }

                        channelConfig.EnableAudio();
                        configChanged = true;
                    }
                }

                if (configChanged)
                {
                    yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                        () => { m_netSdkClient.SetConfig(channelConfig); }));
                }
            }
        }

        /// <summary>
        /// The optional idle state is sent to the device first. The pin is then marked configured
        /// whether or not the idle state was given or the call succeeded, which is what lets its
        /// alarm changes produce events.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_InputPin(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps inputPinCaps)
        {
            if (setConfigParams.Params.TryGetValue(ParameterType.AlarmInputPinIdleState, out ParamValuePair idleState))
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                {
                    m_netSdkClient.SetInputPinIdleState((int)inputPinCaps.NumberZeroBased, idleState.Value);
                }));
            }
            m_inputPinsConfigured[(int)inputPinCaps.NumberZeroBased] = true;
        }

        protected virtual IEnumerator<ITask> SetConfig_OutputPin(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps outputPinCaps)
        {
            // The output pin's new state is read from the AlarmInputPinState parameter and passed
            // to the SDK as text.
            if (setConfigParams.Params.TryGetValue(ParameterType.AlarmInputPinState, out ParamValuePair pinState))
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                {
                    m_netSdkClient.SetOutputPinState((int)outputPinCaps.NumberZeroBased, pinState.Value);
                }));
            }
        }

        /// <summary>
        /// The serial setters are called directly, outside AsyncAction. If the port is currently
        /// connected, it is then disconnected and reconnected with the current login id.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_SerialPort(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps serialPortCaps)
        {
            foreach (ParamValuePair pair in setConfigParams.Params)
            {
                switch (pair.ParamEnum)
                {
                    case ParameterType.SerialType:
                        m_netSdkClient.SerialPort.SetSerialType(pair.Value);
                        break;
                    case ParameterType.BaudRate:
                        m_netSdkClient.SerialPort.SetBaudRate(pair.Value);
                        break;
                    case ParameterType.SerialPort_DataBits:
                        m_netSdkClient.SerialPort.SetDataBits(pair.Value);
                        break;
                    case ParameterType.SerialPort_Parity:
                        m_netSdkClient.SerialPort.SetParity(pair.Value);
                        break;
                    case ParameterType.SerialPort_StopBits:
                        m_netSdkClient.SerialPort.SetStopBits(pair.Value);
                        break;
                }
            }

            if (m_netSdkClient.SerialPort.Connected)
            {
                // Currently, we need to reconnect after changing the properties above
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, m_netSdkClient.SerialPort.Disconnect));
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.SerialPort.Connect(m_netSdkClient.LoginId); }));
            }
        }

        /////////////////////
        // Events

        private void OnEventTriggered(EventType eventType, byte[] alarmStates)
        {
            if (alarmStates != null)
            {
                m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => ProcessEvent(eventType, alarmStates)));
                return;
            }
            m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => ProcessEvent(eventType)));
        }

        /// <summary>
        /// Queries a full alarm snapshot and diffs the part that matches the event type against the
        /// stored states. Input pins use alarminputcount and motion and video loss use
        /// channelcount. Other event types are ignored.
        /// </summary>
        private IEnumerator<ITask> ProcessEvent(EventType eventType)
        {
            NET_CLIENT_STATE_EX currentState;
            bool success = false;
            ResponseMsg responseMsg = new ResponseMsg();
            currentState = new NET_CLIENT_STATE_EX();
            // This task builds its own response, so a failed query is silently dropped with no
            // event sent.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () => { success = m_netSdkClient.GetCurrentAlarmState(ref currentState); }));
            if (responseMsg.IsOk() && success)
            {
                switch (eventType)
                {
                    case EventType.AlarmInputPinChanged:
                        ProcessAlarmEvent(eventType, ref currentState.alarm, ref m_inputPinStates, currentState.alarminputcount);
                        break;

                    case EventType.MotionDetected:
                        ProcessAlarmEvent(eventType, ref currentState.motiondection, ref m_motionStates, currentState.channelcount);
                        break;

                    case EventType.VideoEncoderSignalChanged:
                        ProcessAlarmEvent(eventType, ref currentState.videolost, ref m_videoLostStates, currentState.channelcount);
                        break;
                }
            }
        }

        /// <summary>
        /// Only CameraTampering is handled. Its payload is taken as the full per-channel state, and
        /// it is sent without comparing to earlier states.
        /// </summary>
        private IEnumerator<ITask> ProcessEvent(EventType eventType, byte[] alarmStates)
        {
            if (alarmStates != null)
            {
                switch (eventType)
                {
                    case EventType.CameraTampering:
                        // Event has full event state
                        // Trigger event info for inputpins or any other event entity if the state value is changed
                        ProcessAlarmEvent(eventType, ref alarmStates, alarmStates.Length);
                        break;
                }
            }
            yield break;
        }

        /// <summary>
        /// Compares old and new states index by index and sends events only for changed entries,
        /// with channel i + 1 and state true when the byte is 1. For example, old [0,0,1] and new
        /// [0,1,0] report channel 2 active and channel 3 inactive.
        /// </summary>
        private void ProcessAlarmEvent(EventType eventType, ref byte[] newAlarm, ref byte[] oldAlarm, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (newAlarm[i] != oldAlarm[i])
                {
                    OnEvent commonEvent = new OnEvent { EventType = eventType};
                    int channel = i + 1;
                    bool state = (newAlarm[i] == 1);

                    switch (eventType)
                    {
                        case EventType.AlarmInputPinChanged:
                            // The bit is tested with the zero-based index, and SendInputPinEvent
                            // then looks up the pin by the one-based channel.
                            if (m_inputPinsConfigured[i])
                            {
                                // Input pins need to be explicitly set before they can trigger events
                                SendInputPinEvent(commonEvent, channel, state);
                            }
                            break;

                        case EventType.MotionDetected:
                            if (m_motionDetectionEnabled[i])
                            {
                                // Motion needs to be enabled to trigger events
                                SendMotionEvent(commonEvent, channel, state);
                            }
                            break;

                        case EventType.VideoEncoderSignalChanged:
                            SendVideoLossEvent(commonEvent, channel, state);
                            break;
                        case EventType.CameraTampering:
                            SendTamperingEvent(commonEvent, channel, state);
                            break;
                    }
                }
            }

            // The stored array is replaced even for changes that were suppressed. A pin configured
            // later therefore reports nothing until its state changes again.
            oldAlarm = newAlarm;
        }

        /// <summary>
        /// Sends one event per channel in the payload without any comparison. SendTamperingEvent
        /// drops inactive states, so only active channels produce events.
        /// </summary>
        private void ProcessAlarmEvent(EventType eventType, ref byte[] newAlarm, int count)
        {
            for (int i = 0; i < count; i++)
            {
                OnEvent commonEvent = new OnEvent { EventType = eventType };
                int channel = i + 1;
                bool state = (newAlarm[i] == 1);

                switch (eventType)
                {
                    case EventType.CameraTampering:
                    {
                        SendTamperingEvent(commonEvent, channel, state);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the input pin by its one-based number and reports "active" or "normal". An unknown
        /// number only logs a warning.
        /// </summary>
        private void SendInputPinEvent(OnEvent inputPinEvent, int channel, bool state)
        {
            var inputPin = m_Caps.GetSubEntityCaps(EntityType.InputPin, channel);
            if (inputPin != null)
            {
                inputPinEvent.Params.UpdateOrAdd(ParameterType.AlarmInputPinState, state ? "active" : "normal");
                inputPinEvent.EntityGuid = inputPin.Guid;
                m_driverCallbacks.SendBackEvent(m_unitGuid, inputPinEvent);
            }
            else
            {
                DebugTrace.Warning("Dahua Driver", UnitGuid, string.Format("Received input pin event for an entity that doesn't exist. Input pin {0}, state: {1}", channel, state));
            }
        }

        /// <summary>
        /// Motion is always reported for region 1 on the encoder with the given one-based number,
        /// as "on" or "off".
        /// </summary>
        private void SendMotionEvent(OnEvent motionEvent, int channel, bool state)
        {
            var videoEncoder = m_Caps.GetSubEntityCaps(EntityType.VideoEncoder, channel);
            if (videoEncoder != null)
            {
                motionEvent.Params.UpdateOrAdd(ParameterType.MotionState, state ? "on" : "off");
                motionEvent.Params.UpdateOrAdd(ParameterType.MotionDetectionRegionNumber, 1);
                motionEvent.EntityGuid = videoEncoder.Guid;
                m_driverCallbacks.SendBackEvent(m_unitGuid, motionEvent);
            }
            else
            {
                DebugTrace.Warning("Dahua Driver", UnitGuid, string.Format("Received motion event for an entity that doesn't exist. Channel {0}, state: {1}", channel, state));
            }
        }

        /// <summary>
        /// A true state means the signal is reported as "lost", and false as "present".
        /// </summary>
        private void SendVideoLossEvent(OnEvent videoLossEvent, int channel, bool state)
        {
            var videoEncoder = m_Caps.GetSubEntityCaps(EntityType.VideoEncoder, channel);
            if (videoEncoder != null)
            {
                videoLossEvent.Params.UpdateOrAdd(ParameterType.VideoSignal, state ? "lost" : "present");
                videoLossEvent.EntityGuid = videoEncoder.Guid;
                m_driverCallbacks.SendBackEvent(m_unitGuid, videoLossEvent);
            }
            else
            {
                DebugTrace.Warning("Dahua Driver", UnitGuid, string.Format("Received video loss event for an entity that doesn't exist. Channel {0}, state: {1}", channel, state));
            }
        }

        /// <summary>
        /// Only the start of tampering is sent, with no extra parameters, against the encoder with
        /// the given one-based number.
        /// </summary>
        private void SendTamperingEvent(OnEvent tamperingEvent, int channel, bool state)
        {
            if (!state)
            {
                // Ignore end of event
                return;
            }

            var videoEncoder = m_Caps.GetSubEntityCaps(EntityType.VideoEncoder, channel);
            if (videoEncoder != null)
            {
                tamperingEvent.EntityGuid = videoEncoder.Guid;
                m_driverCallbacks.SendBackEvent(m_unitGuid, tamperingEvent);
            }
            else
            {
                DebugTrace.Warning("Dahua Driver", UnitGuid, string.Format("Received tampering event for an entity that doesn't exist. Channel {0}", channel));
            }
        }

        /////////////////////
        // Playback

        public override IEnumerator<ITask> DoSendCommand_UnitPlayback(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // All playback subcommands are handled by DahuaUnitPlayback with the same response and
            // command.
            yield return new SafeIterativeTask(() => m_unitPlayback.DoSendCommand(responseMsg, sendCommandParams));
        }

        /////////////////////
        // Stream In

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (entityCaps == null)
            {
                responseMsg.SetErrorEntityNotFound(sendCommandParams.EntityGuid);
                yield break;
            }

            if (entityCaps.Type == EntityType.VideoStream || entityCaps.Type == EntityType.AudioEncoder)
            {
                // A second start for the same guid only logs an error and leaves the response OK.
                if (m_forwarders.ContainsKey(sendCommandParams.EntityGuid))
                {
                    DebugTrace.Error("Dahua Driver", UnitGuid, "Stream already started.");
                    yield break;
                }

                if (!sendCommandParams.Params.TryGetValue(ParameterType.Port, out ParamValuePair portPair))
                {
                    DebugTrace.Error("Dahua Driver", UnitGuid, "No port destination was found for the stream request.");
                    yield break;
                }

                // Every media stream gets its own TCP forwarder to the archiver's IPv4 address and
                // the port from the request. A port value that is not a number makes int.Parse
                // throw.
                var forwarder = new Forwarder(m_connectParams.ArchiverIPv4, int.Parse(portPair.Value), ConnectionType.Tcp, null);

                // The forwarder is registered before connecting; if the connect fails the entry
                // is removed so a later start for this guid is not refused.
                m_forwarders.TryAdd(sendCommandParams.EntityGuid, forwarder);
                if (!forwarder.IsConnected())
                {
                    bool connected = forwarder.Connect();
                    if (!connected)
                    {
                        DebugTrace.Error("Dahua Driver", UnitGuid, "Could not connect to the forwarder.");
                        CloseAndRemoveForwarder(sendCommandParams.EntityGuid);
                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Could not connect to the forwarder.");
                        yield break;
                    }
                }

                // The forwarder is registered on the packetizer under the stream's own guid. The
                // SDK stream is opened only when no play handle exists yet.
                if (entityCaps.Type == EntityType.VideoStream)
                {
                    m_packetizer.SetForwarder(entityCaps.Type, sendCommandParams.EntityGuid, forwarder);

                    if (!m_videoPlayHandles.TryGetValue(entityCaps.Guid, out int playHandle))
                    {
                        // The sdk allows just 1 connection per video stream
                        yield return new SafeIterativeTask(() => StartVideoStream(responseMsg, entityCaps.Guid));
                    }
                }
                else if (entityCaps.Type == EntityType.AudioEncoder)
                {
                    // An audio encoder needs the VideoStreamGuid link stored by
                    // LinkVideoStreamToAudioEncoder. Without it, nothing further is started.
                    if (!entityCaps.InternalParams.TryGetValue(ParameterType.VideoStreamGuid, out ParamValuePair videoStreamGuidPair) ||
                        !Guid.TryParse(videoStreamGuidPair.Value, out Guid videoStreamGuid))
                    {
                        DebugTrace.Error("Dahua Driver", UnitGuid, "Video stream associated with the audio encoder wasn't found.");
                        yield break;
                    }

                    // Audio is registered under the video stream guid, since the audio data
                    // arrives in the buffers of that video stream's play handle.
                    m_packetizer.SetForwarder(entityCaps.Type, videoStreamGuid, forwarder);

                    if (!m_videoPlayHandles.TryGetValue(videoStreamGuid, out int playHandle))
                    {
                        // The sdk allows just 1 connection per video stream
                        yield return new SafeIterativeTask(() => StartVideoStream(responseMsg, videoStreamGuid));
                    }
                    // The handle is looked up again because StartVideoStream may have failed. The
                    // audio encoder then records the shared handle, or its forwarder is removed.
                    if (m_videoPlayHandles.TryGetValue(videoStreamGuid, out playHandle))
                    {
                        m_audioPlayHandles.Add(entityCaps.Guid, playHandle);
                    }
                    else
                    {
                        CloseAndRemoveForwarder(entityCaps.Guid);
                    }
                }
            }
            else if (entityCaps.Type == EntityType.SerialPort)
            {
                // The sdk allows just 1 connection per port, no need to check for it
                m_netSdkClient.SerialPort.SerialPortDataReceived += OnSerialPortDataReceived;
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                    () => { m_netSdkClient.SerialPort.Connect(m_netSdkClient.LoginId); }));
            }
            else if (entityCaps.Type == EntityType.AudioDecoder)
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, m_netSdkClient.StartAudioOut));
            }
        }

        /// <summary>
        /// Closes the forwarder for the entity and stops the shared SDK video stream only when no
        /// other user of its play handle remains.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps entityCaps = m_Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (entityCaps == null)
            {
                responseMsg.SetErrorEntityNotFound(sendCommandParams.EntityGuid);
                yield break;
            }

            if (entityCaps.Type == EntityType.SerialPort)
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, m_netSdkClient.SerialPort.Disconnect));
                m_netSdkClient.SerialPort.SerialPortDataReceived -= OnSerialPortDataReceived;
            }
            else if (entityCaps.Type == EntityType.AudioDecoder)
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, m_netSdkClient.StopAudioOut));
            }
            else
            {
                if (entityCaps.Type == EntityType.AudioEncoder)
                {
                    // For example, if a video stream and its audio encoder were both started on
                    // handle 7, stopping the audio while the video forwarder exists keeps handle 7
                    // open. Only the audio forwarder and its map entry are dropped.
                    if (m_audioPlayHandles.TryGetValue(entityCaps.Guid, out int playHandle))
                    {
                        // Note that multiple audio encoders can rely on the same video stream (video stream provides the connection) but
                        // they cannot rely on the same audio encoder.

                        if (m_videoPlayHandles.TryGetValue(playHandle, out Guid videoStreamGuid))
                        {
                            // A forwarder under the video stream guid means the video itself is
                            // still started, so the SDK stream stays open.
                            if (!m_forwarders.TryGetValue(videoStreamGuid, out IStreamForwarder forwarder))
                            {
                                // Then no video encoders are relying on the video stream; we should close the stream

                                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                                    () => { m_netSdkClient.StopVideoStream(playHandle); }));

                                // Now we can remove the dictionary entry, after closing the stream
                                m_videoPlayHandles.Remove(playHandle);
                            }
                        }

                        CloseAndRemoveForwarder(entityCaps.Guid);

                        m_audioPlayHandles.Remove(playHandle);
                    }
                }
                else if (entityCaps.Type == EntityType.VideoStream)
                {
                    if (m_videoPlayHandles.TryGetValue(entityCaps.Guid, out int playHandle))
                    {
                        // The stream stays open while an audio encoder maps to its handle.
                        // Stopping that audio encoder later closes it, because by then the video
                        // forwarder is gone.
                        if (!m_audioPlayHandles.TryGetValue(playHandle, out Guid audioEncoderGuid))
                        {
                            // Then no audio encoders are relying on the video stream; we should close the stream

                            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                                () => { m_netSdkClient.StopVideoStream(playHandle); }));

                            // Now we can remove the dictionary entry, after closing the stream
                            m_videoPlayHandles.Remove(playHandle);
                        }

                        CloseAndRemoveForwarder(entityCaps.Guid);
                    }
                }
            }
        }

        /////////////////////
        // Serial port

        public override IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The command's hex data is passed to the serial port as given.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.SerialPort.SendData(sendCommandParams.hexData); }));
        }

        /////////////////////
        // Ptz

        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The lookup result is passed on even when it is null, for example for an unknown
            // guid.
            EntityCaps ptz = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.Ptz.ExecuteCommand(sendCommandParams, ptz); }));
        }

        /////////////////////
        // Audio Out

        public override IEnumerator<ITask> DoSendCommand_AudioData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The command's hex data is sent to the unit's audio output as given.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () => { m_netSdkClient.SendAudioData(sendCommandParams.hexData); }));
        }

        /// <summary>
        /// Carries the playback guid that OnDownloadCompleted reports in a DownloadEnded event.
        /// </summary>
        public class DownloadCompletedEventArgs : EventArgs
        {
            private readonly Guid m_playbackGuid;
            public Guid PlaybackGuid => m_playbackGuid;

            public DownloadCompletedEventArgs(Guid playbackGuid)
            {
                m_playbackGuid = playbackGuid;
            }
        }

        public void OnDownloadCompleted(object sender, DownloadCompletedEventArgs eventArgs)
        {
            // Must queue up event, because it comes in from another thread which can't be used for sending responses
            m_dispatcherQueue.Enqueue(Arbiter.FromHandler(() =>
            {
                // The event names the playback guid as its entity, so the receiver can match it to
                // the request that began the download.
                DriverCallbacks.SendBackEvent(UnitGuid, new OnEvent(EventType.DownloadEnded, eventArgs.PlaybackGuid));
            }));
        }

        /// <summary>
        /// Buffers are matched to a video stream guid by play handle and handed to the packetizer.
        /// Handles with no entry, such as one removed by StopStream, are dropped.
        /// </summary>
        private void OnDataReceived(int playHandle, IntPtr buffer, uint bufferSize)
        {
            if (m_videoPlayHandles.TryGetValue(playHandle, out Guid entityGuid))
            {
                m_packetizer.OnDataReceived(entityGuid, buffer, bufferSize);
            }
        }

        /// <summary>
        /// Opens the SDK stream for the zero-based encoder and stream numbers and records its play
        /// handle. A handle of 0 counts as failure.
        /// </summary>
        private IEnumerator<ITask> StartVideoStream(ResponseMsg responseMsg, Guid videoStreamGuid)
        {
            EntityCaps videoStream = m_Caps.GetSubEntityCapsFromGuid(videoStreamGuid);
            if (videoStream == null)
            {
                responseMsg.SetErrorEntityNotFound(videoStreamGuid);
                yield break;
            }

            int playHandle = 0;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                () =>
                {
                    playHandle = m_netSdkClient.StartVideoStream((int)videoStream.ParentCaps.NumberZeroBased, (int)videoStream.NumberZeroBased);
                }));

            // When the call itself succeeded but returned 0, the failure is only logged and the
            // response stays OK. The stream's forwarder is removed in either failure case.
            if (responseMsg.IsOk() && playHandle != 0)
            {
                m_videoPlayHandles.Add(videoStream.Guid, playHandle);
            }
            else
            {
                CloseAndRemoveForwarder(videoStream.Guid);
                DebugTrace.Error("Dahua Driver", UnitGuid, "Failed to start video stream.");
            }
        }
        
        /// <summary>
        /// Removes the entry first, then closes the forwarder if connected. An unknown guid does
        /// nothing and logs nothing.
        /// </summary>
        private void CloseAndRemoveForwarder(Guid entityGuid)
        {
            if (m_forwarders.TryRemove(entityGuid, out IStreamForwarder forwarder))
            {
                if (forwarder.IsConnected())
                {
                    forwarder.Close();
                }
                
                DebugTrace.Info("Dahua Driver", Caps.Guid, string.Format("Removed forwarder for entity: {0}", entityGuid));
            }
        }

        /// <summary>
        /// Gives 0 both for the first entity and for a guid that is not found, so callers cannot
        /// tell the two apart from the result.
        /// </summary>
        public int GetEntityNumberZeroBased(Guid entityGuid)
        {
            uint guid = 0;
            EntityCaps entityCaps = Caps.GetSubEntityCapsFromGuid(entityGuid);
            if (entityCaps != null)
            {
                guid = entityCaps.NumberZeroBased;
            }

            return (int)guid;
        }

        /// <summary>
        /// Received serial data is always attributed to serial port 1. It is sent straight back as
        /// GenericData without queueing on the dispatcher, unlike alarm and download events.
        /// </summary>
        private void OnSerialPortDataReceived(byte[] data)
        {
            EntityCaps serialPortCaps = Caps.GetSubEntityCaps(EntityType.SerialPort, 1);
            if (serialPortCaps != null)
            {
                OnEvent evnt = new OnEvent();
                evnt.EventType = EventType.GenericData;
                evnt.EntityGuid = serialPortCaps.Guid;
                evnt.hexData = data;
                m_driverCallbacks.SendBackEvent(UnitGuid, evnt);
            }
        }
    }
}
