/*
 * Exposes one camera as a driver unit. GetCapabilities rewrites the shared CapsBuilder
 * configuration before building caps: the video encoder node is replaced by one encoder per
 * supported profile, and the audio encoder node by one tagged with audio profile tokens. Each
 * encoder carries its ONVIF profile token as an internal parameter, and GetStreamUri later reads
 * that token from the requested entity's caps to ask the media service for a stream URI. Ping is
 * delegated to the injected pinger, and the start, stop, configuration and PTZ commands do
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;
using UnitDriverCommon;

namespace EvdeRix
{
    internal class DallabexUnit : AbstractUnit
    {
        private readonly IDallabexPinger m_cameraPinger;
        private readonly DallabexCamera m_camera;

        public DallabexUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, DallabexCamera camera, IDallabexPinger dallabexCameraPinger) : base(connectParams, driver, dispatcherQueue)
        {
            m_camera = camera;
            m_cameraPinger = dallabexCameraPinger;
        }

        /// <summary>
        /// Order matters: both helpers edit CapsBuilder.Configuration, and BuildEntityCaps must run
        /// after them so that the generated Caps contain the per-profile encoders and their tokens.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            GetVideoEncoderCaps();

            GetAudioEncoderCaps();

            Caps = CapsBuilder.BuildEntityCaps(UnitGuid, EntityCapsBuilder.GuidScheme.Default);

            yield break;
        }

        private void GetVideoEncoderCaps()
        {
            // The template node is taken out of the configuration here; only its rebuilt copy goes
            // back in, at index 0.
            var videoEncoderConfig = CapsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Remove(videoEncoderConfig);

            //Get the config subnode for each type so we can grab a copy and append the new type
            var h264Config = videoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item =>
                item != null && item.Capabilities.Contains(ParameterType.EntityType) && item.Capabilities.GetPairOfType(ParameterType.VideoEntityType).Value.ToLower() == "h264");

            var mpeg4Config = videoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item =>
                item != null && item.Capabilities.Contains(ParameterType.EntityType) && item.Capabilities.GetPairOfType(ParameterType.VideoEntityType).Value.ToLower() == "mpeg4");

            var mJpegConfig = videoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item =>
                item != null && item.Capabilities.Contains(ParameterType.EntityType) && item.Capabilities.GetPairOfType(ParameterType.VideoEntityType).Value.ToLower() == "mjpeg");

            //Create a temp config to hold the new encoders so we can remove and re-add the entire element
            var tempVideoEncoderConfig = new EntityCapsConfiguration(videoEncoderConfig)
            {
                Name = "Dallabex Camera"
            };

            // The copy keeps the template's other settings but gets a fixed name, no sub-entities
            // and one instance; the encoders are attached after the loop.
            tempVideoEncoderConfig.SubEntitiesCapsConfiguration.Clear();
            tempVideoEncoderConfig.NumberOfInstances = 1;

            //Cycle through the profiles and grab their encoders
            var newEncoders = new List<EntityCapsConfiguration>();

            foreach (var profile in m_camera.Profiles)
            {
                EntityCapsConfiguration newEncoderConfig = null;

                // Only MPEG4, H264 and JPEG encodings map to a template, with JPEG using the mjpeg
                // one; a profile with any other encoding adds no encoder.
                switch (profile.VideoEncoderConfiguration.Encoding)
                {
                    case VideoEncoding.MPEG4:
                        newEncoderConfig = new EntityCapsConfiguration(mpeg4Config);
                        break;
                    case VideoEncoding.H264:
                        newEncoderConfig = new EntityCapsConfiguration(h264Config);
                        break;
                    case VideoEncoding.JPEG:
                        newEncoderConfig = new EntityCapsConfiguration(mJpegConfig);
                        break;
                }

                //If we found an encoder with the matching video encoding we copy it and update it with the new info
                if (newEncoderConfig != null)
                {
                    // Each clone is one instance tied to exactly one profile. For example,
                    // profiles p1 (H264) and p2 (JPEG) give two encoders, tagged p1 and p2.
                    newEncoderConfig.NumberOfInstances = 1;

                    newEncoderConfig.InternalCapabilities.Add(new ParamValuePair(ParameterType.Internal_ONVIF_ProfileToken, profile.token));

                    newEncoders.Add(newEncoderConfig);
                }
            }

            // Replaces the list emptied by Clear; it is empty when no profile matched a template.
            tempVideoEncoderConfig.SubEntitiesCapsConfiguration = newEncoders;

            //Replace the top node in the config with our generated one and replace it so the rest of the config can be copied
            CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Insert(0, tempVideoEncoderConfig);
        }

        private void GetAudioEncoderCaps()
        {
            // Removed before the null check; when the configuration has no audio encoder node, the
            // method returns and adds none.
            var audioEncoderConfig = CapsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder);
            CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Remove(audioEncoderConfig);

            if (audioEncoderConfig == null)
            {
                return;
            }

            var tempAudioEncoderConfig = new EntityCapsConfiguration(audioEncoderConfig)
            {
                Name = "Dallabex Camera Audio"
            };

            tempAudioEncoderConfig.SubEntitiesCapsConfiguration.Clear();

            // Profiles without an audio source fall into one group keyed by null; each group
            // contributes only its first profile.
            var profileGroups = m_camera.Profiles.GroupBy(p => p.AudioSourceConfiguration?.SourceToken);

            foreach (var profileGroup in profileGroups)
            {
                if (!profileGroup.Any())
                {
                    continue;
                }

                var profiletoken = profileGroup.First().token;
                var audioEncoderConfiguration = profileGroup.First().AudioEncoderConfiguration;

                if (audioEncoderConfiguration != null)
                {
                    // Bitrate and sample rate come from the configuration; the other three entries
                    // are added with false. Every group with an encoder configuration appends its
                    // own set to the same capability list, so two audio sources give two sets.
                    tempAudioEncoderConfig.Capabilities.Add(new ParamValuePair(ParameterType.AudioEncoderBitrate, audioEncoderConfiguration.Bitrate));
                    tempAudioEncoderConfig.Capabilities.Add(new ParamValuePair(ParameterType.AudioEncoding, false));
                    tempAudioEncoderConfig.Capabilities.Add(new ParamValuePair(ParameterType.AudioEncoderChannelsCount, false));
                    tempAudioEncoderConfig.Capabilities.Add(new ParamValuePair(ParameterType.AudioEncoderSampleRate, audioEncoderConfiguration.SampleRate));
                    tempAudioEncoderConfig.Capabilities.Add(new ParamValuePair(ParameterType.AudioEncoderSampleRateByCodecType, false));

                    // Only the first profile's token in the group is recorded.
                    tempAudioEncoderConfig.InternalCapabilities.Add(new ParamValuePair(ParameterType.Internal_ONVIF_ProfileToken, profiletoken));
                }
            }

            // The audio encoder is exposed once a profile has given it an audio encoder
            // configuration (and with it a profile token).
            tempAudioEncoderConfig.NumberOfInstances = tempAudioEncoderConfig.InternalCapabilities.Contains(ParameterType.Internal_ONVIF_ProfileToken) ? 1 : 0;

            // Appended at the end, whereas the video node is inserted first.
            CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(tempAudioEncoderConfig);
        }

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Set by the callback; it stays false if the pinger never calls back.
            bool pingSucceeded = false;

            // The pinger's iterator runs as a sub-task; the command continues only after it
            // finishes.
            yield return new SafeIterativeTask(()=> m_cameraPinger.Ping(responseMsg, m_camera.Guid,
                success => { pingSucceeded = success; }));

            // A false result, whatever the pinger's reason, becomes InvalidParameter.
            if (pingSucceeded)
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "The unit was not online");
            }
        }

        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info("Dallabex", m_unitGuid, "DoSendCommand_GetStreamUri: Entry.");
            var getUriResponse = new ParamValuePairResponse { ParamEnum = ParameterType.CommStreamUri };

            // When no sub-entity matches the entity Guid, the whole request is skipped and the
            // empty value fails the final check below.
            var cap = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            if (cap != null)
            {
                DebugTrace.Info("Dallabex", m_unitGuid, $"DoSendCommand_GetStreamUri: Requesting Stream Uri for {cap.ParentCaps.Name}: {cap.Name}.");
                string profileToken;

                // Without a token no request can name a profile, so the command fails here before
                // any SOAP call.
                if (cap.InternalParams.Contains(ParameterType.Internal_ONVIF_ProfileToken))
                {
                    profileToken = cap.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value;
                }
                else
                {
                    DebugTrace.Error("Dallabex", m_unitGuid, "DoSendCommand_GetStreamUri: Profile token is missing in stream caps. Unable to send a GetStreamUri request.");
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter,
                        "Profile token is missing in stream caps. Unable to send a GetStreamUri request.");
                    yield break;
                }

                // A missing CommStreamType parameter or an empty token also skips the request and
                // ends in the invalid-URI error.
                if (sendCommandParams.Params.Contains(ParameterType.CommStreamType) && !string.IsNullOrEmpty(profileToken))
                {
                    StreamSetup streamSetup;

                    // Maps the requested stream type to an ONVIF stream setup. The three unicast
                    // names differ only in transport protocol (UDP, HTTP, RTSP), and multicast_udp
                    // uses RTP multicast over UDP. Any other value ends the command with
                    // InvalidParameter.
                    switch (sendCommandParams.Params.GetPairOfType(ParameterType.CommStreamType).Value)
                    {
                        case "unicast_udp":
                            streamSetup = new StreamSetup
                            {
                                Stream = StreamType.RTPUnicast,
                                Transport = new Transport
                                {
                                    Protocol = TransportProtocol.UDP
                                }
                            };
                            break;
                        case "rtsp_http":
                            streamSetup = new StreamSetup
                            {
                                Stream = StreamType.RTPUnicast,
                                Transport = new Transport
                                {
                                    Protocol = TransportProtocol.HTTP
                                }
                            };
                            break;
                        case "rtsp_tcp":
                            streamSetup = new StreamSetup
                            {
                                Stream = StreamType.RTPUnicast,
                                Transport = new Transport
                                {
                                    Protocol = TransportProtocol.RTSP
                                }
                            };
                            break;
                        case "multicast_udp":
                            streamSetup = new StreamSetup
                            {
                                Stream = StreamType.RTPMulticast,
                                Transport = new Transport
                                {
                                    Protocol = TransportProtocol.UDP
                                }
                            };
                            break;
                        default:
                            DebugTrace.Error("Dallabex", m_unitGuid, "DoSendCommand_GetStreamUri: Omnicast is using an unsupported connection type.");
                            responseMsg.SetErrorInfo(StatusCode.InvalidParameter,
                                "Omnicast is using an unsupported connection type.");
                            yield break;
                    }

                    MediaUri mediaUri = null;
                    // A SOAP failure writes the fault into responseMsg and leaves mediaUri null;
                    // the IsOk check below then stops the command.
                    yield return m_camera.MediaService.GetStreamUriCcr(new GetStreamUri
                    {
                        ProfileToken = profileToken,
                        StreamSetup = streamSetup
                    }).Choice(
                        result =>
                        {
                            mediaUri = result?.MediaUri;
                        },
                        exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

                    // Only a well-formed absolute URI is used; anything else leaves the value
                    // empty.
                    if (mediaUri != null && System.Uri.IsWellFormedUriString(mediaUri.Uri, System.UriKind.Absolute))
                    {
                        var uriBuilder = new System.UriBuilder(mediaUri.Uri);

                        if (streamSetup.Stream != StreamType.RTPMulticast)
                        {
                            uriBuilder.Host = m_connectParams.IPv4;
                        }

                        getUriResponse.Value = uriBuilder.Uri.ToString();
                    }

                    // Checked after the URI handling, so a fault from the request ends the command
                    // with that fault kept in the response.
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error("Dallabex", m_unitGuid, "DoSendCommand_GetStreamUri: Failed during GetStreamUri Soap request.");
                        yield break;
                    }
                }
            }

            DebugTrace.Info("Dallabex", m_unitGuid, $"DoSendCommand_GetStreamUri: Stream uri returned by unit is {getUriResponse.Value}.");

            // ResponseParams is cast with as, so a response of another type gives null instead of
            // throwing and falls to the error branch.
            var commandResponse = responseMsg.ResponseParams as OnCommand;

            // Success needs both an OnCommand response to carry the parameter and a non-empty URI;
            // the status is then reset to OK.
            if (commandResponse != null && !string.IsNullOrEmpty(getUriResponse.Value))
            {
                commandResponse?.Params.Add(getUriResponse);
                responseMsg.ResetToOkStatus();
            }
            else
            {
                DebugTrace.Error("Dallabex", m_unitGuid, "DoSendCommand_GetStreamUri: Stream uri obtained from unit is invalid.");
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter,
                    "Stream uri obtained from unit is invalid.");
                yield break;
            }

            DebugTrace.Info("Dallabex", m_unitGuid, "DoSendCommand_GetStreamUri: Exit.");
        }

        /// <summary>
        /// No action; the response goes back unchanged. The same holds for
        /// DoSendCommand_StopStream, DoSetConfig and DoSendCommand_Ptz below.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            yield break;
        }

		public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
		{
			yield break;
		}
    }
}
