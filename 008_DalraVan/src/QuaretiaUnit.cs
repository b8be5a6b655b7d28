/*
 * Drives one Quaretia video unit for the unit-driver framework by sending "list" and "update"
 * requests over HTTP through a single page retriever and reading back key/value replies.
 * GetCapabilities runs three steps in order: device model and firmware, then video encoders and
 * their streams, then PTZ type. It stops at the first step that leaves the shared response in
 * error, and otherwise turns the collected builder configuration into entity caps with GUIDs. Each
 * stream's encoder id, stream id and RTSP port, written into its internal capabilities during that
 * step, are what the stream-URI and multicast-address commands later read back by entity GUID.
 * DoPostGetCapabilitiesSetup then enables each RTSP server and its unicast and multicast RTP
 * outputs, and PTZ commands go to whichever PTZ helper the capability step created, which Dispose
 * releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cameras.Common.Parameters;
using DalraVan.HttpPageRetriever;
using DalraVan.Ptz;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace DalraVan
{
    // Encapsulates that main communication with Quaretia cameras.
    internal class QuaretiaUnit : AbstractUnit
    {
        /// <summary>
        /// Assigned only in GetPtzCaps, and only when the device reports a PTZ protocol this class
        /// has a helper for. It stays null otherwise, and both PTZ command methods test it before
        /// forwarding, so a unit without PTZ just logs a warning. Dispose disposes it and sets it
        /// back to null.
        /// </summary>
        private QuaretiaPtzBase m_ptz;
        /// <summary>
        /// Guards Dispose so that only the first call does any work. It is set at the end of that
        /// first call whether or not disposing was true.
        /// </summary>
        private bool m_isDisposed;
        /// <summary>
        /// A single retriever instance carries every HTTP request this unit makes. Each call site
        /// builds a new QuaretiaHttpResponseMsg to receive the parsed reply parameters, so replies
        /// are never read from an earlier request's message object.
        /// </summary>
        private readonly QuaretiaHttpPageRetriever m_pageRetriever = new QuaretiaHttpPageRetriever();

        #region Constant Members

        // I am not sure what the default RTSP port is, so I'll be going with 554.
        private const string DEFAULT_RTSP_PORT = "554";
        // There does not seem to be any provisions on the Quaretia devices to
        // change the RTP packet size. I'll go with 1500.
        private const string DEFAULT_RTP_PACKET_SIZE = "1500";

        #endregion

        #region Constructors

        /// <summary>
        /// Passes the connection parameters, driver callbacks and dispatcher queue to the base
        /// class and does nothing else. Device-specific state such as the PTZ helper is only filled
        /// in later by GetCapabilities.
        /// </summary>
        public QuaretiaUnit(ConnectParams connectParams,
                              IUnitDriverCallbacks driver,
                              DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue) {}

        #endregion

        #region AbstractUnit Implmentation

        // Frees memory. Should be called externally when the unit's work is complete and it's time to release it.
        protected override void Dispose(bool disposing)
        {
            // With disposing false, only the flag is set and the PTZ helper is left alone,
            // following the usual dispose pattern where managed members are released only on the
            // explicit path.
            if (!m_isDisposed)
            {
                if (disposing && m_ptz != null)
                {
                    m_ptz.Dispose();
                    // Clearing the reference makes the PTZ command methods take their "No PTZ"
                    // branch instead of calling into a helper that has already been disposed.
                    m_ptz = null;
                }

                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Runs as a CCR iterator. Each yield hands a SafeIterativeTask wrapping a child iterator
        /// to the dispatcher, and the method continues only after that task is done. The three
        /// queries therefore run strictly one after another and share the same responseMsg, whose
        /// status is tested between them.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "GetCapabilities: Enter.");

            // Get the model name and firmware version of the device.
            // If anything fails, just log an error and move on to get
            // the next batch of information.
            yield return new SafeIterativeTask(() => GetDeviceCaps(responseMsg));
            // GetDeviceCaps resets the status to OK on its own failures, so this check only stops
            // the sequence for errors it leaves in place. A stop here or below ends the method
            // before BuildEntityCaps, so this call does not assign m_Caps.
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Get the number of video encoders and set up their capabilities accordingly.
            yield return new SafeIterativeTask(() => GetVideoEncoderCaps(responseMsg));
            // GetVideoEncoderCaps sets UnknownError itself when a stream count or a codec's stream
            // settings cannot be read. When only the encoder count is missing, it logs and returns
            // without setting an error, so whether this check stops depends on the status the
            // request left.
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Get device PTZ type and configure capabilities accordingly.
            yield return new SafeIterativeTask(() => GetPtzCaps(responseMsg));
            // GetPtzCaps does not test the status after its own type query, so a failing status
            // here comes from that request or from the PTZ helper's capability step.
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Generate entity GUIDs based on the automatically generated entity capabilities 
            // that were previously saved in memory.
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid, EntityCapsBuilder.GuidScheme.Default, null);

            DebugTrace.Info("Quaretia", m_unitGuid, "GetCapabilities: Exit.");
        }

        // Optional. Use this to perform work that needs to be done after the capabilities have been retrieved
        // from the unit and the capabilities hierarchy has been configured. Note that methods that are triggered
        // by Post() cannot be overridden by a this class.
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            // Sends configuration to the device only and changes no capability data held by this
            // class. Every request in it reuses the same responseMsg for its transport status.
            DebugTrace.Info("Quaretia", m_unitGuid, "DoPostGetCapabilitiesSetup: Enter.");

            // Keep alive the transaction pipeline because we can't achieve all of the RTSP/RTP server setup in one message.
            KeepCurrentSessionTransactionAlive(responseMsg);

            // Find out how many servers are available on the IXM.
            var internalRespMsg = new QuaretiaHttpResponseMsg();
            // Asks the device for its RTSP server count, which is read from the NbRtspServers key
            // of the reply.
            var queryValues = new QuaretiaValuePairList
            {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                         "list"),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                         "server.rtsp.nbrofrtsp")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            // Starts at 0 so that a failed query or an unparsable answer skips the whole server
            // loop, since Int32.TryParse also writes 0 when the text is not a number. Example: an
            // answer of "2" runs the loop for serverNb 0 and 1, using the groups server.rtsp.s0
            // and server.rtsp.s1.
            int nbRtspServers = 0;
            if (responseMsg.IsOk() && !internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode))
            {
                if (internalRespMsg.Contains(QuaretiaMsgParam.NbRtspServers))
                {
                    Int32.TryParse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.NbRtspServers), out nbRtspServers);
                }
            }
            else
            {
                DebugTrace.Warning("Quaretia", m_unitGuid, "Failed to get model name and firmware version.");
                // The failure is cleared back to OK, so the method finishes with a successful
                // status and no servers configured rather than reporting an error.
                responseMsg.ResetToOkStatus();
            }

            // Loop once for every RTSP server in the IXM and perform the following:
            // 1. Set the servers' compression modes to NAL instead of Byte stream.
            // 2. Start the unicast & multicast RTSP servers.
            // 3. Find out how many channels are available on the server.
            // 4. For each channel, set up the IXM's unicast and 
            //    multicast RTP protocols and their respective ports.
            for (int serverNb = 0; serverNb < nbRtspServers; ++serverNb)
            {
                // Refreshed at the top of every server pass, because each pass sends several
                // requests in a row.
                KeepCurrentSessionTransactionAlive(responseMsg);

                // Set RTSP server's compression mode to NAL instead of Byte stream.
                internalRespMsg = new QuaretiaHttpResponseMsg();
                // Sets the H.264 type of group server.rtsp.s{n} to "vcl". The check after the
                // request treats the change as failed when the transport failed or when an
                // ErrorMsg key is present with any value other than "OK". A reply with no ErrorMsg
                // key counts as success.
                queryValues = new QuaretiaValuePairList
                {
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                             "update"),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                             String.Format("server.rtsp.s{0}",
                                                                                                           serverNb)),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.H264Type,
                                                                                             "vcl")
                };

                requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                // Any failed step ends the whole method with yield break, leaving this and all
                // later servers unconfigured. No error is set here, so the response keeps whatever
                // status the request produced; if only ErrorMsg was bad, the status remains OK.
                if (!responseMsg.IsOk() ||
                    (internalRespMsg.Contains(QuaretiaMsgParam.ErrorMsg) &&
                     !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")))
                {
                    DebugTrace.Error("Quaretia", m_unitGuid,
                                     "Failed to set H.264 to NAL stream instead of byte stream.");
                    yield break;
                }


                // Make sure the RTSP server is enabled.
                // HTTP API Example: http://192.168.86.50/cgi-bin/command.cgi?
                // action=update&group=server.rtsp.s0&enable=yes&port=554
                internalRespMsg = new QuaretiaHttpResponseMsg();
                // Enables the server and sends DEFAULT_RTSP_PORT as its port, so every server pass
                // sends the same port value.
                queryValues = new QuaretiaValuePairList
                {
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                             "update"),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                             String.Format("server.rtsp.s{0}",
                                                                                                           serverNb)),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Enable,
                                                                                             "yes"),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Port,
                                                                                             DEFAULT_RTSP_PORT)
                };


                requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                if (!responseMsg.IsOk() ||
                    (internalRespMsg.Contains(QuaretiaMsgParam.ErrorMsg) &&
                     !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")))
                {
                    DebugTrace.Error("Quaretia", m_unitGuid, "Failed to start RTSP servers.");
                    yield break;
                }

                // For reasons unknown, IXM's API returns a successful message everytime we try and set the RTSP settings 
                // command group with multiple streams. For example, if we wish to set the RTSP settings for the Unicast
                // streams, I would use the string "server.rtsp.s{0}.unicast.rtp{1}". If {1} is set to "*" to change all
                // settings for all streams simultaneously, the HTTP API will return a success message everytime regardless
                // of whether or not the settings were actually changed. We must set them one at a time.

                // Find out how many channels exist in the server.
                KeepCurrentSessionTransactionAlive(responseMsg);
                // Channel-count query. Unlike the two updates above, a failure here is not fatal:
                // the status is reset and the single-channel defaults below are used.
                internalRespMsg = new QuaretiaHttpResponseMsg();
                queryValues = new QuaretiaValuePairList
                {
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                             "list"),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                             String.Format("server.rtsp.s{0}.nbrofchannel",
                                                                                                           serverNb))
                };

                requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                if (!responseMsg.IsOk() || internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode))
                {
                    DebugTrace.Info("Quaretia", m_unitGuid, "Failed to get RTSP server channels.");
                    responseMsg.ResetToOkStatus();
                }

                // Becomes true only when the reply carries the channel-count key, even if that
                // count is 1, and it decides the group naming below. If the key is present but its
                // text does not parse, TryParse leaves nbOfChannels at 0 and no RTP setup is sent
                // for this server.
                bool fSupportsMultipleChannels = false;
                int nbOfChannels = 1; // I have yet to see an Quaretia device that supports multiple channels, but there isn't anything
                                      // in the HTTP API that explicitly says it doesn't support them.
                if (internalRespMsg.Contains(QuaretiaMsgParam.NbRtspChannels))
                {
                    fSupportsMultipleChannels = true;
                    Int32.TryParse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.NbRtspChannels), out nbOfChannels);
                }

                // For every channel, streams 0 and 1 each get a unicast update followed by a
                // multicast update, so one channel costs four requests. Example without the
                // channel key, server 0: server.rtsp.s0.unicast.rtp0, server.rtsp.s0.rtp0,
                // server.rtsp.s0.unicast.rtp1, then server.rtsp.s0.rtp1. With the key and a count
                // of 2, eight requests go out, with ch0 and ch1 inside the group names.
                for (int channel = 0; channel < nbOfChannels; ++channel)
                {
                    // Set up the RTP protocols.
                    for (int streamNb = 0; streamNb < 2; ++streamNb)
                    {
                        // Setup unicast RTP protocol.
                        KeepCurrentSessionTransactionAlive(responseMsg);
                        internalRespMsg = new QuaretiaHttpResponseMsg();
                        // Enable, packet size and port are the same constants for every stream and
                        // channel. StreamName is given the stream number itself, 0 or 1.
                        queryValues = new QuaretiaValuePairList
                        {
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                                     "update"),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                                     fSupportsMultipleChannels
                                                                                                         ? String.Format("server.rtsp.s{0}.ch{1}.unicast.rtp{2}",
                                                                                                                         serverNb, channel,
                                                                                                                         streamNb)
                                                                                                         : String.Format("server.rtsp.s{0}.unicast.rtp{1}",
                                                                                                                         serverNb, streamNb)),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Enable,
                                                                                                     "yes"),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PacketSize,
                                                                                                     DEFAULT_RTP_PACKET_SIZE),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Port,
                                                                                                     DEFAULT_RTSP_PORT),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.StreamName,
                                                                                                     streamNb)
                        };

                        requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                        yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                        // A unicast failure ends setup for the remaining streams, channels and
                        // servers. The multicast half of the same stream is not attempted.
                        if (!responseMsg.IsOk() ||
                            (internalRespMsg.Contains(QuaretiaMsgParam.ErrorMsg) &&
                             !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")))
                        {
                            DebugTrace.Error("Quaretia", m_unitGuid, "Failed to set unicast RTSP settings.");
                            yield break;
                        }

                        // Setup multicast RTP protocol.
                        KeepCurrentSessionTransactionAlive(responseMsg);
                        internalRespMsg = new QuaretiaHttpResponseMsg();
                        // Multicast groups drop the "unicast" segment, giving
                        // server.rtsp.s{n}.rtp{m}. DoSetConfig_MulticastAddress later writes an
                        // address and port into this same group form, without a channel part.
                        queryValues = new QuaretiaValuePairList
                        {
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                                     "update"),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                                     fSupportsMultipleChannels
                                                                                                         ? String.Format("server.rtsp.s{0}.ch{1}.rtp{2}",
                                                                                                                         serverNb, channel,
                                                                                                                         streamNb)
                                                                                                         : String.Format("server.rtsp.s{0}.rtp{1}",
                                                                                                                         serverNb, streamNb)),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Enable,
                                                                                                     "yes"),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PacketSize,
                                                                                                     DEFAULT_RTP_PACKET_SIZE),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Port,
                                                                                                     DEFAULT_RTSP_PORT),
                                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.StreamName,
                                                                                                     streamNb)
                        };

                        requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                        yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                        // Same success rule as the unicast step: transport OK, plus ErrorMsg
                        // either absent or exactly "OK".
                        if (!responseMsg.IsOk() ||
                            (internalRespMsg.Contains(QuaretiaMsgParam.ErrorMsg) &&
                             !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")))
                        {
                            DebugTrace.Error("Quaretia", m_unitGuid, "Failed to set multicast RTSP settings.");
                            yield break;
                        }
                    }
                }
            } // End of RTSP server setup loop.

            DebugTrace.Info("Quaretia", m_unitGuid, "DoPostGetCapabilitiesSetup: Exit.");
        }

        // Optional. Override this method if a ping is necessary. If a ping is not necessary do not override. 
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_Ping: Enter.");

            // Reads the eth0 MAC address group as a lightweight request. For the ping to count,
            // the reply must also carry the MacAddress key, so a reply that merely lacks an error
            // still fails.
            var internalRespMsg = new QuaretiaHttpResponseMsg();
            var queryValues = new QuaretiaValuePairList
            {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                         "list"),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                         "Network.eth0.mac")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            if (!responseMsg.IsOk() ||
                (internalRespMsg.Contains(QuaretiaMsgParam.ErrorMsg) &&
                 !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")) ||
                !internalRespMsg.Contains(QuaretiaMsgParam.MacAddress))
            {
                DebugTrace.Error("Quaretia", m_unitGuid, "Failed to ping the unit.");
                // Unlike the setup steps, a failed ping is reported through the response as
                // UnknownError, so the caller sees it.
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Failed to ping the unit.");
                yield break;
            }

            // The OK status is written only after all three checks have passed.
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_Ping: Exit.");
        }

        // Required.
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_GetStreamUri: Enter.");

            // The cast expects this command's response params to be an OnCommand object. The URI
            // is added to its Params list.
            var res = (OnCommand)responseMsg.ResponseParams;
            // Looks up the stream entity by the GUID in the command. The encoder-id, stream-id and
            // RTSP-port descriptors it must carry are the ones AddCommonStreamCaps wrote during
            // capability discovery.
            EntityCaps streamCaps = m_Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            ParamValuePair idValuePair;
            ParamValuePair typeVcaluePair;
            ParamValuePair portValuePair;

            // All four lookups must succeed; otherwise the status becomes InvalidParameter and no
            // URI is added. The transport choice comes from the command's own parameters, not from
            // the stream caps.
            if (streamCaps != null &&
                streamCaps.InternalParams.TryGetValue(ParameterType.IntegratedDriverFrameworkEncoderIdDescriptor, out idValuePair) &&
                streamCaps.InternalParams.TryGetValue(ParameterType.IntegratedDriverFrameworkStreamIdDescriptor, out typeVcaluePair) &&
                streamCaps.InternalParams.TryGetValue(ParameterType.IntegratedDriverFrameworkRtspPortDescriptor, out portValuePair) &&
                sendCommandParams.Params.TryGetValue(ParameterType.UnicastMulticastType, out var transportProtocol))
            {
                // Technically we should be able to support multiple channels like
                // other units that support RTSP streaming, but I haven't encountered
                // any Quaretia device that supports anything other than the default 
                // channel 0, therefore I'll just leave it set to 0 for now.
                int.TryParse(idValuePair.Value, out int unitId);
                // TryParse leaves 0 when the text is not numeric, so a malformed descriptor gives
                // ch0 or a trailing _0 in the path rather than an error.
                int.TryParse(typeVcaluePair.Value, out int typeId);
                string ipAddress = m_connectParams.IPv4;
                string port = portValuePair.Value;
                string transport = string.Empty;

                // Only these two values map to a transport word. Any other value leaves it empty,
                // giving a path such as ch0__1.
                switch (transportProtocol.Value)
                {
                    case "unicast_udp":
                        transport = "unicast";
                        break;

                    case "multicast_udp":
                        transport = "multicast";
                        break;
                }

                string uri = $"rtsp://{ipAddress}:{port}/ch{unitId}_{transport}_{typeId}";

                res.Params.Add(new ParamValuePairResponse(ParameterType.Uri, uri));
                res.StatusCode = StatusCode.OK;
            }
            else
            {
                res.StatusCode = StatusCode.InvalidParameter;
            }

            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_GetStreamUri: Exit.");
            // No asynchronous work is done here; yield break just ends the iterator once the
            // status is set.
            yield break;
        }

        // This method is not applicable to Quaretia devices.
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_StartStream: Enter.");

            // The command is answered with NotImplemented and nothing is sent to the device.
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;

            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_StartStream: Exit.");
            yield break;
        }

        // This method is not applicable to Quaretia devices.
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_StopStream: Enter.");

            // Same as start: the status is NotImplemented and no request is made.
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;

            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_StopStream: Exit.");
            yield break;
        }

        // Required. Override this method to set unit configuration.
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSetConfig: Enter.");

            // Assume success unless something fails along the way.
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;

            // The OK status set above survives unless DoSetConfig_MulticastAddress sets an error.
            // Missing inputs make that method return silently, so a config without multicast
            // settings still returns OK.
            yield return new SafeIterativeTask(() => DoSetConfig_MulticastAddress(responseMsg, setConfigParams));

            DebugTrace.Info("Quaretia", m_unitGuid, "DoSetConfig: Exit.");
        }

        #endregion

        #region Private Members

        // Sets the multicast address of the given server, port and stream number.
        private IEnumerator<ITask> DoSetConfig_MulticastAddress(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // All four start as null, and the request is sent only when every one ends up
            // non-empty. A config carrying only an IP or only a port therefore sends nothing and
            // leaves the status untouched.
            string ipAddress = null;
            string port = null;
            string serverId = null;
            string streamId = null;

            // An unknown entity GUID ends the method without changing the status, so DoSetConfig
            // still reports OK.
            EntityCaps streamCaps = m_Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (streamCaps == null)
            {
                yield break;
            }

            ParamValuePair setIpAddressPair;
            if (setConfigParams.Params.TryGetValue(ParameterType.MulticastIp, out setIpAddressPair))
            {
                ipAddress = setIpAddressPair.Value;
            }

            ParamValuePair setPortPair;
            if (setConfigParams.Params.TryGetValue(ParameterType.Network_MulticastPort, out setPortPair))
            {
                port = setPortPair.Value;
            }

            ParamValuePair serverIdPair;
            // The server number in the group comes from the encoder-id descriptor, which
            // AddCommonStreamCaps set to the encoder index, and the rtp number from the stream
            // index. Example: encoder 0, stream 1 gives server.rtsp.s0.rtp1, the same multicast
            // group DoPostGetCapabilitiesSetup enabled for server 0, stream 1 when there is no
            // channel key.
            if (streamCaps.InternalParams.TryGetValue(ParameterType.IntegratedDriverFrameworkEncoderIdDescriptor, out serverIdPair))
            {
                serverId = serverIdPair.Value;
            }

            ParamValuePair streamIdPair;
            if (streamCaps.InternalParams.TryGetValue(ParameterType.IntegratedDriverFrameworkStreamIdDescriptor, out streamIdPair))
            {
                streamId = streamIdPair.Value;
            }

            if (!string.IsNullOrEmpty(ipAddress) && !string.IsNullOrEmpty(port) &&
                !string.IsNullOrEmpty(serverId) && !string.IsNullOrEmpty(streamId))
            {
                var internalRespMsg = new QuaretiaHttpResponseMsg();
                var queryValues = new QuaretiaValuePairList
                {
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                             "update"),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                             String.Format("server.rtsp.s{0}.rtp{1}",
                                                                                                           serverId,
                                                                                                           streamId)),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.IpAddress,
                                                                                             ipAddress),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Port, port)
                };

                var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                if (!responseMsg.IsOk() ||
                    (internalRespMsg.Contains(QuaretiaMsgParam.ErrorMsg) &&
                     !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")))
                {
                    DebugTrace.Error("Quaretia", m_unitGuid, "Failed to set multicast address.");
                    // A transport failure or a non-"OK" ErrorMsg becomes UnknownError on the
                    // shared response, replacing the OK that DoSetConfig set beforehand.
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "Failed to set multicast address.");
                }
            }
        }

        // Reboots the IXM.
        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Sends an update of group system.power with control "warmboot". Success is judged
            // only from the transport status and the ErrorMsg key of the reply, the same test used
            // by the setup requests.
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_RebootUnit: Enter.");

            var internalRespMsg = new QuaretiaHttpResponseMsg();
            var queryValues = new QuaretiaValuePairList
            {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                         "update"),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                         "system.power"),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Control,
                                                                                         "warmboot")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            if (!responseMsg.IsOk() ||
                (internalRespMsg.Contains(QuaretiaMsgParam.ErrorMsg) &&
                 !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")))
            {
                DebugTrace.Error("Quaretia", m_unitGuid, "Failed to reboot the unit.");
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Failed to reboot the unit.");
                yield break;
            }

            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_RebootUnit: Exit.");
        }

        #region Ptz methods

        public override IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_GetPosition: Enter.");

            // The helper receives the same responseMsg and coordinates object and answers through
            // them. Without a helper, only a warning is logged and the response status is left as
            // it came in.
            if (m_ptz != null)
            {
                yield return new SafeIterativeTask(() => m_ptz.DoSendCommand_GetPosition(responseMsg, sendCommandParams, coordinatesXml));
            }
            else
            {
                DebugTrace.Warning("Quaretia", m_unitGuid, "DoSendCommand_GetPosition: No PTZ.");
            }

            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_GetPosition: Exit.");
        }

        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_Ptz: Enter.");

            // Same forwarding rule as GetPosition: the command goes to the helper chosen in
            // GetPtzCaps, or produces only a warning when there is none.
            if (m_ptz != null)
            {
                yield return new SafeIterativeTask(() => m_ptz.DoSendCommand_Ptz(responseMsg, sendCommandParams));
            }
            else
            {
                DebugTrace.Warning("Quaretia", m_unitGuid, "DoSendCommand_Ptz: No PTZ.");
            }

            DebugTrace.Info("Quaretia", m_unitGuid, "DoSendCommand_Ptz: Exit.");
        }

        #endregion // Ptz methods

        // Gets the model name and firmware version of the unit.
        private IEnumerator<ITask> GetDeviceCaps(ResponseMsg responseMsg)
        {
            // Failures here are never fatal. The status is reset to OK so GetCapabilities goes on,
            // and the model and version entries in the builder configuration are simply left
            // unchanged.
            DebugTrace.Info("Quaretia", m_unitGuid, "GetDeviceCaps: Enter.");

            var internalRespMsg = new QuaretiaHttpResponseMsg();
            // Two groups are requested in one call, separated by a comma. Model and firmware come
            // back under separate keys, and each is written only if present, so a reply carrying
            // just one of them still updates that one.
            var queryValues = new QuaretiaValuePairList
            {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                         "list"),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                         "Brand,Version.firmware")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            if (responseMsg.IsOk() && !internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode))
            {
                if (internalRespMsg.Contains(QuaretiaMsgParam.ModelName))
                {
                    // Writes into the builder's top-level configuration, which GetCapabilities
                    // later hands to BuildEntityCaps to produce m_Caps.
                    m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.DeviceModel, internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ModelName));
                }

                if (internalRespMsg.Contains(QuaretiaMsgParam.Firmware))
                {
                    m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.DeviceModelVersion,
                                                                         internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.Firmware));
                }
            }
            else
            {
                DebugTrace.Warning("Quaretia", m_unitGuid, "Failed to get model name and firmware version.");
                responseMsg.ResetToOkStatus();
            }

            DebugTrace.Info("Quaretia", m_unitGuid, "GetDeviceCaps: Exit.");
        }

        // Configures the video encoders in the given XML caps based on the reported number of encoders.
        // Pulled from GetCapabilities to make unit test implementation easier.
        private IEnumerator<ITask> GetVideoEncoderCaps(ResponseMsg responseMsg)
        {
            // Reads the encoder count, then grows the builder's encoder list from its first entry.
            // Per encoder, it reads the stream count, makes sure each codec has enough stream
            // entries, and sorts those entries by codec. For each stream index it fills one H.264,
            // one MPEG4 and one MJPEG entry, marking only the entry of the codec the device
            // reports active as enabled.
            DebugTrace.Info("Quaretia", m_unitGuid, "GetVideoEncoderCaps: Enter.");

            // Find out how many video encoders exist.
            // This command can return up to two properties (nbrofvideoin, nbrofvideoout), 
            // but we only need the first one.
            int nbVideoEncoders = 0;
            var internalRespMsg = new QuaretiaHttpResponseMsg();
            var queryValues = new QuaretiaValuePairList
            {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                         "list"),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                         "System.Info.nbrofvideoin")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            if (responseMsg.IsOk() && !internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode) &&
                internalRespMsg.Contains(QuaretiaMsgParam.NbVideoEncoders))
            {
                Int32.TryParse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.NbVideoEncoders), out nbVideoEncoders);
            }
            else
            {
                // A missing or failed count ends the method with no encoder configured. No error
                // status is set here.
                DebugTrace.Error("Quaretia", m_unitGuid, "Failed to get number of video encoders.");
                yield break;
            }

            // Configure the video encoders.
            EntityCapsConfiguration templateEncoderCaps = null;
            // The first VideoEncoder entry of the builder configuration is the template copied for
            // any extra encoders. Without at least one entry, nothing can be built, so the method
            // returns.
            var encoderCapsList = m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder).ToList();
            if (encoderCapsList.Any())
            {
                templateEncoderCaps = encoderCapsList.First();
            }
            else
            {
                DebugTrace.Error("Quaretia", m_unitGuid, "XML does not contain any video encoder configuration.");
                yield break;
            }

            // Example: the configuration holds 1 encoder entry and the device reports 3, so the
            // diff is -2 and the loop runs for -2 and -1, appending two copies of the template. If
            // the device reports fewer encoders than the configuration holds, the diff is
            // positive, nothing is added, and the entries past nbVideoEncoders are not touched by
            // the loop below.
            var encoderCapsCountDiff = encoderCapsList.Count() - nbVideoEncoders;
            if (encoderCapsCountDiff < 0)
            {
                for (int encCntr = encoderCapsCountDiff; encCntr < 0; ++encCntr)
                {
                    m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(new EntityCapsConfiguration(templateEncoderCaps));
                }

                // The list is read again because the earlier ToList result is a snapshot that does
                // not include the newly appended copies the index loop below needs.
                encoderCapsList = m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder).ToList();
            }

            // encIndex serves both as the device channel in the VideoCodec.Ch{n} groups and as the
            // encoder descriptor stored on each of its streams.
            for (int encIndex = 0; encIndex < nbVideoEncoders; ++encIndex)
            {
                KeepCurrentSessionTransactionAlive(responseMsg);

                EntityCapsConfiguration encoderCaps = encoderCapsList[encIndex];
                // Each encoder that is filled in is set to exactly one instance.
                encoderCaps.NumberOfInstancesSpecified = true;
                encoderCaps.NumberOfInstances = 1;

                // Find out how many video streams a given video encoder supports.
                internalRespMsg = new QuaretiaHttpResponseMsg();
                queryValues = new QuaretiaValuePairList
                {
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                             "list"),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                             String.Format("VideoCodec.Ch{0}.nbrofstream", encIndex))
                };

                requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                int nbOfStreams = 0;
                if (responseMsg.IsOk() && !internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode) &&
                    internalRespMsg.Contains(QuaretiaMsgParam.NbVideoStreams))
                {
                    Int32.TryParse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.NbVideoStreams), out nbOfStreams);
                }
                else
                {
                    DebugTrace.Error("Quaretia", m_unitGuid,
                                     String.Format("Failed to get number of streams for encoder {0}", encIndex));
                    // Unlike the encoder count, a missing stream count is fatal and is reported as
                    // UnknownError with the encoder index.
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "Could not get number of streams for encoder " + encIndex);
                    yield break;
                }

                // Each codec must end up with at least nbOfStreams stream caps before the index
                // math below runs. The MJPEG and MPEG4 offsets are taken from where each codec's
                // block starts, so extra template entries for a codec are allowed.
                if (!CreateMissingStreamsCaps(encoderCaps, nbOfStreams, "h264") ||
                    !CreateMissingStreamsCaps(encoderCaps, nbOfStreams, "mpeg4") ||
                    !CreateMissingStreamsCaps(encoderCaps, nbOfStreams, "mjpeg"))
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "Failed to create stream configurations");
                    yield break;
                }

                // The sorted list is a new list, but it holds the same EntityCapsConfiguration
                // objects as encoderCaps, so filling its entries below changes the encoder
                // configuration itself. H.264 entries are taken from index 0 on, which relies on
                // them sorting first.
                var streamCapsList = encoderCaps.GetSubEntityCapsConfigurationList(EntityType.VideoStream)
                                                .OrderBy(c =>
                                                         {
                                                             ParamValuePair codecPair;
                                                             c.Capabilities.TryGetValue(ParameterType.VideoCodecType, out codecPair);
                                                             return codecPair.Value;
                                                         })
                                                .ToList();

                // FindIndex gives -1 when nothing matches, but CreateMissingStreamsCaps has
                // already ended the method in that case. Example: 4 h264, 4 mjpeg and 4 mpeg4
                // entries give mjpegStart 4 and mpeg4Start 8, so stream 2 fills entries 2, 6 and
                // 10. With 5 h264 entries and 4 streams, mjpegStart is 5 and the fifth h264 entry
                // is left unfilled.
                int mjpegStart = streamCapsList.FindIndex(c =>
                                                          {
                                                              ParamValuePair codecPair;
                                                              return c.Capabilities.TryGetValue(ParameterType.VideoCodecType, out codecPair) &&
                                                                     "mjpeg".Equals(codecPair.Value);
                                                          });
                int mpeg4Start = streamCapsList.FindIndex(c =>
                                                          {
                                                              ParamValuePair codecPair;
                                                              return c.Capabilities.TryGetValue(ParameterType.VideoCodecType, out codecPair) &&
                                                                     "mpeg4".Equals(codecPair.Value);
                                                          });

                // Configure the H.264, MPEG4 and MJPEG streams.
                for (int streamIndex = 0; streamIndex < nbOfStreams; ++streamIndex)
                {
                    // Find out if the stream is active and which codec it uses.
                    KeepCurrentSessionTransactionAlive(responseMsg);
                    internalRespMsg = new QuaretiaHttpResponseMsg();
                    queryValues = new QuaretiaValuePairList
                    {
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                                 "list"),
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                                 String.Format("VideoCodec.Ch{0}.st{1}.*",
                                                                                                               encIndex,
                                                                                                               streamIndex))
                    };

                    requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                    // A missing Enable reads as inactive and a missing Codec as "none". "none"
                    // matches no codec, so all three entries for this stream index get Enable
                    // false. Enable is lower-cased before comparing, while the codec comparison
                    // below is exact.
                    bool fActive = false;
                    if (internalRespMsg.ParamsList.Contains(QuaretiaMsgParam.Enable))
                    {
                        fActive = internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.Enable).ToLower().Equals("yes");
                    }

                    string codec = "none";
                    if (internalRespMsg.ParamsList.Contains(QuaretiaMsgParam.Codec))
                    {
                        codec = internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.Codec);
                    }

                    // Configure H.264 capabilities.
                    internalRespMsg = new QuaretiaHttpResponseMsg();
                    // Each codec query also lists videoin.ch0.standard, always on channel 0
                    // whatever encIndex is. AddCommonStreamCaps does not read the reply, so only
                    // the transport status and the ErrorCode check here decide whether the method
                    // goes on.
                    queryValues = new QuaretiaValuePairList
                    {
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                                 "list"),
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                                 String.Format("videoin.ch0.standard,VideoCodec.Ch{0}.st{1}.h264.*",
                                                                                                               encIndex,
                                                                                                               streamIndex))
                    };

                    requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                    if (responseMsg.IsOk() && !internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode))
                    {
                        // Example: stream 1 reported enabled with codec "mpeg4" gives Enable false
                        // to h264 entry 1 and to mjpeg entry mjpegStart+1, and Enable true to
                        // mpeg4 entry mpeg4Start+1.
                        AddH264Caps(streamCapsList[streamIndex], internalRespMsg,
                                    fActive && codec.Equals("h264"), encIndex, streamIndex);
                    }
                    else
                    {
                        // The error text numbers streams from 1, while the request groups use the
                        // zero-based st{n}.
                        responseMsg.SetErrorInfo(StatusCode.UnknownError,
                                                 String.Format("Could not get stream settings. Enc{0}-H264-{1}", encIndex,
                                                               streamIndex + 1));
                        yield break;
                    }

                    // Configure MPEG4 caps.
                    KeepCurrentSessionTransactionAlive(responseMsg);
                    internalRespMsg = new QuaretiaHttpResponseMsg();
                    queryValues = new QuaretiaValuePairList
                    {
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                                 "list"),
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                                 String.Format("videoin.ch0.standard,VideoCodec.Ch{0}.st{1}.mpeg4.*",
                                                                                                               encIndex,
                                                                                                               streamIndex))
                    };

                    requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                    if (responseMsg.IsOk() && !internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode))
                    {
                        // Stream caps are sorted by codec name, so the list holds all "h264"
                        // entries first, then "mjpeg", then "mpeg4". MPEG4 is therefore offset
                        // by the index where the first "mpeg4" entry sits.
                        AddMpeg4Caps(streamCapsList[mpeg4Start + streamIndex], internalRespMsg,
                                     fActive && codec.Equals("mpeg4"), encIndex, streamIndex);
                    }
                    else
                    {
                        // Same failure handling as H.264: UnknownError with a codec-specific
                        // message, and the remaining streams and encoders are skipped.
                        responseMsg.SetErrorInfo(StatusCode.UnknownError,
                                                 String.Format("Could not get stream settings. Enc{0}-MPEG4-{1}", encIndex,
                                                               streamIndex + 1));
                        yield break;
                    }

                    // Configure MJPEG caps.
                    internalRespMsg = new QuaretiaHttpResponseMsg();
                    queryValues = new QuaretiaValuePairList
                    {
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                                 "list"),
                            ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                                 String.Format("videoin.ch0.standard,VideoCodec.Ch{0}.st{1}.mjpeg.*",
                                                                                                               encIndex,
                                                                                                               streamIndex))
                    };

                    requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                    if (responseMsg.IsOk() && !internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode))
                    {
                        // MJPEG sorts between "h264" and "mpeg4", so its block starts at
                        // the index of the first "mjpeg" entry.
                        AddMjpegCaps(streamCapsList[mjpegStart + streamIndex], internalRespMsg,
                                     fActive && codec.Equals("mjpeg"), encIndex, streamIndex);
                    }
                    else
                    {
                        // An MJPEG failure likewise stops all further stream and encoder
                        // configuration.
                        responseMsg.SetErrorInfo(StatusCode.UnknownError,
                                                 String.Format("Could not get stream settings. Enc{0}-MJPEG-{1}", encIndex,
                                                               streamIndex + 1));
                        yield break;
                    }
                } // End stream configuration loop.
            } // End video encoder configuration loop.

            DebugTrace.Info("Quaretia", m_unitGuid, "GetVideoEncoderCaps: Exit.");
        }

        // Creates missing codec stream capabilities by copying the first stream configuration
        // of the given codec until the encoder holds one per stream.
        private bool CreateMissingStreamsCaps(EntityCapsConfiguration encoderCaps, int nbOfStreams, string codec)
        {
            // Collects the stream entries whose VideoCodecType equals the given codec exactly, and
            // returns false only when there is none to copy. Copies are appended to the end of the
            // encoder's sub-entity list; their position there does not matter because the caller
            // sorts by codec afterwards.
            EntityCapsConfiguration codecCaps = null;
            var codecStreamCapsList = encoderCaps.GetSubEntityCapsConfigurationList(EntityType.VideoStream)
                                                 .Where(c =>
                                                        {
                                                            ParamValuePair codecPair;
                                                            return c.Capabilities.TryGetValue(ParameterType.VideoCodecType, out codecPair) &&
                                                                   codec.Equals(codecPair.Value);
                                                        })
                                                 .Select(s => s)
                                                 .ToList();

            if (codecStreamCapsList.Any())
            {
                codecCaps = codecStreamCapsList.First();
            }
            else
            {
                DebugTrace.Error("Quaretia", m_unitGuid,
                                 String.Format("XML does not contain an {0} video stream configuration.", codec));
                return false;
            }

            // Example: one "h264" entry and nbOfStreams 3 give a diff of -2, so two copies of the
            // first h264 entry are appended. Entries beyond nbOfStreams are kept, not removed, and
            // nbOfStreams 0 adds nothing.
            var streamCapDiff = codecStreamCapsList.Count() - nbOfStreams;
            if (streamCapDiff < 0)
            {
                for (int streamCaps = streamCapDiff; streamCaps < 0; ++streamCaps)
                {
                    encoderCaps.SubEntitiesCapsConfiguration.Add(new EntityCapsConfiguration(codecCaps));
                }
            }

            return true;
        }

        // Gets the given stream's H.264 capabilities.
        private void AddH264Caps(EntityCapsConfiguration streamCaps, QuaretiaHttpResponseMsg internalRespMsg, bool fPresent, int encNumDesc,
                                 int streamNumDesc)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "AddH264Caps: Enter.");

            // Does the same as the MPEG4 and MJPEG variants: each passes its arguments unchanged
            // to AddCommonStreamCaps.
            AddCommonStreamCaps(streamCaps, internalRespMsg, fPresent, encNumDesc, streamNumDesc);

            DebugTrace.Info("Quaretia", m_unitGuid, "AddH264Caps: Exit.");
        }

        // Gets the given stream's MPEG4 capabilities.
        private void AddMpeg4Caps(EntityCapsConfiguration streamCaps, QuaretiaHttpResponseMsg internalRespMsg, bool fPresent,
                                  int encNumDesc,
                                  int streamNumDesc)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "AddMpeg4Caps: Enter.");

            // Identical pass-through to AddCommonStreamCaps. The codec decides only which sorted
            // entry is passed in.
            AddCommonStreamCaps(streamCaps, internalRespMsg, fPresent, encNumDesc, streamNumDesc);

            DebugTrace.Info("Quaretia", m_unitGuid, "AddMpeg4Caps: Exit.");
        }

        // Gets the given stream's MJPEG capabilities.
        private void AddMjpegCaps(EntityCapsConfiguration streamCaps, QuaretiaHttpResponseMsg internalRespMsg, bool fPresent,
                                  int encNumDesc,
                                  int streamNumDesc)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "AddMjpegCaps: Enter.");

            // Identical pass-through to AddCommonStreamCaps.
            AddCommonStreamCaps(streamCaps, internalRespMsg, fPresent, encNumDesc, streamNumDesc);

            DebugTrace.Info("Quaretia", m_unitGuid, "AddMjpegCaps: Exit.");
        }

        // Pulled this step out to make it easier to customize the code for each video stream's codec type (H264, MPEG-4, MJPEG).
        private void AddCommonStreamCaps(EntityCapsConfiguration streamCaps, QuaretiaHttpResponseMsg internalRespMsg, bool fPresent,
                                         int encNumDesc, int streamNumDesc)
        {
            DebugTrace.Info("Quaretia", m_unitGuid, "AddCommmonStreamCaps: Enter.");

            // Update the stream's unicast & multicast ports.
            // Assume the user doesn't want to change the destination port, hence we can access the
            // XML cap ranges directly without querying the IXM for the min/max values.
            streamCaps.NumberOfInstancesSpecified = true;
            streamCaps.NumberOfInstances = 1;
            // fPresent is the per-codec flag the caller computed, so at most one of the three
            // codec entries for a stream index is enabled.
            streamCaps.Capabilities.UpdateOrAdd(ParameterType.Enable, fPresent);
            // Encoder and stream numbers are passed as ints here. GetStreamUri and
            // DoSetConfig_MulticastAddress read them back under the same parameter types and use
            // the pair's Value text.
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.IntegratedDriverFrameworkEncoderIdDescriptor, encNumDesc);
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.IntegratedDriverFrameworkStreamIdDescriptor, streamNumDesc);
            // Every stream gets the same TransportProtocol false and MulticastFlag true, whatever
            // its codec.
            streamCaps.Capabilities.UpdateOrAdd(ParameterType.TransportProtocol, false);
            streamCaps.Capabilities.UpdateOrAdd(ParameterType.MulticastFlag, true);
            // The port stored is the constant DEFAULT_RTSP_PORT, which DoSendCommand_GetStreamUri
            // puts into the URI. The device is never asked for it.
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.IntegratedDriverFrameworkRtspPortDescriptor,
                                                        DEFAULT_RTSP_PORT);

            DebugTrace.Info("Quaretia", m_unitGuid, "AddCommmonStreamCaps: Exit.");
        }

        // Pulled this out of GetCapabilities() to make unit testing easier.
        private IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            // Abort PTZ setup if this unit does not have any PTZ sub-entities.
            EntityCapsConfiguration ptzCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
            // Returns before any request or trace when the configuration has no PtzMotor entry, so
            // units without PTZ never query the device for a PTZ type.
            if (ptzCaps == null)
            {
                yield break;
            }

            DebugTrace.Info("Quaretia", m_unitGuid, "GetPtzCaps: Enter.");

            var internalRespMsg = new QuaretiaHttpResponseMsg();
            var queryValues = new QuaretiaValuePairList
            {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action,
                                                                                         "list"),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group,
                                                                                         "System.Info.option.ptzcam")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.GetParams, queryValues);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            // The transport status is not tested. If the reply lacks PtzCam for any reason, m_ptz
            // keeps its current value.
            if (internalRespMsg.Contains(QuaretiaMsgParam.PtzCam))
            {
                // Create an PTZ object to support the PTZ type of this unit.
                switch (internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.PtzCam).ToLower())
                {
                    case "none":
                    case "probe":
                    case "unknown":
                        break;

                    case "tbt":
                        // Each helper gets the unit GUID, the connection parameters and the
                        // dispatcher queue, the same inputs this unit works with.
                        m_ptz = new QuaretiaPtzTbt(m_unitGuid, m_connectParams, m_dispatcherQueue);
                        break;

                    case "pelco-d":
                    case "pelco-p":
                        m_ptz = new QuaretiaPtzPelco(m_unitGuid, m_connectParams, m_dispatcherQueue);
                        break;
                }
            }

            if (m_ptz != null)
            {
                // The helper is given the PtzMotor configuration found above and the shared
                // responseMsg. The status it leaves is the one GetCapabilities checks next.
                yield return new SafeIterativeTask(() => m_ptz.GetPtzCaps(responseMsg, ptzCaps));
            }

            DebugTrace.Info("Quaretia", m_unitGuid, "GetPtzCaps: Exit.");
        }

        #endregion // Private members
    } // End of class
} // End of namespace
