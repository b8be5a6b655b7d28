/*
 * Drives a networked camera unit over HTTP parameter requests: it reads the device's capabilities
 * into Caps, pushes configuration changes, answers driver commands and turns incoming alarm
 * callbacks into driver events. Nearly every device exchange goes through
 * SendMsgWithParameterList, where a Fill delegate builds a list of parameter/action pairs that
 * m_Retriever sends and whose reply pairs come back in a BaslerHttpResponseMsg. GetCapabilities
 * has to run first, because it fills the encoder slot map, the per-slot and general reply lists
 * and the cropping helper that setup, configuration, stream URIs and multicast caps depend on.
 * Behavior splits on UnitModel, and alarm callbacks are ignored until the UnitReady command
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Microsoft.Ccr.Core;

using Cameras.Common.Parameters;

using UnitDriverBase;

using UnitDriverCommon;



namespace BaslerUnitDriver
{
    /// <summary>
    /// Holds per-unit device state on top of AbstractUnit: the stream-to-slot map, cached device
    /// replies, cropping data, serial clients and the pending motion alarm. The Do* overrides are
    /// CCR iterator tasks. The code reads each reply right after the yield return of its
    /// SafeIterativeTask, so it relies on that task having finished before the next step runs.
    /// </summary>
    internal class BaslerUnit : AbstractUnit
    {
        /// <summary>
        /// Appends parameter/action pairs to the outgoing request list. SendMsgWithParameterList
        /// runs it just before sending and sends nothing if it adds no pairs.
        /// </summary>
        private delegate void Fill(BaslerMsgValuePairList lists);

        /// <summary>
        /// BIP2 is the enum's zero value, so a UnitModel that was never set behaves as BIP2. Every
        /// Is...Supported predicate below decides only on whether the model is BIP.
        /// </summary>
        public enum ModelType
        {
            BIP2,
            BIP
        }

        /// <summary>
        /// Set from outside this class and read, through the Is...Supported predicates, on the
        /// capability, setup, configuration and event paths.
        /// </summary>
        public ModelType UnitModel { get; set; }

        /// <summary>
        /// Sends every request built in this class. GetWebPage receives the caller's ResponseMsg
        /// and, when one is given, a BaslerHttpResponseMsg that collects the reply pairs.
        /// </summary>
        private readonly BaslerHttpPageRetriever m_Retriever = new BaslerHttpPageRetriever();

        /// <summary>
        /// Holds one VirtualSerialClient per serial port sub-entity, keyed by that entity's Guid.
        /// DoPostGetCapabilitiesSetup fills it. StartStream, StopStream and SerialData look clients
        /// up here and do nothing for a Guid that is not present.
        /// </summary>
        private readonly ThreadSafeDictionary<Guid, VirtualSerialClient> m_VirtualSerialClients =
            new ThreadSafeDictionary<Guid, VirtualSerialClient>();
        /// <summary>
        /// Raw reply pairs from each encoder slot's capability query, indexed by slot number 0 to 2
        /// as GetStreamSpecificCaps sets them. A slot that no stream maps to stays null.
        /// DoSetConfig passes a stream's slot list to the converters as extra context.
        /// </summary>
        private readonly BaslerMsgValuePairList[] m_StreamSpecificInformationList = new BaslerMsgValuePairList[3];

        /// <summary>
        /// Replies from GetGeneralCaps. DoSetConfig uses this list as extra context for every
        /// entity that is not a video stream. AddRange appends to it each time GetCapabilities
        /// runs.
        /// </summary>
        private readonly BaslerMsgValuePairList m_GeneralInformationList = new BaslerMsgValuePairList();

        /// <summary>
        /// Slot map: the index is the device encoder slot and the value is the NumberZeroBased of
        /// the stream using that slot, with UInt32.MaxValue for a free slot. GetStreamSpecificCaps
        /// writes it. GetMappedStreamNumber(uint) reads it backwards to turn a stream number into a
        /// slot.
        /// </summary>
        private readonly uint[] m_BaslerStreamMap = {UInt32.MaxValue, UInt32.MaxValue, UInt32.MaxValue};

        /// <summary>
        /// Pairs the last motion "on" event with the group number taken from the callback's nr
        /// query value. A later Off callback resends that same event object with its state set to
        /// off.
        /// </summary>
        internal class AlarmInfo
        {
            public OnEvent InfoEvent { get; set; }
            public int ID { get; set; }

            public AlarmInfo()
            {
            }

            public AlarmInfo(OnEvent ev, int nr)
            {
                InfoEvent = ev;
                ID = nr;
            }
        }

        /// <summary>
        /// Starts as an empty AlarmInfo whose InfoEvent is null, so an Off callback that arrives
        /// before any motion On is dropped. ProcessEvent sets it to null after sending an off
        /// event.
        /// </summary>
        private AlarmInfo m_PreviousAlarm = new AlarmInfo();

        /// <summary>
        /// Stays false until DoSendCommand_UnitReady runs, and ProcessEvent drops every callback
        /// while it is false.
        /// </summary>
        private bool m_unitReadyForEvents;

        /// <summary>
        /// Only hands its arguments to AbstractUnit. UnitModel and the caps are filled in later.
        /// </summary>
        public BaslerUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
        }

        /// <summary>
        /// Starts as the parameterless helper. It is replaced from the device's cropping reply in
        /// GetCapabilities and, when a Mask changes, in DoSetConfig. The motion ROI and mask
        /// conversions read it.
        /// </summary>
        private BaslerCroppingHelper m_Cropping = new BaslerCroppingHelper();

        /// <summary>
        /// Reads the capabilities in a fixed order, because later steps consume earlier results.
        /// Cropping comes first so that m_Cropping is ready. Stream caps come next, because they
        /// fill m_BaslerStreamMap and StreamEnable, which GetInternalSettingsCaps and
        /// AddMulticastCaps read. If responseMsg is no longer OK after the stream query, the method
        /// stops, and none of the I/O, network, general, internal, multicast or serial caps are
        /// gathered.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            // Cropping goes into its own reply object. GetCroppingCaps sends with a private
            // ResponseMsg, so a failure here never marks responseMsg as failed, and m_Cropping is
            // simply built from whatever pairs came back.
            var baslerCroppingResponseMsg = new BaslerHttpResponseMsg();

            yield return new SafeIterativeTask(() => GetCroppingCaps(baslerCroppingResponseMsg, null));

            m_Cropping = new BaslerCroppingHelper(baslerCroppingResponseMsg.ValuePairList);

            KeepCurrentSessionTransactionAlive(responseMsg);

            yield return new SafeIterativeTask(() => GetStreamSpecificCaps(responseMsg));

            if (!responseMsg.IsOk())
                yield break;

            KeepCurrentSessionTransactionAlive(responseMsg);

            // Needs no device reply. It only sets flags from UnitModel and from the media types
            // already present in the caps.
            AddMotionDetectionCaps();

            yield return new SafeIterativeTask(() => GetIOSpecificCaps(responseMsg));

            KeepCurrentSessionTransactionAlive(responseMsg);

            yield return new SafeIterativeTask(() => GetNetworkSettingsCaps(responseMsg));

            KeepCurrentSessionTransactionAlive(responseMsg);

            yield return new SafeIterativeTask(() => GetGeneralCaps(responseMsg));

            KeepCurrentSessionTransactionAlive(responseMsg);

            yield return new SafeIterativeTask(() => GetInternalSettingsCaps(responseMsg));

            // Both of these run last and neither talks to the device. AddMulticastCaps needs the
            // slot map that GetStreamSpecificCaps filled.
            AddMulticastCaps();
            AddSerialPortCaps();
        }

        /// <summary>
        /// On models other than BIP, sets serial port 1 to the RS-485 interface. On BIP, or when
        /// there is no serial port 1, the caps are left unchanged.
        /// </summary>
        public void AddSerialPortCaps()
        {
            if (IsRS485Supported())
            {
                var serialPortCaps = Caps.GetSubEntityCaps(EntityType.SerialPort, 1);
                if (serialPortCaps != null)
                {
                    var interfaceMode = new[] { "rs485" };

                    serialPortCaps.Params.UpdateOrAdd(ParameterType.SerialInterface, interfaceMode[0]);
                }
            }
        }

        /// <summary>
        /// Pushes a baseline configuration once the caps were read, and only when the status is OK.
        /// The order is: create the serial clients, switch to Configure mode, send one batch
        /// request, then switch back to Normal mode. Without video encoder 1 the method ends after
        /// creating the serial clients, and nothing is sent to the device.
        /// </summary>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            if (responseMsg.ResponseParams.StatusCode != StatusCode.OK) yield break;
            foreach (var subentityCaps in Caps.GetSubEntityCapsList(EntityType.SerialPort))
            {
                // Assigning by Guid replaces any client from an earlier run for the same port
                // instead of adding a second one.
                m_VirtualSerialClients[subentityCaps.Guid] = new VirtualSerialClient(m_driverCallbacks, Caps,
                                                                                     subentityCaps,
                                                                                     m_connectParams);
            }
            var streams = GetStreamList();
            if (streams == null) yield break;
            yield return new SafeIterativeTask(() => SendConfigureModeMsg(responseMsg));
            yield return new SafeIterativeTask(() => SendMsgWithParameterList(responseMsg, null, (list) =>
            {
                // Uses StreamEnable as set by GetStreamSpecificCaps, so only streams that found an
                // encoder slot get their alarm buffers zeroed and disabled. Each group starts with
                // stream_selector, so the three pairs that follow are scoped to that slot.
                foreach (var streamCaps in streams)
                {
                    bool enable = false;
                    streamCaps.Params.GetPairOfType(ParameterType.StreamEnable).TryGetBoolValue(ref enable);
                    if (enable)
                    {
                        list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_stream_selector, EBaslerMsgAction.SetValue, GetMappedStreamNumber(streamCaps.NumberZeroBased)));
                        list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_stream_alarm_buffer_size, EBaslerMsgAction.SetValue, 0));
                        list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_stream_post_alarm_buffer_size, EBaslerMsgAction.SetValue, 0));
                        list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_stream_alarm_buffer_disable, EBaslerMsgAction.Execute));
                    }
                }
                // Unit-wide settings follow the per-stream groups. They turn on streaming,
                // multicast and multicast on demand, and enable serial forwarding in raw serial
                // mode.
                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_streaming_enabled, EBaslerMsgAction.SetValue, 1));
                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_streaming_multicast, EBaslerMsgAction.SetValue, 1));
                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_streaming_multicastOnDemand, EBaslerMsgAction.SetValue, 1));
                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_serial_forwarding, EBaslerMsgAction.SetValue, 1));
                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_serial_mode, EBaslerMsgAction.SetValue, "S_RAW"));

                // The PIO alarm source, with its HTTP action, is enabled only when input pin 1
                // exists.
                if (Caps.GetSubEntityCaps(EntityType.InputPin, 1) != null)
                {
                    BaslerUnit.SetAlarmSource("PIO", true, ref list);
                }

                // On models with I/O groups, each input or output pin marked IsUsed by
                // GetIOSpecificCaps has its group set to AlarmTrigger or UserOutput. Pins with no
                // IsUsed pair, or with IsUsed false, are skipped. The pin's NumberZeroBased is
                // used directly as the group index.
                if (IsIOGroupSupported())
                {
                    foreach (var pin in Caps.SubEntities)
                    {
                        if (pin.Type != EntityType.InputPin && pin.Type != EntityType.OutputPin) continue;
                        bool activated = false;
                        ParamValuePair isUsedCap = pin.Params.GetPairOfType(ParameterType.IsUsed);
                        if (isUsedCap == null) continue;
                        isUsedCap.TryGetBoolValue(ref activated);
                        if (!activated) continue;
                        switch (pin.Type)
                        {
                            case EntityType.InputPin:
                                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_iogroup_selector, EBaslerMsgAction.SetValue, pin.NumberZeroBased));
                                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_iogroup_function, EBaslerMsgAction.SetValue, "AlarmTrigger"));
                                break;

                            case EntityType.OutputPin:
                                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_iogroup_selector, EBaslerMsgAction.SetValue, pin.NumberZeroBased));
                                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_iogroup_function, EBaslerMsgAction.SetValue, "UserOutput"));
                                break;
                        }

                    }
                }

                // Resets motion ROIs 1 to 4 using a position string built from the cropping
                // helper's mask height. For example, a MaskSize.Height of 480 gives "00000000*480"
                // before ConvertLantedorMapToBaslerMap turns it into the device's format. ROI 0 is
                // not touched here; DoSetConfig writes the mask to it.
                if (IsHardwareMotionDetectionSupported())
                {
                    for (int i = 1; i < 5; ++i)
                    {
                        list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_Motion_RoiSelector, EBaslerMsgAction.SetValue, i));
                        list.Add(BaslerParamValuePairBuilder.Build(
                                    EBaslerMsgParam.E_BaslerMsg_Motion_RoiPosition,
                                    EBaslerMsgAction.SetValue,
                                    BaslerParamsConverter.ConvertLantedorMapToBaslerMap("00000000*" + m_Cropping.MaskSize.Height)));
                    }
                }

                // The commit pairs go last, so they follow every setting in the same request.
                list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_streaming_commit, EBaslerMsgAction.Execute));
                list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_serial_commit, EBaslerMsgAction.Execute));
            }));
            // Sent without checking how the batch request went.
            yield return new SafeIterativeTask(() => SendNormalModeMsg(responseMsg));
        }

        /// <summary>
        /// All of these predicates split on BIP. I/O groups, RS-485, MPEG-4 multicast, hardware
        /// motion detection and end-of-alarm events belong to every other model. A single pin and
        /// software MPEG-4 motion detection apply only to BIP.
        /// </summary>
        public bool IsIOGroupSupported()
        {
            return UnitModel != ModelType.BIP;
        }

        public bool IsOnlyOnePinSupported()
        {
            return UnitModel == ModelType.BIP;
        }

        public bool IsRS485Supported()
        {
            return UnitModel != ModelType.BIP;
        }

        /// <summary>
        /// This one has the inverse sense: it is true only for BIP. As a result,
        /// AddMotionDetectionCaps turns off stream motion on MPEG-4 streams for every other model.
        /// </summary>
        public bool IsSoftwareMPEG4MotionDetectionSupported()
        {
            return UnitModel == ModelType.BIP;
        }

        public bool IsMpeg4MulticastSupported()
        {
            return UnitModel != ModelType.BIP;
        }

        public bool IsHardwareMotionDetectionSupported()
        {
            return UnitModel != ModelType.BIP;
        }

        /// <summary>
        /// Controls whether SetAlarmUrl also registers the Off URL that ends a motion alarm.
        /// </summary>
        public bool IsEventOffSupported()
        {
            return UnitModel != ModelType.BIP;
        }


        /// <summary>
        /// Only opens the gate for ProcessEvent. It sends nothing to the device and leaves
        /// responseMsg as it was given.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            m_unitReadyForEvents = true;
            yield break;
        }

        /// <summary>
        /// A one-pair request that runs system_reboot. No reply object is passed, so no reply pairs
        /// are kept.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield return new SafeIterativeTask(() =>
                                               SendMsgWithParameterList(responseMsg, null,
                                                                        list =>
                                                                        {
                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.BuildValueless(
                                                                                    EBaslerMsgParam.E_BaslerMsg_system_reboot,
                                                                                    EBaslerMsgAction.Execute));
                                                                        }));
        }

        /// <summary>
        /// Reads the MAC address as a liveness check. The reply pairs land in
        /// baslerInternalResponseMsg, and ProcessPingResponse examines them only if the request
        /// left responseMsg OK.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var baslerInternalResponseMsg = new BaslerHttpResponseMsg();

            yield return
                new SafeIterativeTask(
                    () =>
                    SendMsgWithParameterList(responseMsg, baslerInternalResponseMsg,
                                             (list) =>
                                                 {
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_system_mac,
                                                             EBaslerMsgAction.GetValue));
                                                 }));
            ProcessPingResponse(responseMsg, baslerInternalResponseMsg);
        }

        /// <summary>
        /// Builds a stream URI without contacting the device. For multicast, the request gets a
        /// multicast marker. For unicast, it names the encoder slot through video_buffer and asks
        /// for live mode. The RTSP port stored by GetInternalSettingsCaps is copied into
        /// request.RtspPort when present. Example: unicast on stream 1 mapped to slot 2 adds
        /// video_buffer=2 and video_mode=live.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Precondition: EntityGuid names a sub-entity that carries a MediaType pair. The same
            // Guid is looked up again just below for the internal params.
            var streamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            var mediaType = streamCaps.Params.GetPairOfType(ParameterType.MediaType).Value;

            var request = new BaslerVideoRequestMsg(m_connectParams, mediaType);

            var instanceCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (instanceCaps != null && instanceCaps.InternalParams.Contains(ParameterType.StreamingRtspPort))
            {
                request.RtspPort = Int32.Parse(instanceCaps.InternalParams[ParameterType.StreamingRtspPort].Value);
            }

            try
            {
                foreach (ParamValuePair paramValuePair in sendCommandParams.Params)
                {
                    ParameterType parameterType = paramValuePair.ParamEnum;

                    // Multicast is chosen only when StreamMode has exactly the value
                    // multicast_udp. Any other StreamMode value keeps unicast.
                    if (parameterType == ParameterType.StreamMode &&
                        paramValuePair.Value == "multicast_udp")
                    {
                        request.MulticastEnabled = true;
                        request.ValuePairList.Add(
                            BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_multicast, EBaslerMsgAction.Default));
                    }
                }

                // Unicast only. The value passed to video_buffer is the encoder slot from the slot
                // map, not the stream number.
                if (!request.MulticastEnabled)
                {
                    request.ValuePairList.Add(
                        BaslerParamValuePairBuilder.Build(
                            EBaslerMsgParam.E_BaslerMsg_video_buffer, EBaslerMsgAction.Default,
                            GetMappedStreamNumber(streamCaps.NumberZeroBased)));
                    request.ValuePairList.Add(
                        BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_video_mode,
                                                          EBaslerMsgAction.Default, "live"));
                }

                // ResponseParams must be an OnCommand here. A failed cast, or a failure while
                // building the URI, is caught below and reported as RequestTimeout with the
                // exception text.
                var onCommand = (UnitDriverCommon.OnCommand)(responseMsg.ResponseParams);

                // The URI is read from the request object only after all of its pairs have been
                // added.
                onCommand.Params.Add(new ParamValuePairResponse(UnitDriverCommon.ParameterType.StreamUri, request.Uri.ToString()));

                onCommand.StatusCode = UnitDriverCommon.StatusCode.OK;
            }
            catch (Exception exception)
            {
                responseMsg.SetErrorInfo(StatusCode.RequestTimeout, exception.Message);
                yield break;
            }
        }

        /// <summary>
        /// Only serial port Guids have a client. For a video stream or any other entity, the method
        /// returns without doing anything and leaves responseMsg untouched.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
                m_VirtualSerialClients[sendCommandParams.EntityGuid].Start();
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
                m_VirtualSerialClients[sendCommandParams.EntityGuid].Stop();
            yield break;
        }

        /// <summary>
        /// Sends hexData through the port's client as a CCR sub-task. Guids with no client are
        /// ignored.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
                yield return new SafeIterativeTask(() => m_VirtualSerialClients[sendCommandParams.EntityGuid].SendUsingCcr(sendCommandParams.hexData));
        }


        /// <summary>
        /// Applies one entity's parameter changes in a single device request that the fill closure
        /// builds. The status is set to OK first, so an unknown Guid or a disabled stream returns
        /// success without sending anything. Video streams use their slot's cached list and send
        /// only when StreamEnable is true. Every other entity always sends and uses the general
        /// list.
        /// </summary>
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            // The unit itself is chosen when the Guid is the unit's own. Otherwise the sub-entity
            // tree is searched.
            EntityCaps currentEntityCaps = (m_Caps.Guid == setConfigParams.EntityGuid)
                ? Caps
                : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (currentEntityCaps == null) yield break;

            var needModeCommit = false;
            BaslerMsgValuePairList additionnalInformationList;

            var groupActionDict = new Dictionary<EBaslerGroupAction, Boolean>();
            // The stream is marked for restart in the response even when it is disabled and
            // nothing gets sent.
            if (currentEntityCaps.Type == EntityType.VideoStream)
            {
                currentEntityCaps.Params.GetPairOfType(ParameterType.StreamEnable).TryGetBoolValue(ref needModeCommit);

                var streamOnCommand = responseMsg.ResponseParams as OnSetConfigParams;
                if (streamOnCommand != null)
                {
                    streamOnCommand.StreamNeedsToBeRestarted = true;
                }

                // Finds the slot through the reverse map. A stream with no slot gets the modulo
                // fallback slot from GetMappedStreamNumber, and that slot's list entry may still
                // be null.
                additionnalInformationList =
                    m_StreamSpecificInformationList[GetMappedStreamNumber(currentEntityCaps.NumberZeroBased)];
            }
            else
            {
                needModeCommit = true;
                additionnalInformationList = m_GeneralInformationList;
            }

            // Built here but run later, inside SendMsgWithParameterList. It also fills
            // groupActionDict, which the code after the send reads, so the dictionary holds values
            // only after that call. For a stream whose params need Configure, the resulting order
            // is: stream_selector, operation_mode=Configure, the converted params,
            // operation_mode=Normal, then whichever of the network, serial and streaming commits
            // were flagged.
            Fill fill = list =>
                            {
                                // Data bits, stop bits and parity are packed into one
                                // serial_line_config value. Only the first of them triggers the
                                // conversion, which reads all three from setConfigParams.Params
                                // together with additionnalInformationList.
                                var needIOCommit = false;
                                foreach (var param in setConfigParams.Params)
                                {
                                    switch (param.ParamEnum)
                                    {
                                        case ParameterType.SerialDataBits:
                                        case ParameterType.SerialStopBits:
                                        case ParameterType.SerialParity:
                                            {
                                                if (!needIOCommit)
                                                {
                                                    needIOCommit = true;
                                                    string lineConfigValue =
                                                        BaslerParamsConverter.Instance.ConvertLineConfigToUnit(
                                                            setConfigParams.Params,
                                                            additionnalInformationList);

                                                    list.Add(BaslerParamValuePairBuilder.Build(
                                                        EBaslerMsgParam.E_BaslerMsg_serial_line_config,
                                                        EBaslerMsgAction.SetValue, lineConfigValue));
                                                }
                                                break;
                                            }
                                        // Besides converting the motion value itself, this enables
                                        // or disables the MotionDetection alarm source to match
                                        // the value, and always turns its HTTP action on.
                                        case ParameterType.Motion:
                                            {
                                                BaslerParamsConverter.Instance.ConvertAndAddToList(param, list,
                                                                                                    additionnalInformationList,
                                                                                                    currentEntityCaps,
                                                                                                    EBaslerMsgAction
                                                                                                        .SetValue);

                                                bool alarmActivated = false;
                                                param.TryGetBoolValue(ref alarmActivated);
                                                SetAlarmSource("MotionDetection", alarmActivated, ref list);
                                                break;
                                            }
                                        // Sensitivity and threshold go through ConvertMotion,
                                        // which receives m_Cropping as well, unlike the generic
                                        // conversion.
                                        case ParameterType.MotionSensitivity:
                                        case ParameterType.MotionThreshold:
                                            {
                                                BaslerParamsConverter.Instance.ConvertMotion(param, list,
                                                                                              additionnalInformationList,
                                                                                              currentEntityCaps,
                                                                                              EBaslerMsgAction.SetValue, m_Cropping);
                                                break;
                                            }
                                        // Mask updates target ROI 0: the selector pair goes first,
                                        // then the mask converted against the current cropping.
                                        // Before fill runs, the send path has already reloaded
                                        // m_Cropping for this stream, because Mask is present.
                                        case ParameterType.Mask:
                                            {
                                                // With no cropping helper, the Mask param is dropped
                                                // and adds no pair.
                                                if (m_Cropping == null) break;

                                                list.Add(new BaslerMsgParamValuePair
                                                {
                                                    Param = EBaslerMsgParam.E_BaslerMsg_Motion_RoiSelector,
                                                    Value = "0",
                                                    MsgAction = EBaslerMsgAction.SetValue
                                                });
                                                // The converted mask pair is added after the ROI 0
                                                // selector, so it applies to that ROI.
                                                list.Add(m_Cropping.ConvertMaskWithCropping(param, list,
                                                                                              additionnalInformationList,
                                                                                              currentEntityCaps,
                                                                                              EBaslerMsgAction.SetValue));
                                                ParamValuePair maskSizeParamValuePair = setConfigParams.Params.GetPairOfType(ParameterType.MaskSize);
                                                if (maskSizeParamValuePair == null)
                                                    break;
                                                // MaskSize has no case of its own that sends
                                                // anything. It reaches the device only here, when it
                                                // comes together with a Mask in the same call.
                                                BaslerParamsConverter.Instance.ConvertMotion(maskSizeParamValuePair, list,
                                                                                             additionnalInformationList,
                                                                                             currentEntityCaps,
                                                                                             EBaslerMsgAction.SetValue, m_Cropping);
                                                break;
                                            }                                            
                                        // ConvertIO is told whether the model has I/O groups,
                                        // along with the value to convert.
                                        case ParameterType.InputState:
                                            {
                                                BaslerParamsConverter.Instance.ConvertIO(IsIOGroupSupported(), param, list,
                                                                                          additionnalInformationList,
                                                                                          currentEntityCaps,
                                                                                          EBaslerMsgAction.SetValue);
                                                break;
                                            }
                                        // Direction is also stored in the entity's InternalParams.
                                        // ProcessInputPinEvent reads it later to decide whether an
                                        // alarm means open or close.
                                        case ParameterType.Direction:
                                            {
                                                currentEntityCaps.InternalParams.UpdateOrAdd(param.ParamEnum, param.Value);
                                                BaslerParamsConverter.Instance.ConvertIO(IsIOGroupSupported(), param, list,
                                                    additionnalInformationList,
                                                    currentEntityCaps,
                                                    EBaslerMsgAction.SetValue);
                                                break;
                                            }                                        
                                        // These are accepted but add no device pairs here. They
                                        // still record their group action below.
                                        case ParameterType.MaskSize:
                                        case ParameterType.MotionPersistence:
                                        case ParameterType.IntendedStreamEnable:
                                        case ParameterType.OutputState:
                                            break;
                                        default:
                                            {
                                                // EncoderStream acts only when it is set to Primary,
                                                // which registers the alarm callback URLs. Any other
                                                // value adds nothing.
                                                if (param.ParamEnum == ParameterType.EncoderStream)
                                                {
                                                    if (param.Value == "Primary")
                                                    {
                                                        SetAlarmUrl(ref list);
                                                    }
                                                }
                                                else
                                                {
                                                    BaslerParamsConverter.Instance.ConvertAndAddToList(param, list,
                                                        additionnalInformationList,
                                                        currentEntityCaps,
                                                        EBaslerMsgAction.SetValue);
                                                }
                                                break;
                                            }
                                    }

                                    // Every param, including the ignored ones, marks its group
                                    // action. These marks decide the mode wrapping and the commits
                                    // after the loop. Repeats just set the same key again.
                                    groupActionDict[BaslerParamsConverter.Instance.GetGroupAction(param.ParamEnum)] =
                                        true;
                                }

                                // Configure-group changes are wrapped between Configure at the
                                // front and Normal at the end. Whether the stream selector is
                                // added is then decided by entity type alone, replacing any
                                // SelectStream mark that a param set.
                                if (groupActionDict.ContainsKey(EBaslerGroupAction.Configure) &&
                                    groupActionDict[EBaslerGroupAction.Configure])
                                {
                                    list.Insert(0,
                                                BaslerParamValuePairBuilder.Build(
                                                    EBaslerMsgParam.E_BaslerMsg_operation_mode,
                                                    EBaslerMsgAction.SetValue, "Configure"));
                                    list.Add(
                                        BaslerParamValuePairBuilder.Build(
                                            EBaslerMsgParam.E_BaslerMsg_operation_mode,
                                            EBaslerMsgAction.SetValue, "Normal"));


                                    groupActionDict[EBaslerGroupAction.SelectStream] =
                                        currentEntityCaps.Type == EntityType.VideoStream;
                                }

                                // Commits are appended after the Normal pair, in network, serial,
                                // streaming order.
                                if (groupActionDict.ContainsKey(EBaslerGroupAction.NetworkCommit) &&
                                    groupActionDict[EBaslerGroupAction.NetworkCommit])
                                {
                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_network_commit, EBaslerMsgAction.Execute));
                                }

                                if (groupActionDict.ContainsKey(EBaslerGroupAction.SerialCommit) &&
                                    groupActionDict[EBaslerGroupAction.SerialCommit])
                                {
                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_serial_commit, EBaslerMsgAction.Execute));
                                }

                                if (groupActionDict.ContainsKey(EBaslerGroupAction.StreamingCommit) &&
                                    groupActionDict[EBaslerGroupAction.StreamingCommit])
                                {
                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_streaming_commit, EBaslerMsgAction.Execute));
                                }

                                // Inserted at index 0 after the Configure pair was, so the
                                // selector ends up first and scopes everything that follows to the
                                // stream's slot.
                                if (groupActionDict.ContainsKey(EBaslerGroupAction.SelectStream) &&
                                    groupActionDict[EBaslerGroupAction.SelectStream])
                                {
                                    list.Insert(0, BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_stream_selector,
                                                EBaslerMsgAction.SetValue, GetMappedStreamNumber(currentEntityCaps.NumberZeroBased)));
                                }
                            };

                    // Nothing is sent when this is false, which happens only for a video stream
                    // whose StreamEnable is false.
                    if (needModeCommit)
                    {
                        // A mask needs fresh cropping data for this stream before fill runs,
                        // because the Mask case converts with m_Cropping. Passing the stream's
                        // caps adds that slot's stream cropping to the query.
                        if (setConfigParams.Params.Contains(ParameterType.Mask))
                        {
                            var baslerCroppingResponseMsg = new BaslerHttpResponseMsg();

                            yield return new SafeIterativeTask(() => GetCroppingCaps(baslerCroppingResponseMsg, currentEntityCaps));

                            m_Cropping = new BaslerCroppingHelper(baslerCroppingResponseMsg.ValuePairList);
                        }

                        var baslerInternalResponseMsg = new BaslerHttpResponseMsg();

                        yield return new SafeIterativeTask(() => SendMsgWithParameterList(responseMsg, baslerInternalResponseMsg, fill));

                        // Any stream_encoder_type pair in the reply turns the outcome into
                        // InvalidParameter, even though the changes have already been sent.
                        if (baslerInternalResponseMsg.ValuePairList.Find(EBaslerMsgParam.E_BaslerMsg_stream_encoder_type) != null)
                        {
                            responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Codec was changed by user.");
                        }

                        // After a switch through Configure and back to Normal, the iterator pauses
                        // on the dispatcher queue with CcrHelpers.CcrWait(1800) before finishing.
                        if (groupActionDict.ContainsKey(EBaslerGroupAction.Configure) && groupActionDict[EBaslerGroupAction.Configure])
                        {
                            yield return CcrHelpers.CcrWait(1800, m_dispatcherQueue);
                        }
                    }
        }

        /// <summary>
        /// Queries the sensor cropping offsets, size and maximum size, plus the motion ROI
        /// position. When streamCaps is given, it also selects that stream's slot and reads its
        /// stream cropping. The private ResponseMsg keeps request errors away from the caller, and
        /// the results arrive only in baslerInternalResponseMsg for BaslerCroppingHelper.
        /// </summary>
        public IEnumerator<ITask> GetCroppingCaps(BaslerHttpResponseMsg baslerInternalResponseMsg,
                                                  EntityCaps streamCaps)
        {
            var responseMsg = new ResponseMsg();
            yield return new SafeIterativeTask(() =>
                                               SendMsgWithParameterList(responseMsg, baslerInternalResponseMsg,
                                                                        list =>
                                                                        {
                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.
                                                                                    BuildValueless(
                                                                                        EBaslerMsgParam.
                                                                                            E_BaslerMsg_Sensor_Cropping_Left,
                                                                                        EBaslerMsgAction.GetValue));
                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.
                                                                                    BuildValueless(
                                                                                        EBaslerMsgParam.
                                                                                            E_BaslerMsg_Sensor_Cropping_Top,
                                                                                        EBaslerMsgAction.GetValue));
                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.
                                                                                    BuildValueless(
                                                                                        EBaslerMsgParam.
                                                                                            E_BaslerMsg_Sensor_Cropping_Width,
                                                                                        EBaslerMsgAction.GetValue));
                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.
                                                                                    BuildValueless(
                                                                                        EBaslerMsgParam.
                                                                                            E_BaslerMsg_Sensor_Cropping_Height,
                                                                                        EBaslerMsgAction.GetValue));
                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.
                                                                                    BuildValueless(
                                                                                        EBaslerMsgParam.
                                                                                            E_BaslerMsg_Sensor_Cropping_Max_Width,
                                                                                        EBaslerMsgAction.GetValue));
                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.
                                                                                    BuildValueless(
                                                                                        EBaslerMsgParam.
                                                                                            E_BaslerMsg_Sensor_Cropping_Max_Height,
                                                                                        EBaslerMsgAction.GetValue));

                                                                            list.Add(
                                                                                BaslerParamValuePairBuilder.
                                                                                    BuildValueless(
                                                                                        EBaslerMsgParam.
                                                                                            E_BaslerMsg_Motion_RoiPosition,
                                                                                        EBaslerMsgAction.GetValue));

                                                                            // Stream cropping is read after stream_selector, so
                                                                            // the values belong to that stream's slot.
                                                                            if (streamCaps != null)
                                                                            {
                                                                                list.Add(
                                                                                    BaslerParamValuePairBuilder.
                                                                                        Build(
                                                                                            EBaslerMsgParam.
                                                                                                E_BaslerMsg_stream_selector,
                                                                                            EBaslerMsgAction.SetValue,
                                                                                            GetMappedStreamNumber(
                                                                                                streamCaps.
                                                                                                    NumberZeroBased)));
                                                                                list.Add(
                                                                                    BaslerParamValuePairBuilder.
                                                                                        BuildValueless(
                                                                                            EBaslerMsgParam.
                                                                                                E_BaslerMsg_Stream_Cropping_Left,
                                                                                            EBaslerMsgAction.GetValue));
                                                                                list.Add(
                                                                                    BaslerParamValuePairBuilder.
                                                                                        BuildValueless(
                                                                                            EBaslerMsgParam.
                                                                                                E_BaslerMsg_Stream_Cropping_Top,
                                                                                            EBaslerMsgAction.GetValue));
                                                                                list.Add(
                                                                                    BaslerParamValuePairBuilder.
                                                                                        BuildValueless(
                                                                                            EBaslerMsgParam.
                                                                                                E_BaslerMsg_Stream_Cropping_Width,
                                                                                            EBaslerMsgAction.GetValue));
                                                                                list.Add(
                                                                                    BaslerParamValuePairBuilder.
                                                                                        BuildValueless(
                                                                                            EBaslerMsgParam.
                                                                                                E_BaslerMsg_Stream_Cropping_Height,
                                                                                            EBaslerMsgAction.GetValue));
                                                                            }
                                                                        }));
        }

        /// <summary>
        /// Finds a stream's encoder slot by codec. nr is the stream's number modulo 3, and the
        /// result is the index of the nr-th slot (counting from 0) whose converted codec equals the
        /// stream's MediaType. If fewer than nr+1 slots match, the result is UInt32.MaxValue.
        /// Example with slots converting to h264, mjpeg, h264: stream 0 h264 gives 0, stream 1 h264
        /// gives 2, stream 2 h264 gives MaxValue, and stream 1 mjpeg gives MaxValue.
        /// </summary>
        public static uint GetMappedStreamNumber(UnitDriverCommon.EntityCaps streamCaps, List<String> endoderCodecs)
        {
            string codec = streamCaps.Params.GetPairOfType(UnitDriverCommon.ParameterType.MediaType).Value;
            uint nr = Convert.ToUInt32(streamCaps.NumberZeroBased % 3);
            bool CorrectCodec = endoderCodecs.Count(s => BaslerParamsConverter.Instance.ConvertEncoding(s) == codec) > nr;
            if (CorrectCodec)
            {
                uint j = 0;
                // i is a position in endoderCodecs; it equals the device slot when every slot
                // reported its encoder type.
                for (int i = 0; i < endoderCodecs.Count; ++i)
                {
                    if (BaslerParamsConverter.Instance.ConvertEncoding(endoderCodecs[i]) == codec)
                    {
                        if (j == nr) return Convert.ToUInt32(i);
                        ++j;
                    }
                }
            }
            return UInt32.MaxValue;
        }

        /// <summary>
        /// The streams are the VideoStream children of video encoder 1. The method returns null
        /// when there is no such encoder, and every caller treats null as nothing to do.
        /// </summary>
        IEnumerable<UnitDriverCommon.EntityCaps> GetStreamList()
        {
            UnitDriverCommon.EntityCaps videoUnitCaps = Caps.GetSubEntityCaps(UnitDriverCommon.EntityType.VideoEncoder, 1);
            if (videoUnitCaps == null) return null;
            return videoUnitCaps.GetSubEntityCapsList(UnitDriverCommon.EntityType.VideoStream);
        }
 
        /// <summary>
        /// Pairs each value with the selector before it, by position. After a selector, the next
        /// value pair is collected; repeated selectors keep waiting, and any other pair resets the
        /// search. Example: selector, direction, selector, selector, direction, selector, state,
        /// direction yields two directions, because state broke the last pairing. Selector values
        /// are not returned, so results come in reply order rather than keyed by slot.
        /// </summary>
        static BaslerMsgValuePairList GetValueWithSelector(
            BaslerHttpResponseMsg internalBIP2SpecificResponseMsg, EBaslerMsgParam selector,
            EBaslerMsgParam value)
        {
            var valuePairList = new BaslerMsgValuePairList();

            bool selectorIsFound = false;

            foreach (var msg in internalBIP2SpecificResponseMsg.ValuePairList)
            {
                if (!selectorIsFound)
                {
                    if (msg.Param == selector)
                    {
                        selectorIsFound = true;
                    }
                    continue;
                }

                if (msg.Param == value)
                {
                    valuePairList.Add(msg);
                    selectorIsFound = false;
                    continue;
                }

                if (msg.Param == selector)
                {
                    continue;
                }

                selectorIsFound = false;
            }

            return valuePairList;
        }

        /// <summary>
        /// Marks which I/O pins are in use. BIP models skip the device and mark input pin 0 and
        /// output pin 0 used. Other models read the direction of groups 0 to 2 and match result i
        /// to inputPins[i] and outputPins[i], so both pin lists must be at least as long as the
        /// returned directions. Only the first group reporting Input is marked used and has its
        /// state read into the pin. Every Output group is marked used.
        /// </summary>
        private IEnumerator<ITask> GetIOSpecificCaps(ResponseMsg responseMsg)
        {
            // Internal BIP specific: iogroup_selector, iogroup_direction
            var inputPins = Caps.SubEntities.FindAll(c => c.Type == EntityType.InputPin);
            var outputPins = Caps.SubEntities.FindAll(c => c.Type == EntityType.OutputPin);

            if (IsOnlyOnePinSupported())
            {
                inputPins[0].Params.UpdateOrAdd(ParameterType.IsUsed, true);
                outputPins[0].Params.UpdateOrAdd(ParameterType.IsUsed, true);
                yield break;
            }

            var internalBip2SpecificResponseMsg = new BaslerHttpResponseMsg();

            // We assume here that there are exactly 3 I/O pins
            yield return
                new SafeIterativeTask(
                    () =>
                    SendMsgWithParameterList(responseMsg, internalBip2SpecificResponseMsg,
                                             list =>
                                                 {
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.Build(
                                                             EBaslerMsgParam.E_BaslerMsg_iogroup_selector,
                                                             EBaslerMsgAction.SetValue, 0));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_iogroup_direction,
                                                             EBaslerMsgAction.GetValue));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.Build(
                                                             EBaslerMsgParam.E_BaslerMsg_iogroup_selector,
                                                             EBaslerMsgAction.SetValue, 1));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_iogroup_direction,
                                                             EBaslerMsgAction.GetValue));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.Build(
                                                             EBaslerMsgParam.E_BaslerMsg_iogroup_selector,
                                                             EBaslerMsgAction.SetValue, 2));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_iogroup_direction,
                                                             EBaslerMsgAction.GetValue));
                                                 }));

            // A group whose direction pair is missing from the reply shifts later results one
            // position down.
            var pins =
                GetValueWithSelector(internalBip2SpecificResponseMsg, EBaslerMsgParam.E_BaslerMsg_iogroup_selector,
                                     EBaslerMsgParam.E_BaslerMsg_iogroup_direction);

            bool isIn = true;

            for (int i = 0; i < pins.Count; ++i)
            {
                switch (pins[i].Value)
                {
                    case "Input":
                        {
                            if (!isIn) break;
                            inputPins[i].Params.UpdateOrAdd(ParameterType.IsUsed, true);

                            var internalResponseMsg = new BaslerHttpResponseMsg();
                            // Copies i so that the lambda selects this group's number.
                            int nr = i;
                            yield return
                                new SafeIterativeTask(
                                    () =>
                                    SendMsgWithParameterList(responseMsg, internalResponseMsg,
                                                             list =>
                                                                 {
                                                                     list.Add(
                                                                         BaslerParamValuePairBuilder.Build(
                                                                             EBaslerMsgParam.
                                                                                 E_BaslerMsg_iogroup_selector,
                                                                             EBaslerMsgAction.SetValue, nr));
                                                                     list.Add(
                                                                         BaslerParamValuePairBuilder.
                                                                             BuildValueless(
                                                                                 EBaslerMsgParam.
                                                                                     E_BaslerMsg_iogroup_state,
                                                                                 EBaslerMsgAction.GetValue));
                                                                 }));
                            BaslerParamsConverter.Instance.ConvertPairList(
                                GetValueWithSelector(internalResponseMsg,
                                                     EBaslerMsgParam.E_BaslerMsg_iogroup_selector,
                                                     EBaslerMsgParam.E_BaslerMsg_iogroup_state), inputPins[i].Params,
                                inputPins[i]);
                            // Clearing isIn makes any later Input group pass through without
                            // changes.
                            isIn = false;
                            break;
                        }
                    case "Output":
                        outputPins[i].Params.UpdateOrAdd(ParameterType.IsUsed, true);
                        break;
                }
            }
        }

       

        /// <summary>
        /// Appends four pairs: select the source, enable or disable it, then select the HTTP action
        /// and always enable it. The action stays on even when the source is turned off.
        /// </summary>
        static void SetAlarmSource(string source, bool activate, ref BaslerMsgValuePairList list)
        {
            list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_alarm_source_selector, EBaslerMsgAction.SetValue, source));
            list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_alarm_source_enable, EBaslerMsgAction.SetValue, (activate? 1:0)));

            list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_alarm_action_selector, EBaslerMsgAction.SetValue, "HTTP"));
            list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_alarm_action_enable, EBaslerMsgAction.SetValue, 1));
        }

        private void SetAlarmUrl(ref BaslerMsgValuePairList list)
        {
            string url = String.Format("http://{0}:{1}/{2}/{3}?guid={4}",
                                          m_connectParams.ArchiverIPv4, EventHttpServer.Instance.GetPort(),
                                          "baslerevents", "{0}", Caps.Guid);
            list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_alarm_action_httpUrl,
                                                          EBaslerMsgAction.SetValue, String.Format(url, "On")));
            // Models without end-of-alarm support get only the On URL, so no Off callback is
            // registered for them.
            if (IsEventOffSupported())
            {
                list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_alarm_action_httpUrlEnd,
                                                               EBaslerMsgAction.SetValue, String.Format(url, "Off")));
            }

        }


        /// <summary>
        /// Turns an alarm callback into driver events, and only after UnitReady. Models without
        /// hardware motion detection report every callback as input pin 1. Other models handle two
        /// paths: an Off path ends the stored motion alarm, and an On path checks motion before
        /// input pins. When Source_Motion is nonzero, Source_PIO is not acted on.
        /// </summary>
        public void ProcessEvent(HttpListenerRequest eventString)
        {
            if (!m_unitReadyForEvents) return;

            if (!IsHardwareMotionDetectionSupported())
            {
                ProcessInputPinEvent(1);
                return;
            }

            int nrOfGroup;
            // A missing or non-numeric nr leaves nrOfGroup at 0. The value is only stored in
            // AlarmInfo.
            int.TryParse(eventString.QueryString.Get("nr"), out nrOfGroup);
            // An Off callback with no stored motion alarm falls through and produces no event.
            if (eventString.Url.AbsolutePath.Contains("Off"))
            {
                var previousAlarm = m_PreviousAlarm;
                if (previousAlarm != null && previousAlarm.InfoEvent != null)
                {
                    // Cleared before sending, so a repeated Off does not resend the same event.
                    m_PreviousAlarm = null;
                    previousAlarm.InfoEvent.Params.UpdateOrAdd(ParameterType.State, "Off".ToLower());
                    m_driverCallbacks.SendBackEvent(Caps.Guid, previousAlarm.InfoEvent);
                    return;
                }
            }
            else
            {
                // Convert.ToInt32 returns 0 for a missing (null) query value but throws on
                // non-numeric text.
                bool isInputPin = Convert.ToInt32(eventString.QueryString.Get("Source_PIO")) != 0;
                if (Convert.ToInt32(eventString.QueryString.Get("Source_Motion")) != 0)
                {
                    var motionPin = Caps.GetSubEntityCaps(EntityType.VideoEncoder, 1);
                    if (motionPin != null)
                    {
                        var ev = new OnEvent
                        {
                            EventType = EventType.MotionDetected,
                            EntityGuid = motionPin.Guid
                        };
                        ev.Params.Add(new ParamValuePair(ParameterType.State, "On".ToLower()));
                        // The same OnEvent object is kept in m_PreviousAlarm and later resent with
                        // its State changed to off.
                        ev.Params.Add(new ParamValuePair(ParameterType.RemovedFromDriver, 1));

                        m_driverCallbacks.SendBackEvent(Caps.Guid, ev);
                        m_PreviousAlarm = new AlarmInfo(ev, nrOfGroup);
                    }
                }
                else if (isInputPin)
                {
                    // Uses the last input pin marked IsUsed, by its Number. If no pin is marked,
                    // pinNumber stays 0 and ProcessInputPinEvent looks up pin 0.
                    int pinNumber = 0;
                    var inputPins = Caps.SubEntities.Where(
                        c => c.Type == EntityType.InputPin);
                    foreach (var entityCaps in inputPins)
                    {
                        bool isUsed = false;
                        entityCaps.Params.GetPairOfType(ParameterType.IsUsed).TryGetBoolValue(ref isUsed);
                        if (isUsed)
                        {
                            pinNumber = (int)entityCaps.Number;
                        }
                    }
                    ProcessInputPinEvent(pinNumber);
                }
            }
        }


        /// <summary>
        /// Queries the encoder type of slots 0 to 2 and maps each stream to a slot by codec. For
        /// each mapped stream, it then reads the quality, bit rate and GOP ranges and the frame
        /// rate options, and records the slot. Streams without a slot get StreamEnable false;
        /// mapped streams get true.
        /// </summary>
        private IEnumerator<ITask> GetStreamSpecificCaps(ResponseMsg responseMsg)
        {
            var streams = GetStreamList();
            // Without video encoder 1, the method returns with no error, and GetCapabilities
            // carries on.
            if (streams == null) yield break;
            BaslerHttpResponseMsg encoderTypeBaslerInternalResponseMsg = new BaslerHttpResponseMsg();
            yield return
                new SafeIterativeTask(
                    () =>
                    SendMsgWithParameterList(responseMsg, encoderTypeBaslerInternalResponseMsg,
                                             (list) =>
                                                 {
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.Build(
                                                             EBaslerMsgParam.E_BaslerMsg_stream_selector,
                                                             EBaslerMsgAction.SetValue, 0));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_stream_encoder_type,
                                                                                                EBaslerMsgAction.GetValue));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.Build(
                                                             EBaslerMsgParam.E_BaslerMsg_stream_selector,
                                                             EBaslerMsgAction.SetValue, 1));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_stream_encoder_type,
                                                                                                EBaslerMsgAction.GetValue));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.Build(
                                                             EBaslerMsgParam.E_BaslerMsg_stream_selector,
                                                             EBaslerMsgAction.SetValue, 2));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_stream_encoder_type,
                                                                                                EBaslerMsgAction.GetValue));
                                                 }));
            var encoderMsgList = GetValueWithSelector(encoderTypeBaslerInternalResponseMsg, EBaslerMsgParam.E_BaslerMsg_stream_selector, EBaslerMsgParam.E_BaslerMsg_stream_encoder_type);
            // The list follows the reply order. Its indexes equal slot numbers only when every
            // slot answered with an encoder type.
            List<String> encoderCodecs = encoderMsgList.Select(pair => pair.Value).ToList();
            // An empty reply means no stream information at all. The error is set on responseMsg,
            // which stops GetCapabilities at its IsOk check.
            if (encoderTypeBaslerInternalResponseMsg.ValuePairList.Count == 0)
            {
                responseMsg.SetErrorInfo(StatusCode.RequestTimeout, "No stream detected");
                DebugTrace.Error("No stream detected", UnitGuid);
                yield break;
            }
            foreach (var streamCaps in streams)
            {
                uint streamNumber = GetMappedStreamNumber(streamCaps, encoderCodecs);
                bool isPresent = streamNumber != UInt32.MaxValue;
                if (isPresent)
                {
                    // Records the reverse mapping that GetMappedStreamNumber(uint),
                    // AddMulticastCaps and DoSetConfig rely on.
                    m_BaslerStreamMap[streamNumber] = streamCaps.NumberZeroBased;

                    var baslerInternalResponseMsg = new BaslerHttpResponseMsg();
                    // caps holds this iteration's stream for the lambda below.
                    var caps = streamCaps;
                    yield return
                        new SafeIterativeTask(
                            () =>
                            SendMsgWithParameterList(responseMsg, baslerInternalResponseMsg,
                                                     (list) =>
                                                     {
                                                         list.Add(
                                                             BaslerParamValuePairBuilder.Build(
                                                                 EBaslerMsgParam.E_BaslerMsg_stream_selector,
                                                                 EBaslerMsgAction.SetValue, streamNumber));

                                                         // optional params according to encoder type
                                                         list.Add(
                                                             BaslerParamValuePairBuilder.BuildValueless(
                                                                 EBaslerMsgParam.E_BaslerMsg_stream_quality,
                                                                 EBaslerMsgAction.GetMin));
                                                         list.Add(
                                                             BaslerParamValuePairBuilder.BuildValueless(
                                                                 EBaslerMsgParam.E_BaslerMsg_stream_quality,
                                                                 EBaslerMsgAction.GetMax));

                                                         // Bit rate limits are not queried for MJPEG streams;
                                                         // the check lowercases the media type first.
                                                         if (caps.Params.GetPairOfType(ParameterType.MediaType).Value.ToLower() != "mjpeg")
                                                         {
                                                             list.Add(
                                                                 BaslerParamValuePairBuilder.BuildValueless(
                                                                     EBaslerMsgParam.E_BaslerMsg_stream_bit_rate,
                                                                     EBaslerMsgAction.GetMin));
                                                             list.Add(
                                                                 BaslerParamValuePairBuilder.BuildValueless(
                                                                     EBaslerMsgParam.E_BaslerMsg_stream_bit_rate,
                                                                     EBaslerMsgAction.GetMax));
                                                         }
                                                         list.Add(
                                                             BaslerParamValuePairBuilder.BuildValueless(
                                                                 EBaslerMsgParam.
                                                                     E_BaslerMsg_sensor_frame_rate_mode,
                                                                 EBaslerMsgAction.GetValue));
                                                         list.Add(
                                                             BaslerParamValuePairBuilder.BuildValueless(
                                                                 EBaslerMsgParam.
                                                                     E_BaslerMsg_stream_frame_rate_scaling,
                                                                 EBaslerMsgAction.GetEntries));
                                                         list.Add(
                                                             BaslerParamValuePairBuilder.BuildValueless(
                                                                 EBaslerMsgParam.E_BaslerMsg_stream_gop_milisecond,
                                                                 EBaslerMsgAction.GetMin));
                                                         list.Add(
                                                             BaslerParamValuePairBuilder.BuildValueless(
                                                                 EBaslerMsgParam.E_BaslerMsg_stream_gop_milisecond,
                                                                 EBaslerMsgAction.GetMax));
                                                     }));
                    // A fresh list replaces any earlier data for the slot, so repeated capability
                    // reads do not pile up pairs here.
                    m_StreamSpecificInformationList[streamNumber] = new BaslerMsgValuePairList();
                    m_StreamSpecificInformationList[streamNumber].AddRange(baslerInternalResponseMsg.ValuePairList);


                    // Only the bit rate pairs are converted into caps directly. The full reply
                    // stays in the slot list, for DoSetConfig and for the frame rate conversion
                    // below.
                    var relevantInfoList = new BaslerMsgValuePairList();
                    relevantInfoList.AddRange(baslerInternalResponseMsg.ValuePairList.FindAll(EBaslerMsgParam.E_BaslerMsg_stream_bit_rate));

                    BaslerParamsConverter.Instance.ConvertPairList(relevantInfoList, streamCaps.Params, streamCaps);
                    // Skipped for an empty reply, so the available frame rate list is never built
                    // from nothing.
                    if (baslerInternalResponseMsg.ValuePairList.Count > 0)
                        streamCaps.Params.UpdateOrAdd(ParameterType.FrameRateAvailableList,
                            BaslerParamsConverter.Instance.ConvertFrameRateListAndScaling(
                                baslerInternalResponseMsg.ValuePairList));
                }
                // Written for every stream, so a stream that no longer has a slot is disabled.
                streamCaps.Params.UpdateOrAdd(ParameterType.StreamEnable, isPresent);
            }
        }


        /// <summary>
        /// Reads the DHCP flag, static IP, gateway and subnet mask, and converts them onto the
        /// unit's own Params.
        /// </summary>
        private IEnumerator<ITask> GetNetworkSettingsCaps(ResponseMsg responseMsg)
        {
            var baslerInternalResponseMsg = new BaslerHttpResponseMsg();

            yield return
                new SafeIterativeTask(
                    () =>
                    SendMsgWithParameterList(responseMsg, baslerInternalResponseMsg,
                                             (list) =>
                                                 {
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_network_dhcp,
                                                             EBaslerMsgAction.GetValue));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_network_static_ip,
                                                             EBaslerMsgAction.GetValue));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_network_static_gateway,
                                                             EBaslerMsgAction.GetValue));
                                                     list.Add(
                                                         BaslerParamValuePairBuilder.BuildValueless(
                                                             EBaslerMsgParam.E_BaslerMsg_network_static_subnet_mask,
                                                             EBaslerMsgAction.GetValue));
                                                 }));

            BaslerParamsConverter.Instance.ConvertPairList(baslerInternalResponseMsg.ValuePairList, Caps.Params, Caps);
        }


        /// <summary>
        /// Reads the saturation and exposure offset ranges, the serial line config and slot 0's
        /// encoder type. They are kept as context for non-stream settings in DoSetConfig, and
        /// nothing is written to the caps here.
        /// </summary>
        private IEnumerator<ITask> GetGeneralCaps(ResponseMsg responseMsg)
        {
            var baslerInternalResponseMsg = new BaslerHttpResponseMsg();

            yield return
                new SafeIterativeTask(
                    () => SendMsgWithParameterList(responseMsg, baslerInternalResponseMsg, (list) =>
                                                                                                {
                                                                                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_imageControls_saturation, EBaslerMsgAction.GetMax));
                                                                                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_imageControls_saturation, EBaslerMsgAction.GetMin));
                                                                                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_imageControls_exposure_offset, EBaslerMsgAction.GetMax));
                                                                                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_imageControls_exposure_offset, EBaslerMsgAction.GetMin));
                                                                                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_serial_line_config, EBaslerMsgAction.GetValue));
                                                                                                    list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_stream_selector, EBaslerMsgAction.SetValue, 0));
                                                                                                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_stream_encoder_type, EBaslerMsgAction.GetValue));
                                                                                                }
                                                             ));

            m_GeneralInformationList.AddRange(baslerInternalResponseMsg.ValuePairList);
        }


        /// <summary>
        /// Reads the serial port and RTSP port settings into InternalParams rather than into the
        /// visible caps. The serial value goes to every serial port. The RTSP port goes only to
        /// streams that are enabled and not mjpeg, which is where DoSendCommand_GetStreamUri looks
        /// for it. This must run after GetStreamSpecificCaps, which sets StreamEnable.
        /// </summary>
        private IEnumerator<ITask> GetInternalSettingsCaps(ResponseMsg responseMsg)
        {
            var baslerInternalResponseMsg = new BaslerHttpResponseMsg();

            yield return new SafeIterativeTask(
                () => SendMsgWithParameterList(responseMsg, baslerInternalResponseMsg, (list) =>
                {
                    // Serial port
                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_serial_port, EBaslerMsgAction.GetValue));
                    list.Add(BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_streaming_rtsp_port, EBaslerMsgAction.GetValue));
                }));

            BaslerMsgParamValuePair persistentPinPair = baslerInternalResponseMsg.ValuePairList.Find(EBaslerMsgParam.E_BaslerMsg_serial_port);
            if (persistentPinPair != null)
            {
                foreach (EntityCaps currentEntity in Caps.GetSubEntityCapsList(EntityType.SerialPort))
                {
                    BaslerParamsConverter.Instance.ConvertInternalCapsAndAddToList(
                        persistentPinPair, currentEntity.InternalParams);
                }
            }

            // Returning here skips only the RTSP part; the serial port values are already stored
            // by then.
            IEnumerable<EntityCaps> streams = GetStreamList();
            if (streams == null) yield break;

            BaslerMsgParamValuePair rtspPinPair = baslerInternalResponseMsg.ValuePairList.Find(
                EBaslerMsgParam.E_BaslerMsg_streaming_rtsp_port);

            if (rtspPinPair != null)
            {
                foreach (EntityCaps currentEntity in streams)
                {
                    bool enable = false;
                    currentEntity.Params.GetPairOfType(ParameterType.StreamEnable).TryGetBoolValue(ref enable);
                    if (enable && currentEntity.Params.GetPairOfType(ParameterType.MediaType).Value != "mjpeg")
                    {
                        BaslerParamsConverter.Instance.ConvertInternalCapsAndAddToList(
                            rtspPinPair, currentEntity.InternalParams);
                    }
                }
            }
        }

        /// <summary>
        /// Examines only an OK reply. If the MAC pair is missing, Find returns null and the
        /// property access throws. That exception, like any failure in GenerateGuidFromMacAddr,
        /// becomes a RequestTimeout error carrying the exception message.
        /// </summary>
        private void ProcessPingResponse(ResponseMsg responseMsg, BaslerHttpResponseMsg baslerResponseMsg)
        {
            try
            {
                if (responseMsg.ResponseParams.StatusCode == StatusCode.OK)
                {
                    CommonGuidHelpers.GenerateGuidFromMacAddr(baslerResponseMsg.ValuePairList.Find(
                        EBaslerMsgParam.E_BaslerMsg_system_mac).Value);
                }
            }
            catch (Exception exception)
            {
                responseMsg.SetErrorInfo(StatusCode.RequestTimeout, exception.Message);
            }
        }

        /// <summary>
        /// Raises AlarmInputPinChanged for the pin with that Number. The stored Direction maps the
        /// alarm to close for normally_open and to open for any other value. Nothing is sent if no
        /// such pin exists.
        /// </summary>
        private void ProcessInputPinEvent(int pinNumber)
        {
            var mPin = Caps.GetSubEntityCaps(EntityType.InputPin, pinNumber);
            if (mPin != null)
            {
                var ev = new OnEvent(EventType.AlarmInputPinChanged, mPin.Guid);
                ParamValuePair hwTriggerPair = mPin.InternalParams[ParameterType.Direction];
                ev.Params.Add(new ParamValuePair(ParameterType.InputState,
                    hwTriggerPair.Value == "normally_open" ? "close" : "open"));
                m_driverCallbacks.SendBackEvent(Caps.Guid, ev);
            }
        }

        /// <summary>
        /// The common request path: create the request, let the delegate fill it, and send it with
        /// m_Retriever. A delegate that throws sets RequestTimeout with the exception text and
        /// nothing is sent. An empty list also sends nothing and leaves both response objects
        /// untouched. baslerInternalResponseMsg may be null when the caller does not need the reply
        /// pairs.
        /// </summary>
        private IEnumerator<ITask> SendMsgWithParameterList(ResponseMsg responseMsg, BaslerHttpResponseMsg baslerInternalResponseMsg, Fill fillDelegate)
        {
            BaslerRequestMsg msg;

            try
            {
                msg = new BaslerParamHttpRequestMsg(m_connectParams);
                fillDelegate(msg.ValuePairList);
            }
            catch (Exception exception)
            {
                responseMsg.SetErrorInfo(StatusCode.RequestTimeout, exception.Message);
                yield break;
            }

            if (msg.ValuePairList.Count > 0)
            {
                yield return new SafeIterativeTask(
                    () => m_Retriever.GetWebPage(msg, responseMsg, baslerInternalResponseMsg));
            }
        }

        /// <summary>
        /// Returns the unit to Normal operation mode with a one-pair request; the reply pairs are
        /// not kept.
        /// </summary>
        private IEnumerator<ITask> SendNormalModeMsg(ResponseMsg responseMsg)
        {
            var msg = new BaslerParamHttpRequestMsg(m_connectParams);
            msg.ValuePairList.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_operation_mode,
                                                                     EBaslerMsgAction.SetValue, "Normal"));
            yield return new SafeIterativeTask(() => m_Retriever.GetWebPage(msg, responseMsg, null));
        }

        /// <summary>
        /// The Configure-mode counterpart. DoPostGetCapabilitiesSetup places its batch request
        /// between this call and SendNormalModeMsg.
        /// </summary>
        private IEnumerator<ITask> SendConfigureModeMsg(ResponseMsg responseMsg)
        {
            var msg = new BaslerParamHttpRequestMsg(m_connectParams);
            msg.ValuePairList.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_operation_mode,
                                                                     EBaslerMsgAction.SetValue, "Configure"));

            yield return new SafeIterativeTask(() => m_Retriever.GetWebPage(msg, responseMsg, null));
        }

        /// <summary>
        /// Sets capability flags from the model alone, with no device query. For models other than
        /// BIP, each video encoder gets the hardware motion flags (one motion input, no mask size,
        /// area unit supported), and each MPEG-4 stream under it is marked as having no stream
        /// motion. For BIP neither block applies, because BIP is the only model with software
        /// MPEG-4 motion detection.
        /// </summary>
        private void AddMotionDetectionCaps()
        {
            if (IsHardwareMotionDetectionSupported())
            {
                var streams = Caps.SubEntities.Where(c => c.Type == EntityType.VideoEncoder);

                foreach (var streamCaps in streams)
                {
                    streamCaps.Params.UpdateOrAdd(ParameterType.MotionSupported, true);
                    streamCaps.Params.UpdateOrAdd(ParameterType.MaxMotionInputs, 1);
                    streamCaps.Params.UpdateOrAdd(ParameterType.MaskSizeSupported, false);
                    streamCaps.Params.UpdateOrAdd(ParameterType.AreaMeasureUnitSupported, true);
                }
            }

            if (!IsSoftwareMPEG4MotionDetectionSupported())
            {
                var streams = Caps.SubEntities.Where(c => c.Type == EntityType.VideoEncoder);

                foreach (var streamCaps in streams)
                {
                    foreach (var cameraUnitCaps in streamCaps.SubEntities)
                    {
                        var currentCodec = cameraUnitCaps.Params.GetPairOfType(ParameterType.MediaType);
                        // Streams without a MediaType pair are skipped.
                        if(currentCodec != null && currentCodec.Value.ToLower() == "mpeg4")
                        {
                            cameraUnitCaps.Params.UpdateOrAdd(ParameterType.StreamMotionSupported, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverse lookup in m_BaslerStreamMap: returns the slot whose stored stream number equals
        /// extStreamNumber. Example with map {2, MaxValue, 0}: stream 0 gives slot 2, stream 2
        /// gives slot 0, and the unmapped stream 4 gives 4 % 3 = 1.
        /// </summary>
        private uint GetMappedStreamNumber(uint extStreamNumber)
        {
            for (int i = 0; i < m_BaslerStreamMap.Length; ++i)
            {
                if (m_BaslerStreamMap[i] == extStreamNumber)
                {
                    return Convert.ToUInt32(i);
                }
            }
            // Dummy slot for a stream with no encoder slot (disabled, or caps not read yet): it
            // stays within the camera's slots, since DoSetConfig indexes its slot list with it
            return extStreamNumber % Convert.ToUInt32(m_BaslerStreamMap.Length);
        }

        /// <summary>
        /// Offers multicast only on the stream mapped to slot 0: always for H.264, and for MPEG-4
        /// only on models other than BIP. Each list has two entries, pairing unicast and multicast
        /// with rtsp and rtsp. Until GetStreamSpecificCaps maps slot 0, the map holds
        /// UInt32.MaxValue there and no stream matches.
        /// </summary>
        private void AddMulticastCaps()
        {
            var streams = Caps.SubEntities.Where(c => c.Type == EntityType.VideoEncoder);

            foreach (EntityCaps streamCaps in streams)
            {
                foreach (EntityCaps streamUnitCaps in streamCaps.SubEntities)
                {
                    if (streamUnitCaps.NumberZeroBased == m_BaslerStreamMap[0])
                    {
                        if (streamUnitCaps.Params.GetPairOfType(ParameterType.MediaType).Value.ToLower() == "h264")
                        {
                            streamUnitCaps.Params.UpdateOrAdd(ParameterType.StreamModeAvailableList, String.Format("{0},{1}", "unicast_udp", "multicast_udp"));
                            streamUnitCaps.Params.UpdateOrAdd(ParameterType.TransportTypeAvailableList, "rtsp,rtsp");
                        }
                        else if (IsMpeg4MulticastSupported() && streamUnitCaps.Params.GetPairOfType(ParameterType.MediaType).Value.ToLower() == "mpeg4")
                        {
                            streamUnitCaps.Params.UpdateOrAdd(ParameterType.StreamModeAvailableList, String.Format("{0},{1}", "unicast_udp", "multicast_udp"));
                            streamUnitCaps.Params.UpdateOrAdd(ParameterType.TransportTypeAvailableList, "rtsp,rtsp");
                        }
                    }
                }
            }
        }
    }
}
