/*
 * Exposes a Pelco VMS camera to the unit-driver framework through a COM-visible adapter and a unit
 * class that answers capability, ping, stream-URI and PTZ requests. Capabilities come from a
 * StreamDiscovery query followed by an RTSP DESCRIBE on each returned stream, whose SDP codec
 * decides which encoder stream instance is counted. GetCapabilities creates the PTZ helper and
 * builds Caps, and later PTZ and stream-URI commands read that shared state. Each stream URI is
 * rebuilt with the connection's IPv4 host and a port forwarded through the camera's port map.
 * Every operation is a CCR iterator whose yielded tasks run the asynchronous calls and report
 * through a shared ResponseMsg.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using ZenlaTec.PelcoServiceReferencesSarix;
using PelcoServicesSarix.PelcoServiceReferencesSarix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// Pelco VMS UnitDriver 
    /// </summary>
    [ComVisible(true)]
    [Guid("3320ed84-190c-498f-9171-b305e5b35737")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class PelcoVMSUnitDriverComAdapter : UnitDriverComAdapter
    {
        #region methods - public

        /// <summary>
        /// The driver instance is handed to the base adapter, which supplies m_driver and
        /// m_dispatcherQueue used on the next line.
        /// </summary>
        public PelcoVMSUnitDriverComAdapter() : base(new CPelcoVMSUnitDriver())
        {
            // Init can only run in the body, after the base constructor has stored the driver and
            // its dispatcher queue. It links the driver back to this adapter so that driver events
            // can reach COM clients.
            m_driver.Init(this, m_dispatcherQueue);
        }

        #endregion //methods - public
    }

    /// <summary>
    /// One camera seen through the Pelco VMS services. It keeps the camera description, a pinger,
    /// and a PTZ helper that exists only once GetCapabilities has found PTZ support.
    /// </summary>
    public class PelcoVMSUnit : AbstractUnit
    {
        #region methods - public

        /// <summary>
        /// The camera and pinger are stored as given. Connection parameters, driver callbacks and
        /// the dispatcher queue go to AbstractUnit.
        /// </summary>
        public PelcoVMSUnit(
            ConnectParams connectParams,
            IUnitDriverCallbacks driver,
            DispatcherQueue dispatcherQueue,
            PelcoVMSCamera camera,
            IPelcoCameraPinger pelcoCameraPinger)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_camera = camera;
            m_cameraPinger = pelcoCameraPinger;
        }

        public override System.Collections.Generic.IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            // The capabilities are collected on CapsBuilder's configuration and are turned into
            // Caps only at the end of this method.
            EntityCapsConfiguration capsConfigSetting = CapsBuilder.Configuration;

            // The source name is published only when the camera reports a non-empty one.
            if (string.IsNullOrEmpty(m_camera.Name) == false)
            {
                capsConfigSetting.Capabilities.UpdateOrAdd(ParameterType.PARAM_VIDEO_SOURCE_NAME, m_camera.Name);
            }

            //Set the PTZ capability
            capsConfigSetting.Capabilities.UpdateOrAdd(ParameterType.PARAM_PTZ_SUPPORTED, true);

            // m_ptz is created only here, so PTZ commands fail until capabilities have been read
            // for a PTZ camera.
            if (m_camera.HasPTZ())
            {
                // Initialize the pan-tilt-zoom class for this camera
                m_ptz = new PelcoVMSPTZ(m_camera, m_dispatcherQueue);

                // Get the PTZ caps
                yield return new SafeIterativeTask(() => m_ptz.GetPtzCaps(responseMsg, CapsBuilder));
            }

            // Noew i need streamdiscoveyquery

            var streams = new List<ConnectionURL>();

            // The client is disposed when the using block ends, which happens only after the
            // yielded query has resolved.
            using (var streamDiscoveryClient = new StreamDiscoveryPortTypeClientCcr(
                          m_dispatcherQueue,
                          m_camera.GetServiceUri(PelcoServiceType.StreamDiscovery),
                          m_camera.ServiceBinding,
                          m_camera.ConnectParams))
            {
                // Choice runs exactly one branch. Success appends the connection list, and a
                // failure writes the SOAP fault into responseMsg. That error state then sends
                // control to the StreamQuery failure trace instead of the stream loop.
                yield return streamDiscoveryClient.StreamQueryCcr(new StreamQueryRequest()).Choice(
                    result =>
                    {
                        if (result != null)
                        {
                            streams.AddRange(result.connectionList);
                        }
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });
            }


            // Remove empty entries

            streams = streams.Where(stream => stream != null).ToList();

            // Verify the service call succeeded
            if (responseMsg.IsOk())
            {
                // Each non-null stream is probed separately. A stream whose codec is recognised
                // increments the instance count of a matching encoder stream in the capabilities.
                foreach (var stream in streams)
                {
                    // The port is taken from the address the VMS reports. When the URI has no
                    // explicit port, Uri.Port is -1 and the standard RTSP port 554 is looked up
                    // instead.
                    Uri rtspUri = new Uri(stream.address);

                    string port;
                    // On a lookup failure only a trace is written, and the URI below is still
                    // built from whatever GetExternalPort left in port.
                    if (!m_camera.CameraPortMap.GetExternalPort((rtspUri.Port != -1 ? rtspUri.Port.ToString() : "554"),
                        out port))
                    {
                        // unexpected port was provided.
                        DebugTrace.Error("PelcoVMS", Guid.Empty,
                            new string[]
                            {
                                "Could not find forwarded port for rtsp port. Internal port will be used. Server: ",
                                m_camera.ConnectParams.ServiceUri,
                                " Internal port: ",
                                port
                            });
                    }

                    // now create an uri with the externalPort
                    rtspUri =
                        new Uri(string.Format("{0}://{1}:{2}{3}", rtspUri.Scheme, m_connectParams.IPv4, port,
                            rtspUri.PathAndQuery));

                    // Call rtsp describe to get the supported codec
                    var rtspDescribeRequest = new DumbRTSPDescribeRequest(rtspUri);
                    // The DESCRIBE callback fills this variable. It stays empty if no body
                    // arrives, and then the regex below finds no match.
                    var rtspDescribeResponse = string.Empty;

                    // GetResponse reports failures through responseMsg, which is checked on the
                    // next line before the SDP body is parsed.
                    yield return new SafeIterativeTask(() => rtspDescribeRequest.GetResponse(responseMsg, rtspDescribeResponseLambda => rtspDescribeResponse = rtspDescribeResponseLambda));

                    if (responseMsg.IsOk())
                    {
                        // Singleline lets '.' cross line breaks. The match therefore starts at the
                        // first "m=video" media line and carries on past it, so the rtpmap search
                        // below runs on the video section.
                        Regex regExp = new Regex("m=video.*[^m=]", RegexOptions.Singleline);
                        Match match = regExp.Match(rtspDescribeResponse);
                        if (match.Success)
                        {
                            // The group captures the encoding name from an rtpmap attribute. For
                            // example, "a=rtpmap:96 H264/90000" yields "H264", and upper-casing
                            // makes "h264" match as well.
                            Regex regCodecType = new Regex(@"a=rtpmap:[0-9]+ (.*)/[0-9]+");
                            Match codecMatch = regCodecType.Match(match.Value);
                            if (codecMatch.Success && codecMatch.Groups.Count > 1)
                            {
                                // Each case uses continue, which moves to the next stream in the
                                // foreach loop. Once an rtpmap line is found, the payload-type
                                // fallback below is never tried for that stream.
                                switch (codecMatch.Groups[1].Value.ToUpper())
                                {
                                    case "MP4V-ES":
                                        AddVideoStream(CodecType.MPEG4);
                                        continue;
                                    case "H264":
                                        AddVideoStream(CodecType.H264);
                                        continue;
                                    default:
                                        // An unknown dynamic codec puts responseMsg into an error
                                        // state instead of being skipped silently.
                                        responseMsg.SetErrorInfo(StatusCode.NotImplemented,
                                            "Codec Not found");
                                        continue;
                                }
                            }
                            // This fallback runs only when no rtpmap attribute was found. It reads
                            // the payload type at the end of the media line, so "m=video 0 RTP/AVP
                            // 26" captures "26".
                            Regex regCodec = new Regex(@"m=video.*RTP.* ([0-9]+)");
                            codecMatch = regCodec.Match(match.Value);
                            if (codecMatch.Success && codecMatch.Groups.Count > 1)
                            {
                                // Static payload type 26 is the one mapped to MJPEG here, and any
                                // other number is reported as NotImplemented.
                                if (codecMatch.Groups[1].Value == "26")
                                {
                                    AddVideoStream(CodecType.MJPEG);
                                }
                                else
                                {
                                    responseMsg.SetErrorInfo(StatusCode.NotImplemented,
                                        "Codec Not found");
                                }

                            }
                        }
                    }
                    else
                    {
                        // A DESCRIBE failure is traced with the camera identifiers and any status
                        // details. The loop then goes on to the remaining streams.
                        DebugTrace.Error("PelcoVMS", UnitGuid,
                            new string[]
                            {
                                "Get Capabilities failed when Calling RTSP Describe. Guid: ",
                                m_camera.Guid.ToString(),
                                "Camera: ",
                                m_camera.ControlUri.ToString(),
                                " Uuid: ",
                                m_camera.Uuid,
                                " Server: ",
                                m_camera.ConnectParams.ServiceUri,
                                string.IsNullOrEmpty(responseMsg.ResponseParams.StatusDetails)
                                    ? ""
                                    : " Error: " + responseMsg.ResponseParams.StatusDetails
                            });
                    }
                }

                // Done
                var traceText = new StringBuilder("Camera Capabilities.");
                // This summary is written only when StreamQuery succeeded. The stream count
                // includes streams whose codec was not recognised.
                traceText.Append(" Camera: ").Append(m_camera.ControlUri.ToString());
                traceText.Append(" Uuid: ").Append(m_camera.Uuid);
                traceText.Append(" Server: ").Append(m_camera.ConnectParams.ServiceUri);
                traceText.Append(" Has PTZ: ").Append(m_camera.HasPTZ());
                traceText.Append(" Number of streams: ").Append(streams.Count());

                DebugTrace.Info("PelcoVMS", UnitGuid, new string[] { traceText.ToString() });
            }
            else
            {
                // This branch is reached when StreamQuery set an error on responseMsg, and then no
                // stream is probed.
                DebugTrace.Error("PelcoVMS", UnitGuid,
                    new string[]
                    {
                        "Get Capabilities failed when calling service StreamDiscovery.StreamQuery. Guid: ",
                        m_camera.Guid.ToString(),
                        "Camera: ",
                        m_camera.ControlUri.ToString(),
                        " Uuid: ",
                        m_camera.Uuid,
                        " Server: ",
                        m_camera.ConnectParams.ServiceUri,
                        string.IsNullOrEmpty(responseMsg.ResponseParams.StatusDetails)
                            ? ""
                            : " Error: " + responseMsg.ResponseParams.StatusDetails
                    });
            }

            // Caps is built on both the success and the failure path. DoSendCommand_GetStreamUri
            // looks up entities in Caps, so it depends on this method having run.
            Caps = CapsBuilder.BuildEntityCaps(UnitGuid);
        }

        /// <summary>
        /// Only existing VideoStream entries under the VideoEncoder configuration are changed. If
        /// no entry has the given codec, nothing is added.
        /// </summary>
        private void AddVideoStream(CodecType codecType)
        {
            // A null result means there is no encoder configuration, and the call then has no
            // effect.
            EntityCapsConfiguration videoStreams = CapsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            if (videoStreams != null)
            {
                // find supported video codecs
                IEnumerable<EntityCapsConfiguration> availableCodec =
                    videoStreams.SubEntitiesCapsConfiguration.Where(
                        config => config.Type == EntityType.VideoStream);

                // check if stream with such codec type already exist
                foreach (var codec in availableCodec)
                {
                    ParamValuePair paramValue;
                    // Every entry whose PARAM_VIDEO_CODEC converts to the requested codec is
                    // incremented, not just the first one found.
                    if ((codec.Capabilities.TryGetValue(ParameterType.PARAM_VIDEO_CODEC, out paramValue) &&
                        XmlInterfaceHelpers.ConvertXmlCodecToCodecType(paramValue.Value) == codecType))
                    {
                        // this type of codec exists. Increase instance number
                        codec.NumberOfInstances++;
                    }
                }
            }
        }

        /// <summary>
        /// The pinger reports its result through a callback. If the callback is never called,
        /// pingSucceeded stays false and the ping is reported as failed.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var pingSucceeded = false;

            yield return new SafeIterativeTask(() => m_cameraPinger.Ping(responseMsg, m_camera,
                success => pingSucceeded = success));

            if (pingSucceeded)
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
            else
            {
                // A failed ping is reported as NotImplemented, with a message saying the unit was
                // missing from the device description file.
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "The unit was not present in the Device Description File");
            }
        }

        /// <summary>
        /// Each call queries StreamDiscovery again, and the entity's zero-based number picks the
        /// stream by its position in the returned list.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // An unknown EntityGuid leaves entityCaps null, and the method then ends without
            // touching the response.
            var entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // The cast assumes the response parameters for a command are an OnCommand, which
            // receives the URI parameter and the status.
            var onCommand = (OnCommand)responseMsg.ResponseParams;
            if (entityCaps != null)
            {
                ParamValuePairResponse geturiresponse = new ParamValuePairResponse();
                geturiresponse.ParamEnum = ParameterType.PARAM_STREAM_URI;

                var streams = new List<ConnectionURL>();

                using (var streamDiscoveryClient = new StreamDiscoveryPortTypeClientCcr(
                              m_dispatcherQueue,
                              m_camera.GetServiceUri(PelcoServiceType.StreamDiscovery),
                              m_camera.ServiceBinding,
                              m_camera.ConnectParams))
                {
                    // A query failure is written into responseMsg, but the code below still runs
                    // against whatever streams were collected.
                    yield return streamDiscoveryClient.StreamQueryCcr(new StreamQueryRequest()).Choice(
                        result =>
                        {
                            if (result != null)
                            {
                                streams.AddRange(result.connectionList);
                            }
                        },
                        exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });
                }


                // Remove empty entries

                streams = streams.Where(stream => stream != null).ToList();

                // does this video stream exist?
                if (streams.Count > entityCaps.NumberZeroBased)
                {
                    // If NumberZeroBased is 1 and three streams came back, the second stream's
                    // address is used. This relies on the order StreamDiscovery returns the
                    // streams in.
                    Uri rtspUri = new Uri(streams[(int)entityCaps.NumberZeroBased].address);

                    string port;
                    if (!m_camera.CameraPortMap.GetExternalPort((rtspUri.Port != -1 ? rtspUri.Port.ToString() : "554"),
                        out port))
                    {
                        // unexpected port was provided.
                        DebugTrace.Error("PelcoVMS", Guid.Empty,
                            new string[]
                            {
                                "Could not find forwarded port for rtsp port. Internal port will be used. Server: ",
                                m_camera.ConnectParams.ServiceUri,
                                " Internal port: ",
                                port
                            });
                    }

                    // now create an uri with the externalPort
                    rtspUri =
                        new Uri(string.Format("{0}://{1}:{2}{3}", rtspUri.Scheme, m_connectParams.IPv4, port,
                            rtspUri.PathAndQuery));

                    // The returned URI is the rewritten external one, not the address the VMS
                    // reported.
                    DebugTrace.Info("PelcoVMS", UnitGuid, new string[] { "Get stream Uri: ", rtspUri.ToString() });
                    // The rewritten URI is returned as a PARAM_STREAM_URI value and the status is
                    // set to OK.
                    geturiresponse.Value = rtspUri.ToString();
                    onCommand.Params.Add(geturiresponse);
                    onCommand.StatusCode = StatusCode.OK;
                }
                else
                {
                    // This is reached when the index is past the end of the list, for example
                    // NumberZeroBased 2 with only two streams, or when the query returned nothing.
                    onCommand.StatusCode = StatusCode.ValueOutOfRange;
                }
            }
        }

        public override System.Collections.Generic.IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The method completes immediately and leaves responseMsg as it was, so starting a
            // stream needs no call to the camera.
            yield break;
        }

        public override System.Collections.Generic.IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // This is a no-op that also leaves responseMsg unchanged.
            yield break;
        }

        public override System.Collections.Generic.IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Configuration changes are accepted without any call to the camera.
            yield break;
        }

        public override System.Collections.Generic.IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // If PTZ is not supported, return a fail on the command
            if (m_ptz == null)
            {
                // m_ptz is null when the camera reported no PTZ support or when GetCapabilities
                // has not run yet. The method then only writes a warning and leaves responseMsg as
                // it was.
                DebugTrace.Warning("PelcoVMS", m_unitGuid,
                new string[]
                {
                    "DoSendCommand_Ptz: PTZ command received but no PTZ present."
                });
                yield break;
            }

            // Send the PTZ command
            yield return new SafeIterativeTask(() => m_ptz.SendCommand(responseMsg, sendCommandParams));

            // PelcoVMSPTZ.SendCommand reports failure through responseMsg. On failure the method
            // only writes a trace, because the error is already set there.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error("PelcoVMS", m_unitGuid,
                    new string[]
                        {
                            string.Format("DoSendCommand_Ptz: Failed to send the command of type: {0}.", sendCommandParams.CommandType)
                        });
                yield break;
            }
        }

        public override System.Collections.Generic.IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            // Just send the command with the normalized coords added.
            var getPositionParams = new GetPositionCommand();
            // The normalized coordinates come from the base class. The other properties are copied
            // from the incoming command so the PTZ helper receives a complete command.
            getPositionParams.NormalizedCoordinates = coordinatesXml; // Add the normalized coordinates from the base class to our command
            getPositionParams.CommandType = sendCommandParams.CommandType;
            getPositionParams.EntityGuid = sendCommandParams.EntityGuid;
            getPositionParams.hexData = sendCommandParams.hexData;
            getPositionParams.Params = sendCommandParams.Params;
            getPositionParams.RequiresResponse = sendCommandParams.RequiresResponse;
            // Delegating to DoSendCommand_Ptz means a position request follows the same path,
            // including the m_ptz null check and the failure trace.
            yield return new SafeIterativeTask(() => DoSendCommand_Ptz(responseMsg, getPositionParams));
           

        }
        #endregion //methods - public

        #region members - private

        /// <summary>
        /// Used only by DoSendCommand_Ptz, and set once in the constructor.
        /// </summary>
        private IPelcoCameraPinger m_cameraPinger;

        /// <summary>
        /// This camera description supplies the service URIs, binding, port map and identifiers
        /// used by every request in this class.
        /// </summary>
        private PelcoVMSCamera m_camera;

        /// <summary>
        /// The PTZ helper is null until GetCapabilities finds PTZ support, and PTZ commands are
        /// refused while it is null.
        /// </summary>
        private PelcoVMSPTZ m_ptz;
        #endregion //members - private
    }
}
