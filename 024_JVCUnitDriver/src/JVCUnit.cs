/*
 * Drives a networked camera unit over HTTP by building parameter requests, sending them through
 * the page retriever and reading the returned pairs back into driver response messages. Most
 * commands run as CCR iterator tasks and go through SendMsgWithPrameterList, which takes a Fill
 * callback that populates the parameter list and does not send the request if the list is empty.
 * Capabilities are read and adjusted first, and DoSendCommand_UnitReady then starts the event
 * client, which Stop and Dispose shut down. DoSetConfig updates the three framesize fields and the
 * reboot parameter, and DoSendCommand_RebootUnit and DoSendCommand_StopStream read the rebooting
 * flag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using JVCUnitDriver.JVCUnitDriverErrors;
using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common;
using PBuilder = UnitDriverBase.ParamValuePairBuilder<JVCUnitDriver.EJVCMsgParam, JVCUnitDriver.JVCMsgParamValuePair>;

namespace JVCUnitDriver
{
    class JVCUnit : AbstractUnit
    {
        #region Private-Data
        /// <summary>
        /// One retriever instance carries every HTTP request this unit sends, both through
        /// SendMsgWithPrameterList and directly from the identify methods.
        /// </summary>
        private JVCHttpPageRetriever m_retriever;
        /// <summary>
        /// Delay before identify is switched off again: 30000 ms, which is 30 s, passed to
        /// EnqueueTimer in DoSendCommand_Identify.
        /// </summary>
        protected const int m_IdentifyStopTimerDelay = 30000;
        /// <summary>
        /// Set to true by DoSendCommand_RebootUnit and not reset anywhere in this class, so after
        /// the first reboot, later reboot and stop-stream commands return without sending anything.
        /// </summary>
        private bool m_AlreadyRebooting = false;
        /// <summary>
        /// Parameter that the reboot command sets to "restart". DoSetConfig replaces the
        /// system-status default with the HTTP-port or network-interface status after those
        /// settings change, so the next reboot targets the matching status parameter.
        /// </summary>
        protected EJVCMsgParam m_NextRebootCommandParameter = EJVCMsgParam.E_JVCMsg_param_system_status;
        /// <summary>
        /// Built with the driver callbacks and connect parameters, started with Caps in
        /// DoSendCommand_UnitReady, stopped in Stop and disposed in Dispose.
        /// </summary>
        private JVCEventClient m_eventClient;
        /// <summary>
        /// MJPEG framesize (entity 1) as the unit will use it.
        /// JVCFramesizePatternSelector.GetPattern receives it by ref and may overwrite it, and the
        /// compression level scale is chosen from it.
        /// </summary>
        private string m_unit_mjpeg_stream_framesize = "qvga";
        /// <summary>
        /// MPEG4 framesize (entity 2), updated only when a resolution is set on entity 2.
        /// </summary>
        private string m_mpeg4_stream_framesize = "qvga";
        /// <summary>
        /// MJPEG framesize as last requested. If it differs from the unit field above after a
        /// system_mode change, DoSetConfig reports a warning.
        /// </summary>
        private string m_Omnicast_mjpeg_stream_framesize = "qvga";
        #endregion


        #region Constructors-Destructors
        /// <summary>
        /// The event client is created here but does not run until DoSendCommand_UnitReady starts
        /// it.
        /// </summary>
        public JVCUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_retriever = new JVCHttpPageRetriever();
            m_eventClient = new JVCEventClient(driver, connectParams);
        }
        #endregion


        #region Overridden-Methods
        /// <summary>
        /// Stops only the event client and then ends at once. No request is sent to the unit.
        /// </summary>
        public override IEnumerator<ITask> Stop()
        {
            m_eventClient.Stop();
            yield break;
        }

        private bool m_isDisposed = false;
        /// <summary>
        /// The m_isDisposed guard keeps the event client from being disposed twice. The event
        /// client is released only when disposing is true, and base.Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing && m_eventClient != null)
                {
                    m_eventClient.Dispose();
                }
                m_isDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method will be automatically initiated by the base class after login but before
        /// DoSendCommand_UnitReady and other 'DoSendCommand_*' methods are called.
        ///
        /// It is intended to retrieve data that isn't required (or wasn't retrieved) in the login
        /// process, but is required to build capabilities.
        /// 
        /// It populates the 'Caps' structure.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            JVCHttpResponseMsg jvcInternalResponseMsg = new JVCHttpResponseMsg();

            // Asks for five network values (HTTP port, DHCP status, IP, subnet mask, gateway) as
            // names without values. The retriever fills jvcInternalResponseMsg with what the unit
            // returns.
            yield return new SafeIterativeTask(() => SendMsgWithPrameterList(responseMsg, jvcInternalResponseMsg, (list) =>
            {
                list.Add(PBuilder.BuildValueless(EJVCMsgParam.E_JVCMsg_param_network_http_port));
                list.Add(PBuilder.BuildValueless(EJVCMsgParam.E_JVCMsg_param_network_interface_dhcp_status));
                list.Add(PBuilder.BuildValueless(EJVCMsgParam.E_JVCMsg_param_network_interface_ip));
                list.Add(PBuilder.BuildValueless(EJVCMsgParam.E_JVCMsg_param_network_interface_subnetmask));
                list.Add(PBuilder.BuildValueless(EJVCMsgParam.E_JVCMsg_param_network_gateway));
            }));

            // Runs after the yield, so the pairs the retriever filled in are present before they
            // are converted into Caps.Params and Caps.
            JVCParamsConverter.instance.ConvertPairList(jvcInternalResponseMsg.ParamValuePairList,
                                                        Caps.Params,
                                                        Caps);
        }

        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            JVCHttpResponseMsg jvcInternalResponseMsg = new JVCHttpResponseMsg();

            yield return new SafeIterativeTask(() => SendMsgWithPrameterList(responseMsg, jvcInternalResponseMsg, (list) =>
            {
                // Each output-pin sub-entity gets a duration of 0, indexed by its entity number.
                // For example, pins 1 and 2 produce two duration pairs in one request.
                foreach (var entity in Caps.SubEntities)
                {
                    if (EntityType.OutputPin == entity.Type)
                    {
                        list.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_peripheral_output_pin_pin_x_duration, 0, (int)entity.Number));
                    }
                }

                // Make sure that identify is off in a new unit.
                var identify = Caps.Params.GetPairOfType(ParameterType.IdentifyMode);
                bool id = false;
                // Identify is turned off only when Caps holds an IdentifyMode pair that reads as
                // boolean true. A missing or non-boolean value adds nothing. With no output pins
                // as well, the list stays empty and no request is sent.
                if ((identify != null) && identify.TryGetBoolValue(ref id))
                {
                    if (id)
                    {
                        list.Add(JVCParamValuePairBuilder.Build(EJVCMsgParam.E_JVCMsg_param_camera_identify, false));
                    }
                }
            }));
        }

        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Passes the Caps that the capability steps have already filled, so those steps must
            // come first.
            m_eventClient.Start(this.Caps);
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            JVCHttpResponseMsg jvcInternalResponseMsg = new JVCHttpResponseMsg();

            yield return new SafeIterativeTask(() => SendMsgWithPrameterList(responseMsg, jvcInternalResponseMsg, (list) =>
            {
                // Only the MAC address is requested. ProcessPingResponse then checks it once the
                // reply has arrived.
                list.Add(PBuilder.BuildValueless(EJVCMsgParam.E_JVCMsg_param_network_interface_mac));
            }));

            // Runs after the yield so that responseMsg carries the HTTP outcome and
            // jvcInternalResponseMsg carries the returned MAC.
            ProcessPingResponse(responseMsg, jvcInternalResponseMsg);
        }

        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var param = new ParamValuePairResponse() { ParamEnum = ParameterType.StreamUri };
            // The video request is only used to build a URI here and is never sent by this method.
            JVCHttpRequestMsg streamUriMsg = new JVCHttpRequestMsg(m_connectParams, JVCRequestType.video);

            try
            {
                // The entity number picks the encoding: 1 adds jpeg plus an optional frame rate,
                // and 2 adds mpeg4. Any other number adds no encode pair, so the URI carries only
                // the boundary pair. An unknown GUID throws and is reported as UnknownError below.
                uint number = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid).Number;
                switch (number)
                {
                    case 1:
                        {
                            streamUriMsg.ParamValuePairList.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_video_encode, "jpeg"));
                            var framerate = sendCommandParams.Params.GetPairOfType(ParameterType.VideoInput_Stream_FrameRate);
                            if (null != framerate)
                            {
                                // The frame rate value is passed through unchanged. This is why
                                // DoSetConfig only asks for a stream restart when entity 1's frame
                                // rate changes.
                                streamUriMsg.ParamValuePairList.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_video_framerate, framerate.Value));
                            }
                            break;
                        }
                    case 2:
                        {
                            streamUriMsg.ParamValuePairList.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_video_encode, "mpeg4"));
                            break;
                        }
                }

                // The boundary pair is added for every entity, after the encode and frame-rate
                // pairs.
                streamUriMsg.ParamValuePairList.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_video_boundary, "on"));

                // The URI is produced from every pair added above. If ResponseParams is not an
                // OnCommand, the cast throws and the catch sets UnknownError.
                param.Value = streamUriMsg.Uri.ToString();
                var onCommand = (OnCommand)responseMsg.ResponseParams;
                onCommand.Params.Add(param);
                onCommand.StatusCode = StatusCode.OK;
            }
            catch (Exception e)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                yield break;
            }

            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var jvcInternalResponseMsg = new JVCHttpResponseMsg();

            yield return new SafeIterativeTask(() => SendMsgWithPrameterList(responseMsg, jvcInternalResponseMsg, (list) =>
            {
                EntityCaps caps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
                // Starts the destination whose index equals the entity's number.
                list.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_network_destination_x_status, "start", (int)caps.Number));
            }));
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            JVCHttpResponseMsg jvcInternalResponseMsg = new JVCHttpResponseMsg();
            // While a reboot is in progress the stop request is skipped, and responseMsg is left
            // as it was.
            if (m_AlreadyRebooting)
            {
                yield break;
            }

            yield return new SafeIterativeTask(() => SendMsgWithPrameterList(responseMsg, jvcInternalResponseMsg, (list) =>
            {
                EntityCaps caps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
                list.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_network_destination_x_status, "stop", (int)caps.Number));
            }));
        }

        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            JVCHttpResponseMsg jvcInternalResponseStopMsg = new JVCHttpResponseMsg();
            if (m_AlreadyRebooting)
            {
                yield break;
            }

            // The flag is set before the first yield, so a second reboot that arrives while this
            // one waits at a yield returns at once.
            m_AlreadyRebooting = true;
            yield return new SafeIterativeTask(() => SendMsgWithPrameterList(responseMsg, jvcInternalResponseStopMsg, (list) =>
            {
                // Destination 2 is stopped first, whichever entity the command targets.
                list.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_network_destination_x_status, "stop", 2));
            }));

            JVCHttpResponseMsg jvcInternalResponseMsg = new JVCHttpResponseMsg();
            yield return new SafeIterativeTask(() => SendMsgWithPrameterList(responseMsg, jvcInternalResponseMsg, (list) =>
            {
                // Uses the parameter DoSetConfig last chose. For example, after the HTTP port
                // changes this sends http_port_status=restart rather than system_status=restart.
                list.Add(PBuilder.Build(m_NextRebootCommandParameter, "restart"));
            }));
        }

        public override IEnumerator<ITask> DoSendCommand_Identify(ResponseMsg responseMsg, Command sendCommandParams)
        {
            JVCHttpRequestMsg requestMsg = null;

            try
            {
                // The request is built here but sent at the end. If building or timer setup
                // throws, the error is reported and nothing is sent.
                requestMsg = new JVCHttpRequestMsg(m_connectParams, JVCRequestType.param);
                requestMsg.ParamValuePairList.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_camera_identify, "on"));
                Port<DateTime> timerPort = new Port<DateTime>();
                // Identify mode is engaged for 30 seconds.
                m_dispatcherQueue.EnqueueTimer(TimeSpan.FromMilliseconds(m_IdentifyStopTimerDelay), timerPort);
                // Receive attaches a one-time handler, so each identify command schedules exactly
                // one stop.
                Arbiter.Activate(m_dispatcherQueue, timerPort.Receive(SendIdentifyStopCommand));
            }
            catch (Exception e)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                yield break;
            }

            // Sends identify=on with the caller's responseMsg, so the caller sees only the result
            // of turning identify on.
            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(requestMsg, responseMsg));
        }

        /// <summary>
        /// This function will be called after 30 seconds (m_IdentifyStopTimerDelay) to stop identify mode.
        /// </summary>
        protected void SendIdentifyStopCommand(DateTime d)
        {
            // Runs on the dispatcher when the timer fires. Only errors raised while building or
            // activating the request reach the driver through SendBackError. The HTTP result goes
            // into this local message, which nothing reads.
            ResponseMsg responseMsg = new ResponseMsg(); // Dummy response; we wouldn't know how to handle this.
            try
            {
                JVCHttpRequestMsg requestMsg = null;
                requestMsg = new JVCHttpRequestMsg(m_connectParams, JVCRequestType.param);
                requestMsg.ParamValuePairList.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_camera_identify, "off"));
                // Activated as a separate task, so this handler returns without waiting for the
                // reply.
                Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(() => m_retriever.GetWebPage(requestMsg, responseMsg)));
            }
            catch (Exception e)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                m_driverCallbacks.SendBackError(Caps.Guid, responseMsg.ResponseParams);
            }
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            JVCHttpResponseMsg jvcInternalResponseMsg = new JVCHttpResponseMsg();
            // First phase: translate the requested parameters into one request and send it. The
            // loop after the yield then inspects the pairs that came back.
            yield return new SafeIterativeTask(() =>
                this.SendMsgWithPrameterList(responseMsg, jvcInternalResponseMsg, (list) =>
                {
                    // The entity's number (1 for MJPEG, 2 for MPEG4) decides which framesize field
                    // is updated and whether frame rate and compression are sent.
                    EntityCaps currentEntityCaps = this.Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
                    foreach (ParamValuePair p in setConfigParams.Params)
                    {
                        switch (p.ParamEnum)
                        {
                            // These parameters are capabilities but are not sent in the protocol.
                            case ParameterType.AudioEnable:
                                // Each continue skips the parameter without adding a pair to the
                                // request.
                                continue;

                            case ParameterType.AudioFormat:
                                continue;

                            case ParameterType.AudioVolume:
                                continue;

                            case ParameterType.AudioBitRate:
                                continue;

                            case ParameterType.AudioSampleRate:
                                continue;

                            case ParameterType.VideoInput_Stream_Resolution:
                                {
                                    // Entity 1 stores the converted framesize in both MJPEG
                                    // fields, and entity 2 stores it in the MPEG4 field. Other
                                    // numbers update no field but still add a pair below.
                                    string framesize = JVCMsgHelpers.OmnicastResolutionToJVCFramesize(p.Value);
                                    if(currentEntityCaps.Number == 1)
                                    {
                                        m_unit_mjpeg_stream_framesize = framesize;
                                        m_Omnicast_mjpeg_stream_framesize = framesize;
                                    }
                                    else if(currentEntityCaps.Number == 2)
                                    {
                                        m_mpeg4_stream_framesize = framesize;
                                    }

                                    // With a 1.3 megapixel sensor, a single system_mode pair is
                                    // sent. Its pattern is chosen from all three framesizes, and
                                    // GetPattern may overwrite the unit MJPEG framesize, which the
                                    // warning check later compares. Other sensors get a per-entity
                                    // framesize pair.
                                    if ((Caps.InternalParams.Contains(ParameterType.JVCSensorFormat)) && (Caps.InternalParams[ParameterType.JVCSensorFormat].Value == "1.3 Megapixel"))
                                    {
                                        // Reduced framesizes are supported, and available choice are: Vga and qvga, but do not support "Automatic Frame Size Detect"
                                        list.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_system_mode, JVCFramesizePatternSelector.instance.GetPattern(ref m_unit_mjpeg_stream_framesize, m_Omnicast_mjpeg_stream_framesize, m_mpeg4_stream_framesize)));
                                    }
                                    else
                                    {
                                        // Normal framesizes is supported on driver side, the actual perform is depend to unit side Protocol converter
                                        list.Add(PBuilder.Build(JVCParamsConverter.instance.ConvertParam(p.ParamEnum), framesize, (int)currentEntityCaps.Number));
                                    }
                                }
                                continue;

                            case ParameterType.FrameRateAllModes:
                                continue;

                            case ParameterType.BoundaryMethod:    // Not supported yet
                                continue;

                            case ParameterType.IoBindingState:    // No corresponding protocol parameter
                                continue;

                            case ParameterType.IoPinState:        // No corresponding protocol parameter
                                continue;

                            case ParameterType.VideoInput_Stream_FrameRate:
                                {
                                    // Entity 1's frame rate is not sent to the unit, because it
                                    // travels in the stream URI built by
                                    // DoSendCommand_GetStreamUri. Instead, the caller is told to
                                    // restart the stream so a new URI is fetched.
                                    if (currentEntityCaps.Number == 1)
                                    {
                                        OnSetConfigParams onSetConfigParams = responseMsg.ResponseParams as OnSetConfigParams;
                                        if (onSetConfigParams != null)
                                        {
                                            onSetConfigParams.StreamNeedsToBeRestarted = true;
                                        }
                                        continue;
                                    }
                                    ConvertAndAddToList(p, list, currentEntityCaps);
                                    continue;
                                }
                            case ParameterType.CompressionLevel:
                                {
                                    string adjustedCompressionValue = string.Empty;

                                    // The quality scale follows the current unit MJPEG framesize:
                                    // qvga uses 3 and 33, vga 10 and 100, quadvga 40 and 200. Any
                                    // other framesize leaves an empty string. A resolution handled
                                    // earlier in the same loop has already updated this field.
                                    switch(m_unit_mjpeg_stream_framesize)
                                    {
                                        case "qvga":
                                            adjustedCompressionValue = JVCMsgHelpers.ConvertQuality(p.Value, 3, 33);
                                            break;
                                        case "vga":
                                            adjustedCompressionValue = JVCMsgHelpers.ConvertQuality(p.Value, 10, 100);
                                            break;
                                        case "quadvga":
                                            adjustedCompressionValue = JVCMsgHelpers.ConvertQuality(p.Value, 40, 200);
                                            break;
                                    }

                                    // Only entity 1 sends compression, as a pair that sets the CBR
                                    // mode to "afs" followed by the adjusted quality. Other
                                    // entities drop the parameter.
                                    if (currentEntityCaps.Number == 1)
                                    {
                                        list.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_encode_x_cbr_mode, "afs", (int)currentEntityCaps.Number));
                                        list.Add(PBuilder.Build(JVCParamsConverter.instance.ConvertParam(p.ParamEnum), adjustedCompressionValue, (int)currentEntityCaps.Number));
                                    }
                                    continue;
                                }
                            default:
                                {
                                    // Everything else goes through the converter. A null result,
                                    // meaning no matching protocol parameter, is left out of the
                                    // request.
                                    ConvertAndAddToList(p, list, currentEntityCaps);
                                    break;
                                }
                        }
                    }
                }));

            // Second phase: walks the pairs the retriever placed in the response and takes
            // follow-up actions based on which settings are in it.
            foreach (JVCMsgParamValuePair setConfigPair in jvcInternalResponseMsg.ParamValuePairList)
            {
                switch (setConfigPair.Param)
                {
                    case EJVCMsgParam.E_JVCMsg_param_network_http_port:
                        {
                            // An HTTP port change makes the next reboot restart the port status
                            // parameter.
                            m_NextRebootCommandParameter = EJVCMsgParam.E_JVCMsg_param_network_http_port_status;
                            break;
                        }
                    case EJVCMsgParam.E_JVCMsg_param_network_interface_ip:
                    case EJVCMsgParam.E_JVCMsg_param_network_interface_subnetmask:
                    case EJVCMsgParam.E_JVCMsg_param_network_interface_dhcp_status:
                    case EJVCMsgParam.E_JVCMsg_param_network_gateway:
                        {
                            // Any of the four interface settings makes the next reboot restart the
                            // interface status parameter.
                            m_NextRebootCommandParameter = EJVCMsgParam.E_JVCMsg_param_network_interface_status;
                            break;
                        }
                    case EJVCMsgParam.E_JVCMsg_param_system_mode:
                        {
                            // If the pattern selector moved the MJPEG framesize away from the
                            // requested one, the call ends with status Warning. The message lists
                            // the MJPEG and MPEG4 resolutions the unit now uses and the MJPEG
                            // resolution it could not use.
                            if ((m_Omnicast_mjpeg_stream_framesize != m_unit_mjpeg_stream_framesize))
                            {
                                string framesize_influence_description = string.Empty;
                                framesize_influence_description = "MJPEG resolution: " + JVCMsgHelpers.JVCFramesizeToOmnicastResolution(m_unit_mjpeg_stream_framesize)
                                                                    + ". MPEG4 resolution: " + JVCMsgHelpers.JVCFramesizeToOmnicastResolution(m_mpeg4_stream_framesize)
                                                                    + ". Unit does not support MJPEG resolution " + JVCMsgHelpers.JVCFramesizeToOmnicastResolution(m_Omnicast_mjpeg_stream_framesize)
                                                                    + " when MPEG4 resolution is " + JVCMsgHelpers.JVCFramesizeToOmnicastResolution(m_mpeg4_stream_framesize)
                                                                    + ".";
                                responseMsg.SetErrorInfo(StatusCode.Warning, framesize_influence_description);
                            }
                            break;
                        }
                    case EJVCMsgParam.E_JVCMsg_param_network_destination_x_host:
                        {
                            JVCHttpResponseMsg destinationStatusSaveResponse = new JVCHttpResponseMsg();
                            // A destination host change is followed by a separate "save" request
                            // on the same entity. It runs inside the loop, so later pairs wait
                            // until it completes.
                            yield return new SafeIterativeTask(() =>
                                this.SendMsgWithPrameterList(responseMsg, destinationStatusSaveResponse, (list) =>
                                {
                                    EntityCaps currentEntityCaps = this.Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
                                    list.Add(PBuilder.Build(EJVCMsgParam.E_JVCMsg_param_network_destination_x_status, "save", (int)currentEntityCaps.Number));
                                }));

                            OnSetConfigParams onSetConfigParams = responseMsg.ResponseParams as OnSetConfigParams;
                            if (onSetConfigParams != null)
                            {
                                // A new destination host requires the stream to be restarted to
                                // take effect, so the caller is told to restart it.
                                onSetConfigParams.StreamNeedsToBeRestarted = true;
                            }
                            break;
                        }
                }
            }
        }

        #endregion

        #region Private-Methods
        /// <summary>
        /// The converter also receives the list being built, so it can see pairs already added. A
        /// null return means the parameter has no protocol counterpart and is dropped.
        /// </summary>
        private static void ConvertAndAddToList(ParamValuePair p, JVCMsgParamValuePairList list, EntityCaps currentEntityCaps)
        {
            JVCMsgParamValuePair convertedPair = JVCParamsConverter.instance.ConvertPair(p, currentEntityCaps, list);
            if (convertedPair != null)
            {
                list.Add(convertedPair);
            }
        }

        /// <summary>
        /// Builds a param-type request and lets fillDelegate add pairs. An empty list throws on
        /// purpose and is reported as StatusCode.OK with the message, so "nothing to send" counts
        /// as success. Any other exception from the fill becomes UnknownError. In both cases
        /// nothing is sent.
        /// </summary>
        private IEnumerator<ITask> SendMsgWithPrameterList(ResponseMsg responseMsg, JVCHttpResponseMsg jvcInternalResponseMsg, Fill fillDelegate)
        {
            JVCHttpRequestMsg msg = null;

            try
            {
                msg = new JVCHttpRequestMsg(m_connectParams, JVCRequestType.param);
                fillDelegate(msg.ParamValuePairList);

                if (msg.ParamValuePairList.Count <= 0)
                    throw new Exception("Empty msg will not be sent.");
            }
            catch (Exception e)
            {
                if (msg.ParamValuePairList.Count <= 0)
                {
                    responseMsg.SetErrorInfo(StatusCode.OK, e.Message);
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                }
                yield break;
            }

            // The retriever writes the HTTP outcome to responseMsg and the parsed pairs to
            // jvcInternalResponseMsg, which callers read after yielding on this task.
            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(msg, responseMsg, jvcInternalResponseMsg));
        }

        /// <summary>
        /// Checks the ping reply only when the request succeeded. It finds the MAC pair and
        /// generates a GUID from its value. If either step throws, the otherwise OK response
        /// becomes UnknownError with the exception's message.
        /// </summary>
        private void ProcessPingResponse(ResponseMsg responseMsg, JVCHttpResponseMsg jvcResponseMsg)
        {
            try
            {
                if (responseMsg.IsOk())
                {
                    Guid guid = CommonGuidHelpers.GenerateGuidFromMacAddr(jvcResponseMsg.ParamValuePairList.Find(EJVCMsgParam.E_JVCMsg_param_network_interface_mac).Value);
                }
            }
            catch (Exception e)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
            }
        }

        /// <summary>
        /// Fill callback delegate used as a parameter to the SetMsgWithParameterList method
        /// </summary>
        /// <param name="list">Current Message Parameter List.</param>
        private delegate void Fill(JVCMsgParamValuePairList list);
        #endregion
    }
}
