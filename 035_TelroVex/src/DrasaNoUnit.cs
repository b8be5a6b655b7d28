/*
 * Drives one networked video and I/O unit: it reads the unit's XML settings objects to fill in its
 * capability tree, then serves commands and configuration changes by fetching, editing and writing
 * those objects back. Capability discovery runs first (GetCapabilities, then
 * DoPostGetCapabilitiesSetup), and the later handlers rely on the cached output pin status and the
 * per-serial-port virtual serial clients it leaves behind. Each request step is a CCR iterator
 * that yields a SafeIterativeTask, and request failures are reported on the shared ResponseMsg
 * rather than thrown. Stream commands build an RTSP URI from the entity's codec and the command's
 * parameters, while unit-ready setup points the unit's event posts at this host, and ProcessEvent
 * turns input pin XML posted back into driver events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using Microsoft.Ccr.Core;

namespace TelroVex
{
    /// <summary>
    /// The class encapsulating the device
    /// </summary>
    internal class DrasaNoUnit : AbstractUnit
    {
        #region Private Members
        /// <summary>
        /// Used only for the reboot CGI request; every settings object read or written goes through
        /// m_XmlRetriever below.
        /// </summary>
        private DrasaNoHttpPageRetriever m_retriever = new DrasaNoHttpPageRetriever();               // used for http requests
        private DrasaNoXmlPageRetriever m_XmlRetriever = new DrasaNoXmlPageRetriever();               // used for XML requests      
        /// <summary>
        /// Filled from the input TTL status during capability discovery, with its output lists
        /// cleared so only the input list remains.
        /// </summary>
        private TTL_Status m_inputPinStatus;                                                            // the pin state for the input pin
        /// <summary>
        /// Cached in DoPostGetCapabilitiesSetup and reused by SetConfig_PinState, which edits one
        /// pin entry and sends the whole object back, so it must hold only the output list when
        /// written.
        /// </summary>
        private TTL_Status m_outputPinStatus;                                                           // the pin state for the output pin        
        /// <summary>
        /// Keyed by the serial port entity Guid, so start, stop, serial data and serial settings
        /// commands find their client by the command's EntityGuid.
        /// </summary>
        private ThreadSafeDictionary<Guid, DrasaNoVirtualSerialClient> m_VirtualSerialClients = new ThreadSafeDictionary<Guid, DrasaNoVirtualSerialClient>(); // stores the virtual serial clients that are coorisponed with each milestone serial port                
        /// <summary>
        /// Once set, later reboot commands return at once; nothing in this class clears it.
        /// </summary>
        private bool m_AlreadyRebooting;                                                                // true when reboot has been called
        /// <summary>
        /// Its HttpServerNumber picks which of the unit's two event post slots
        /// SetupConfig_VideoAnalyticsEventManager fills in.
        /// </summary>
        private DrasaNoDriverConfiguration m_driverConfig;   
        /// <summary>
        /// Makes Dispose(bool) release the serial clients at most once.
        /// </summary>
        private bool m_isDisposed;
        #endregion

        #region Init
        /// <summary>
        /// Main constructor for the class
        /// </summary>
        /// <param name="connectParams">The connect details to use</param>
        /// <param name="driver">The parent driver</param>
        public DrasaNoUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, DrasaNoDriverConfiguration DriverConfig)
            : base(connectParams, driver, dispatcherQueue)
        {
            // The configuration is only stored here; it is first read when unit-ready setup
            // chooses the event post slot.
            m_driverConfig = DriverConfig;
        }
        #endregion UnitInit

        #region IDisposable implementation
        /// <see cref="AbstractUnit.Dispose(bool)"/>
        protected override void Dispose(bool disposing)
        {
            // A second call skips the client cleanup but still reaches base.Dispose below.
            if (!m_isDisposed)
            {
                if (disposing && (m_VirtualSerialClients != null))
                {
                    // Serial clients are released only on an explicit dispose, not from a
                    // finalizer path where disposing is false.
                    foreach (DrasaNoVirtualSerialClient client in m_VirtualSerialClients.Values)
                        client.Dispose();
                }               

                m_isDisposed = true;
            }

            // Runs on every call, including repeat calls, so the base class sees each dispose
            // request.
            base.Dispose(disposing);
        }
        #endregion

        #region Overrides of MessageHandlersBase
        //-----------------------------------------------------------
        // DoGetCapabilities 
        /// <see cref="MessageHandlersBase.GetCapabilities"/>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {            
            // Input pin status is only requested when the capability tree has input pin number 1,
            // so units without inputs skip this round trip.
            if (Caps.GetSubEntityCaps(EntityType.InputPin, 1) != null)
            {

                DrasaNoXmlResponseMsg internalResponseMsgTTLStatus = new DrasaNoXmlResponseMsg();
                // The yield suspends this iterator until the request finishes; the result lands in
                // internalResponseMsgTTLStatus and any transport error on responseMsg.
                yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
                responseMsg,
                internalResponseMsgTTLStatus,
                delegate(out RequestMsg msg)
                {
                    msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.TTLIn_Status);
                }));

                // A false result means the error is already recorded on responseMsg, so discovery
                // stops before the network and analog requests are sent.
                if (!ProcessTTLStatusResponseForCaps(responseMsg, internalResponseMsgTTLStatus))
                    yield break; // if something went wrong, exit
            }

            // Network settings are always requested; they supply the DHCP flag, address, mask and
            // gateway for the unit's top-level capabilities.
            DrasaNoXmlResponseMsg internalResponseMsg = new DrasaNoXmlResponseMsg();
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
               responseMsg,
               internalResponseMsg,
               delegate(out RequestMsg msg)
               {
                   msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.NetworkSettings);
               }));

            // Same stop rule as the input pin step: an unreadable network object ends discovery
            // with the error already set.
            if (!ProcessNettworkSettingsResponseForCaps(responseMsg, internalResponseMsg))
                yield break; // if something went wrong, exit


            // Analog video settings come last because they only add to the video encoder entities
            // and nothing after them depends on the result.
            DrasaNoXmlResponseMsg internalResponseMsgAnalogSettings = new DrasaNoXmlResponseMsg();
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
            responseMsg,
            internalResponseMsgAnalogSettings,
            delegate(out RequestMsg msg)
            {
                msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.AnalogVideoSettings);
            }));

            // The boolean result is not needed here, since any error is already on responseMsg and
            // this is the last step.
            ProcessAnalogVideoSettingsResponseForCaps(responseMsg, internalResponseMsgAnalogSettings);            
        }

        /// <see cref="MessageHandlersBase.DoPostGetCapabilitiesSetup"/>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            //setup the virtual serial ports
            foreach (EntityCaps serialPortCaps in Caps.GetSubEntityCapsList(EntityType.SerialPort))
            {
                // One virtual serial client is created per serial port capability, given that
                // port's E_DeviceSerialPort value, and stored under the port's Guid for later
                // lookups.
                m_VirtualSerialClients.Add(
                    serialPortCaps.Guid,
                    new DrasaNoVirtualSerialClient(m_driverCallbacks,
                    Caps,
                    serialPortCaps,
                    m_connectParams,
                    serialPortCaps.Params.GetPairOfType(ParameterType.E_DeviceSerialPort).Value ));
            }

            

            // Output pin status is only cached when output pin number 1 exists; otherwise
            // m_outputPinStatus stays null and SetConfig_PinState does nothing.
            if (Caps.GetSubEntityCaps(EntityType.OutputPin, 1) != null)
            {
                //send a request to get the initial output pin status
                DrasaNoXmlResponseMsg internalResponseMsgTTLStatus = new DrasaNoXmlResponseMsg();
                yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
                responseMsg,
                internalResponseMsgTTLStatus,
                delegate(out RequestMsg msg)
                {
                    msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.TTLOut_Status);
                }));

                // The deserialized object is kept as the cached output status that pin state
                // changes will edit and write back.
                m_outputPinStatus = internalResponseMsgTTLStatus.DeserializedObj as TTL_Status;
                // A failed request leaves its error on responseMsg and no status to cache.
                if (m_outputPinStatus == null) yield break;

                //remove the input/output list from the output pin
                m_outputPinStatus.INPUT_TTLS = null;
                // With both input lists cleared, writing this object back later carries only the
                // output pin list.
                m_outputPinStatus.DEFAULT_OUTPUT_TTLS = null;              
            }          
        }
        //
        //-----------------------------------------------------------

        /// <summary>
        /// Process responses for DoGetCapabilities
        /// </summary>                
        protected bool ProcessTTLStatusResponseForCaps(ResponseMsg responseMsg, DrasaNoXmlResponseMsg internalResponseMsgTTLStatus)
        {
            // Any failure below, including a missing or wrongly typed status object that makes
            // m_inputPinStatus null, is caught and reported as an invalid unit response.
            try
            {

                // Kept in a field as well as used here, so the cleared object stays available
                // after discovery.
                m_inputPinStatus = internalResponseMsgTTLStatus.DeserializedObj as TTL_Status;

                //remove the output lists from the input pin
                m_inputPinStatus.DEFAULT_OUTPUT_TTLS = null;
                m_inputPinStatus.OUTPUT_TTLS = null;

                // Each reported input adds a CurrentState parameter to the input pin entity whose
                // number matches the pin's one-based value; for example the first input (value 1)
                // updates input pin 1.
                foreach (TTL_StatusTTL TTL_Input in m_inputPinStatus.INPUT_TTLS)
                {
                    Caps.GetSubEntityCaps(EntityType.InputPin, TTL_Input.OneBasedValue).Params.Add(new ParamValuePair(ParameterType.CurrentState, DrasaNoMsgHelpers.ConvertMangoPinStateToDriver(TTL_Input.status.value)));
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed on as the error detail, and false tells
                // GetCapabilities to stop.
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, ex.Message);
                return false;
            }                

            return true;
        }

        /// <summary>
        /// Process responses for DoGetCapabilities
        /// </summary>                        
        protected bool ProcessNettworkSettingsResponseForCaps(ResponseMsg responseMsg, DrasaNoXmlResponseMsg mangoResponseMsg)
        {
            try
            {
                // A direct cast, so a missing or different object throws and is reported below
                // rather than leaving null values in the capabilities.
                NetworkSettings mgNetworkSettings = (NetworkSettings)mangoResponseMsg.DeserializedObj;

                // Four unit-level parameters are added in this order: DHCP flag, IP address,
                // subnet mask and default gateway.
                Caps.Params.Add(new ParamValuePair(ParameterType.E_Device_DHCPEnabled, mgNetworkSettings.UseDHCP.@checked));
                Caps.Params.Add(new ParamValuePair(ParameterType.IPAddress, mgNetworkSettings.IPAddress.value));
                Caps.Params.Add(new ParamValuePair(ParameterType.SubnetMask, mgNetworkSettings.SubnetMask.value));
                Caps.Params.Add(new ParamValuePair(ParameterType.DefaultGateway, mgNetworkSettings.DefaultGateway.value));
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, ex.Message);
                return false;

            }            

            return true;
        }

        /// <summary>
        /// Process responses for DoGetCapabilities
        /// </summary>                        
        protected bool ProcessAnalogVideoSettingsResponseForCaps(ResponseMsg responseMsg, DrasaNoXmlResponseMsg mangoResponseMsg)
        {

            try
            {
                ParamValuePair deviceModel = null;
                // The model parameter is read once so the channel loop can recognise the
                // single-input model named in the literal further down.
                Caps.Params.TryGetValue(ParameterType.Model, out  deviceModel);

                AnalogVideoSettings mgAnalogVideoSettings = (AnalogVideoSettings)mangoResponseMsg.DeserializedObj;
                // Each channel the unit reports is matched to the video encoder entity with the
                // same one-based number.
                foreach (Channel mgChannel in mgAnalogVideoSettings.Channel)
                {
                    // A null result means the capability tree has no encoder for this channel
                    // number.
                    EntityCaps channelCapabilities = Caps.GetSubEntityCaps(EntityType.VideoEncoder, (int)mgChannel.OneBasedValue);

                    if (channelCapabilities != null)
                    {
                        ParameterType analogValuesToGet = 0;

                        // Both NTSC standards map to "ntsc"; any other standard, PAL or otherwise,
                        // falls to the "pal" branch.
                        if (mgChannel.VideoStandard.value.Equals(VideoStandardValue.NTSC)
                            || mgChannel.VideoStandard.value.Equals(VideoStandardValue.NTSCVGA))
                        {
                            channelCapabilities.Params.Add(new ParamValuePair(ParameterType.MediaMode, "ntsc"));
                            analogValuesToGet = ParameterType.E_VideoEncoderDefaultNTSCValuesEnum;
                        }
                        else
                        {
                            channelCapabilities.Params.Add(new ParamValuePair(ParameterType.MediaMode, "pal"));
                            analogValuesToGet = ParameterType.E_VideoEncoderDefaultPALValuesEnum;
                        }

                        // Every sub-entity of the channel gets its stream codec from its own
                        // InternalParams entry keyed by the NTSC or PAL defaults parameter chosen
                        // above.
                        foreach (EntityCaps cameraCapabilities in channelCapabilities.SubEntities)
                        {
                            cameraCapabilities.Params.Add(new ParamValuePair(ParameterType.VideoInput_Stream_Codec, cameraCapabilities.InternalParams[analogValuesToGet].Value));
                        }
                    }
                    else
                    {
                        // For the single-input model, channels above 1 have no encoder entity, so
                        // the loop stops at the first such channel instead of checking the rest.
                        if(deviceModel.Value == "Raven-HX104 (Single Input)" && mgChannel.OneBasedValue>1)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, ex.Message);
                return false;
            }

            return true;
        }
        #region DoSendCommand

        /// <summary>
        /// This function setups the video event manager for motion, so that there will be 
        /// events pushed to the milestone machine upon motion / non-motion
        /// </summary>        
        /// <param name="responseMsg"></param>        
        protected IEnumerator<ITask> SetupConfig_VideoAnalyticsEventManager(ResponseMsg responseMsg)
        {
            DrasaNoXmlResponseMsg internalResponseMsg = new DrasaNoXmlResponseMsg();
            // The current event manager object is read first so only the fields below change and
            // the rest of the unit's settings are sent back as they were.
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
            responseMsg,
            internalResponseMsg,
            delegate(out RequestMsg msg)
            {
                msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.VideoAnalyticsEventManager);
            }));

            //Get the VideoAnalyticsEventManager and  Modify it to what we wand
            var videoAnalyticsEventManager = internalResponseMsg.DeserializedObj as VideoAnalyticsEventManager;
            
            // Becomes true if any field below differs from what the unit reported, so an already
            // matching unit gets no write request.
            bool setupveam = false;
            try
            {
                //First the port number
                setupveam |= (videoAnalyticsEventManager.Port.value != (ushort)EventHttpServer.Instance.GetPort());
                // The port is the local event HTTP server's port cast to ushort, so the unit posts
                // events to the listener this process runs.
                videoAnalyticsEventManager.Port.value = (ushort)EventHttpServer.Instance.GetPort(); 
                
                //Next the IP address
               
                

                if (m_driverConfig.HttpServerNumber == 1)
                {
                    // Slot 1 is enabled and pointed at the archiver's IPv4 address; with any
                    // HttpServerNumber other than 1 or 2 neither slot is touched.
                    setupveam |= !videoAnalyticsEventManager.PostEvent1.@checked;
                    videoAnalyticsEventManager.PostEvent1.@checked = true;

                    setupveam |= (videoAnalyticsEventManager.PostEvent1.value != m_connectParams.ArchiverIPv4);
                    videoAnalyticsEventManager.PostEvent1.value = m_connectParams.ArchiverIPv4;
                }
                else if (m_driverConfig.HttpServerNumber == 2)
                {
                    setupveam |= !videoAnalyticsEventManager.PostEvent2.@checked;
                    videoAnalyticsEventManager.PostEvent2.@checked = true;

                    setupveam |= (videoAnalyticsEventManager.PostEvent2.value != m_connectParams.ArchiverIPv4);
                    videoAnalyticsEventManager.PostEvent2.value = m_connectParams.ArchiverIPv4;
                }

                //Add the Guid to the Event path
                setupveam |= (videoAnalyticsEventManager.PostEventURI.value != "/mangoevents?guid=" + Caps.Guid);
                // The path carries this unit's Guid as a query value, so each posted event names
                // the unit it came from.
                videoAnalyticsEventManager.PostEventURI.value = "/mangoevents?guid=" + Caps.Guid;
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, ex.Message);
                // If the read failed or returned another object, the null dereference lands here,
                // the error is set and no write is attempted.
                yield break; 
            }

            //if needed
            if(setupveam == true)
            {
                // The whole edited object is sent back in one set request.
                DrasaNoXmlResponseMsg internalSetSettingsResponseMsg = new DrasaNoXmlResponseMsg();
                yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
                responseMsg,
                internalSetSettingsResponseMsg,
              
                delegate(out RequestMsg msg)
                {
                    msg = new DrasaNoXmlSetRequestMsg(m_connectParams, videoAnalyticsEventManager);
                }));
            }
      
        }
        //


        /// <see cref="MessageHandlersBase.DoSendCommand_UnitReady"/>       
        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Event setup only runs when the unit has both output pin 1 and input pin 1; other
            // units finish the ready step without any request.
            if (Caps.GetSubEntityCaps(EntityType.OutputPin, 1) != null &&
                Caps.GetSubEntityCaps(EntityType.InputPin, 1) != null)
            {
                //here is the place to do any setup needed for evets / alarms
                yield return new SafeIterativeTask(() => SetupConfig_VideoAnalyticsEventManager(responseMsg));
            }
        }

        /// <see cref="MessageHandlersBase.DoSendCommand_Ping"/>
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Reading network settings works as the ping: a failed request leaves its error on
            // responseMsg.
            DrasaNoXmlResponseMsg internalResponseMsg = new DrasaNoXmlResponseMsg();
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
            responseMsg,
            internalResponseMsg,
            delegate(out RequestMsg msg)
            {
                msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.NetworkSettings);
            }));

            // Runs after the request even on failure; the helper itself checks whether the
            // response is still OK.
            ProcessPingResponse(responseMsg, internalResponseMsg);

        }

        /// <summary>
        /// Process responses DoSendCommand_Ping
        /// </summary>                        
        private void ProcessPingResponse(ResponseMsg responseMsg, DrasaNoXmlResponseMsg mangoResponseMsg)
        {
            try
            {
                // Skipped when the request already failed, so the original error is not
                // overwritten by a parse error.
                if (responseMsg.IsOk())
                {
                    // The Guid is derived from the MAC address the unit reports and compared with
                    // the Guid of the current capability tree.
                    Guid camerasGuid = CommonGuidHelpers.GenerateGuidFromMacAddr((mangoResponseMsg.DeserializedObj as NetworkSettings).MAC_Address.value);
                    if (Caps.Guid != camerasGuid)
                    {
                        //the object we are talking is  is no longer the one we though we were talking to
                    }
                }
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, ex.Message);
            }
        }

        /// <see cref="MessageHandlersBase.DoSendCommand_GetStreamUri"/>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePairResponse streamPath = new ParamValuePairResponse();
            streamPath.ParamEnum = ParameterType.StreamPath;

            // The codec comes from the stream entity's VideoInput_Stream_Codec, which
            // GetCapabilities set from the NTSC or PAL defaults.
            string _Codec = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid).Params.GetPairOfType(ParameterType.VideoInput_Stream_Codec).Value;
            // The camera index is zero-based: a parent channel numbered 2 yields cam 1 in the RTSP
            // parameters.
            uint _CamNumber = (uint)Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid).ParentCaps.Number - 1;

            DrasaNoRtspRequestMsg mgRtspReqMsg = new DrasaNoRtspRequestMsg(m_connectParams, _Codec);
            try
            {
                // cam: camera number
                mgRtspReqMsg.ParamValuePairList.Add(ParamValuePairBuilder<EDrasaNoRtspMsgParam, DrasaNoMsgParamValuePair>.Build(EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_cam, (int)_CamNumber));
              
                //Go through each one and sub what we have
                foreach (ParamValuePair pair in sendCommandParams.Params)
                {
                    // Parameters are handled in the order the command lists them, which matters
                    // for the multicast cases below.
                    switch (pair.ParamEnum)
                    {
                        case ParameterType.E_GenericStreamProfile_TransportProtocol:
                            {
                                // Only the exact value "multicast_udp" switches the request to
                                // multicast; any other transport keeps the unicast URI.
                                if (pair.Value == "multicast_udp")
                                {
                                    mgRtspReqMsg.MulticastConnection = true;
                                    mgRtspReqMsg.MulticastParamList.Add(ParamValuePairBuilder<EDrasaNoRtspMsgParam, DrasaNoMsgParamValuePair>.BuildValueless(EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_multicast));
                                }
                                break;
                            }
                            
                        // Multicast address and port are added only if the multicast transport
                        // pair came earlier in the list; before that they are dropped.
                        case ParameterType.E_GenericStreamProfile_RtpMulticastAddress:
                        case ParameterType.E_GenericStreamProfile_RtpMulticastPort:
                            {
                                // They go into the separate multicast parameter list rather than
                                // the main list.
                                if (mgRtspReqMsg.MulticastConnection == true)
                                    ConvertAndAddToList(pair, mgRtspReqMsg.MulticastParamList, Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid));
                                break;
                            }
                        case ParameterType.E_GenericStreamProfile_H264RateControlMode:
                            {
                                // A fixed "cbr" rate control pair is added first, and the incoming
                                // rate control pair is then converted and added as well.
                                mgRtspReqMsg.ParamValuePairList.Add(ParamValuePairBuilder<EDrasaNoRtspMsgParam, DrasaNoMsgParamValuePair>.Build(EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_rcmode, "cbr"));
                            
                                ConvertAndAddToList(pair, mgRtspReqMsg.ParamValuePairList, Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid));
                                break;
                            }
                            
                        //Don't add any of the stream name..Mango devices don't support it, it ookes later in              
                        case ParameterType.E_StreamType:
                            {                                
                                // Stream name and video track name pairs are deliberately left out
                                // of the URI.
                                break; 
                            }
                                                    
                        //MP4 STUFF..don't do unless requested
	                    case ParameterType.E_DrasaNo_RtspMsg_tracknamevideo:
                            {
                                break; 
                            }
                        // Every other pair goes through the shared converter, which may drop pairs
                        // it has no mapping for.
                        default:
                            {
                                ConvertAndAddToList(pair, mgRtspReqMsg.ParamValuePairList, Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid));
                                break;
                            }
                    }
                }

                // The URI is built from the request message's lists and returned as the StreamPath
                // parameter; no network request is made for this command.
                streamPath.Value = mgRtspReqMsg.UriString;
                ((OnCommand)responseMsg.ResponseParams).Params.Add(streamPath);
                ((OnCommand)responseMsg.ResponseParams).StatusCode = UnitDriverCommon.StatusCode.OK; //because Command.IsOk() 
                // This handler never yields a task, so it completes in a single step.
                yield break;
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, ex.Message);
                yield break;
            }
        }

       
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Only serial port entities have clients; start commands for any other Guid return
            // without action.
            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
                m_VirtualSerialClients[sendCommandParams.EntityGuid].Start();
            yield break;
        }

       
        /// <summary>
        /// As with start, only Guids of serial port entities do anything.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
                m_VirtualSerialClients[sendCommandParams.EntityGuid].Stop();
            yield break;
        }

        /// <see cref="MessageHandlersBase.DoSendCommand_SerialData"/>        
        public override IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
            {
                // The hex data is sent through the client's CCR send task and this iterator waits
                // for it to finish.
                yield return new SafeIterativeTask(() => m_VirtualSerialClients[sendCommandParams.EntityGuid].SendUsingCcr(sendCommandParams.hexData));
            }
            yield break;
        }

        /// <see cref="MessageHandlersBase.DoSendCommand_RebootUnit"/>
        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            // A repeated reboot command returns without an error and without contacting the unit.
            if (m_AlreadyRebooting)
                yield break;

            // Set before the request, so a reboot that is still in flight already blocks further
            // ones.
            m_AlreadyRebooting = true;

            DrasaNoHttpResponseMsg internalResponseMsg = new DrasaNoHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(
            responseMsg,
            internalResponseMsg,
            delegate(out RequestMsg msg)
            {
                // Reboot is a plain HTTP request to a CGI path, not an XML settings object.
                msg = new DrasaNoHttpRequestMsg(m_connectParams, @"user/ResetDsp.cgi");
            }));  
        }

        #endregion

        #region DoSetConfig
        /// <see cref="MessageHandlersBase.DoSetConfig"/>
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Success is set up front, so parameter types with no handler below, and handlers that
            // send nothing, still report OK.
            responseMsg.ResponseParams.StatusCode = StatusCode.OK; ;

            // Network and analog helpers read every parameter in setConfigParams themselves, so
            // after one of them runs the loop stops to avoid sending the same settings again.
            bool configAlreadyHandled = false;
            //switch based on param type
            foreach (ParamValuePair paramValuePair in setConfigParams.Params)
            {
                switch (paramValuePair.ParamEnum)
                {
                    //NETWORK SETTINGS
                    case ParameterType.E_Device_DHCPEnabled:
                    case ParameterType.IPAddress:
                    case ParameterType.SubnetMask:
                    case ParameterType.DefaultGateway:
                        {
                            // For example, a change with IP address and subnet mask makes one
                            // network write covering both, then the loop ends at this first pair.
                            configAlreadyHandled = true;
                            yield return new SafeIterativeTask(() => SetConfig_NetworkSettings(responseMsg, setConfigParams));
                            break;
                        }
                    // PIN DATA
                    case ParameterType.CurrentState:
                        {
                            // This case does not set configAlreadyHandled, so the loop keeps going
                            // over the remaining pairs.
                            yield return new SafeIterativeTask(() => SetConfig_PinState(responseMsg, setConfigParams));
                            break;
                        }
                    //CHANNEL SETTINGS 
                    #region Channel Settings
                    //stream name is not handled here, it is used by IP cameras only.

                    case ParameterType.E_GenericStreamProfile_H264RateControlMode:
                    case ParameterType.E_GenericStreamProfile_Width:
                    case ParameterType.E_GenericStreamProfile_Height:
                    case ParameterType.E_GenericStreamProfile_FrameRate:
                    case ParameterType.E_GenericStreamProfile_TargetBitrate:
                    case ParameterType.E_GenericStreamProfile_RtpMulticastAddress:
                    case ParameterType.E_GenericStreamProfile_RtpMulticastPort:
                        {
                            // Stream profile values are not sent to the unit here; they only mark
                            // the stream for restart, and only when the response is an
                            // OnSetConfigParams.
                            OnSetConfigParams setConfigParamsResponse = responseMsg.ResponseParams as OnSetConfigParams;
                            if (setConfigParamsResponse != null)
                                setConfigParamsResponse.StreamNeedsToBeRestarted = true;

                            break;
                        }
                    //Analog values
                    case ParameterType.E_VideoChannelBrightness:
                    case ParameterType.E_VideoChannelContrast:
                    case ParameterType.E_VideoChannelHue:
                    case ParameterType.E_VideoChannelSaturation:
                        {
                            // Brightness, contrast, hue and saturation share one read-edit-write
                            // of the analog settings object.
                            configAlreadyHandled = true;
                            yield return new SafeIterativeTask(() => SetConfig_AnalogVideoSettings(responseMsg, setConfigParams));
                            break;
                        }
                    
                    #endregion

                    //SERIAL SETTINGS
                    #region Serial Port Settings 
                    case ParameterType.E_DeviceSerialPortBaud:
                        {
                            // Serial settings are stored on the entity's virtual serial client;
                            // baud, data bits and stop bits are parsed as unsigned integers.
                            m_VirtualSerialClients[setConfigParams.EntityGuid].BaudRate = uint.Parse(paramValuePair.Value);
                            break;
                        }
                    case ParameterType.E_DeviceSerialPortParity:
                        {
                            m_VirtualSerialClients[setConfigParams.EntityGuid].Parity = paramValuePair.Value;
                            break;
                        }
                    case ParameterType.E_DeviceSerialPortDataBits:
                        {
                            m_VirtualSerialClients[setConfigParams.EntityGuid].DataBits = uint.Parse(paramValuePair.Value);
                            break;
                        }
                    case ParameterType.E_DeviceSerialPortStopBits:
                        {
                            m_VirtualSerialClients[setConfigParams.EntityGuid].StopBits = uint.Parse(paramValuePair.Value);
                            break;
                        }
                    #endregion
                }
                
                //This is to break if we already handled the method above
                if (configAlreadyHandled)
                    break;
            }

            // After all pairs are applied, a client that reports it needs a restart is restarted
            // once, however many serial values changed.
            if (m_VirtualSerialClients.ContainsKey(setConfigParams.EntityGuid) && m_VirtualSerialClients[setConfigParams.EntityGuid].RestartRequired)
                m_VirtualSerialClients[setConfigParams.EntityGuid].Restart();
        }

        /// <summary>
        /// Sets the network settings
        /// </summary>                       
        protected IEnumerator<ITask> SetConfig_NetworkSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // The current network settings are fetched so fields not named in the change are
            // written back unchanged.
            DrasaNoXmlResponseMsg internalResponseMsg = new DrasaNoXmlResponseMsg();
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
            responseMsg,
            internalResponseMsg,
            delegate(out RequestMsg msg)
            {
                msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.NetworkSettings);
            }));

            // Each matching pair below overwrites one field of this fetched object.
            NetworkSettings networkSettings = internalResponseMsg.DeserializedObj as NetworkSettings;
            foreach (ParamValuePair paramValuePair in setConfigParams.Params)
            {
                switch (paramValuePair.ParamEnum)
                {
                    case ParameterType.E_Device_DHCPEnabled:
                        {
                            bool useDHCP = true;
                            // useDHCP is seeded with true before the read, and the result is
                            // copied into the checked flag.
                            paramValuePair.TryGetBoolValue(ref useDHCP);
                            networkSettings.UseDHCP.@checked = useDHCP;
                            break;
                        }
                    case ParameterType.IPAddress:
                        {
                            networkSettings.IPAddress.value = paramValuePair.Value;
                            break;
                        }
                    //Tested that this Mango device validates if the
                    //input is a subnet (aaa.aaa.aaa.aaa/bb}
                    case ParameterType.SubnetMask:
                        {
                            // The incoming mask passes through GetValidSubNetMask before it is
                            // stored.
                            networkSettings.SubnetMask.value = DrasaNoMsgHelpers.GetValidSubNetMask(paramValuePair.Value);
                            break;
                        }
                    case ParameterType.DefaultGateway:
                        {
                            networkSettings.DefaultGateway.value = paramValuePair.Value;
                            break;
                        }
                }
            }

            // One set request writes all network changes together.
            DrasaNoXmlResponseMsg internalSetSettingsResponseMsg = new DrasaNoXmlResponseMsg();
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
            responseMsg,
            internalSetSettingsResponseMsg,
            delegate(out RequestMsg msg)
            {
                msg = new DrasaNoXmlSetRequestMsg(m_connectParams, networkSettings);

            }));
        }

        /// <summary>
        /// Sets the pin state 
        /// </summary>                       
        protected IEnumerator<ITask> SetConfig_PinState(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Skipped when there is no output pin 1, which is also the case where no output status
            // was cached.
            if (Caps.GetSubEntityCaps(EntityType.OutputPin, 1) != null)
            {
                // The entity number is converted to a zero-based index into TTL_OUT; output pin 1
                // edits entry 0.
                uint _PinNumber = (uint)Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid).Number-1;
                bool needToSetPinState = false;

                //switch based on param type
                foreach (ParamValuePair paramValuePair in setConfigParams.Params)
                {
                    switch (paramValuePair.ParamEnum)
                    {                        
                        case ParameterType.CurrentState:
                            {
                                string newMangoTTLState = DrasaNoMsgHelpers.ConvertDriverPinStateToMango(paramValuePair.Value);
                                // The driver state is converted to the unit's form and compared
                                // with the cached state, so an unchanged pin causes no request.
                                if (m_outputPinStatus.OUTPUT_TTLS.TTL_OUT[_PinNumber].status.value != newMangoTTLState)
                                {
                                    m_outputPinStatus.OUTPUT_TTLS.TTL_OUT[_PinNumber].status.value = newMangoTTLState;
                                    needToSetPinState = true;
                                }

                                break;
                            }
                    }
                }

                // The cached status was already updated above, so it matches what is sent here.
                if (needToSetPinState == true)
                {
                    //Build the settings and write them to the returned message                   
                    DrasaNoXmlResponseMsg internalSetSettingsResponseMsg = new DrasaNoXmlResponseMsg();
                    yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
                    responseMsg,
                    internalSetSettingsResponseMsg,
                    delegate(out RequestMsg msg)
                    {
                        msg = new DrasaNoXmlSetRequestMsg(m_connectParams, m_outputPinStatus);
                    }));
                }
            }
        }
        
        /// <summary>
        /// Sets the analog settsings 
        /// </summary>                       
        protected IEnumerator<ITask> SetConfig_AnalogVideoSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // The analog settings object is read fresh each time so other channels and fields keep
            // the unit's values.
            DrasaNoXmlResponseMsg internalResponseMsg = new DrasaNoXmlResponseMsg();
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
            responseMsg,
            internalResponseMsg,
            delegate(out RequestMsg msg)
            {
                msg = new DrasaNoXmlRequestMsg(m_connectParams, MangoXmlObjectType.AnalogVideoSettings);
            }));
            
            AnalogVideoSettings analogVideoSettings = internalResponseMsg.DeserializedObj as AnalogVideoSettings;

            // Zero-based channel index taken from the target entity's number; entity 3 edits
            // Channel[2].
            uint CamNumber = (uint)Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid).Number - 1;
            //switch based on param type
            foreach (ParamValuePair paramValuePair in setConfigParams.Params)
            {
                switch (paramValuePair.ParamEnum)
                {
                    case ParameterType.E_VideoChannelBrightness:
                        {
                            int brightness = 0;
                            if (paramValuePair.TryGetIntValue(ref brightness))
                            {
                                analogVideoSettings.Channel[(int)CamNumber].Brightness.value = DrasaNoMsgHelpers.ConvertAnalogVideoSetting(brightness);
                            }
                            break;
                        }
                    case ParameterType.E_VideoChannelContrast:
                        {
                            int contrast = 0;
                            if (paramValuePair.TryGetIntValue(ref contrast))
                            {
                                analogVideoSettings.Channel[(int)CamNumber].Contrast.value = DrasaNoMsgHelpers.ConvertAnalogVideoSetting(contrast);
                            }
                            break;
                        }
                    case ParameterType.E_VideoChannelHue:
                        {
                            int hueInt = 0;
                            if (paramValuePair.TryGetIntValue(ref hueInt))
                            {
                                // Hue is the only value rescaled with explicit bounds, 0 to 100
                                // for the incoming value and -50 to 50 for the unit; the others
                                // use ConvertAnalogVideoSetting.
                                int hue = UnitDriverBase.MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, -50, 50, hueInt);
                                // Formatted with the invariant culture so the number text does not
                                // vary with the host's locale.
                                analogVideoSettings.Channel[(int)CamNumber].Hue.value = hue.ToString(CultureInfo.InvariantCulture);
                            }
                            break;
                        }
                    case ParameterType.E_VideoChannelSaturation:
                        {
                            int saturation = 0;
                            if (paramValuePair.TryGetIntValue(ref saturation))
                            {
                                    analogVideoSettings.Channel[(int)CamNumber].Color.value = DrasaNoMsgHelpers.ConvertAnalogVideoSetting(saturation);
                            }
                            break;
                        }
                }
            }

            //Build the settings and write them to the returned message                   
            DrasaNoXmlResponseMsg internalSetSettingsResponseMsg = new DrasaNoXmlResponseMsg();
            // One set request writes all analog changes for the channel together.
            yield return new SafeIterativeTask(() => m_XmlRetriever.SendRequestMsg(
            responseMsg,
            internalSetSettingsResponseMsg,
            delegate(out RequestMsg msg)
            {
                msg = new DrasaNoXmlSetRequestMsg(m_connectParams, analogVideoSettings);
            }));
        }
        #endregion
        #endregion

        #region Event Handling
        /// <summary>
        /// Handles a raw XML event string; only payloads that contain an input pin list produce
        /// driver events, and all others are ignored.
        /// </summary>
        public void ProcessEvent(string xmlEventString)
        {
            // A plain substring test chooses the payload type before any XML is parsed.
            if (xmlEventString.IndexOf("INPUT_TTLS") != -1)
            {
                // Parsed into the same TTL_Status type used for capability discovery.
                TTL_Status mangoVideoEvent = (TTL_Status)XmlInterfaceHelpers.XMLDeSerializeObject(xmlEventString, typeof(TTL_Status));
                foreach (TTL_StatusTTL TTL_Input in mangoVideoEvent.INPUT_TTLS)
                {
                    OnEvent onEvent = new OnEvent();
                    onEvent.EventType = EventType.AlarmInputPinChanged;

                    // Each input is matched to its input pin entity by one-based value, and that
                    // entity's Guid goes on the event.
                    EntityCaps ttlCaps = Caps.GetSubEntityCaps(EntityType.InputPin, TTL_Input.OneBasedValue); 
                    onEvent.EntityGuid = ttlCaps.Guid;
                    onEvent.Params.Add(new ParamValuePair(ParameterType.CurrentState, DrasaNoMsgHelpers.ConvertMangoPinStateToDriver(TTL_Input.status.value)));
                    // One AlarmInputPinChanged event is sent per reported input, all under this
                    // unit's Guid.
                    m_driverCallbacks.SendBackEvent(Caps.Guid, onEvent);
                }
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// Shared by the stream URI builder for every pair that needs translating into an RTSP
        /// parameter.
        /// </summary>
        private static void ConvertAndAddToList(ParamValuePair p, DrasaNoMsgParamValuePairList list, EntityCaps currentEntityCaps)
        {
            // The target list is passed to the converter as well, and a null result means the pair
            // produces no RTSP parameter and is skipped.
            DrasaNoMsgParamValuePair pair = DrasaNoParamsConverter.Instance.ConvertPair(p, currentEntityCaps, list);
            if(pair != null)
                list.Add(pair);
        }

        #endregion

    }
}
