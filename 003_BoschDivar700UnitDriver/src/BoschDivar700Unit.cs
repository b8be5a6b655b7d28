/*
 * Exposes one networked video recorder as a driver unit: it discovers its cameras and PTZ motors,
 * forwards live video, pushes configuration, relays PTZ and playback commands, and watches for
 * video loss. `BoschDivar700Client` carries every request to the device. The playback engine built
 * in the constructor handles replay, and a `Depacketizer` splits the single live stream into
 * per-camera forwarders. `GetCapabilities` must run first because it sets the input count and
 * starts the video-loss timer. From then on, the timer queues `DoVideolossQuery` on the dispatcher
 * every five seconds, and the result of that poll drives both loss events and
 * `DoSendCommand_Ping`.
 */
namespace BoschDivar700UnitDriver
{
    using GalbeTro;
    using Cameras.Common;
    using Microsoft.Ccr.Core;
    using PacketForwarder;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Threading;
    using UnitDriverBase;
    using UnitDriverCommon;
    using IUnitDriverCallbacks = UnitDriverBase.IUnitDriverCallbacks;

    internal class BoschDivar700Unit : AbstractUnit
    {
        /// <summary>
        /// Model name used whenever the connect parameters arrive with a null or empty one.
        /// </summary>
        public static string DefaultModelName = "DHR-754-16A";

        private BoschDivar700Client m_client;
        private BoschDivar700PlaybackEngine m_playbackEngine;

        /// <summary>
        /// One bit per zero-based camera that has a live stream attached; for example, cameras 0
        /// and 2 give 5, sent as the text "5" in stream-modify requests.
        /// </summary>
        private uint m_liveStreamMap;

        /// <summary>
        /// Shared by every live stream: it is created on the first start, or after it has stopped,
        /// and cleared when the last stream stops.
        /// </summary>
        private Depacketizer m_liveDepacketizer;

        /// <summary>
        /// Number of inputs the device reports, set in `GetCapabilities`; camera numbers above it
        /// are treated as absent.
        /// </summary>
        private int m_unitMaxInputs;

        /// <summary>
        /// Reachability flag read by `DoSendCommand_Ping`; each video-loss poll sets it true on
        /// success and false on failure.
        /// </summary>
        private bool m_pingReply;

        /// <summary>
        /// Last signal map reported by the device; comparing each new map against it yields only
        /// the inputs whose state changed.
        /// </summary>
        private uint m_videoLostMap;
        /// <summary>
        /// Created without a due time, so it stays idle until `GetCapabilities` calls `Change` on
        /// it.
        /// </summary>
        private System.Threading.Timer m_videoLostTimer = null;

        private BoschDivar700PTZ m_divarPtz;

        /// <summary>
        /// Number of stream profiles per camera; `DoSetConfig` writes each setting once for profile
        /// indices 0 through 5.
        /// </summary>
        private const int s_profileCount = 6;

        private const int s_videoLostPeriod = 5 * 1000; // 5 seconds in milliseconds

        private bool m_isDisposed = false;

        public UnitDriverCommon.ConnectParams ConnectParameters
        {
            // Returns the base connect parameters, whose model name the constructor has already
            // filled in.
            get { return this.m_connectParams; }
        }

        public BoschDivar700Unit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, object optional)
            : base(connectParams, driver, dispatcherQueue)
        {
            this.m_isAuthSchemeHardcoded = true;

            if (string.IsNullOrEmpty(connectParams.ModelName))
            {
                this.m_connectParams.ModelName = DefaultModelName;
            }
            else
            {
                this.m_connectParams.ModelName = connectParams.ModelName;
            }

            // The `optional` argument must be the client instance; any other value makes the cast
            // yield null, and the next line then throws. The client is given the driver callbacks
            // here and the playback engine two steps later, so the two refer to each other.
            this.m_client = optional as BoschDivar700Client;
            this.m_client.CallbackInterface = this.m_driverCallbacks;
            this.m_pingReply = true;

            // The timer callback runs on a thread-pool thread and only schedules
            // `DoVideolossQuery` on the dispatcher queue, so the poll runs alongside the unit's
            // other iterator tasks.
            this.m_videoLostTimer = new Timer((o) =>
            {
                Arbiter.Activate(this.m_dispatcherQueue, Arbiter.FromIteratorHandler(this.DoVideolossQuery));
            });

            this.m_playbackEngine = new BoschDivar700PlaybackEngine(this.m_dispatcherQueue, this.m_client, this, this.m_driverCallbacks);
            this.m_client.PlaybackEngine = this.m_playbackEngine;

            this.m_divarPtz = new BoschDivar700PTZ();
        }

