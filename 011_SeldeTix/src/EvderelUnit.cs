/*
 * Drives one camera unit over HTTP, exposing the driver base class's capability, configuration and
 * command entry points as CCR iterators. Each iterator yields every request as a task and checks
 * the shared ResponseMsg after resuming. GetCapabilities asks about PTZ support first, which edits
 * the caps builder configuration before Caps is built, and then reads the stream resolutions that
 * set which streams are enabled. DoPostGetCapabilitiesSetup and DoSetConfig collect the settings
 * they want into a comparer and push them through SetupConfigIfDifferent, which reads values
 * before it writes any. A locked timestamp of the last successful exchange lets Ping answer
 * without contacting the unit, and cached pan, tilt and zoom factor back position queries and move
 * comparisons.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace SeldeTix
{
    /// <summary>
    /// Because the class is not partial, members used here but not declared here, such as Caps,
    /// m_connectParams, m_driverCallbacks and m_capsBuilder, come from AbstractUnit.
    /// </summary>
    internal class EvderelUnit : AbstractUnit
    {
        #region Private class members
        /// <summary>
        /// Set by the first DoSendCommand_RebootUnit and never cleared in this class, so only one
        /// reboot request is sent per instance.
        /// </summary>
        private bool m_AlreadyRebooting;
        /// <summary>
        /// Carries every HTTP exchange with the unit: SendRequestMsg takes a delegate that builds
        /// the request, and GetWebPage takes a request that is already built.
        /// </summary>
        private readonly EvderelHttpPageRetriever m_retriever = new EvderelHttpPageRetriever();
        /// <summary>
        /// Stays false until DoSendCommand_UnitReady runs; until then ProcessEvent drops every
        /// incoming event.
        /// </summary>
        private bool m_unitReadyForEvents;
        /// <summary>
        /// Created lazily by the first accepted event, then disposed and set to null in Dispose.
        /// </summary>
        private EvderelMotionEventManager m_motionEventManager = null;
        /// <summary>
        /// Guards only m_lastMessageReceived, which the event path and the request paths may touch
        /// from different tasks.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// UTC time of the last successful exchange or accepted event. It starts at
        /// DateTime.MinValue, so the first Ping always contacts the unit.
        /// </summary>
        private DateTime m_lastMessageReceived;
        /// <summary>
        /// Pan last read by DoSendCommand_GetPosition. Absolute moves compare the requested pan
        /// against it, and it is returned when a later query fails.
        /// </summary>
        private double m_lastPan;
        private double m_lastTilt;
        /// <summary>
        /// Zoom factor converted from the unit's zoom steps. Relative zoom moves add their delta to
        /// this value rather than to a fresh reading.
        /// </summary>
        private double m_lastZoomFactor;
        /// <summary>
        /// Becomes true after the first successful position read, so a later failed query falls
        /// back to the cached values instead of reporting an error.
        /// </summary>
        private bool m_gotStoredCoordinates;
        /// <summary>
        /// Set when the unit reports itself as zoom/focus only; DoSpecificCommand then sends
        /// "pushaf" instead of "on" to turn auto-focus on.
        /// </summary>
        private bool m_ptzZoomFocusOnly;
        /// <summary>
        /// Written by every zoom-factor-to-steps conversion and passed back into the
        /// steps-to-factor conversion when the next position is read.
        /// </summary>
        private double m_zoomFactorCalculationError;
        #endregion

        /// <summary>
        /// Makes the disposal work run once, while the base Dispose is still called on every call.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// No unit-specific setup happens here; Caps is assigned later, in GetCapabilities.
        /// </summary>
        public EvderelUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {

        }

        #region IDisposable
        /// <summary>
        /// Releases the motion event manager only when disposing is true, that is, on an explicit
        /// Dispose rather than from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_motionEventManager != null)
                    {
                        m_motionEventManager.Dispose();
                        m_motionEventManager = null;
                    }
                }

                m_isDisposed = true;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private helpers

        #region DoHandleMessages

        /// <summary>
        /// Called after each successful exchange and each accepted event, so that Ping can skip the
        /// network while the unit is known to be alive.
        /// </summary>
        private void SetMessageReceivedTimeNow()
        {
            lock (syncRoot)
            {
                m_lastMessageReceived = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Returns true when the last contact is under 5 seconds old. For example, a message 3 s
        /// ago gives true, and one 6 s ago gives false, which makes Ping query the unit.
        /// </summary>
        private bool RecentlyRecievedAMessageFromUnit()
        {
            lock (syncRoot)
            {
                TimeSpan timeSinceLastMessage = DateTime.UtcNow.Subtract(m_lastMessageReceived);
                return timeSinceLastMessage.TotalSeconds < 5;
            }
        }

        #endregion

        #region DoEvent

        /// <summary>
        /// Handles one motion notification from the unit: creates the manager on first use, marks
        /// motion on through it and refreshes the contact timestamp.
        /// </summary>
        public void ProcessEvent()
        {
            // Events that arrive before UnitReady are dropped and do not refresh the contact
            // timestamp either.
            if (!m_unitReadyForEvents)
            {
                return;
            }
            if (m_motionEventManager == null)
            {
                m_motionEventManager = new EvderelMotionEventManager(this, 1);
            }

            if (m_motionEventManager != null)
            {
                m_motionEventManager.SetMotionOn();
            }

            SetMessageReceivedTimeNow();
        }

        /// <summary>
        /// Reports the start of motion to the driver through SendMotionEventToDriver.
        /// </summary>
        public void SendEventMotionOn()
        {
            // send event back to driver callbacks
            SendMotionEventToDriver(true);
        }

        /// <summary>
        /// Reports the end of motion to the driver through SendMotionEventToDriver.
        /// </summary>
        public void SendEventMotionOff()
        {
            SendMotionEventToDriver(false);
        }

        /// <summary>
        /// Builds a MotionDetected event for video encoder sub-entity 1, with EventName "on" or
        /// "off" and RuleId 1. If Caps has no such encoder, nothing is sent.
        /// </summary>
        private void SendMotionEventToDriver(bool motionOn)
        {
            EntityCaps currentEntityCaps = Caps.GetSubEntityCaps(EntityType.VideoEncoder, 1);

            if (currentEntityCaps != null)
            {
                OnEvent evt = new OnEvent
                {
                    EventType = EventType.MotionDetected,
                    EntityGuid = currentEntityCaps.Guid,
                };

                evt.Params.Add(new ParamValuePair(ParameterType.EventName, motionOn ? "on" : "off"));
                evt.Params.Add(new ParamValuePair(ParameterType.RuleId, 1));

                // The event is sent under the unit's own Guid, while its EntityGuid names the
                // encoder.
                m_driverCallbacks.SendBackEvent(this.Caps.Guid, evt);
            }

        }
        #endregion

        #region DoGetCapabilities

        /// <summary>
        /// Sends two List requests in order, sharing both response objects. PTZ support is read
        /// first because its handler edits m_capsBuilder's configuration, and Caps is built only
        /// after that. Stream enablement is read second because it needs the stream sub-entities of
        /// the new Caps.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            EvderelHttpResponseMsg internalResponseMsg = new EvderelHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                delegate(out RequestMsg msg)
                {
                    msg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.List);
                    ((EvderelHttpRequestMsg)msg).ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.BuildValueless(EvderelMsgParam.PtzSupported));
                }
                ));

            if (responseMsg.IsOk())
            {
                ProcessGetPtzCapabilitiesResponse(responseMsg, internalResponseMsg);
                SetMessageReceivedTimeNow();
            }

            // Caps is built whether or not the PTZ query succeeded; after a failure no PTZ motor
            // instance count has been set here.
            Caps = CapsBuilder.BuildEntityCaps(m_unitGuid);

            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                delegate(out RequestMsg msg)
                {
                    msg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.List);
                    ((EvderelHttpRequestMsg)msg).ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.BuildValueless(EvderelMsgParam.VideoStreamResolutions));
                }
                ));

            // Runs before the result check, so the session is kept alive even when the resolution
            // query failed.
            KeepCurrentSessionTransactionAlive(responseMsg);

            if (responseMsg.IsOk())
            {
                ProcessGetStreamCapabilitiesResponse(responseMsg, internalResponseMsg);

                SetMessageReceivedTimeNow();
            }
        }

        /// <summary>
        /// Reads a comma-separated resolution list. Entry 0 decides every MJPEG stream, and the
        /// entry at index Number decides an H264 stream. For example, "disabled,1920x1080,disabled"
        /// turns MJPEG off, H264 stream 1 on and H264 stream 2 off. Any exception while reading is
        /// reported as DriverInternalError with its message.
        /// </summary>
        internal void ProcessGetStreamCapabilitiesResponse(ResponseMsg responseMsg, EvderelHttpResponseMsg evderelResponseMsg)
        {
            try
            {
                if (responseMsg.IsOk())
                {
                    var resolutionList = evderelResponseMsg.ParamValuePairList.Find(EvderelMsgParam.VideoStreamResolutions).Value.Split(',');

                    if (resolutionList.Count() > 0)
                    {
                        // Compared in lower case, so "Disabled" and "DISABLE" also turn MJPEG off.
                        bool isMjpegEnabled = !resolutionList[0].ToLower().Contains("disable");

                        IEnumerable<EntityCaps> streamList = GetStreamList();

                        // With no video encoder 1 in Caps, the method returns and leaves every
                        // stream flag untouched.
                        if (streamList == null)
                        {
                            return;
                        }

                        foreach (EntityCaps streamCaps in streamList)
                        {
                            bool streamEnabled = false;

                            ParamValuePair streamParamValuePair;
                            if (streamCaps.Params.TryGetValue(ParameterType.VideoFormat, out streamParamValuePair))
                            {
                                switch (streamParamValuePair.Value.ToLower())
                                {
                                    case "h264":
                                        // An H264 stream whose Number has no matching entry in the
                                        // list stays disabled.
                                        if (resolutionList.Count() > streamCaps.Number)
                                        {
                                            streamEnabled = !resolutionList[streamCaps.Number].ToLower().Contains("disable");
                                        }
                                        break;
                                    case "mjpeg":
                                        streamEnabled = isMjpegEnabled;
                                        break;
                                }
                            }

                            // Written for every stream, so streams of any other format, or with no
                            // VideoFormat, are marked disabled.
                            streamCaps.Params.UpdateOrAdd(ParameterType.VideoStreamEnabled, streamEnabled);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, ex.Message);
            }
        }

        /// <summary>
        /// A value containing "P/T/Z cam" enables one instance of the "PTZ Full" motor
        /// configuration. One containing "Z/F cam" enables "PTZ Zoom Focus" and sets
        /// m_ptzZoomFocusOnly. If the parameter is absent, or matches neither string, nothing
        /// changes. If no configuration entry matches, First throws InvalidOperationException,
        /// which is reported as DriverInternalError.
        /// </summary>
        internal void ProcessGetPtzCapabilitiesResponse(ResponseMsg responseMsg, EvderelHttpResponseMsg evderelResponseMsg)
        {
            try
            {
                if (evderelResponseMsg.ParamValuePairList.Contains(EvderelMsgParam.PtzSupported))
                {
                    if (evderelResponseMsg.ParamValuePairList.Find(EvderelMsgParam.PtzSupported).Value.Contains("P/T/Z cam"))
                    {
                        m_capsBuilder.Configuration.SubEntitiesCapsConfiguration
                            .First(entityCaps => entityCaps.Type == EntityType.PtzMotor && entityCaps.Name == "PTZ Full")
                            .NumberOfInstances = 1;
                    }
                    else if (evderelResponseMsg.ParamValuePairList.Find(EvderelMsgParam.PtzSupported).Value.Contains("Z/F cam"))
                    {
                        m_capsBuilder.Configuration.SubEntitiesCapsConfiguration
                            .First(entityCaps => entityCaps.Type == EntityType.PtzMotor && entityCaps.Name == "PTZ Zoom Focus")
                            .NumberOfInstances = 1;

                        m_ptzZoomFocusOnly = true;
                    }
                }
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, ex.Message);
            }
        }

        /// <summary>
        /// Returns the video stream sub-entities under encoder 1, or null when Caps has no encoder
        /// 1.
        /// </summary>
        private IEnumerable<EntityCaps> GetStreamList()
        {
            EntityCaps channelCaps = Caps.GetSubEntityCaps(EntityType.VideoEncoder, 1);
            if (channelCaps != null)
            {
                return channelCaps.GetSubEntityCapsList(EntityType.VideoStream);
            }
            return null;
        }
        #endregion DoGetCapabilities

        #region DoPostGetCapabilitiesSetup

        /// <summary>
        /// Takes batches of at most maxNumberOfConfigPerRequest values from desiredConfig. For each
        /// batch it lists the current values and sends an Update only when they differ. A failed
        /// List or Update sets an error and stops, so later batches are not applied. For example,
        /// 13 values at up to 2 per request need at least 7 rounds.
        /// </summary>
        protected IEnumerator<ITask> SetupConfigIfDifferent(ResponseMsg responseMsg, EvderelConfigurationComparer desiredConfig, int maxNumberOfConfigPerRequest)
        {
            EvderelConfigurationComparer shortList = null;
            while (desiredConfig.GetTopConfigurationValues(ref shortList, maxNumberOfConfigPerRequest) && shortList != null)
            {
                // A new response per batch keeps values read in an earlier round out of this
                // round's comparison.
                var internalResponseMsg = new EvderelHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                    delegate(out RequestMsg msg)
                    {
                        // The delegate captures shortList. Each round's request is built while its
                        // yielded task runs, before the loop fetches the next batch.
                        msg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.List, shortList.ParamValueList);
                    }
                    ));
                if (responseMsg.IsOk())
                {
                    SetMessageReceivedTimeNow();
                    KeepCurrentSessionTransactionAlive(responseMsg);

                    // The Update reuses the same request values and is skipped when the camera
                    // already reports every value in the batch.
                    if (!shortList.IsContainedAndMatches(internalResponseMsg))
                    {
                        // Something needs updating on camera
                        yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                            delegate(out RequestMsg msg)
                            {
                                msg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Update, shortList.ParamValueList);
                            }
                            ));

                        if (!responseMsg.IsOk())
                        {
                            responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Could not set motion detection settings on camera");
                            yield break;
                        }
                    }

                    // Refreshes the timestamp and the session again after a possible Update, so
                    // both reflect the last exchange.
                    SetMessageReceivedTimeNow();
                    KeepCurrentSessionTransactionAlive(responseMsg);
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Could not set motion detection settings on camera");
                    yield break;
                }
            }
        }

        /// <summary>
        /// Sets both intervals to "1", enables the HTTP event server, selects "H0" and disables
        /// zones 1 through 9, which is 13 values in all. Zone 0 is left alone here; DoSetConfig
        /// switches it through MotionDetectionEnabled.
        /// </summary>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            // Disable motion zones on camera and enable HTTP event notification
            var motionConfig = new EvderelConfigurationComparer();
            motionConfig.AddValueParam(EvderelMsgParam.MotionZoneEventInterval, "1");
            motionConfig.AddValueParam(EvderelMsgParam.MotionZoneSamplingInterval, "1");
            motionConfig.AddValueParam(EvderelMsgParam.MotionEventHttpServerEnabled, true);
            motionConfig.AddValueParam(EvderelMsgParam.MotionEventHttpServerSelected, "H0");
            for (int i = 1; i < 10; i++)
            {
                motionConfig.AddValueParam(EvderelMsgParam.MotionZoneEnabled, false, i);
            }

            // Updates motion config
            yield return new SafeIterativeTask(() => SetupConfigIfDifferent(responseMsg, motionConfig, 2));
        }

        #endregion

        #region DoSetConfig
        /// <summary>
        /// Used only when DoSetConfig sees a ControlPlane value of "Primary".
        /// </summary>
        private string GetEventHttpServerUrl()
        {
            // The URL is built from the archiver IPv4 address and the shared event server's port,
            // under the "/evderelevents/" path.
            return "http://" + m_connectParams.ArchiverIPv4 + ":" + EventHttpServer.Instance.GetPort() + "/evderelevents/";
        }

        /// <summary>
        /// Starts from OK, then resolves the target as the unit itself or one of its sub-entities.
        /// An unknown guid, or a video stream marked disabled, returns with OK and sends nothing.
        /// Supported parameters are gathered into one comparer and written only if any were
        /// gathered.
        /// </summary>
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            EntityCaps currentEntityCaps = (Caps.Guid == setConfigParams.EntityGuid)
                ? Caps
                : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (currentEntityCaps == null)
            {
                yield break;
            }

            if (currentEntityCaps.Type == EntityType.VideoStream)
            {
                ParamValuePair streamEnabledPvp = currentEntityCaps.Params.GetPairOfType(ParameterType.VideoStreamEnabled);
                if (streamEnabledPvp != null)
                {
                    bool tmpBool = false;
                    // TryGetBoolValue leaves tmpBool false when the value cannot be read, so such
                    // a stream is treated as disabled and skipped.
                    streamEnabledPvp.TryGetBoolValue(ref tmpBool);

                    if (!tmpBool)
                    {
                        yield break;
                    }
                }
            }
            var motionConfig = new EvderelConfigurationComparer();
            foreach (ParamValuePair p in setConfigParams.Params)
            {
                switch (p.ParamEnum)
                {
                    case ParameterType.MotionDetectionEnabled:
                        bool tmp = false;
                        p.TryGetBoolValue(ref tmp);
                        // The zone 0 switch and the global switch always get the same value; an
                        // unreadable value becomes false and turns both off.
                        motionConfig.AddValueParam(EvderelMsgParam.MotionZoneEnabled, tmp, 0);
                        motionConfig.AddValueParam(EvderelMsgParam.MotionDetectionEnabled, tmp);
                        break;
                    case ParameterType.MotionRoiPosition:
                    case ParameterType.MotionRoiSensitivity:
                        // Position and sensitivity of a region are converted against this entity's
                        // caps, and a null conversion is dropped.
                        ConvertAndAddToList(p, currentEntityCaps, motionConfig.ParamValueList);
                        break;
                    case ParameterType.HardwarePreferenceMotionDetectionRoiPosition:
                        // The hardware region converter reads the whole parameter set, not just p,
                        // and writes straight into motionConfig.
                        EvderelParamsConverter.Instance.ConvertHardwareMotionDetectionRoiPositionAndAddToConfig(
                            setConfigParams.Params,
                            motionConfig);
                        break;
                    case ParameterType.ControlPlane: // multi-archiver
                        // Only a "Primary" control plane points the camera's HTTP events at this
                        // archiver and adds "guid=" plus the unit's Guid as the notification
                        // parameters.
                        if (p.Value == "Primary")
                        {
                            motionConfig.AddValueParam(EvderelMsgParam.EventHttpServerUrl, GetEventHttpServerUrl());
                            motionConfig.AddValueParam(EvderelMsgParam.MotionEventHttpServerParameters, "guid=" + this.Caps.Guid);
                        }
                        break;
                    case ParameterType.MotionDetectionOut:
                        // not currently implemented
                        break;
                    case ParameterType.RecordDuration:
                        // not currently implemented
                        break;
                }
            }

            if (motionConfig.HasItems())
            {
                // Written two values per request through the same read-then-update path as the
                // post-capabilities setup.
                yield return new SafeIterativeTask(() => SetupConfigIfDifferent(responseMsg, motionConfig, 2));
            }
        }

        /// <summary>
        /// Converts one driver parameter into a camera parameter. The converter also receives the
        /// target list, and a null result is not added.
        /// </summary>
        private static void ConvertAndAddToList(ParamValuePair p,
            EntityCaps currentEntityCaps,
            EvderelMsgValuePairList list)
        {
            // The conversion is also given the entity caps, so the same parameter type may convert
            // differently for different entities.
            EvderelMsgParamValuePair pvp = EvderelParamsConverter.Instance.ConvertPair(p, currentEntityCaps, list);
            if (pvp != null)
            {
                list.Add(pvp);
            }
        }

        #endregion

        #region DoSendCommand-Multiple
        #region GetStreamUri
        /// <summary>
        /// Answers without contacting the unit. An RTSP request is built only to read its UriString
        /// from the stream's VideoFormat and Number, and that string is returned as a
        /// VideoResolution response value. Any exception while building it is reported as
        /// DriverInternalError.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var expectedPvp = new ParamValuePairResponse();
            expectedPvp.ParamEnum = ParameterType.VideoResolution;
            var subEntityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (subEntityCaps == null)
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Caps.GetSubEntityCapsFromGuid is null");
                yield break;
            }

            try
            {
                string format = subEntityCaps.Params.GetPairOfType(ParameterType.VideoFormat).Value;
                UInt32 number = subEntityCaps.Number;

                var requestMsg = new EvderelRtspRequestMsg(m_connectParams, format, number);
                expectedPvp.Value = requestMsg.UriString;

                // Assumes the response parameters are an OnCommand; if they are not, the cast
                // throws and is reported through the catch below.
                OnCommand response = (OnCommand)responseMsg.ResponseParams;
                response.Params.Add(expectedPvp);
                response.StatusCode = StatusCode.OK;
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, ex.Message);
                yield break;
            }
            yield break;
        }
        #endregion
        #endregion

        #region DoSendCommand-Single
        /// <summary>
        /// If the unit was heard from within 5 seconds, Ping reports OK without a request.
        /// Otherwise it asks for the MAC address, and only a reply that succeeds both in transport
        /// and in MAC handling keeps the status OK.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var internalResponseMsg = new EvderelHttpResponseMsg();

            if (RecentlyRecievedAMessageFromUnit())
            {
                responseMsg.ResetToOkStatus();
                yield break;
            }

            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                delegate(out RequestMsg msg)
                {
                    msg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.List);
                    ((EvderelHttpRequestMsg)msg).ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.BuildValueless(EvderelMsgParam.MacAddress));
                }
                ));

            if (responseMsg.IsOk())
            {
                SetMessageReceivedTimeNow();
                ProcessPingResponse(responseMsg, internalResponseMsg);
            }
        }

        /// <summary>
        /// Any exception while reading the MAC address or deriving a guid from it turns a
        /// successful transport reply into DriverInternalError.
        /// </summary>
        private void ProcessPingResponse(ResponseMsg responseMsg, EvderelHttpResponseMsg evderelResponseMsg)
        {
            try
            {
                Guid newGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(50,
                    evderelResponseMsg.ParamValuePairList.Find(EvderelMsgParam.MacAddress).Value);
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, ex.Message);
            }
        }

        /// <summary>
        /// Opens the event gate for ProcessEvent; nothing in this class closes it again.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            m_unitReadyForEvents = true;
            yield break;
        }

        /// <summary>
        /// A repeated call returns at once and leaves responseMsg untouched. The flag is set before
        /// the request is sent, so even a failed reboot blocks later attempts.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_AlreadyRebooting)
            {
                yield break;
            }
            m_AlreadyRebooting = true;
            var internalResponseMsg = new EvderelHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                delegate(out RequestMsg msg)
                {
                    msg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Reboot);
                }
                ));
        }

        /// <summary>
        /// Queries "position". If the query fails and nothing is cached, an error is set. The
        /// absolute pan, tilt and zoom are then parsed, the zoom steps are converted to a factor
        /// and all three are cached. A failed query falls back to the cached values, which are 0 if
        /// nothing was ever read. A missing value or a parse failure returns without filling
        /// coordinatesXml.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            var internalResponseMsg = new EvderelHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                delegate(out RequestMsg msg)
                {
                    msg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Ptz);
                    ((EvderelHttpRequestMsg)msg).ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzQuery, "position"));
                }
                ));

            if (!responseMsg.IsOk())
            {
                if (!m_gotStoredCoordinates)
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Cannot get Ptz coordinates from unit");
                }
            }

            double pan = 0;
            double tilt = 0;
            double zoom = 0;

            if (responseMsg.IsOk())
            {
                if (!internalResponseMsg.Contains(EvderelMsgParam.PtzAbsolutePan) ||
                    !internalResponseMsg.Contains(EvderelMsgParam.PtzAbsoluteTilt) ||
                    !internalResponseMsg.Contains(EvderelMsgParam.PtzAbsoluteZoom))
                {
                    yield break;
                }

                string panString = internalResponseMsg.ParamValuePairList.Find(EvderelMsgParam.PtzAbsolutePan).Value;
                string tiltString = internalResponseMsg.ParamValuePairList.Find(EvderelMsgParam.PtzAbsoluteTilt).Value;
                string zoomString = internalResponseMsg.ParamValuePairList.Find(EvderelMsgParam.PtzAbsoluteZoom).Value;

                // Invariant culture makes "12.5" parse the same way on every machine locale.
                if (!double.TryParse(panString, NumberStyles.Any, CultureInfo.InvariantCulture, out pan) ||
                    !double.TryParse(tiltString, NumberStyles.Any, CultureInfo.InvariantCulture, out tilt) ||
                    !double.TryParse(zoomString, NumberStyles.Any, CultureInfo.InvariantCulture, out zoom))
                {
                    DebugTrace.Warning("Evderel", UnitGuid, "Evderel::DoGetPosition: Couldn't parse PTZ position.");
                    yield break;
                }

                m_gotStoredCoordinates = true;
                m_lastPan = pan;
                m_lastTilt = tilt;

                // The zoom steps become a factor using the error saved by the last steps
                // conversion, and the result is both cached and returned.
                m_lastZoomFactor = zoom = EvderelParamsConverter.GetZoomFactorFromZoomSteps(zoom, m_zoomFactorCalculationError);
            }
            else
            {
                // use stored coordinates
                pan = m_lastPan;
                tilt = m_lastTilt;
                zoom = m_lastZoomFactor;
            }

            // The same pan and tilt fill both the legacy fields and the unknown-space fields, and
            // ContextDataValue is always -1.
            coordinatesXml.LegacyPanValue = pan;
            coordinatesXml.LegacyTiltValue = tilt;
            coordinatesXml.LegacyZoomValue = zoom;
            coordinatesXml.ContextDataValue = -1;
            coordinatesXml.UnknownSpacePanValue = pan;
            coordinatesXml.UnknownSpaceTiltValue = tilt;
            coordinatesXml.ZoomFactorValue = zoom;
        }

        #region DoPtz
        /// <summary>
        /// Sends each PTZ command type to its handler. After the handler, a non-OK status is
        /// replaced by a generic error naming the command. StopFocus ends with yield break, so its
        /// status stays as the retriever left it. Command types not listed reach the check with
        /// whatever status responseMsg already had.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            switch (sendCommandParams.CommandType)
            {
                case CommandType.OnAbsoluteMove:
                    yield return new SafeIterativeTask(() => DoCoordinatesMove(responseMsg, sendCommandParams, true));
                    break;

                case CommandType.GoToRelativePosition:
                    yield return new SafeIterativeTask(() => DoCoordinatesMove(responseMsg, sendCommandParams, false));
                    break;

                case CommandType.StartPanTilt:
                    yield return new SafeIterativeTask(() => DoPanTiltMove(responseMsg, sendCommandParams));
                    break;

                case CommandType.StopPanTilt:
                    // "0,0" uses the same "pan,tilt" speed format as DoPanTiltMove, with both
                    // speeds at zero.
                    yield return new SafeIterativeTask(() => SendSingleParamCommandToUnit(responseMsg, EvderelMsgAction.Ptz, EvderelMsgParam.PtzContinuousPanTilt, "0,0"));
                    break;

                case CommandType.StartZoom:
                    yield return new SafeIterativeTask(() => DoZoomMove(responseMsg, sendCommandParams));
                    break;

                case CommandType.StopZoom:
                    yield return new SafeIterativeTask(() => SendSingleParamCommandToUnit(responseMsg, EvderelMsgAction.Ptz, EvderelMsgParam.PtzContinuousZoom, 0));
                    break;

                case CommandType.OnUnitGotoPresetPosition:
                    yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, EvderelMsgAction.Ptz, EvderelMsgParam.PtzGotoPreset));
                    break;

                case CommandType.OnUnitSetPresetPosition:
                    yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, EvderelMsgAction.PtzConfig, EvderelMsgParam.PtzSetPreset));
                    break;

                case CommandType.OnUnitDeletePresetPosition:
                    yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, EvderelMsgAction.PtzConfig, EvderelMsgParam.PtzClearPreset));
                    break;

                case CommandType.SpecificCommand:
                    yield return new SafeIterativeTask(() => DoSpecificCommand(responseMsg, sendCommandParams));
                    break;

                case CommandType.StartFocus:
                    yield return new SafeIterativeTask(() => DoFocusMove(responseMsg, sendCommandParams));
                    break;

                 case CommandType.StopFocus:
                    yield return new SafeIterativeTask(() => SendSingleParamCommandToUnit(responseMsg, EvderelMsgAction.Ptz, EvderelMsgParam.PtzContinuousFocus, 0));
                    yield break;
            }

            if (!responseMsg.IsOk())
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "EvderelUnit::DoSendCommand_Ptz: Could not Send Ptz command to unit: " +
                    sendCommandParams.CommandType.ToString());
            }
        }

        /// <summary>
        /// Each of the three values stays 0 when its parameter is missing or cannot be read.
        /// </summary>
        public static void GetPanTiltZoom(ParamValuePairContainer container, out double pan, out double tilt, out double zoom)
        {
            pan = 0;
            tilt = 0;
            zoom = 0;
            ParamValuePair temp;
            if (container.TryGetValue(ParameterType.PtzPan, out temp))
            {
                temp.TryGetDoubleValue(ref pan);
            }
            if (container.TryGetValue(ParameterType.PtzTilt, out temp))
            {
                temp.TryGetDoubleValue(ref tilt);
            }
            if (container.TryGetValue(ParameterType.PtzZoom, out temp))
            {
                temp.TryGetDoubleValue(ref zoom);
            }
        }

        /// <summary>
        /// Divides the inputs by 100. An absolute move sends only the axes that differ from the
        /// cache by more than 0.3 for pan or tilt, or 0.1 for zoom factor. A relative move sends
        /// pan or tilt whose size exceeds 0.1 and turns zoom into an absolute step target. The
        /// cache itself is not updated here; only GetPosition refreshes it.
        /// </summary>
        private IEnumerator<ITask> DoCoordinatesMove(ResponseMsg responseMsg, Command sendCommandParams, bool absoluteMove)
        {
            double pan, tilt, zoom;
            GetPanTiltZoom(sendCommandParams.Params, out pan, out tilt, out zoom);

            var internalResponseMsg = new EvderelHttpResponseMsg();
            var requestMsg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Ptz);

            // For example, a pan of 4530 becomes 45.3; with a cached pan of 45.1 the difference is
            // 0.2, so pan is not sent.
            pan /= 100;
            tilt /= 100;
            zoom /= 100;

            if (absoluteMove)
            {
                if (Math.Abs(pan - m_lastPan) > 0.3)
                {
                    requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzAbsolutePan, pan));
                }

                if (Math.Abs(tilt - m_lastTilt) > 0.3)
                {
                    requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzAbsoluteTilt, tilt));
                }

                if (Math.Abs(zoom - m_lastZoomFactor) > 0.1)
                {
                    requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzAbsoluteZoom, EvderelParamsConverter.GetZoomStepsFromZoomFactor(zoom, out m_zoomFactorCalculationError)));
                }
            }
            else
            {
                if (Math.Abs(pan) > 0.1)
                {
                    requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzRelativePan, pan));
                }
                if (Math.Abs(tilt) > 0.1)
                {
                    requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzRelativeTilt, tilt));
                }

                // For example, a cached factor of 3 and a zoom parameter of 250 give 3 + 2.5 =
                // 5.5, while a cached 19 plus 2.5 is clamped to 20.
                double newZoomFactor = m_lastZoomFactor + zoom;
                newZoomFactor = newZoomFactor > 20  ? 20 : newZoomFactor < 0  ? 0 : newZoomFactor;

                // The conversion runs even when the step is not sent, so
                // m_zoomFactorCalculationError is updated either way.
                int zoomStep = EvderelParamsConverter.GetZoomStepsFromZoomFactor(newZoomFactor, out m_zoomFactorCalculationError);

                if (Math.Abs(newZoomFactor - m_lastZoomFactor) > 0.1 && zoomStep >= 0)
                {
                    requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(
                        EvderelMsgParam.PtzAbsoluteZoom, zoomStep));
                }
            }

            // When no axis changed enough, nothing is sent and responseMsg keeps the status it
            // came in with.
            if (requestMsg.ParamValueList.Count > 0)
            {
                yield return new SafeIterativeTask(() =>
                    m_retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
        }

        /// <summary>
        /// Clamps a speed to the range -100 to 100; for example, 150 becomes 100 and -130 becomes
        /// -100.
        /// </summary>
        private int PtzSpeedLimit(int speed)
        {
            return (speed > 100 ? 100 : (speed < -100 ? -100 : speed));
        }

        /// <summary>
        /// Missing or unreadable speeds stay 0. Both speeds are clamped and sent as one "pan,tilt"
        /// string; for example, 150 and -20 give "100,-20".
        /// </summary>
        private IEnumerator<ITask> DoPanTiltMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            int panSpeed = 0, tiltSpeed = 0;
            ParamValuePair temp;

            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_PanSpeed, out temp))
            {
                temp.TryGetIntValue(ref panSpeed);
            }

            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_TiltSpeed, out temp))
            {
                temp.TryGetIntValue(ref tiltSpeed);
            }

            panSpeed = PtzSpeedLimit(panSpeed);
            tiltSpeed = PtzSpeedLimit(tiltSpeed);

            var internalResponseMsg = new EvderelHttpResponseMsg();
            var requestMsg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Ptz);
            requestMsg.ParamValueList.Add(
                ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(
                    EvderelMsgParam.PtzContinuousPanTilt, panSpeed + "," + tiltSpeed));

            yield return new SafeIterativeTask(() =>
                m_retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Requires both a direction and a readable integer speed; otherwise it logs a warning and
        /// sends nothing.
        /// </summary>
        private IEnumerator<ITask> DoZoomMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair zoomDirection;
            ParamValuePair zoomSpeedPvp;
            int zoomSpeed = 0;

            if (!sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_ZoomDirection, out zoomDirection) ||
                !sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_ZoomSpeed, out zoomSpeedPvp) ||
                !zoomSpeedPvp.TryGetIntValue(ref zoomSpeed))
            {
                DebugTrace.Warning("Evderel", UnitGuid, "Evderel::DoZoomMove: Couldn't retrieve zoom direction and speed.");
                yield break;
            }

            // Only "wide" reverses the speed, and any other direction keeps it positive. The clamp
            // runs after the sign flip, so wide at 140 becomes -100.
            if (zoomDirection.Value == "wide")
            {
                zoomSpeed *= -1;
            }

            zoomSpeed = PtzSpeedLimit(zoomSpeed);

            var internalResponseMsg = new EvderelHttpResponseMsg();
            var requestMsg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Ptz);
            requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzContinuousZoom, zoomSpeed));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Shared by goto, set and delete preset: goto uses the Ptz action, while set and clear use
        /// PtzConfig. A missing or unreadable preset number logs a warning and sends nothing.
        /// </summary>
        private IEnumerator<ITask> DoPreset(ResponseMsg responseMsg, Command sendCommandParams,
            EvderelMsgAction action, EvderelMsgParam param)
        {
            ParamValuePair presetNumber;
            int presetNum = 0;

            if (!sendCommandParams.Params.TryGetValue(ParameterType.PtzPresetNumber, out presetNumber) || !presetNumber.TryGetIntValue(ref presetNum))
            {
                DebugTrace.Warning("Evderel", UnitGuid, "EvderelUnit::DoPreset: Couldn't retrieve preset number.");
                yield break;
            }

            var internalResponseMsg = new EvderelHttpResponseMsg();
            var requestMsg = new EvderelHttpRequestMsg(m_connectParams, action);
            requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(param, presetNum));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Reads the command code from the PtzPresetNumber parameter. Only AutoFocusOn and
        /// AutoFocusOff lead to a request; any other code, or an unreadable value, returns without
        /// one.
        /// </summary>
        private IEnumerator<ITask> DoSpecificCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair pvp;

            if (!sendCommandParams.Params.TryGetValue(ParameterType.PtzPresetNumber, out pvp))
            {
                yield break;
            }

            int command = 0;
            if (pvp.TryGetIntValue(ref command))
            {
                string value;
                switch ((PTZSpecificCommandCode)command)
                {
                    case PTZSpecificCommandCode.AutoFocusOn:
                        // A zoom/focus-only unit gets "pushaf" instead of "on".
                        value = m_ptzZoomFocusOnly ? "pushaf" : "on";
                        break;
                    case PTZSpecificCommandCode.AutoFocusOff:
                        value = "off";
                        break;
                    default:
                        yield break;
                }
                    var internalResponseMsg = new EvderelHttpResponseMsg();
                    var requestMsg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Ptz);
                    requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzAutoFocus, value));

                    yield return new SafeIterativeTask(() => m_retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
        }

        /// <summary>
        /// "near" sends speed 80 and "far" sends -80. Any other direction sends 0, the same value
        /// that StopFocus sends. A missing direction sends nothing.
        /// </summary>
        private IEnumerator<ITask> DoFocusMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair focus;

            if (!sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_FocusDirection, out focus))
            {
                yield break;
            }

            int speed = 0;
            switch (focus.Value)
            {
                case "near":
                    speed = 80;
                    break;
                case "far":
                    speed = -80;
                    break;
                default:
                    break;
            }
            var internalResponseMsg = new EvderelHttpResponseMsg();
            var requestMsg = new EvderelHttpRequestMsg(m_connectParams, EvderelMsgAction.Ptz);
            requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(EvderelMsgParam.PtzContinuousFocus, speed));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Sends one action with a single parameter through GetWebPage; the stop commands in
        /// DoSendCommand_Ptz use it with a zero or "0,0" value.
        /// </summary>
        private IEnumerator<ITask> SendSingleParamCommandToUnit(ResponseMsg responseMsg, EvderelMsgAction evderelMsgAction,
            EvderelMsgParam evderelMsgParam, object value)
        {
            var internalResponseMsg = new EvderelHttpResponseMsg();
            var requestMsg = new EvderelHttpRequestMsg(m_connectParams, evderelMsgAction);
            requestMsg.ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(evderelMsgParam, value));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }
        #endregion
        #endregion
        #endregion
    }
}
