using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;

using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;

using ONVIFUnitDriver;
using ONVIFUnitDriver.CapabilitiesHelpers;
using ONVIFUnitDriver.Events;
using ONVIFUnitDriver.Ptz;

using UnitDriverBase;
using UnitDriverCommon;

using PacketForwarder;

using NordaDex.MediaClient;
using NordaDex.NormetorVideoAnalytics;

namespace NordaDex
{
    class NormetorUnit : OnvifUnit
    {
        NormetorVideoAnalyticsClientCcr m_normetorVideoAnalyticsService;
        ThreadSafeDictionary<string, NormetorJpeg2000Stream> m_jpeg2000Streams;

        List<NormetorWindowConfiguration> m_normetorVideoAnalyticsConfigs;

        //Mapping from profile token to VAC token (same VAC can be mapped to multiple profiles)
        Dictionary<string, string> m_normetorVacProfileMap;

        bool m_isDisposed = false;

        public NormetorUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
            // The authentication scheme is marked as fixed, so the base unit does not negotiate
            // one.
            m_isAuthSchemeHardcoded = true;
            m_jpeg2000Streams = new ThreadSafeDictionary<string, NormetorJpeg2000Stream>();

            m_normetorVideoAnalyticsConfigs = new List<NormetorWindowConfiguration>();
            m_normetorVacProfileMap = new Dictionary<string, string>();
        }

        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // The media client is owned by this unit and is cast to the vendor type to
                    // dispose it.
                    if (m_mediaClient != null)
                    {
                        ((NormetorMedia1Client)m_mediaClient).Dispose();
                    }
                    if (m_normetorVideoAnalyticsService != null)
                    {
                        m_normetorVideoAnalyticsService.Dispose();
                    }
                    if (m_jpeg2000Streams != null)
                    {
                        foreach (NormetorJpeg2000Stream stream in m_jpeg2000Streams.Values)
                        {
                            // Each stream is closed in its own try block so that one failure does
                            // not stop the rest from closing. Clear runs after the loop so that no
                            // closed stream stays in the dictionary.
                            try
                            {
                                stream.Close();
                            }
                            catch (Exception)
                            {
                                DebugTrace.Warning("Normetor", m_unitGuid, "Dispose: Couldn't close a stream.");
                            }
                        }
                        m_jpeg2000Streams.Clear();
                    }
                }

                m_isDisposed = true;
            }

            // The base dispose runs on every call, even after this class has already released its
            // own resources.
            base.Dispose(disposing);
        }

        /// <description>
        /// Apply requested settings after unit driver has gotten all the capabilities.
        /// </description>
        /// <param name="responseMsg">The response to return to the caller of this request.</param>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            // The profile cache is refreshed before encoder capabilities are adjusted and before
            // the base setup runs, so both work on current profiles.
            yield return new SafeIterativeTask(() =>
            {
                return (m_mediaClient as NormetorMedia1Client).ForceUpdateProfileDict(responseMsg);
            });

            if (Caps != null)
            {
                var videoEncoders = Caps.GetSubEntityCapsList(EntityType.VideoEncoder);
                // Every video encoder except the first (zero-based number 0) is marked as
                // non-guaranteed, with no profile selection or alternate profiles, and as
                // priority-capable.
                foreach (var enc in videoEncoders.Where(enc => (enc.NumberZeroBased != 0)))
                {
                    enc.Params.UpdateOrAdd(ParameterType.Guaranteed, false);
                    enc.Params.UpdateOrAdd(ParameterType.ProfileSelect, false);
                    enc.Params.UpdateOrAdd(ParameterType.AlternateProfiles, false);
                    enc.Params.UpdateOrAdd(ParameterType.Priority, true);
                }
                // The instance count is the total number of video encoders, including the first
                // one.
                Caps.Params.UpdateOrAdd(ParameterType.NumberOfInstances, videoEncoders.Count);
            }

            yield return new SafeIterativeTask(() =>
            {
                return base.DoPostGetCapabilitiesSetup(responseMsg); //Call base class to reduce code duplication
            });
        }

        /// <summary>
        /// Specifically create an Normetor-specific media client.
        /// </summary>
        /// <param name="retrievedCapabilities">Capabilities retrieved from device.</param>
        protected override void CreateMediaClient(RetrievedCapabilities retrievedCapabilities)
        {
            object mediaCapabilitiesAsObject;

            // The media client is created only when the device reports the ver10 media service.
            // Otherwise the method returns early and the analytics client is not created either.
            if (retrievedCapabilities.SupportedMediaServices.Any() && retrievedCapabilities.SupportedMediaServices.TryGetValue("http://www.onvif.org/ver10/media/wsdl", out mediaCapabilitiesAsObject))
            {
                // The two constructor overloads cover the two capability types the device can
                // return. The second overload also takes the service address from XAddresses.
                if (mediaCapabilitiesAsObject is OnvifServicesLatest.MediaCapabilities)
                {
                    m_mediaClient = new NormetorMedia1Client(m_unitGuid,
                                                            m_capsBuilder,
                                                            m_dispatcherQueue,
                                                            m_connectParams as ONVIFCommunicationLayer.OnvifConnectParams,
                                                            mediaCapabilitiesAsObject as OnvifServicesLatest.MediaCapabilities,
                                                            KeepCurrentSessionTransactionAlive);
                }
                else
                {
                    m_mediaClient = new NormetorMedia1Client(m_unitGuid,
                                                            m_capsBuilder,
                                                            m_dispatcherQueue,
                                                            m_connectParams as ONVIFCommunicationLayer.OnvifConnectParams,
                                                            retrievedCapabilities.XAddresses["http://www.onvif.org/ver10/media/wsdl"],
                                                            mediaCapabilitiesAsObject as OnvifServicesLatest.Media.Capabilities,
                                                            KeepCurrentSessionTransactionAlive);
                }
            }
            else
            {
                return;
            }

            //This is not a required service; instantiate within try-catch.
            try
            {
                m_normetorVideoAnalyticsService = new NormetorVideoAnalyticsClientCcr(m_dispatcherQueue,
                    m_connectParams as OnvifConnectParams,
                    string.Format("http://{0}:{1}/", m_connectParams.IPv4, m_connectParams.ControlPort),
                    false);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Figures out how many VAC are needed for each profile.
        /// Do NOT take any action to update the video analytic configurations now.
        /// </summary>
        /// <returns>The number of VAC needed for each profile token.</returns>
        protected Dictionary<string, int> GetNumberOfVACPerProfile()
        {
            var numberOfNeededVACPerProfileDict = new Dictionary<string, int>();
            var inputNumberRegex = new Regex(string.Format("{0}{1}([0-9]+)", "OmniV4", "I"));

            // This query is deferred, so every Count and ElementAt call below runs the filter and
            // sort again over ProfilesDictionary.
            var profilesOrderedByToken = (m_mediaClient as NormetorMedia1Client).ProfilesDictionary.Values
               .Where(p => NormetorMediaHelpers.IsNormetorVECSet(p))
               .Select(p => p.token)
               .OrderBy(token =>
               {
                   // Tokens are ordered by the number after "OmniV4I"; a token without that
                   // pattern, or with a number that fails to parse, sorts last as int.MaxValue.
                   // For example "OmniV4I2" sorts before "OmniV4I10", which plain string ordering
                   // would not do.
                   var match = inputNumberRegex.Match(token);
                   int number;
                   var value = match.Success && match.Groups.Count >= 2 ? match.Groups[1].Value : "";
                   return !int.TryParse(value, out number) ? int.MaxValue : number;
               });

            // Returning here keeps ElementAt(0) below from throwing when no profile carries the
            // vendor encoder configuration.
            if (!profilesOrderedByToken.Any())
            {
                return numberOfNeededVACPerProfileDict;
            }

            var numAnalytics = m_normetorVideoAnalyticsConfigs.Count();
            var numProfiles = profilesOrderedByToken.Count();
            // When there are at least as many profiles as analytics configurations, only the first
            // numAnalytics / 2 + 1 profiles take part. For example, 6 profiles and 4
            // configurations give 4 / 2 + 1 = 3 profiles.
            if (numProfiles >= numAnalytics)
            {
                numProfiles = numAnalytics / 2 + 1; //Limits the number of profiles to take a VAC
            }
            var profileCounter = 1;
            var index = 0;

            // The first profile in token order always gets one configuration before the loop
            // starts, so the loop only spreads the remaining numAnalytics - 1.
            var profileToken = profilesOrderedByToken.ElementAt(index);
            numberOfNeededVACPerProfileDict[profileToken] = 1;

            //Evenly distributes VAC to profiles
            while (profileCounter < numAnalytics)
            {
                if (!numberOfNeededVACPerProfileDict.ContainsKey(profilesOrderedByToken.ElementAt(index)))
                {
                    numberOfNeededVACPerProfileDict[profilesOrderedByToken.ElementAt(index)] = 0;
                }
                ++numberOfNeededVACPerProfileDict[profilesOrderedByToken.ElementAt(index)]; //Adds VAC
                ++profileCounter;
                // The modulo keeps index below numProfiles, and numProfiles never exceeds the
                // number of ordered tokens, so ElementAt stays in range.
                index = (index + 1) % numProfiles;
            }

            return numberOfNeededVACPerProfileDict;
        }

        protected IEnumerator<ITask> MapVACToProfiles(Dictionary<string, int> numberOfVACPerProfile, ResponseMsg responseMsg)
        {
            // The profile-to-configuration map is rebuilt from scratch on each mapping pass.
            m_normetorVacProfileMap.Clear();

            // The copy lets per-profile updates remove entries without touching
            // m_normetorVideoAnalyticsConfigs. All profiles share this one list, so a
            // configuration taken by one profile is no longer free for the later ones.
            List<NormetorWindowConfiguration> unusedVAC = new List<NormetorWindowConfiguration>(m_normetorVideoAnalyticsConfigs);
            foreach (OnvifServicesLatest.Profile profile in (m_mediaClient as NormetorMedia1Client).ProfilesDictionary.Values)
            {
                int numberOfNeededVAC = 0;
                // A profile with no entry in the distribution is still visited, with a needed
                // count of zero.
                if (numberOfVACPerProfile.ContainsKey(profile.token))
                {
                    numberOfNeededVAC = numberOfVACPerProfile[profile.token];
                }

                yield return new SafeIterativeTask(() =>
                {
                    return UpdateVACForProfile(unusedVAC, profile, numberOfNeededVAC, responseMsg);
                });
            }
        }

        protected IEnumerator<ITask> UpdateVACForProfile(List<NormetorWindowConfiguration> refUnusedVAC, OnvifServicesLatest.Profile profile, int numberOfNeededVAC, ResponseMsg responseMsg)
        {
            List<NormetorWindowConfiguration> ptUnusedVAC = new List<NormetorWindowConfiguration>(NormetorMediaHelpers.GetVideoAnalyticsConfigurations(profile));

            yield break;
        }

        protected IEnumerator<ITask> AddVideoAnalyticsConfiguration(string profileToken, string videoAnalyticsConfigToken, ResponseMsg responseMsg)
        {
            // The request is skipped when the profile already holds this configuration, so calling
            // this twice sends only one add to the device. A profile token that is not cached
            // still goes to the device.
            if ((m_mediaClient as NormetorMedia1Client).ProfilesDictionary.ContainsKey(profileToken)
                        && NormetorMediaHelpers.ContainsVAC((m_mediaClient as NormetorMedia1Client).ProfilesDictionary[profileToken], videoAnalyticsConfigToken))
            {
                yield break;
            }
            var addVacRequest = new NormetorAddVideoAnalyticsConfigurationRequest()
            {
                ProfileToken = profileToken,
                ConfigurationToken = videoAnalyticsConfigToken
            };

            yield return m_normetorVideoAnalyticsService.NormetorAddVideoAnalyticsConfigurationCcr(addVacRequest).Choice(
                CcrServiceBase.EmptyHandler<NormetorAddVideoAnalyticsConfigurationResponse>,
                exception =>
                {
                    // A device fault is stored in responseMsg rather than thrown, so the caller
                    // has to check the response status.
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });
        }

        protected override IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            var encoderCapabilities = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
            if (encoderCapabilities != null && encoderCapabilities.Capabilities != null && m_imagingService != null)
            {
                // Get SourceToken for PTZ
                OnvifServicesLatest.Profile ptzProfile = (m_mediaClient as NormetorMedia1Client).ProfilesDictionary.Values.FirstOrDefault(item => item != null && item.VideoSourceConfiguration != null);

                if (ptzProfile != null)
                {
                    encoderCapabilities.NumberOfInstances = 1;

                    if (ptzProfile.VideoSourceConfiguration != null && !string.IsNullOrEmpty(ptzProfile.VideoSourceConfiguration.SourceToken))
                    {
                        encoderCapabilities.InternalCapabilities.UpdateOrAdd(ParameterType.PtzSourceToken, ptzProfile.VideoSourceConfiguration.SourceToken);

                        OnvifLensControl lensControl = new OnvifLensControl(m_imagingService, ptzProfile.VideoSourceConfiguration.SourceToken);
                        m_lensControl[ptzProfile.VideoSourceConfiguration.SourceToken] = lensControl;

                        yield return new SafeIterativeTask(() => lensControl.CapabilitiesInitialization(responseMsg));

                        if (responseMsg.IsOk())
                        {
                            bool isAbsoluteSupported = false;
                            ParamValuePair isRfSupportedPair;
                            // Absolute focus counts only when the hardware remote focus flag is
                            // present and true, and the lens also reports absolute focus support.
                            if (encoderCapabilities.InternalCapabilities.TryGetValue(ParameterType.IsHardwareRemoteFocusSupported, out isRfSupportedPair) &&
                                isRfSupportedPair.TryGetBoolValue(ref isAbsoluteSupported))
                            {
                                isAbsoluteSupported &= lensControl.IsAbsoluteFocusSupported();
                            }

                            if (lensControl.IsFocusSupported() || isAbsoluteSupported)
                            {
                                encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.FocusGetSupported, true);
                                encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.FocusControlSupported, true);
                                if (lensControl.IsFocusAutoSupported())
                                {
                                    encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.AutoGetSupported, true);
                                    encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.FocusAutoGetSupported, true);
                                    encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.FocusAutoControlSupported, true);
                                }
                            }

                            if (lensControl.IsIrisSupported())
                            {
                                encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.IrisGetSupported, true);
                                encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.IrisControlSupported, true);
                                if (lensControl.IsIrisAutoSupported())
                                {
                                    // AutoGetSupported is set when either focus or iris supports
                                    // auto mode.
                                    encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.AutoGetSupported, true);
                                    encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.IrisAutoGetSupported, true);
                                    encoderCapabilities.Capabilities.UpdateOrAdd(ParameterType.IrisAutoControlSupported, true);
                                }
                            }
                        }
                        else
                        {
                            if (responseMsg.Exception != null)
                            {
                                DebugTrace.Warning("Normetor", responseMsg.UnitGuid, responseMsg.Exception.Message, CommandType.GetPtzCaps.ToString());
                            }

                            // Failing to get PTZ parameters is not a failure in GetCapabilities, just clear the error.
                            responseMsg.ResetToOkStatus();
                            // Only the lens control added above is removed from the map. The PTZ
                            // caps then report no focus or iris
                            // support.
                            m_lensControl.Remove(ptzProfile.VideoSourceConfiguration.SourceToken);
                        }
                    }
                }
            }
            else
            {
                // This branch also runs when the imaging service is missing, even if PTZ
                // configuration caps exist.
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No imaging capabilities.");
                DebugTrace.Warning("Normetor", m_unitGuid, "Normetor GetPtzCaps: No imaging capabilities.");
            }
        }

        /// <summary>
        /// Do set config operations for capabilities not implemented.
        /// </summary>
        /// <param name="responseMsg">The response to return to the caller of this request.</param>
        /// <param name="setConfigParams">The set config paramters in the command
        ///  that will modify the state of the unit.</param>
        protected override IEnumerator<ITask> SetConfig_Unit(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // The vendor video configuration is applied before the base set-config work, so the
            // base sees the updated encoder settings.
            yield return new SafeIterativeTask(() =>
            {
                return (m_mediaClient as NormetorMedia1Client).ApplyVideoConfiguration(responseMsg, setConfigParams);
            });

            yield return new SafeIterativeTask(() =>
            {
                return base.SetConfig_Unit(responseMsg, setConfigParams);
            });
        }

        /// <summary>
        /// Converts a saturation value from the GUI for the camera at
        /// the unit driver level.
        /// </summary>
        /// <param name="saturation">Saturation value from the GUI.</param>
        /// <param name="drvMin">The minimum value to scale to.</param>
        /// <param name="drvMax">The maximum value to scale to.</param>
        /// <returns>A driver level value of saturation.</returns>
        public override double ConvertSaturation(int saturation, double drvMin, double drvMax)
        {
            // GUI values run from 0 to 100 and map onto drvMin..drvMax. Off-center default value 1
            // is used for saturation.
            return MsgHelpers.ConvertRangeWithOffCenterDefault(0, 100, drvMin, 1, drvMax, (double)saturation);
        }

        /// <summary>
        /// Converts a contrast value from the GUI for the camera at
        /// the unit driver level.
        /// </summary>
        /// <param name="contrast">Contrast value from the GUI.</param>
        /// <param name="drvMin">The minimum value to scale to.</param>
        /// <param name="drvMax">The maximum value to scale to.</param>
        /// <returns>A driver level value of contrast.</returns>
        public override double ConvertContrast(int contrast, double drvMin, double drvMax)
        {
            // The contrast mapping uses the same 0 to 100 range and the same default value of 1 as
            // saturation.
            return MsgHelpers.ConvertRangeWithOffCenterDefault(0, 100, drvMin, 1, drvMax, (double)contrast);
        }

        /// <summary>
        /// Converts a brightness value from the GUI for the camera at
        /// the unit driver level.
        /// </summary>
        /// <param name="brightness">Brightness value from the GUI.</param>
        /// <param name="drvMin">The minimum value to scale to.</param>
        /// <param name="drvMax">The maximum value to scale to.</param>
        /// <returns>A driver level value of brightness.</returns>
        public override double ConvertBrightness(int brightness, double drvMin, double drvMax)
        {
            // Brightness uses 0.50 as its off-center default value, unlike saturation and
            // contrast.
            return MsgHelpers.ConvertRangeWithOffCenterDefault(0, 100, drvMin, 0.50, drvMax, (double)brightness);
        }

        /// <summary>
        /// Handles the starting of the video stream and decides if an Normetor-specific
        /// method of streaming should be used.
        /// </summary>
        /// <param name="responseMsg">The response to return to the caller of this request.</param>
        /// <param name="sendCommandParams">The params supplied with the request.</param>
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            bool requestHandled = false;
            var encoder = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            // Only video streams encoded as JPEG2000T are handled here. Every other stream falls
            // through to the base implementation.
            if (encoder != null &&
                encoder.Type == EntityType.VideoStream &&
                XmlInterfaceHelpers.ConvertXmlCodecToCodecType(encoder.Params[ParameterType.CodecType].Value) == CodecType.JPEG2000)
            {
                requestHandled = true;

                IPAddress destinationAddress;
                int destinationPort;
                ConnectionType connType;

                if (!GetStreamingParameters(responseMsg, sendCommandParams.Params, out destinationAddress, out destinationPort, out connType))
                {
                    yield break;
                }

                var profileTokenPair = encoder.InternalParams.GetPairOfType(ParameterType.Internal_ProfileToken);
                // A stream with no profile token is keyed by the empty string, so only one such
                // stream can run at a time.
                var profileToken = profileTokenPair != null && !string.IsNullOrEmpty(profileTokenPair.Value) ? profileTokenPair.Value : string.Empty;
                // Starting a second stream for the same profile token is rejected, so that a
                // running stream is not replaced while still open.
                if (m_jpeg2000Streams.ContainsKey(profileToken))
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, $"Cannot start stream with profile token = {profileToken}");
                    yield break;
                }

                var playbackUriPair = encoder.InternalParams.GetPairOfType(ParameterType.ReplayUri);
                var playbackUri = playbackUriPair != null && !string.IsNullOrEmpty(playbackUriPair.Value) ? playbackUriPair.Value : string.Empty;
                NormetorJpeg2000Stream stream = new NormetorJpeg2000Stream(destinationAddress, destinationPort, playbackUri, connType);

                // The stream is registered before Start runs, so it stays in the dictionary even
                // if Start fails. A later stop or Dispose is then needed to close it.
                m_jpeg2000Streams.Add(profileToken, stream);

                yield return new SafeIterativeTask(() =>
                {
                    return stream.Start(responseMsg, m_connectParams.IPv4);
                });
            }

            //If not handled previously (not JPEG200T), do default.
            if (!requestHandled)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return base.DoSendCommand_StartStream(responseMsg, sendCommandParams);
                });
            }
        }


        /// <summary>
        /// Stops a JPEG2000 stream; other streams are handled by the base implementation.
        /// </summary>
        /// <param name="responseMsg">The response to return to the caller of this request.</param>
        /// <param name="sendCommandParams">The params supplied with the request.</param>
        /// <returns>An iterative task enumerator that is called by OK Commands</returns>
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            bool requestHandled = false;
            var encoder = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            if (encoder != null &&
                encoder.Type == EntityType.VideoStream &&
                XmlInterfaceHelpers.ConvertXmlCodecToCodecType(encoder.Params[ParameterType.CodecType].Value) == CodecType.JPEG2000)
            {
                requestHandled = true;

                var profileTokenPair = encoder.InternalParams.GetPairOfType(ParameterType.Internal_ProfileToken);
                var profileToken = profileTokenPair != null && !string.IsNullOrEmpty(profileTokenPair.Value) ? profileTokenPair.Value : string.Empty;
                // A stop for an unknown token only logs a warning. The response stays Ok and the
                // base implementation is not called.
                if (m_jpeg2000Streams.ContainsKey(profileToken))
                {
                    m_jpeg2000Streams[profileToken].Close();
                    m_jpeg2000Streams.Remove(profileToken);
                }
                else
                {
                    DebugTrace.Warning("Normetor", m_unitGuid, "DoSendCommand_StopStream: " + $"Normetor Unable to find stream using the following token: {profileToken}");
                }
            }

            if (!requestHandled)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return base.DoSendCommand_StopStream(responseMsg, sendCommandParams);
                });
            }
        }


        /// <summary>
        /// Returns the stream uri. For JPEG2000 streams it is built from the replay uri,
        /// other streams are handled by the base implementation.
        /// </summary>
        /// <param name="responseMsg">The response message object that is populated with the stream uri.</param>
        /// <param name="sendCommandParams">The params supplied with the request.</param>
        /// <returns>An iterative task enumerator that is called by OK Commands</returns>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            bool requestHandled = false;
            EntityCaps encoder = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (encoder != null &&
                encoder.Type == EntityType.VideoStream &&
                XmlInterfaceHelpers.ConvertXmlCodecToCodecType(encoder.Params[ParameterType.CodecType].Value) == CodecType.JPEG2000)
            {
                requestHandled = true;

                var replayUriPair = encoder.InternalParams.GetPairOfType(ParameterType.ReplayUri);
                var replayUri = replayUriPair != null && !string.IsNullOrEmpty(replayUriPair.Value) ? replayUriPair.Value : string.Empty;

                if (!string.IsNullOrEmpty(replayUri))
                {
                    // The stream URI is "J2K" followed by the last two characters of the replay
                    // URI. For example, a replay URI ending in "07" gives "J2K07". A replay URI of
                    // only one character makes Substring throw.
                    var s = replayUri.Substring(replayUri.Length - 2);
                    var uriResponseParam = new ParamValuePairResponse
                    {
                        ParamEnum = ParameterType.VideoStreamUri,
                        Value = $"J2K{s}"
                    };

                    DebugTrace.Info("Normetor", m_unitGuid, $"DoSendCommand_GetStreamUri: Stream uri returned by unit is {uriResponseParam.Value}.");

                    OnCommand response = responseMsg.ResponseParams as OnCommand;
                    response.Params.Add(uriResponseParam);
                    response.StatusCode = StatusCode.OK;
                }
                else
                {
                    // driver implementation should set error
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, $"Unable to get VECToken for stream: {sendCommandParams.EntityGuid}");
                    yield break;
                }
            }

            if (!requestHandled)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return base.DoSendCommand_GetStreamUri(responseMsg, sendCommandParams);
                });
            }
        }

        /// <summary>
        /// Gets the native stream port used to receive the native jpeg2000 stream.
        /// </summary>
        /// <param name="responseMsg">Message object that contains the status of the request</param>
        /// <param name="paramValuePairs">Contains all of the params sent in the request</param>
        /// <param name="destinationAddress">src address</param>
        /// <param name="destinationPort">src destination port</param>
        /// <param name="connType">udp or interleaved tcp</param>
        /// <returns>True on success and false on failure</returns>
        protected bool GetStreamingParameters(ResponseMsg responseMsg, ParamValuePairContainer paramValuePairs, out IPAddress destinationAddress, out int destinationPort, out ConnectionType connType)
        {
            // The out values are set first so that every failure path leaves defined defaults:
            // IPAddress.None, port 0 and UDP.
            destinationAddress = IPAddress.None;
            destinationPort = 0;
            connType = ConnectionType.Udp;

            ParamValuePair pair;
            if (!paramValuePairs.TryGetValue(ParameterType.SetupStreamingType, out pair))
            {
                SetResponseError(responseMsg, "Command should contain connection type.");
                return false;
            }

            string transType = pair.Value.Trim();

            if (string.IsNullOrEmpty(transType))
            {
                SetResponseError(responseMsg, "Command should contain connection type.");
                return false;
            }

            // Only unicast UDP is accepted, with any letter case. Interleaved TCP and multicast
            // are rejected.
            if (string.Compare("unicast_udp", transType, true) != 0)
            {
                SetResponseError(responseMsg, $"Unsupported transport type <{transType}>.");
                return false;
            }

            if (!paramValuePairs.TryGetValue(ParameterType.Port, out pair))
            {
                SetResponseError(responseMsg, "Command should contain a unicast port value.");
                return false;
            }

            // The destination is always the archiver address. Only the port comes from the
            // request. A port value that is not numeric throws instead of setting an error.
            destinationPort = Convert.ToInt32(pair.Value);
            destinationAddress = IPAddress.Parse(m_connectParams.ArchiverIPv4);
            return true;
        }


        protected void SetResponseError(ResponseMsg responseMsg, string errorMessage)
        {
            responseMsg.SetErrorInfo(StatusCode.InvalidParameter, errorMessage);
        }

        /// <summary>
        /// Generic method for receiving motion events and building
        /// an msg that the core can understand.
        /// </summary>
        /// <param name="motionEventInfo">Event info from ONVIF.</param>
        protected override void ProcessMotionEvent(OnvifInternalMotionEventInfo motionEventInfo)
        {
            if (motionEventInfo == null)
            {
                return;
            }

            //Find an entity (not the parent entity) with
            //a matching VideoStream.
            EntityCaps videoEncoderEnt = null;
            // Motion events that name no video stream token are dropped. Otherwise the event goes
            // to the first encoder whose video source token matches.
            if (motionEventInfo.VideoStream.IsToken)
            {
                videoEncoderEnt = Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                                        .FirstOrDefault(ent =>
                                        {
                                            var param = ent.InternalParams[ParameterType.VideoSourceToken];
                                            return param != null &&
                                                param.Value == motionEventInfo.VideoStream.Token;
                                        });
            }

            if (videoEncoderEnt != null)
            {
                OnEvent onEvent = new OnEvent(EventType.MotionDetected, videoEncoderEnt.Guid);

                if (motionEventInfo.MotionOn)
                {
                    onEvent.Params.UpdateOrAdd(ParameterType.MotionOn, "on");
                }
                else
                {
                    onEvent.Params.UpdateOrAdd(ParameterType.MotionOn, "off");
                }

                // The ROI index is sent as the event tag, so the receiver can tell the motion
                // windows apart.
                onEvent.Params.UpdateOrAdd(ParameterType.Tag, motionEventInfo.Roi.Index);

                m_driverCallbacks.SendBackEvent(m_unitGuid, onEvent);
            }
        }
    }
}