        /// <summary>
        /// Runs its cleanup once, guarded by `m_isDisposed`. On a disposing call it stops the timer
        /// first, so no further poll gets queued, and then stops the live depacketizer and disposes
        /// the playback engine; the base `Dispose` is called every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_videoLostTimer != null)
                    {
                        m_videoLostTimer.Dispose();
                    }
                    if (m_liveDepacketizer != null)
                    {
                        m_liveDepacketizer.Stop();
                    }
                    if (m_playbackEngine != null)
                    {
                        m_playbackEngine.Dispose();
                    }
                }
                m_isDisposed = true;
            }
            base.Dispose(disposing);
        }

        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            // Builds the full entity tree first; later steps prune cameras and adjust parameters
            // in it according to what the device reports.
            this.m_Caps = this.m_capsBuilder.BuildEntityCaps(
                this.m_unitGuid,
                EntityCapsBuilder.GuidScheme.Ex,
                null);

            // get cameras present and populate names
            BoschDivar700ClientMsg clientResponse = new BoschDivar700ClientMsg();
            // The code after each yield reads whatever the client call stored in `clientResponse`
            // and `responseMsg`.
            yield return new SafeIterativeTask(() => m_client.QueryTotalCameraNumber(responseMsg, clientResponse));
            if (!responseMsg.IsOk())
            {
                yield break;
            }
            // If the count is unparsable, the status is set to `InvalidResponseFromUnit` and the
            // method assumes 32 inputs.
            if (!Int32.TryParse(clientResponse.Result, out this.m_unitMaxInputs))
            {
                responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.InvalidResponseFromUnit;
                this.m_unitMaxInputs = 32;
            }
            yield return new SafeIterativeTask(() => m_client.QueryPALCameras(responseMsg, clientResponse));
            if (!responseMsg.IsOk())
            {
                yield break;
            }
            // The reply is a comma-separated list with one entry per input; an entry of "1"
            // selects the alternate video input format applied further down.
            string[] inputModes = clientResponse.Result.Split(',');

            // A fresh message keeps the previous query's result from being reused. The camera-map
            // query takes the input count as its only parameter.
            clientResponse = new BoschDivar700ClientMsg();
            clientResponse.Parameters = new string[] { m_unitMaxInputs.ToString() };
            yield return new SafeIterativeTask(() => m_client.QueryCameraMap(responseMsg, clientResponse));
            uint camMap;
            if (!responseMsg.IsOk() || !UInt32.TryParse(clientResponse.Result, out camMap))
            {
                // If the map is unavailable or unparsable, every bit is set, so no camera is
                // pruned for being disconnected.
                camMap = 0xFFFFFFFF;
            }

            IList<UnitDriverCommon.EntityCaps> cameras = m_Caps.GetSubEntityCapsList(UnitDriverCommon.EntityType.VideoInput);
            foreach (UnitDriverCommon.EntityCaps camera in cameras)
            {
                // remove nonexistent cameras and disconnected cameras
                if (camera.Number > m_unitMaxInputs || (1 << (int)camera.NumberZeroBased & camMap) == 0)
                {
                    m_Caps.SubEntities.Remove(camera);
                    continue;
                }

                if (camera.SubEntities.Count > 0)
                {
                    camera.SubEntities[0].Params.UpdateOrAdd(UnitDriverCommon.ParameterType.ProfileXArchiverAddress, this.m_connectParams.ArchiverIPv4);
                    // The format value is copied from the stream's internal fmtp parameter onto
                    // the first sub-entity, and only for inputs whose entry is "1".
                    if (inputModes.Length > camera.NumberZeroBased && inputModes[camera.NumberZeroBased] == "1")
                    {
                        var pair = (camera.SubEntities[0].InternalParams.GetPairOfType(UnitDriverCommon.ParameterType.InternalProfileXStreamFmtp) as UnitDriverCommon.ParamValuePair);
                        camera.SubEntities[0].Params.UpdateOrAdd(UnitDriverCommon.ParameterType.ProfileXVideoInputFormat, pair.Value);
                    }
                }
            }

            // Update PTZ camera capabilities
            clientResponse.Result = null;
            yield return new SafeIterativeTask(() => m_client.QueryPtzMap(responseMsg, clientResponse));
            uint ptzMap;
            if (!responseMsg.IsOk() || !UInt32.TryParse(clientResponse.Result, out ptzMap))
            {
                // As with the camera map, a failed or unparsable PTZ map counts as all bits set.
                ptzMap = 0xFFFFFFFF;
            }
            foreach (var cam in m_Caps.GetSubEntityCapsList(UnitDriverCommon.EntityType.PtzMotor))
            {
                cam.Params.UpdateOrAdd(UnitDriverCommon.ParameterType.Index, (int)cam.Number);
                // A PTZ motor is enabled only when its number is within the input count and its
                // bit is set in both the PTZ map and the camera map.
                cam.Params.UpdateOrAdd(UnitDriverCommon.ParameterType.IsEnabled, cam.Number <= m_unitMaxInputs
                    && (1 << (int)cam.NumberZeroBased & ptzMap) != 0
                    && (1 << (int)cam.NumberZeroBased & camMap) != 0);
            }

            // Starts video-loss polling only after `m_unitMaxInputs` is known, since the poll
            // loops over that many inputs.
            m_videoLostTimer.Change(s_videoLostPeriod, s_videoLostPeriod);
        }

        /// <summary>
        /// Sends no request; it reports the reachability the last video-loss poll recorded.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_pingReply)
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "The Divar device is unreachable.");
            }
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair destinationType;
            ParamValuePair port;
            ParamValuePair ipAddress;
            ParamValuePair clientPort;

            // A new depacketizer is needed when none exists or the previous one has stopped. Any
            // job id left on the stopped one is cancelled on the device before a new live stream
            // is requested.
            if (m_liveDepacketizer == null || m_liveDepacketizer.IsStopped())
            {
                string jobId = m_liveDepacketizer == null ? null : m_liveDepacketizer.JobId;
                m_liveDepacketizer = new GalbeTro.Depacketizer(m_unitMaxInputs);
                if (!String.IsNullOrEmpty(jobId))
                {
                    var clientResponse = new BoschDivar700ClientMsg();
                    clientResponse.Parameters = new string[] { jobId };
                    yield return new SafeIterativeTask(() => m_client.CancelJob(responseMsg, clientResponse));

                    m_liveDepacketizer.JobId = null;
                }

                var divarResponse = new HttpWebResponseContainer();
                var liveStreamMsg = new BoschDivar700ClientMsg();
                // The device returns a job id in `liveStreamMsg.Result` and an open HTTP response
                // whose body carries the multiplexed live video.
                yield return new SafeIterativeTask(() => m_client.StartLiveStream(responseMsg, liveStreamMsg, divarResponse));

                string id = liveStreamMsg.Result;
                // On any failure the open response is closed before the error is returned, and
                // `m_liveDepacketizer` is left holding a new instance that was never started.
                if (!responseMsg.IsOk() || String.IsNullOrEmpty(id) || divarResponse.response == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "The divar was not able to create a new stream for live video.");
                    if (divarResponse.response != null)
                    {
                        divarResponse.response.Close();
                    }
                    yield break;
                }
                m_liveDepacketizer.JobId = id;


                // From here on, the depacketizer reads the response body and routes each camera's
                // packets to whatever forwarder is attached for that camera.
                m_liveDepacketizer.Start(divarResponse.response);
            }

            UnitDriverCommon.EntityCaps camerasEntityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (camerasEntityCaps != null && camerasEntityCaps.Type == EntityType.VideoStream)
            {
                int camera = (int)camerasEntityCaps.ParentCaps.NumberZeroBased;
                // The camera bit is set before the transport is checked, so it is in place when
                // the map is sent to the device at the end.
                m_liveStreamMap |= (uint)(1 << camera);
                if (sendCommandParams.Params.TryGetValue(ParameterType.TransportProtocol, out destinationType))
                {
                    if (destinationType.Value == "unicast_udp")
                    {
                        if (sendCommandParams.Params.TryGetValue(ParameterType.CameraViewPort, out port))
                        {

                            // Unicast sends to the archiver address at the port in
                            // `CameraViewPort`.
                            m_liveDepacketizer.Attach(camera, new Forwarder(m_connectParams.ArchiverIPv4, Int32.Parse(port.Value), ConnectionType.Udp));
                        }
                        else
                        {
                            responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No port destination was found for the stream request.");
                        }
                    }
                    else if (destinationType.Value == "multicast_udp")
                    {
                        if (sendCommandParams.Params.TryGetValue(ParameterType.Network_MulticastPort, out port) &&
                            sendCommandParams.Params.TryGetValue(ParameterType.CameraViewIP, out ipAddress) &&
                            sendCommandParams.Params.TryGetValue(ParameterType.CameraViewClientPort, out clientPort))
                        {
                            // Multicast sends to the requested address and multicast port, and
                            // also passes the client port value to the forwarder.
                            m_liveDepacketizer.Attach(camera, new Forwarder(ipAddress.Value, Int32.Parse(port.Value), ConnectionType.Udp, clientPort.Value));
                        }
                        else
                        {
                            responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No port destination or address was found for the stream request.");
                        }
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No implemented delivery protocol was found for the stream request.");
                    }
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No delivery protocol was found for the stream request.");
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.EntityNotFound, "The requested stream does not exist.");
            }

            // Need to update live stream map
            if (responseMsg.IsOk())
            {
                BoschDivar700ClientMsg clientResponse = new BoschDivar700ClientMsg();
                clientResponse.Parameters = new string[] { m_liveDepacketizer.JobId, m_liveStreamMap.ToString() };
                yield return new SafeIterativeTask(() => m_client.ModifyStreamRequest(responseMsg, clientResponse));
            }
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            UnitDriverCommon.EntityCaps camerasEntityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            string liveStreamJobId = null;
            if (camerasEntityCaps != null && camerasEntityCaps.Type == EntityType.VideoStream)
            {
                int camera = (int)camerasEntityCaps.ParentCaps.NumberZeroBased;
                // Clears this camera's bit. For example, map 5 with camera 2 gives 5 & ~4 = 1.
                m_liveStreamMap = m_liveStreamMap & (~(((uint)1) << camera));
                if (m_liveDepacketizer != null)
                {
                    liveStreamJobId = m_liveDepacketizer.JobId;
                    m_liveDepacketizer.Detach(camera);
                    // The depacketizer is stopped and dropped only when no camera is left
                    // streaming; otherwise only this camera's forwarder is detached.
                    if (m_liveStreamMap == 0)
                    {
                        m_liveDepacketizer.Stop();
                        m_liveDepacketizer = null;
                    }
                }
            }
            // If we are stopping all streams threads reading from the Divar should die, otherwise they should be updated with the new updated camera map
            if (!String.IsNullOrEmpty(liveStreamJobId) && m_client != null)
            {
                BoschDivar700ClientMsg clientResponse = new BoschDivar700ClientMsg();
                clientResponse.Parameters = new string[] { liveStreamJobId, m_liveStreamMap.ToString() };
                yield return new SafeIterativeTask(() => m_client.ModifyStreamRequest(responseMsg, clientResponse));

                if (m_liveStreamMap == 0)
                {
                    clientResponse = new BoschDivar700ClientMsg();
                    clientResponse.Parameters = new string[] { liveStreamJobId };
                    yield return new SafeIterativeTask(() => m_client.CancelJob(responseMsg, clientResponse));
                }
            }
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            UnitDriverCommon.EntityCaps currentEntityCaps = Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            BoschDivar700MsgParamValuePairList list = new BoschDivar700MsgParamValuePairList();
            // Only frame-rate and resolution settings are forwarded; every other parameter in the
            // request is ignored.
            foreach (ParamValuePair p in setConfigParams.Params)
            {
                ParameterType pt = p.ParamEnum;
                if (pt == ParameterType.DvrCameraFrameRate || pt == ParameterType.DvrCameraResolution)
                {
                    ConvertAndAddToList(p, list, currentEntityCaps);
                }
            }
            BoschDivar700ClientMsg divarMsg = new BoschDivar700ClientMsg();
            // One slot per converted pair, indexed the same as the list.
            divarMsg.Parameters = new string[list.Count];

            for (int index = 0; index < list.Count; index++)
            {
                if (list[index].Param == EBoschDivar700MsgParam.ParamProfileXVideoInputYNormalIPS ||
                    list[index].Param == EBoschDivar700MsgParam.ParamProfileXVideoInputYNormalResolution)
                {
                    int profile = 0;
                    // The serialized pair is used as a format string with the profile index as
                    // argument 0, so a setting whose text is "p{0}=x" becomes
                    // "p0=x&p1=x&p2=x&p3=x&p4=x&p5=x", applying one value to all six profiles.
                    StringBuilder builder = new StringBuilder(string.Format(list[index].Serialize(), profile));
                    for (profile = 1; profile < s_profileCount; profile++)
                    {
                        builder.Append('&');
                        builder.AppendFormat(list[index].Serialize(), profile);
                    }
                    divarMsg.Parameters[index] = builder.ToString();
                }
            }
            yield return new SafeIterativeTask(() => m_client.PushConfig(responseMsg, divarMsg));
        }

        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            UnitDriverCommon.EntityCaps currentEntityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (currentEntityCaps != null)
            {
                if (currentEntityCaps.Type == UnitDriverCommon.EntityType.PtzMotor)
                {
                    // The zero-based motor number is passed to the PTZ helper, which issues the
                    // requests through the shared client. Entities that are missing or are not PTZ
                    // motors get no response change.
                    yield return new SafeIterativeTask(() => m_divarPtz.DoSendCommand(responseMsg, sendCommandParams, this.m_client, (int)currentEntityCaps.NumberZeroBased));
                }
            }
        }

        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield return new SafeIterativeTask(() => m_client.RebootUnit(responseMsg, null));
        }

        public override IEnumerator<ITask> DoSendCommand_UnitPlayback(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The cast assumes playback commands always carry an `OnCommand` response; the
            // `OpenReplay` branch adds codec details to it.
            OnCommand commandResponse = (OnCommand)responseMsg.ResponseParams;
            BoschDivar700ClientMsg divarClientMessage = null;

            switch (sendCommandParams.CommandType)
            {
                case CommandType.QueryEvent:
                    // Sends no device request: it checks that the `To` and `UTCOffset` values are
                    // present and reports a playback start event carrying them, with
                    // `StreamProfile` set to true.
                    if (sendCommandParams.Params.TryGetValue(ParameterType.To, out ParamValuePair startTime)
                        && sendCommandParams.Params.TryGetValue(ParameterType.UTCOffset, out ParamValuePair endTime))
                    {
                        UnitDriverCommon.OnEvent startPlayback = new OnEvent(EventType.PlaybackStartOrResumed, sendCommandParams.EntityGuid);
                        startPlayback.Params.Add(new ParamValuePair(ParameterType.To, startTime.Value));
                        startPlayback.Params.Add(new ParamValuePair(ParameterType.UTCOffset, endTime.Value));
                        startPlayback.Params.Add(new ParamValuePair(ParameterType.StreamProfile, true));
                        this.m_driverCallbacks.SendBackEvent(this.m_unitGuid, startPlayback);
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Missing parameters for query event.");
                    }
                    break;
                case CommandType.SyncPlayback:
                case CommandType.QuerySequence:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.To, out startTime)
                        && sendCommandParams.Params.TryGetValue(ParameterType.UTCOffset, out endTime)
                        && sendCommandParams.Params.TryGetValue(ParameterType.SerialPort_Speed, out ParamValuePair speed))
                    {
                        // The direction flag comes from the `SerialPort_Speed` parameter and stays
                        // false if that value does not convert to a boolean.
                        bool forward = false;
                        if (speed != null)
                        {
                            speed.TryGetBoolValue(ref forward);
                        }

                        sendCommandParams.Params.TryGetValue(ParameterType.GetStart, out ParamValuePair getStart);
                        sendCommandParams.Params.TryGetValue(ParameterType.GetEnd, out ParamValuePair getEnd);

                        // A missing or unparsable start becomes `DateTime.MinValue`, and a missing
                        // or unparsable end becomes the current UTC time.
                        if (getStart == null || !DateTime.TryParse(getStart.Value, out DateTime start))
                        {
                            start = DateTime.MinValue;
                        }
                        if (getEnd == null || !DateTime.TryParse(getEnd.Value, out DateTime end))
                        {
                            end = DateTime.UtcNow;
                        }

                        // These fallbacks check only whether each parameter is present, not
                        // whether it parsed. For example, with only `GetEnd` present, start
                        // becomes end minus 24 hours; with only `GetStart` present, end becomes
                        // start plus 24 hours.
                        if (getStart == null && getEnd != null)
                        {
                            start = end - new System.TimeSpan(24, 0, 0);
                        }
                        else if (getStart != null && getEnd == null)
                        {
                            end = start + new System.TimeSpan(24, 0, 0);
                        }

                        // The timeline query selects a single camera through a one-bit map, for
                        // example 4 for zero-based camera 2.
                        int camMap = 1 << (int)this.Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid).NumberZeroBased;

                        divarClientMessage = new BoschDivar700ClientMsg();
                        // The argument order matters to `QueryTimeLine`: time range, camera map,
                        // the `To` value, entity and unit ids, the `UTCOffset` value, then
                        // direction.
                        divarClientMessage.Parameters = new string[] {
                            BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(start.ToUniversalTime()),
                            BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(end.ToUniversalTime()),
                            camMap.ToString(),
                            startTime.Value,
                            sendCommandParams.EntityGuid.ToString(),
                            this.m_unitGuid.ToString(),
                            endTime.Value,
                            forward.ToString()
                        };
                        yield return new SafeIterativeTask(() => m_client.QueryTimeLine(responseMsg, divarClientMessage));
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Missing parameters for playback.");
                    }
                    break;
                case CommandType.OmnicastQuery:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.To, out startTime)
                        && sendCommandParams.Params.TryGetValue(ParameterType.UTCOffset, out endTime))
                    {
                        divarClientMessage = new BoschDivar700ClientMsg();
                        // Uses the same layout as the timeline query but leaves the time range and
                        // direction empty, and puts the plain zero-based camera number where the
                        // map would go.
                        divarClientMessage.Parameters = new string[] {
                            String.Empty,
                            String.Empty,
                            Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid).NumberZeroBased.ToString(CultureInfo.InvariantCulture),
                            startTime.Value,
                            sendCommandParams.EntityGuid.ToString(),
                            this.m_unitGuid.ToString(),
                            endTime.Value,
                            String.Empty
                        };

                        yield return new SafeIterativeTask(() => m_client.QueryVideoInterval(responseMsg, divarClientMessage));
                    }
                    break;
                case CommandType.AbortSequence:
                    // Looks up a running sequence query by the `UTCOffset` value. The query is
                    // flagged for cancel and removed from the table while its write lock is held.
                    if (sendCommandParams.Params.TryGetValue(ParameterType.To, out startTime)
                        && sendCommandParams.Params.TryGetValue(ParameterType.UTCOffset, out endTime)
                        && m_playbackEngine.LiveSequenceQueries.TryGetValue(endTime.Value, out BoschDivar700SequenceList sequenceList))
                    {
                        sequenceList.SequenceQueryLock.EnterWriteLock();
                        sequenceList.Cancel = true;
                        m_playbackEngine.LiveSequenceQueries.RemoveSafe(endTime.Value);
                        sequenceList.SequenceQueryLock.ExitWriteLock();
                    }
                    break;
                case CommandType.OpenReplay:
                    // After the engine has set up the replay, the response reports H.264 video
                    // with a 90000 Hz clock rate.
                    yield return new SafeIterativeTask(() => m_playbackEngine.InitializePlayback(responseMsg, sendCommandParams));
                    commandResponse.Params.Add(new ParamValuePairResponse(ParameterType.VideoInput_Stream_Codec, "h264"));
                    commandResponse.Params.Add(new ParamValuePairResponse(ParameterType.ClockRate, 90000.ToString()));
                    break;
                case CommandType.OnPlaybackStart:
                    yield return new SafeIterativeTask(() => m_playbackEngine.StartPlayback(responseMsg, sendCommandParams));
                    break;
                case CommandType.OnPlaybackPause:
                    yield return new SafeIterativeTask(() => m_playbackEngine.PausePlayback(responseMsg, sendCommandParams));
                    break;
                case CommandType.OnPlaybackStop:
                    yield return new SafeIterativeTask(() => m_playbackEngine.StopPlayback(responseMsg, sendCommandParams));
                    break;
                default:
                    // Every other command type is answered with an error and no device request.
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Command not supported.");
                    break;
            }

            // The status each branch recorded goes back to the caller through responseMsg.
        }

        public override IEnumerator<ITask> Stop()
        {
            // Uses a throwaway response, so the logout result is not reported to anyone.
            yield return new SafeIterativeTask(() => m_client.Logout(new ResponseMsg(), null));
        }

        private IEnumerator<ITask> DoVideolossQuery()
        {
            ResponseMsg responseMsg = new ResponseMsg();
            BoschDivar700ClientMsg clientResponse = new BoschDivar700ClientMsg();

            yield return new SafeIterativeTask (() => m_client.QuerySignalLostMap(responseMsg, clientResponse));

            if (responseMsg.IsOk()) 
            {
                m_pingReply = true;
                // A set bit in the device map means that input has lost its signal; XOR with the
                // previous map leaves only changed inputs. For example, previous 2 (binary 010)
                // and new 6 (binary 110) give 4, so only input 3 gets an event.
                uint signalMap = UInt32.Parse (clientResponse.Result);
                uint eventMap = signalMap ^ m_videoLostMap;
                if (eventMap != 0) 
                {
                    int index = 0;
                    int mask = 1;
                    // `mask` always equals 1 << `index`, and `index` + 1 is the one-based input
                    // number used to look up the entity.
                    while (index < m_unitMaxInputs) 
                    {
                        if ((eventMap & mask) > 0) 
                        {
                            UnitDriverCommon.EntityCaps currentEntityCaps = Caps.GetSubEntityCaps(EntityType.VideoInput, index + 1);
                            if (currentEntityCaps != null)
                            {
                                UnitDriverCommon.OnEvent onEvent= new UnitDriverCommon.OnEvent(EventType.VideoEncoderSignalChanged, currentEntityCaps.Guid);
                                // A cleared bit in the new map is reported as "present", and a set
                                // bit as "lost".
                                if ((signalMap &mask) == 0) 
                                {
                                    onEvent.Params.UpdateOrAdd(ParameterType.VideoLost, "present");
                                } 
                                else 
                                {
                                    onEvent.Params.UpdateOrAdd(ParameterType.VideoLost, "lost");
                                }
                                m_driverCallbacks.SendBackEvent (m_unitGuid, onEvent);
                            }
                        }
                        index++;
                        mask = 1 << index;
                    }
                    // The stored map is updated only when something changed, which is the only
                    // time it would differ from the new map.
                    m_videoLostMap = signalMap;
                }
                
            } 
            else 
            {
                // A failed poll marks the unit unreachable. The timer keeps polling, so the next
                // successful poll marks it reachable again.
                m_pingReply = false;
            }
            yield break;
        }

        /// <summary>
        /// The converter may return null for a pair it cannot map to a device setting, and such
        /// pairs are dropped.
        /// </summary>
        private static void ConvertAndAddToList(ParamValuePair p, BoschDivar700MsgParamValuePairList list, UnitDriverCommon.EntityCaps currentEntityCaps)
        {
            BoschDivar700MsgParamValuePair result = BoschDivar700ParamsConverter.s_instance.ConvertPair(p, currentEntityCaps, list);

            if (result != null)
            {
                list.Add(result);
            }
        }

        /// <summary>
        /// Counts cameras missing from `map` below the one-based `index`, that is, zero bits in
        /// positions 0 through `index` - 2. For example, map 11 (binary 1011) with index 4 checks
        /// bits 0, 1 and 2 and finds one missing.
        /// </summary>
        private static int CountRemovedCameras(uint map, uint index)
        {
            int removed = 0;
            for (int i = 0; i < index - 1; i++)
            {
                if ((map & (1 << i)) == 0)
                {
                    removed++;
                }
            }
            return removed;
        }
    }
}
