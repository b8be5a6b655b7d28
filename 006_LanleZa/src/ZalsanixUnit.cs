/*
 * Drives one Zalsanix unit through the AbstractUnit overrides and hands device work to the SDK
 * client it is given. GetCapabilities asks the SDK for the status of each video input. It sizes
 * the encoder count and the SDK channels from that status, adds one PTZ entry per encoder, and
 * drops the entities of inputs reported false. Starting a stream builds a UDP forwarder to the
 * archiver, records it in m_currentStreams, attaches it to the encoder's channel and requests live
 * video; stopping a stream undoes these steps. Video stream config writes quality and resolution
 * into the SDK's per-channel picture settings and asks for a stream restart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cameras.Common.Parameters;
using LanleZa.ZalsanixSdk;
using Microsoft.Ccr.Core;
using PacketForwarder;
using UnitDriverBase;
using UnitDriverCommon;
using ZalsanixSdkClient = LanleZa.DigiprynSdk.DigiprynSdkClient;

namespace LanleZa
{
    /// <summary>
    /// The Unit for the Zalsanix Driver.
    /// </summary>
    internal class ZalsanixUnit : AbstractUnit
    {
        /// <summary>
        /// Maps a video stream entity guid to its forwarder. A key being present is what marks a
        /// stream as started, for both StartStream and StopStream.
        /// </summary>
        private readonly ThreadSafeDictionary<Guid, IStreamForwarder> m_currentStreams;
        private readonly ZalsanixSdkClient m_sdkClient;

        //--------------------------------------------------------------
        public ZalsanixUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, ZalsanixSdkClient sdkClient)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_sdkClient = sdkClient;
            // An empty model name falls back to "Zalsanix".
            m_connectParams.ModelName = string.IsNullOrEmpty(connectParams.ModelName) ? "Zalsanix" : connectParams.ModelName;
            m_currentStreams = new ThreadSafeDictionary<Guid, IStreamForwarder>();
        }

        #region AbstractUnit Overrides

        //--------------------------------------------------------------
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.SupportsLicense, true);
            // The SDK client's license number is published as the Capabilities parameter, which
            // SetConfig_Unit later compares against.
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Capabilities, m_sdkClient.License);

            // Keyed by zero-based input number; a false value makes the encoder and PTZ entities
            // with that number be removed at the end.
            var videoEncodersStatus = new Dictionary<int, bool>();
            var encoderCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            if (encoderCaps != null)
            {
                if (!m_sdkClient.LoggedIn)
                    encoderCaps.NumberOfInstances = 0;

                // The task waits for the SDK call, and its callback replaces the whole dictionary
                // with the reported input statuses.
                yield return new SafeIterativeTask(() => m_sdkClient.GetVideoInputsStatus(returnValue => { videoEncodersStatus = returnValue; }));

                // The encoder count and the number of SDK channels both equal the number of inputs
                // reported. Three inputs give three encoders and three channels.
                encoderCaps.NumberOfInstances = videoEncodersStatus.Count;
                m_sdkClient.InitializeChannels(videoEncodersStatus.Count);

                var ptzCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
                if (ptzCaps != null)
                {
                    // The template PTZ entry gets zero instances. Instead, one copy per encoder is
                    // added, each with a single instance and a 1-based Number, so three encoders
                    // give PTZ entries numbered 1, 2 and 3.
                    ptzCaps.NumberOfInstances = 0; 
                    for (var i = 1; i <= encoderCaps.NumberOfInstances; i++)
                    {
                        var entityCapsConfiguration = new EntityCapsConfiguration(ptzCaps)
                        {
                            NumberOfInstancesSpecified = true, 
                            NumberOfInstances = 1 
                        };
                        entityCapsConfiguration.Capabilities.UpdateOrAdd(ParameterType.Number, i);
                        m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(entityCapsConfiguration);
                    }
                }
            }

            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid);
            // Runs after BuildEntityCaps so the filter works on built entities. With statuses {0:
            // true, 1: false}, the encoder and the PTZ entity whose NumberZeroBased is 1 are
            // removed.
            m_Caps.SubEntities.RemoveAll(entityCaps => (entityCaps.Type == EntityType.VideoEncoder || entityCaps.Type == EntityType.PtzMotor) && !videoEncodersStatus[(int)entityCaps.NumberZeroBased]);
        }

        //--------------------------------------------------------------
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_sdkClient.LoggedIn)
            {
                var success = false;
                // The callback sets success; if it never runs, success stays false and a warning
                // is reported.
                yield return new SafeIterativeTask(() => m_sdkClient.GetStatus(returnSuccess => { success = returnSuccess; }));

                if (!success)
                    responseMsg.SetErrorInfo(StatusCode.Warning, "Call to GetStatus returned false.");
            }
            else if (m_sdkClient.IsBadLicense)
                DebugTrace.Warning("Zalsanix", UnitGuid, ZalsanixHelpers.BuildTraceString("Wrong license number. Current configured license: " + m_sdkClient.License, m_unitGuid));
            else
                responseMsg.SetErrorInfo(StatusCode.Warning, "SDK Client not connected.");
        }

        //--------------------------------------------------------------
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // The target can be the unit itself or any of its sub-entities; a guid matching
            // neither is answered as not found.
            var guid = Caps.Guid == setConfigParams.EntityGuid ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (guid == null)
            {
                responseMsg.SetErrorEntityNotFound(setConfigParams.EntityGuid);
                yield break;
            }

            // Only Unit and VideoStream entities are handled; any other type returns with the
            // response unchanged.
            switch (guid.Type)
            {
                case EntityType.Unit: yield return new SafeIterativeTask(() => SetConfig_Unit(responseMsg, setConfigParams)); break;
                case EntityType.VideoStream: yield return new SafeIterativeTask(() => SetConfig_VideoStream(responseMsg, setConfigParams)); break;
            }
        }

        //--------------------------------------------------------------
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var guid = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // Guids that are not video stream sub-entities are ignored without setting an error.
            if (guid != null && guid.Type == EntityType.VideoStream)
            {
                if (m_currentStreams.ContainsKey(sendCommandParams.EntityGuid))
                {
                    responseMsg.SetErrorInfo(StatusCode.Warning, "Zalsanix: The stream is already started.");
                    yield break;
                }

                Forwarder streamForwarder = null;

                ParamValuePair deliveryProtocol;
                // Only "unicast_udp" with a PortDestination produces a forwarder, sent to the
                // archiver's IPv4 address on that port. Every other combination sets
                // InvalidParameter and leaves the forwarder null, which ends the method below.
                if (sendCommandParams.Params.TryGetValue(ParameterType.DeliveryProtocol, out deliveryProtocol))
                {
                    if (deliveryProtocol.Value == "unicast_udp")
                    {
                        ParamValuePair portDestination;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PortDestination, out portDestination))
                            streamForwarder = new Forwarder(m_connectParams.ArchiverIPv4, int.Parse(portDestination.Value), ConnectionType.Udp);
                        else
                            responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Zalsanix: No port destination was found for the stream request.");
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Zalsanix: No implemented delivery protocol was found for the stream request.");
                    }
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Zalsanix: No delivery protocol was found for the stream request.");
                    yield break;
                }

                if (streamForwarder == null)
                    yield break;

                m_currentStreams.Add(sendCommandParams.EntityGuid, streamForwarder);

                // The channel is the parent encoder's zero-based number. The forwarder is attached
                // to that SDK channel before live video is requested on it.
                var channelId = guid.ParentCaps.NumberZeroBased;
                m_sdkClient.VideoWrapper.SetVideoForwarder((int)channelId, streamForwarder);

                // Connect is attempted only when the forwarder is not already connected.
                if (!streamForwarder.IsConnected() && !streamForwarder.Connect())
                {
                    responseMsg.SetErrorInfo(StatusCode.Warning, "Zalsanix: Could not connect to the video stream forwarder.");
                    yield break;
                }

                yield return new SafeIterativeTask(() => m_sdkClient.RequestLiveVideo(channelId));
            }
        }

        //--------------------------------------------------------------
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var guid = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // Streams that were never recorded as started are ignored.
            if (guid != null && guid.Type == EntityType.VideoStream && m_currentStreams.ContainsKey(sendCommandParams.EntityGuid))
            {
                var channelId = guid.ParentCaps.NumberZeroBased;

                // Live video is stopped on the channel before the forwarder is removed and closed.
                yield return new SafeIterativeTask(() => m_sdkClient.StopLiveVideo(channelId));

                var streamForwarder = m_currentStreams[sendCommandParams.EntityGuid];
                m_currentStreams.Remove(sendCommandParams.EntityGuid);

                if (streamForwarder.IsConnected())
                    streamForwarder.Close();
            }
        }

        //--------------------------------------------------------------
        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Any sub-entity guid is accepted without a type check. An unknown guid only writes an
            // error trace and leaves the response unchanged.
            var ptzCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (ptzCaps != null)
            {
                yield return new SafeIterativeTask(() => m_sdkClient.SendPTZCommand(ptzCaps, sendCommandParams));
            }
            else
            {
                DebugTrace.Error("Zalsanix", m_unitGuid, ZalsanixHelpers.BuildTraceString(string.Format("DoSendCommand_Ptz: Failed to send the command of type: {0}.", sendCommandParams.CommandType), m_unitGuid));
            }
        }

        //--------------------------------------------------------------
        public override IEnumerator<ITask> Stop()
        {
            DebugTrace.Info("Zalsanix", UnitGuid, ZalsanixHelpers.BuildTraceString("Disconnecting from unit.", m_unitGuid));
            // A logged-in client is disconnected as an awaited task; otherwise Stop is called
            // directly.
            if (m_sdkClient.LoggedIn)
                yield return new SafeIterativeTask(m_sdkClient.Disconnect);
            else
                m_sdkClient.Stop();
        }

        #endregion AbstractUnit Overrides

        //--------------------------------------------------------------
        protected virtual IEnumerator<ITask> SetConfig_Unit(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            ParamValuePair newLicensePair;
            if (setConfigParams.Params.TryGetValue(ParameterType.Capabilities, out newLicensePair))
            {
                int newLicense = 0;
                // The new license applies only when it parses as an integer and differs from the
                // current one. It is not stored here: the unit answers with UnitConnectionFailure.
                if (newLicensePair.TryGetIntValue(ref newLicense) && m_sdkClient.License != newLicense)
                {
                    DebugTrace.Info("Zalsanix", Caps.Guid, ZalsanixHelpers.BuildTraceString("License changed, attempting to reconnect.", m_unitGuid));
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "License changed, attempting to reconnect.");
                }
            }
            yield break;
        }

        //--------------------------------------------------------------
        protected virtual IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            var caps = Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (caps != null)
            {
                // Stream settings are stored per channel, taken from the stream's parent encoder.
                var channelNumber = caps.ParentCaps.NumberZeroBased;
                var needsRestartStream = false;
                foreach (var param in setConfigParams.Params)
                {
                    // Only quality and resolution are recognised, and either one marks the stream
                    // for restart; other parameters are skipped.
                    switch (param.ParamEnum)
                    {
                        case ParameterType.VideoInput_Stream_Quality: SetQuality(channelNumber, param); needsRestartStream = true; break;
                        case ParameterType.StreamResolution: SetStreamResolution(channelNumber, param); needsRestartStream = true; break;
                    }
                }

                if (needsRestartStream)
                {
                    // The restart flag is set only when the response parameters are an
                    // OnSetConfigParams.
                    var setConfigResult = responseMsg.ResponseParams as OnSetConfigParams;
                    if (setConfigResult != null)
                        setConfigResult.StreamNeedsToBeRestarted = true;
                }
            }
            yield break;
        }

        //--------------------------------------------------------------
        private void SetQuality(uint channelNumber, ParamValuePair param)
        {
            // Parsed with the invariant culture and written into the SDK's current picture
            // settings for that channel.
            m_sdkClient.CurrentVideoPicture[(int)channelNumber].uiQuality = (uint)int.Parse(param.Value, CultureInfo.InvariantCulture);
        }

        //--------------------------------------------------------------
        private void SetStreamResolution(uint channelNumber, ParamValuePair param)
        {
            // Expects "WIDTHxHEIGHT" with a lowercase x: "1280x720" sets X to 1280 and Y to 720. A
            // value without 'x' leaves one part, so parts[1] throws.
            var parts = param.Value.Split('x');
            m_sdkClient.CurrentVideoPicture[(int)channelNumber].uiX_Resolution = (uint)int.Parse(parts[0], CultureInfo.InvariantCulture);
            m_sdkClient.CurrentVideoPicture[(int)channelNumber].uiY_Resolution = (uint)int.Parse(parts[1], CultureInfo.InvariantCulture);
        }
    }
}
