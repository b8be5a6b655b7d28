/*
 * Adapts one capture board, reached through an SDK client, to the unit-driver framework as a
 * single unit with video encoders, video streams, audio encoders, input and output pins and an
 * optional serial port. GetCapabilities queries the board, fills the capability configuration and
 * builds Caps. DoPostGetCapabilitiesSetup then reads that Caps to record the board serial number
 * and the default stream resolutions, so it must run afterwards. UnitReady attaches the SDK event
 * handlers, which turn board notifications into framework events addressed to the matching
 * sub-entity. Stream start and stop share one dictionary of packet forwarders keyed by entity
 * GUID, and SetConfig picks a per-entity-type handler that forwards the parameters to the SDK.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;

using Microsoft.Ccr.Core;

using PacketForwarder;

using StretchSDKWrapper;

using UnitDriverBase;

using UnitDriverCommon;

namespace StretchUnitDriver
{
    /// <summary>
    /// Each board operation runs inside a SafeIterativeTask wrapping AsyncAction.Execute, so a
    /// failure is reported through the ResponseMsg passed in. Results come back into captured
    /// locals, including those set by SDK callbacks.
    /// </summary>
    class StretchUnit : AbstractUnit
    {
        #region Members
        /// <summary>
        /// Shared SDK client supplied by the caller; the unit only subscribes and unsubscribes its
        /// handlers and does not dispose it.
        /// </summary>
        readonly StretchSDKClient m_stretchSDK;

        /// <summary>
        /// Board serial number recorded in DoPostGetCapabilitiesSetup; Ping compares the board's
        /// current serial number against it to detect a missing or swapped board.
        /// </summary>
        string m_deviceId;
        /// <summary>
        /// Set from the capability callback in GetCapabilities. It decides whether one serial port
        /// instance or none is advertised, and it gates SetConfig_SerialPort.
        /// </summary>
        bool m_serialPortSupported = false;

        /// <summary>
        /// Active forwarders keyed by the GUID of the stream or audio encoder entity. A key present
        /// means the stream counts as started, and StopStream removes it.
        /// </summary>
        ConcurrentDictionary<Guid, IStreamForwarder> m_currentStreams;

        /// <summary>
        /// Raised by GetCapabilities when driver and firmware short versions differ, and cleared
        /// after UnitReady reports it once.
        /// </summary>
        bool m_firmwareMismatch = false;
        #endregion Members

        #region Constructors/Destructor
        public StretchUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, StretchSDKClient stretchSDK, DispatcherQueue dispatcherQueue) :
            base(connectParams, driver, dispatcherQueue)
        {
            m_stretchSDK = stretchSDK;

            m_currentStreams = new ConcurrentDictionary<Guid, IStreamForwarder>();
        }

        bool m_isDisposed;
        /// <summary>
        /// Detaches the four SDK event handlers only on the first explicit dispose, so the shared
        /// client stops calling into a disposed unit. The base implementation is still called on
        /// every invocation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // unsubscribe from the events from the stretch SDK
                    m_stretchSDK.InputPinEventReceived -= ProcessInputPinEvent;
                    m_stretchSDK.VideoSignalChangeEventReceived -= ProcessVideoSignalChangeEvent;
                    m_stretchSDK.MotionDetectionEventReceived -= ProcessMotionDetectionEvent;
                    m_stretchSDK.ReadUartDataEventReceived -= ProcessSerialDataEvent;
                }

                m_isDisposed = true;
                // base.Dispose(disposing) (is called at the end of the method).
                // do not call a finalizer since we implement IDispose pattern in the base class.
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }
        #endregion Constructors/Destructor

        #region IUnitDriver Implementation
        #region GetCapabilities
        /// <summary>
        /// Fills the capability configuration in a fixed order. The board name is read first
        /// because the driver lookup searches for it, and the encoder and pin counts must come back
        /// before the sub-entity instance counts are set. Caps is built last from the finished
        /// configuration.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            EntityCapsConfiguration unitConfiguration = m_capsBuilder.Configuration;
            string boardName = string.Empty;

            // The board name becomes both the device model and the printer name capability; if the
            // call fails it stays empty.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
            {
                boardName = m_stretchSDK.GetBoardProductName();
            }));

            unitConfiguration.Capabilities.UpdateOrAdd(ParameterType.DeviceModel, boardName);
            unitConfiguration.Capabilities.UpdateOrAdd(ParameterType.PrinterName, boardName);

            // Now grab the back end driver version and see if it matches the firmware version in the board.
            // The driver version is obtained by querying the OS's installed driver directly.
            string installedDriverVersion = GetInstalledDriverVersion(boardName);
            // The driver lookup and this firmware read run directly on the iterator, outside the
            // SafeIterativeTask wrapping the other SDK calls.
            string boardFirmwareVersion = m_stretchSDK.GetFirmwareVersion();
            string firmwareVersion = GetShortVersionNumber(boardFirmwareVersion);

            // If the driver and firmware versions do not match, a warning message
            // will be sent.
            string strVersionInfo = string.Empty;
            if (!firmwareVersion.Equals(GetShortVersionNumber(installedDriverVersion)))
            {
                // On mismatch the full strings of both versions are published, and the flag makes
                // UnitReady return a warning.
                strVersionInfo = $"Driver: {installedDriverVersion} / Firmware: {boardFirmwareVersion}";
                m_firmwareMismatch = true;
            }
            else
            {
                strVersionInfo = firmwareVersion;
            }

            unitConfiguration.Capabilities.UpdateOrAdd(ParameterType.Unit_FirmwareVersion, strVersionInfo);

            int numberOfVideoEncoder = 0;
            int numberOfAudioEncoder = 0;
            int numberOfInputPin = 0;
            int numberOfOutputPin = 0;

            // The SDK reports all four counts and serial support through one callback; the locals
            // stay zero if it is not called.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
            {
                // The m_serialPortSupported flag is set during the Capabilities retrieval:
                m_stretchSDK.GetCapabilities((int nbVideo, int nbAudio, int nbInputpin, int nbOutputpin, bool serialSupported) =>
                {
                    numberOfVideoEncoder = nbVideo;
                    numberOfAudioEncoder = nbAudio;
                    numberOfInputPin = nbInputpin;
                    numberOfOutputPin = nbOutputpin;
                    m_serialPortSupported = serialSupported;
                });
            }));

            EntityCapsConfiguration encCaps = unitConfiguration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            // Encoder resolution and frame-rate capabilities are filled only when the board
            // reports at least one video encoder.
            if (encCaps != null && numberOfVideoEncoder > 0)
            {
                encCaps.NumberOfInstances = numberOfVideoEncoder;
                encCaps.NumberOfInstancesSpecified = true;

                // Get supported resolutions from board
                string supportedResolutions = string.Empty;
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                {
                    supportedResolutions = m_stretchSDK.GetSupportedResolutions();
                }));

                // Analog mode (PAL and NTSC only apply to analog, not digital cameras)
                bool isNtsc = true;
                // Defaults to NTSC if the query does not set it.
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                {
                    isNtsc = m_stretchSDK.IsNtsc();
                }));

                encCaps.Capabilities.UpdateOrAdd(ParameterType.Encoding, isNtsc ? "ntsc" : "pal");

                var videoStreamCapsConfigs = encCaps.GetSubEntityCapsConfigurationList(EntityType.VideoStream);
                foreach (EntityCapsConfiguration videoStreamCapConfig in videoStreamCapsConfigs)
                {
                    videoStreamCapConfig.Capabilities.UpdateOrAdd(ParameterType.ResolutionValues, supportedResolutions);
                    // The frame-rate list runs from 1 to the standard's maximum: NTSC gives
                    // "1,2,...,30" and PAL gives "1,2,...,25".
                    string strFrameRate = string.Join(",", Enumerable.Range(1, isNtsc ? 30 : 25));
                    videoStreamCapConfig.Capabilities.UpdateOrAdd(ParameterType.FramesPerSecondValues, strFrameRate);
                }
            }

            //virtual inputpin
            EntityCapsConfiguration inputPinCaps = unitConfiguration.GetSubEntityCapsConfiguration(EntityType.InputPin);
            // Pin and serial sections are skipped when the configuration has no such entity. A
            // count of zero is still written, so the pins are advertised as having no instances.
            if (inputPinCaps != null)
            {
                inputPinCaps.NumberOfInstances = numberOfInputPin;
                inputPinCaps.NumberOfInstancesSpecified = true;
            }

            //virtual outputpin
            EntityCapsConfiguration outputPinCaps = unitConfiguration.GetSubEntityCapsConfiguration(EntityType.OutputPin);
            if (outputPinCaps != null)
            {
                outputPinCaps.NumberOfInstances = numberOfOutputPin;
                outputPinCaps.NumberOfInstancesSpecified = true;
            }

            //virtual serial port
            EntityCapsConfiguration serialCaps = unitConfiguration.GetSubEntityCapsConfiguration(EntityType.SerialPort);
            if (serialCaps != null)
            {
                // The serial port is advertised as a single instance or none, from the flag set in
                // the capability callback above.
                serialCaps.NumberOfInstances = m_serialPortSupported ? 1 : 0;
                serialCaps.NumberOfInstancesSpecified = true;
            }
            // Caps is replaced here, so code that uses Caps, such as DoPostGetCapabilitiesSetup
            // and the event handlers, needs this method to have completed.
            Caps = CapsBuilder.BuildEntityCaps(UnitGuid, EntityCapsBuilder.GuidScheme.Default, null);
        }
        #endregion GetCapabilities

        #region DoPostGetCapabilitiesSetup
        /// <summary>
        /// Runs after Caps is built: it records the board serial number for Ping, adds each
        /// encoder's current video attributes to its parameters, and seeds every stream with a
        /// default resolution.
        /// </summary>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            // If the callback is not invoked, m_deviceId keeps its previous value, which is null
            // before the first call.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
            {
                // get deviceId
                m_stretchSDK.GetBoardSerialNumber((string serialNumber) =>
                {
                    m_deviceId = serialNumber;
                });
            }));

            //Get information
            string maxResolution = string.Empty;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                maxResolution = m_stretchSDK.GetMaxResolutionString()));

            string minResolution = string.Empty;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                minResolution = m_stretchSDK.GetMinResolutionString()));

            // Both resolution strings are read once and shared by every encoder.
            List<EntityCaps> encoderCapsConfigs = Caps.GetSubEntityCapsList(EntityType.VideoEncoder);
            foreach (EntityCaps encoderCaps in encoderCapsConfigs)
            {
                //Get the current video attributes of this specific encoder
                ParamValuePairContainer videoAttributeParams = null;
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                {
                    //Get the video attributes and then add them to the capabilities
                    videoAttributeParams = m_stretchSDK.GetVideoAttributesConfig((int)encoderCaps.NumberZeroBased);
                }));

                // A null attribute container, either returned by the SDK or left by a failed call,
                // adds nothing.
                if (videoAttributeParams != null)
                {
                    encoderCaps.Params.AddRange(videoAttributeParams);
                }

                // Streams of an encoder are taken in list order.
                List<EntityCaps> streamCapsConfigs = encoderCaps.GetSubEntityCapsList(EntityType.VideoStream);

                //Get the max resolution by default
                for (int i = 0; i < streamCapsConfigs.Count; i++)
                {
                    // The first stream gets the maximum resolution and every later one the
                    // minimum: with three streams, stream 0 gets max and streams 1 and 2 get min.
                    streamCapsConfigs[i].Params.UpdateOrAdd
                    (
                        ParameterType.VideoInput_Stream_Resolution,
                        i == 0 ? maxResolution : minResolution
                    );
                }
            }
        }
        #endregion DoPostGetCapabilitiesSetup

        #region SendCommand
        #region UnitReady
        /// <summary>
        /// Subscribes to the board events and delivers any pending firmware warning with this
        /// response.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Removing each handler before adding it keeps a repeated UnitReady from attaching the
            // same handler twice, which would duplicate every event.
            m_stretchSDK.InputPinEventReceived -= ProcessInputPinEvent;
            m_stretchSDK.VideoSignalChangeEventReceived -= ProcessVideoSignalChangeEvent;
            m_stretchSDK.MotionDetectionEventReceived -= ProcessMotionDetectionEvent;
            m_stretchSDK.ReadUartDataEventReceived -= ProcessSerialDataEvent;
            m_stretchSDK.InputPinEventReceived += ProcessInputPinEvent;
            m_stretchSDK.VideoSignalChangeEventReceived += ProcessVideoSignalChangeEvent;
            m_stretchSDK.MotionDetectionEventReceived += ProcessMotionDetectionEvent;
            m_stretchSDK.ReadUartDataEventReceived += ProcessSerialDataEvent;

            // The warning is attached to whichever UnitReady response first sees the flag and then
            // cleared, so later UnitReady commands return no warning until GetCapabilities sets it
            // again.
            if (m_firmwareMismatch) // We have a warning to send:
            {
                responseMsg.SetErrorInfo(StatusCode.Warning, "The board firmware doesn't match with the installed driver.");
                m_firmwareMismatch = false; // Flip it back to false so we don't send the warning again.
            }
            yield break;
        }
        #endregion UnitReady

        #region GetInputPinInitialState
        /// <summary>
        /// Answers only for an input-pin entity; any other GUID yields a response with no status or
        /// parameters set here.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetInputPinInitialState(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps inputPinCaps = m_Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (inputPinCaps != null && inputPinCaps.Type == EntityType.InputPin)
            {
                bool isTriggered = false;
                // A failed read leaves isTriggered false, so the pin is reported as open.
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                {
                    isTriggered = m_stretchSDK.GetInputPinState((int)inputPinCaps.NumberZeroBased);
                }));

                //Fill the data for the response message and set the status code
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                ((OnCommand)responseMsg.ResponseParams).Params.Add(new ParamValuePairResponse(ParameterType.Triggered, isTriggered ? "close" : "open"));
            }
        }
        #endregion GetInputPinInitialState

        #region Ping
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            string currentDeviceId = string.Empty;

            // Reads the serial number again rather than trusting the stored one, so a board that
            // stopped answering or was replaced shows up as a mismatch.
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
            {
                m_stretchSDK.GetBoardSerialNumber((string serialNumber) =>
                {
                    currentDeviceId = serialNumber;
                });
            }));

            // The comparison ignores case. If the callback never fires, the empty string is
            // compared against the stored serial number, which leads to the failure branch when a
            // serial number was stored.
            if (string.Compare(currentDeviceId, m_deviceId, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                DebugTrace.Info("Stretch", UnitGuid, $"Ping succeeded. DeviceId: {m_deviceId}");
            }
            else
            {
                DebugTrace.Error("Stretch", UnitGuid, $" Expected DeviceID: {m_deviceId} Current DeviceID: {currentDeviceId}");
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, $"The device is not in a working state");
            }
        }
        #endregion Ping

        #region StartStream
        /// <summary>
        /// Starts an audio encoder or a video stream by creating a UDP forwarder to the archiver,
        /// handing it to the SDK, connecting it, then issuing the start command.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Here we handle both audio and video streams.
            EntityCaps streamCaps = m_Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // Entities of other types, or unknown GUIDs, return without setting any error.
            if (streamCaps is null || !(streamCaps.Type == EntityType.VideoStream || streamCaps.Type == EntityType.AudioEncoder))
            {
                yield break;
            }

            // Check if the stream is already started:
            if (m_currentStreams.ContainsKey(sendCommandParams.EntityGuid))
            {
                // A second start for the same entity is rejected, because the key stays in
                // m_currentStreams until StopStream removes it.
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Stretch: The stream is already started.");
                yield break;
            }

            Forwarder forwarder = null;

            // Of the protocol values, only "unicast_udp" is accepted, and it needs a destination
            // port parameter; each missing piece gets its own InvalidParameter message.
            if (sendCommandParams.Params.TryGetValue(ParameterType.ProtocolType, out ParamValuePair paramProtocolType))
            {
                if (paramProtocolType.Value == "unicast_udp")
                {
                    if (sendCommandParams.Params.TryGetValue(ParameterType.NetworkPortDestination, out ParamValuePair paramPort))
                    {
                        // The port text goes through int.Parse, so a non-numeric value throws
                        // here.
                        forwarder = new Forwarder(m_connectParams.ArchiverIPv4, int.Parse(paramPort.Value), PacketForwarder.ConnectionType.Udp, null);
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Stretch: No port destination was found for the stream request.");
                        yield break;
                    }
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Stretch: No implemented delivery protocol was found for the stream request.");
                    yield break;
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Stretch: No delivery protocol was found for the stream request.");
                yield break;
            }
            // The forwarder is registered before the SDK calls and the connect attempt, and the
            // early returns below do not remove it.
            m_currentStreams[sendCommandParams.EntityGuid] = forwarder;

            if (streamCaps.Type == EntityType.AudioEncoder)
            {
                // An audio stream is addressed by the encoder's own zero-based index.
                var channelId = streamCaps.NumberZeroBased;
                // Configure the forwarder:
                yield return new SafeIterativeTask(() =>
                    AsyncAction.Execute(responseMsg, () => m_stretchSDK.SetAudioForwarder((int)channelId, forwarder)));

                // The forwarder is handed to the SDK before connecting. Connect is attempted only
                // if it is not already connected, and the start command is sent only once a
                // connection exists.
                if (!forwarder.IsConnected() && !forwarder.Connect())
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Stretch: Could not connect to the audio stream forwarder.");
                    yield break;
                }

                // Send the start command and provide the forwarder.
                yield return new SafeIterativeTask(() =>
                    AsyncAction.Execute(responseMsg, () => m_stretchSDK.StartAudioStream((int)channelId)));
            }
            else if (streamCaps.Type == EntityType.VideoStream)
            {
                // A video stream is addressed by its parent encoder's index as the channel and its
                // own index within that encoder: the second stream of the first encoder is channel
                // 0, stream 1.
                var channelId = streamCaps.ParentCaps.NumberZeroBased;
                var streamId = streamCaps.NumberZeroBased;
                // Configure the forwarder:
                yield return new SafeIterativeTask(() =>
                    AsyncAction.Execute(responseMsg, () => m_stretchSDK.SetVideoForwarder((int)channelId, (int)streamId, forwarder)));

                if (!forwarder.IsConnected() && !forwarder.Connect())
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Stretch: Could not connect to the video stream forwarder.");
                    yield break;
                }

                // Send the start command and provide the forwarder.
                yield return new SafeIterativeTask(() =>
                    AsyncAction.Execute(responseMsg, () => m_stretchSDK.StartVideoStream((int)channelId, (int)streamId, null)));
            }
        }

        #endregion StartStream

        #region StopStream
        /// <summary>
        /// Undoes StartStream for the same entity types: it removes the forwarder, closes it if
        /// connected, then sends the stop command on the same channel and stream indices.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps entityCaps = m_Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // Unknown GUIDs and entity types other than the two streamable ones are ignored
            // silently.
            if (entityCaps is null || !(entityCaps.Type == EntityType.VideoStream || entityCaps.Type == EntityType.AudioEncoder))
            {
                yield break;
            }

            // Check if stream has already stopped:
            if (m_currentStreams.TryRemove(sendCommandParams.EntityGuid, out IStreamForwarder forwarder))
            {
                // Disconnect forwarder if connected.
                if (forwarder.IsConnected())
                {
                    // The forwarder is closed before the SDK is told to stop.
                    forwarder.Close();
                }

                // An entity with no registered forwarder skips both the close and the stop
                // command, so a repeated stop is a no-op.
                if (entityCaps.Type == EntityType.AudioEncoder)
                {
                    // Send the STOP command.
                    var channelId = entityCaps.NumberZeroBased;
                    yield return new SafeIterativeTask(() =>
                        AsyncAction.Execute(responseMsg, () => m_stretchSDK.StopAudioStream((int)channelId)));
                }
                else if (entityCaps.Type == EntityType.VideoStream)
                {
                    // Send the STOP command.
                    var channelId = entityCaps.ParentCaps.NumberZeroBased;
                    // Indices are derived exactly as in StartStream, so the stop reaches the
                    // channel and stream that were started.
                    var streamId = entityCaps.NumberZeroBased;
                    yield return new SafeIterativeTask(() =>
                        AsyncAction.Execute(responseMsg, () => m_stretchSDK.StopVideoStream((int)channelId, (int)streamId, null)));
                }
            }
        }
        #endregion StopStream

        #region SerialData
        /// <summary>
        /// Writes raw bytes to the board UART. A command without data does nothing and reports no
        /// error.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            byte[] data = sendCommandParams.hexData;
            if (data != null)
            {
                // Starts false, so a failed call or a callback that never runs is reported as an
                // error.
                bool success = false;
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                {
                    m_stretchSDK.WriteUart(data, (bool successReturn) =>
                    {
                        success = successReturn;
                    });
                }));

                if (!success)
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure,
                        "Stretch SDK returned an error while sending serial data.");
                }
            }
        }
        #endregion SerialData

        #endregion SendCommand

        #region SetConfig

        #region SetConfig
        /// <summary>
        /// Resolves the target entity, where the unit's own GUID selects the unit caps, and
        /// dispatches to the handler for its type.
        /// </summary>
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("Stretch", m_unitGuid, "DoSetConfig: Entry.");

            //Get the current entity caps
            EntityCaps currentEntityCaps = m_Caps.Guid == setConfigParams.EntityGuid ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (currentEntityCaps == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Entity capabilities are null");
                DebugTrace.Error("Stretch", m_unitGuid, "DoSetConfig: Entity capabilities are null");
                yield break;
            }

            // Types without a case, including the unit itself and input pins, fall through with
            // only the entry and exit traces.
            switch (currentEntityCaps.Type)
            {
                case EntityType.AudioEncoder:
                    yield return new SafeIterativeTask(() => SetConfig_AudioEncoder(responseMsg, setConfigParams, currentEntityCaps));
                    break;
                case EntityType.VideoStream:
                    yield return new SafeIterativeTask(() => SetConfig_VideoStream(responseMsg, setConfigParams, currentEntityCaps));
                    break;
                case EntityType.OutputPin:
                    yield return new SafeIterativeTask(() => SetConfig_OutputPin(responseMsg, setConfigParams, currentEntityCaps));
                    break;
                case EntityType.VideoEncoder:
                    yield return new SafeIterativeTask(() => SetConfig_VideoEncoder(responseMsg, setConfigParams, currentEntityCaps));
                    break;
                case EntityType.SerialPort:
                    yield return new SafeIterativeTask(() => SetConfig_SerialPort(responseMsg, setConfigParams, currentEntityCaps));
                    break;
            }

            DebugTrace.Info("Stretch", m_unitGuid, "DoSetConfig: Exit.");
        }
        #endregion SetConfig

        #region SetConfig_VideoStream
        /// <summary>
        /// Applies stream parameters through the SDK. The resolution is read first so that a
        /// rejected change can be reported with the value the stream had before.
        /// </summary>
        protected IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps streamCaps)
        {
            var channelId = streamCaps.ParentCaps.NumberZeroBased;
            var streamId = streamCaps.NumberZeroBased;

            // Starts false, so a failed set call or a missing callback takes the warning path.
            bool success = false;
            string originalResolution = string.Empty;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                m_stretchSDK.GetResolution((int)channelId, (int)streamId, (string originalResolutionReturn) =>
                {
                    originalResolution = originalResolutionReturn;
                })));
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                m_stretchSDK.SetConfig_VideoStream((int)channelId, (int)streamId, setConfigParams, (bool successReturn) =>
                {
                    success = successReturn;
                })));

            // On failure the response carries a warning instead of an error, so the command is not
            // treated as failed.
            if (!success)
            {
                responseMsg.SetErrorInfo(StatusCode.Warning, "Video configuration is invalid. Original resolution was restored.");
                // The event is sent only when the earlier read returned a resolution, and it
                // carries the value read before the change.
                if (!string.IsNullOrEmpty(originalResolution))
                {
                    // The event is addressed to the stream's GUID and sent through the driver
                    // callbacks separately from this response.
                    OnEvent evnt = new OnEvent(EventType.StreamVideoInfoChanged, setConfigParams.EntityGuid);
                    evnt.Params.UpdateOrAdd(ParameterType.VideoInput_Stream_Resolution, originalResolution); // for coalesce driver
                    m_driverCallbacks.SendBackEvent(responseMsg.UnitGuid, evnt);
                }
            }
        }
        #endregion SetConfig_VideoStream

        #region SetConfig_AudioEncoder
        /// <summary>
        /// Forwards audio parameters to the SDK for the encoder's channel.
        /// </summary>
        protected IEnumerator<ITask> SetConfig_AudioEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps streamCaps)
        {
            // The channel comes from the encoder's own index, as in StartStream. The success
            // result is captured but produces no error.
            var channelId = streamCaps.NumberZeroBased;

            bool success = false;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                m_stretchSDK.SetConfig_AudioEncoder((int)channelId, setConfigParams, (bool successReturn) =>
                {
                    success = successReturn;
                })));
        }
        #endregion SetConfig_AudioEncoder

        #region SetConfig_OutputPin
        /// <summary>
        /// Drives an output pin from the Triggered parameter; without that parameter nothing is
        /// sent to the board.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_OutputPin(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps outputPinCaps)
        {
            // Get the triggered value from the SetConfig
            if (setConfigParams.Params.TryGetValue(ParameterType.Triggered, out ParamValuePair triggerValue))
            {
                // Only "close", in any case, closes the pin; "open" and any other value open it.
                bool triggered = string.Equals(triggerValue.Value, "close", StringComparison.CurrentCultureIgnoreCase);
                yield return new SafeIterativeTask(() =>
                    AsyncAction.Execute(responseMsg, () => m_stretchSDK.TriggerOutputPin((int)outputPinCaps.NumberZeroBased, triggered)));
            }
        }
        #endregion SetConfig_OutputPin

        #region SetConfig_VideoEncoder
        /// <summary>
        /// Applies encoder-level video attributes on the encoder's channel, and a rejection, or a
        /// callback that never runs, is reported as a warning.
        /// </summary>
        protected IEnumerator<ITask> SetConfig_VideoEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps videoEncoderCaps)
        {
            var channelId = videoEncoderCaps.NumberZeroBased;

            bool success = false;
            yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                m_stretchSDK.SetConfig_VideoEncoder((int)channelId, setConfigParams, (bool successReturn) =>
                {
                    success = successReturn;
                })));

            if (!success)
            {
                responseMsg.SetErrorInfo(StatusCode.Warning, "Video attributes configuration is invalid");
            }
        }
        #endregion SetConfig_VideoEncoder

        #region SetConfig_SerialPort
        /// <summary>
        /// Configures the board serial port, but only when the board reported serial support in
        /// GetCapabilities.
        /// </summary>
        protected IEnumerator<ITask> SetConfig_SerialPort(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps serialEncoderCaps)
        {
            bool success = false;
            // The entity is looked up again in Caps by GUID and must be a serial port; otherwise
            // the method returns without calling the SDK or setting any status.
            EntityCaps serialCaps = Caps.GetSubEntityCapsFromGuid(serialEncoderCaps.Guid);
            if (serialCaps != null && serialCaps.Type == EntityType.SerialPort && m_serialPortSupported)
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg, () =>
                    m_stretchSDK.SetConfig_SerialPort(setConfigParams, (bool successReturn) =>
                    {
                        success = successReturn;
                    })));
                if (!success)
                {
                    responseMsg.SetErrorInfo(StatusCode.Warning, "Serial port configuration is invalid");
                }
            }
        }
        #endregion SetConfig_SerialPort

        #endregion SetConfig

        #region Stop
        /// <summary>
        /// Adds nothing of its own; it runs the base Stop as a nested task.
        /// </summary>
        public override IEnumerator<ITask> Stop()
        {
            yield return new SafeIterativeTask(base.Stop);
        }
        #endregion Stop
        #endregion IUnitDriver Implementation

        #region Event Handlers
        /// <summary>
        /// Turns an input pin change into an AlarmInputPinChanged event for that pin's entity,
        /// addressed to the unit.
        /// </summary>
        void ProcessInputPinEvent(int inputPinNumber, bool isTriggered)
        {
            // The SDK gives a zero-based pin index while the lookup takes index plus one: SDK pin
            // 0 is looked up as number 1. An index with no matching entity is dropped.
            EntityCaps inputPinCaps = Caps.GetSubEntityCaps(EntityType.InputPin, inputPinNumber + 1);
            if (inputPinCaps != null)
            {
                OnEvent evnt = new OnEvent(EventType.AlarmInputPinChanged, inputPinCaps.Guid);
                evnt.Params.UpdateOrAdd(ParameterType.Triggered, isTriggered ? "close" : "open");
                m_driverCallbacks.SendBackEvent(Caps.Guid, evnt);
            }
        }

        /// <summary>
        /// Reports loss or return of the video signal for an encoder, using the same plus-one
        /// lookup; unknown encoders are dropped.
        /// </summary>
        void ProcessVideoSignalChangeEvent(int videoEncoderNumber, bool hasSignal)
        {
            EntityCaps videoEncoderCaps = Caps.GetSubEntityCaps(EntityType.VideoEncoder, videoEncoderNumber + 1);
            if (videoEncoderCaps != null)
            {
                OnEvent evnt = new OnEvent(EventType.VideoEncoderSignalChanged, videoEncoderCaps.Guid);
                evnt.Params.UpdateOrAdd(ParameterType.SourceSignal, hasSignal ? "present" : "lost");
                m_driverCallbacks.SendBackEvent(Caps.Guid, evnt);
            }
        }

        /// <summary>
        /// Reports motion for an encoder as status, zone and value parameters. Zone and value are
        /// passed through as the SDK gave them; only the encoder index is shifted by one.
        /// </summary>
        void ProcessMotionDetectionEvent(int videoEncoderNumber, int zoneNumber, bool hasMotion, int motionValue)
        {
            EntityCaps videoEncoderCaps = Caps.GetSubEntityCaps(EntityType.VideoEncoder, videoEncoderNumber + 1);
            if (videoEncoderCaps != null)
            {
                OnEvent evnt = new OnEvent(EventType.MotionDetected, videoEncoderCaps.Guid);
                evnt.Params.Add(new ParamValuePair(ParameterType.MotionStatus, hasMotion ? "on" : "off"));
                evnt.Params.Add(new ParamValuePair(ParameterType.MotionZone, zoneNumber));
                evnt.Params.Add(new ParamValuePair(ParameterType.MotionValue, motionValue));
                m_driverCallbacks.SendBackEvent(Caps.Guid, evnt);
            }
        }

        /// <summary>
        /// Forwards received UART bytes as a GenericData event on the first serial port entity; the
        /// board index is not used.
        /// </summary>
        void ProcessSerialDataEvent(int nBoardIndex, int dataCount, byte[] data)
        {
            // Empty or null reads are ignored, and without a serial port entity the data is
            // dropped.
            if (dataCount > 0 && data != null)
            {
                DebugTrace.Info("Stretch", UnitGuid, $"ProcessSerialData");
                EntityCaps serialCaps = Caps.GetSubEntityCaps(EntityType.SerialPort, 1);
                Guid serialPortGuid = (serialCaps != null) ? serialCaps.Guid : Guid.Empty;
                if (serialPortGuid != Guid.Empty)
                {
                    OnEvent evnt = new OnEvent(EventType.GenericData, serialPortGuid);
                    // Only the first dataCount bytes are sent, each as two uppercase hex digits
                    // with no separator: bytes 0x0A and 0xFF with dataCount 2 give "0AFF".
                    evnt.Params.Add(new ParamValuePair(ParameterType.Data, string.Concat(data.Take(dataCount).Select(b => b.ToString("X2")))));
                    m_driverCallbacks.SendBackEvent(Caps.Guid, evnt);
                }
            }
        }
        #endregion Event Handlers

        #region Helpers
        /// <summary>
        /// Keeps at most the first two dot-separated parts of a version string, returning empty for
        /// null or empty input.
        /// </summary>
        string GetShortVersionNumber(string strFullVersionNumber)
        {
            string strRet = string.Empty;

            if (!string.IsNullOrEmpty(strFullVersionNumber) && strFullVersionNumber.Split('.').Length > 0)
            {
                strRet = strFullVersionNumber.Split('.')
                    .Take(2)
                    .Aggregate((s1, s2) => s1 + "." + s2)
                    .Trim('.');
            }
            return strRet;
        }

        /// <summary>
        /// Looks up the installed driver version through WMI and returns empty when no signed
        /// driver entry matches.
        /// </summary>
        string GetInstalledDriverVersion(string strBoardName)
        {
            string strRet = string.Empty;

            // The query is limited to signed PnP drivers from one manufacturer; each row's device
            // name is then tested against the board name.
            ManagementObjectSearcher searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_PnPSignedDriver WHERE Manufacturer='Stretch, Inc.'");

            ManagementObjectCollection collection = searcher.Get();

            if (collection.Count > 0)
            {
                // Every entry is scanned, so when several device names contain the board name, the
                // last one's version is returned.
                foreach (ManagementObject driver in collection)
                {
                    string strDeviceName = driver["DeviceName"] as string;

                    // The driver is listed under a friendly name that contains the model.
                    if (!String.IsNullOrEmpty(strDeviceName) && strDeviceName.Contains(strBoardName))
                    {
                        // A missing or non-string DriverVersion value gives null here.
                        strRet = driver["DriverVersion"] as string;
                    }
                }
            }

            return strRet;
        }
        #endregion Helpers
    }
}
