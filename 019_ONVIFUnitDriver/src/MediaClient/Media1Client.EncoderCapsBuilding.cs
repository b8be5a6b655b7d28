namespace ONVIFUnitDriver.MediaClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using Microsoft.Ccr.Core;
    using OnvifCommon;
    using ONVIFCommunicationLayer.Common;
    using ONVIFCommunicationLayer.Media;
    using ONVIFCommunicationLayer.ServiceWrappers;
    using UnitDriverBase;
    using UnitDriversInterfaces;
    using UnitDriverCommon;

    /// <summary>
    /// Client for the ONVIF media service, version 1.
    /// </summary>
    public partial class Media1Client : IMediaClient, IDisposable
    {
        #region Protected - Helper methods
        /// <summary>
        /// Helper function to consolidate code from other Get*Capabilties 
        /// methods. This method will unconditionally load video configuration 
        /// data from target device.
        /// </summary>
        /// <param name="responseMsg">Response message that receives any error.</param>
        /// <returns>The CCR tasks to run.</returns>
        protected virtual IEnumerator<ITask> GetVideoEntities(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetVideoEntities: Entry.");

            // Steps run in a fixed order, and the method stops at the first missing result.
            // Options, encoder configurations, source configurations and sources must all be
            // present for later caps building.
            OnvifServicesLatest.Profile[] profiles = null;

            // Get profiles
            yield return m_mediaService.GetProfilesCcr(new OnvifServicesLatest.Media.GetProfiles())
                .Choice(
                (OnvifServicesLatest.Profile[] result) =>
                {
                    profiles = result;
                },
                (Exception exception) =>
                {
                    // A fault is recorded in responseMsg, but the method still goes on to request
                    // the encoder options.
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // Null profiles leave the profile dictionary unchanged and do not stop the method.
            if (profiles != null)
            {
                // Update the profile dictionary with new profiles
                UpdateProfileDict(profiles);
            }

            // Get video encoder configurations options
            yield return m_mediaService.GetVideoEncoderConfigurationOptionsCcr(new OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptions())
                .Choice(
                (OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptionsResponse result) =>
                {
                    // If the call throws, this lambda does not run and the field keeps any value
                    // from an earlier call. The null check then only catches a null response.
                    m_videoEncoderConfigurationOptions = result?.Options;
                },
                (Exception exception) =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            if (m_videoEncoderConfigurationOptions == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Video encoder configuration options is null.");
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoEntities: Video encoder configuration options is null.");
                yield break;
            }

            // Get video encoder configurations
            yield return m_mediaService.GetVideoEncoderConfigurationsCcr(new OnvifServicesLatest.Media.GetVideoEncoderConfigurations())
                .Choice(
                (OnvifServicesLatest.VideoEncoderConfiguration[] result) =>
                {
                    m_videoEncoderConfigList = result != null ? result.ToList() : null;
                },
                (Exception exception) =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // Both null and empty lists count as failure, because every encoder needs at least one
            // configuration.
            if (m_videoEncoderConfigList == null || m_videoEncoderConfigList.Count == 0)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unit did not return any video encoder configuration.");
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoEntities: Unit did not return any video encoder configuration.");
                yield break;
            }

            // Get video source configurations
            yield return m_mediaService.GetVideoSourceConfigurationsCcr(new OnvifServicesLatest.Media.GetVideoSourceConfigurations())
                .Choice(
                (OnvifServicesLatest.VideoSourceConfiguration[] result) =>
                {
                    m_videoSourceConfigList = result != null ? result.ToList() : null;
                },
                (Exception exception) =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // Source configurations supply the source tokens used to group profiles into encoders.
            if (m_videoSourceConfigList == null || m_videoSourceConfigList.Count == 0)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unit did not return any video source configuration");
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoEntities: Unit did not return any video source configuration.");
                yield break;
            }

            // Get video sources
            yield return m_mediaService.GetVideoSourcesCcr(new OnvifServicesLatest.Media.GetVideoSources())
                .Choice(
                (OnvifServicesLatest.VideoSource[] result) =>
                {
                    m_videoSourceList = result != null ? result.ToList() : null;
                },
                (Exception exception) =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            if (m_videoSourceList == null || m_videoSourceList.Count == 0)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unit did not return any video source");
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoEntities: Unit did not return any video source.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetVideoEntities: Exit.");
        }

        /// <summary>
        /// Helper method to build video encoders caps. This method will return video encodres caps
        /// based on the received profiles. The profiles can be newly created profiles or the unit 
        /// supplied profile. Streams are derived from video encoder configuration options.
        /// This method will not preserve initial video encoder settings. 
        /// </summary>
        /// <param name="profileToCreateList">List of profiles</param>
        /// <param name="encoderCapsList">Video encoder caps</param>
        protected virtual IEnumerator<ITask> BuildVideoEncodersCaps(IEnumerable<OnvifServicesLatest.Profile> profileToCreateList, List<EntityCapsConfiguration> encoderCapsList)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::BuildVideoEncodersCaps: Entry.");

            if (encoderCapsList == null)
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::BuildVideoEncodersCaps: Caps list is empty, unable to return entities to caller.");
                yield break;
            }

            // The caller's list is emptied first, so it holds only this run's encoders. It stays
            // empty when the default configs are missing.
            encoderCapsList.Clear();
            //
            // Get default sensor configuration
            //
            if (!PrepareDefaultVideoConfigs())
            {
                //Return the empty caps due to no video entities
                yield break;
            }

            // Check if unit support multicast streaming.
            bool isMulticastSupported = OnvifMediaHelpers.IsMulticastSupported(m_mediaCapabilities);

            // Check if unit support rtsp over tcp streaming.
            bool isRtspOverTcp = OnvifMediaHelpers.IsRtspOverTcpSupported(m_mediaCapabilities);

            // Profiles are grouped by video source token, so each physical source becomes one
            // encoder and every profile that shares that source becomes one of its streams.
            var encoderLookup = profileToCreateList.GroupBy(profile => profile.VideoSourceConfiguration.SourceToken);

            // Groups that are null or have no profiles are skipped, so they never produce an
            // encoder and never use up a camera number.
            foreach (var group in encoderLookup.Where(group => group != null && group.Any()))
            {
                // Each encoder is a copy of the default encoder caps. Its name is numbered from
                // the caps already added, so skipped groups leave no gaps, as in "ONVIF Camera 1"
                // and "ONVIF Camera 2".
                EntityCapsConfiguration videoEncoder = new EntityCapsConfiguration(m_defaultVideoEncoderConfig)
                {
                    Name = $"ONVIF Camera {encoderCapsList.Count + 1}",
                };
                // Get stream data from profile.
                videoEncoder.SubEntitiesCapsConfiguration.Clear();
                List<EntityCapsConfiguration> streamCapsList = new List<EntityCapsConfiguration>();

                //Building caps for stream
                DebugTrace.Info("ONVIF", m_unitGuid, $"Media1Client::BuildVideoEncodersCaps: Building caps for encoder: {videoEncoder.Name}.");
                int streamId = 0;
                foreach (OnvifServicesLatest.Profile profile in group)
                {
                    // Stream ids are 1-based and restart for each encoder. For example, three
                    // profiles on one source give streams 1, 2 and 3.
                    ++streamId;
                    //Building caps for stream
                    DebugTrace.Info("ONVIF", m_unitGuid, $"Media1Client::BuildVideoEncodersCaps: Building caps for stream: {streamId}.");

                    // Starts from the device-wide options; it is replaced only when a
                    // token-specific query succeeds.
                    OnvifServicesLatest.VideoEncoderConfigurationOptions streamVECO = m_videoEncoderConfigurationOptions;

                    // Queryable VECO is specified as internal entity cap, only query if the device profiles are compatible
                    if (videoEncoder.InternalCapabilities.CheckParameter(ParameterType.OnvifVideoEncoderConfigurationOptionsQueryable, value => value))
                    {
                        // Build request to get VECO for this profile/token
                        ResponseMsg vecoResponse = new ResponseMsg();
                        // This per-token query only runs when the default encoder caps mark
                        // options as queryable. It records faults in its own ResponseMsg, so a
                        // failure here never marks the caller's response as failed.
                        yield return m_mediaService.GetVideoEncoderConfigurationOptionsCcr(new OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptions
                        {
                            ConfigurationToken = profile.VideoEncoderConfiguration.token
                        })
                            .Choice(
                            (OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptionsResponse result) =>
                            {
                                streamVECO = result?.Options;
                            },
                            (Exception exception) =>
                            {
                                SoapFaultHelper.HandleServiceException(vecoResponse, exception);
                            });

                        // If compatibility check fails, use default VECO instead of stream specific one
                        if (!vecoResponse.IsOk())
                        {
                            // On failure the lambda that sets streamVECO never ran, and this falls
                            // back to the device-wide options loaded by GetVideoEntities.
                            streamVECO = m_videoEncoderConfigurationOptions;
                            DebugTrace.Info("ONVIF", m_unitGuid, $"Media1Client::BuildVideoEncodersCaps: Unable to get VECO for token {profile.VideoEncoderConfiguration.token}.");
                        }
                    }
                    

                    // Build stream subentity based on profile.
                    EntityCapsConfiguration streamConfig = OnvifMediaHelpers.BuildVideoStreamCaps(profile,
                        streamVECO,
                        GetVideoStreamConfigByEncoding(profile.VideoEncoderConfiguration.Encoding),
                        streamId,
                        isMulticastSupported,
                        isRtspOverTcp);

                    BuildVideoStreamInitialConfiguration(profile, streamConfig);

                    // BuildVideoStreamCaps may return null, and only non-null stream caps are
                    // kept. An encoder with no kept streams is only logged and is not added.
                    if (streamConfig != null)
                    {
                        streamCapsList.Add(streamConfig);
                    }
                }
                //
                // Build encoder caps
                //
                if (streamCapsList.Count > 0)
                {
                    // Every profile in the group shares the same source token, so the first
                    // profile's source configuration stands for the whole group.
                    var sourceConfig = group.First().VideoSourceConfiguration;
                    videoEncoder.SubEntitiesCapsConfiguration = streamCapsList;
                    // The source token is kept as an internal capability so later requests can map
                    // this encoder back to its device video source.
                    videoEncoder.InternalCapabilities.UpdateOrAdd(ParameterType.VideoSourceToken, sourceConfig.SourceToken);
                    encoderCapsList.Add(videoEncoder);
                }
                else
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, $"Media1Client::BuildVideoEncodersCaps: Unable to build caps for encoder: {videoEncoder.Name}.");
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::BuildVideoEncodersCaps: Exit.");
        }

        /// <summary>
        /// Return supported number for streams based on device supported value.
        /// </summary>
        /// <param name="numberOfVEInstances">Response message for number of video encoder instances.</param>
        /// <param name="h264Streams">Supported number of H264 streams.</param>
        /// <param name="mpeg4Streams">Supported number of MPEG4 Simple Profile streams.</param>
        /// <param name="jpegStreams">Supported number of JPEG streams.</param>
        protected void GetNumberOfStreams(OnvifServicesLatest.Media.GetGuaranteedNumberOfVideoEncoderInstancesResponse numberOfVEInstances, out int h264Streams, out int mpeg4Streams, out int jpegStreams)
        {
            // Counts the codecs that both the device options and the default stream caps support,
            // giving a value from 0 to 3. For example, H264 and JPEG without MPEG4 gives 2. This
            // value is used only when the device gives no guaranteed number.
            int totalStreams = (m_videoEncoderConfigurationOptions.H264 != null && m_defaultH264VideoStreamConfig != null ? 1 : 0) +
                (m_videoEncoderConfigurationOptions.MPEG4 != null && m_defaultMpeg4VideoStreamConfig != null ? 1 : 0) +
                (m_videoEncoderConfigurationOptions.JPEG != null && m_defaultMjpegVideoStreamConfig != null ? 1 : 0);

            // Requires m_videoEncoderConfigurationOptions to be loaded. A null response or a
            // TotalNumber of 0 or less falls back to one stream per supported codec.
            if (numberOfVEInstances != null && numberOfVEInstances.TotalNumber > 0)
            {
                // The totalStreams value ends up being the minimum between the guaranteed number of encoder instances and the greatest stream capability of the Camera Framework
                totalStreams = Math.Min(5, numberOfVEInstances.TotalNumber);

                // We want each set of reported numbers to fall within the totalStreams value per the ONVIF specification,
                // but we also want to utilize the entire range of our stream capability

                if (m_videoEncoderConfigurationOptions.H264 == null || m_defaultH264VideoStreamConfig == null || numberOfVEInstances.H264 < 0)
                {
                    // Device does not report grt num of H264 profiles, or does not support H264 at all.
                    h264Streams = 0;
                }
                else
                {
                    // Only clamp if the device specifies the H264 value, otherwise use totalStreams as reported value
                    h264Streams = !numberOfVEInstances.H264Specified ? totalStreams : Math.Min(totalStreams, numberOfVEInstances.H264);
                }

                // A negative guaranteed count is treated the same as a missing codec and gives 0
                // streams.
                if (m_videoEncoderConfigurationOptions.MPEG4 == null || m_defaultMpeg4VideoStreamConfig == null || numberOfVEInstances.MPEG4 < 0)
                {
                    // Device does not report grt num of MPEG4 profiles, or does not support MPEG4 at all.
                    mpeg4Streams = 0;
                }
                else
                {
                    // Only clamp if the device specifies the MPEG4 value, otherwise use totalStreams as reported value
                    mpeg4Streams = !numberOfVEInstances.MPEG4Specified ? totalStreams : Math.Min(totalStreams, numberOfVEInstances.MPEG4);
                }

                if (m_videoEncoderConfigurationOptions.JPEG == null || m_defaultMjpegVideoStreamConfig == null || numberOfVEInstances.JPEG < 0)
                {
                    // Device does not report grt num of JPEG profiles, or does not support JPEG at all.
                    jpegStreams = 0;
                }
                else
                {
                    // Only clamp if the device specifies the JPEG value, otherwise use totalStreams as reported value
                    jpegStreams = !numberOfVEInstances.JPEGSpecified ? totalStreams : Math.Min(totalStreams, numberOfVEInstances.JPEG);
                }
            }
            else
            {
                // Default case
                h264Streams = (m_videoEncoderConfigurationOptions.H264 == null || m_defaultH264VideoStreamConfig == null) ? 0 : 1;
                // In the default case each supported codec gets exactly one stream, and together
                // they match the count computed above.
                mpeg4Streams = (m_videoEncoderConfigurationOptions.MPEG4 == null || m_defaultMpeg4VideoStreamConfig == null) ? 0 : 1;
                jpegStreams = (m_videoEncoderConfigurationOptions.JPEG == null || m_defaultMjpegVideoStreamConfig == null) ? 0 : 1;
            }

            // The per-codec numbers are passed in as values and then overwritten by the out
            // results, so the distributed values are the ones the caller receives.
            OnvifMediaHelpers.DistributeVideoStreams(totalStreams, h264Streams, mpeg4Streams, jpegStreams, out h264Streams, out mpeg4Streams, out jpegStreams);
        }

        /// <summary>
        /// Return default video stream configuration by given encoding.
        /// </summary>
        /// <param name="videoEncoding">Given encoding.</param>
        /// <returns>Default video stream caps config</returns>
        protected EntityCapsConfiguration GetVideoStreamConfigByEncoding(OnvifServicesLatest.VideoEncoding videoEncoding)
        {
            EntityCapsConfiguration videoStreamConfig = null;

            switch (videoEncoding)
            {
                case OnvifServicesLatest.VideoEncoding.H264:
                    // A copy is returned, so changes to the stream caps never alter the stored
                    // default.
                    if (m_defaultH264VideoStreamConfig != null)
                    {
                        videoStreamConfig = new EntityCapsConfiguration(m_defaultH264VideoStreamConfig);
                    }
                    break;
                case OnvifServicesLatest.VideoEncoding.MPEG4:
                    if (m_defaultMpeg4VideoStreamConfig != null)
                    {
                        videoStreamConfig = new EntityCapsConfiguration(m_defaultMpeg4VideoStreamConfig);
                    }
                    break;
                case OnvifServicesLatest.VideoEncoding.JPEG:
                    if (m_defaultMjpegVideoStreamConfig != null)
                    {
                        videoStreamConfig = new EntityCapsConfiguration(m_defaultMjpegVideoStreamConfig);
                    }
                    break;
            }
            // Null for any other encoding, or when that codec has no default stream caps.
            return videoStreamConfig;
        }

        /// <summary>
        /// Loads the default video encoder configuration and its default stream configurations per codec.
        /// </summary>
        /// <returns>True if the default encoder and at least one default stream configuration exist.</returns>
        protected virtual bool PrepareDefaultVideoConfigs()
        {
            // The default encoder caps are looked up under the ONVIFVideoStream entity type. The
            // per-codec stream defaults are its sub-entities.
            m_defaultVideoEncoderConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);

            if (m_defaultVideoEncoderConfig != null)
            {
                // Codec names are compared in lower case. The first matching sub-entity wins when
                // there are duplicates.
                m_defaultH264VideoStreamConfig = m_defaultVideoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item => item != null &&
                    item.Capabilities.Contains(ParameterType.EntityTypeVideoStream) &&
                    item.Capabilities.GetPairOfType(ParameterType.VideoInput_Stream_Codec).Value.ToLower() == "h264");

                m_defaultMpeg4VideoStreamConfig = m_defaultVideoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item => item != null &&
                    item.Capabilities.Contains(ParameterType.EntityTypeVideoStream) &&
                    item.Capabilities.GetPairOfType(ParameterType.VideoInput_Stream_Codec).Value.ToLower() == "mpeg4");

                // JPEG encoding is matched to the default stream caps whose codec is named
                // "mjpeg".
                m_defaultMjpegVideoStreamConfig = m_defaultVideoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item => item != null &&
                    item.Capabilities.Contains(ParameterType.EntityTypeVideoStream) &&
                    item.Capabilities.GetPairOfType(ParameterType.VideoInput_Stream_Codec).Value.ToLower() == "mjpeg");
            }
            // True only when the encoder default exists and at least one codec default exists. A
            // false result makes BuildVideoEncodersCaps return no encoders.
            return m_defaultVideoEncoderConfig != null && (m_defaultH264VideoStreamConfig != null || m_defaultMjpegVideoStreamConfig != null || m_defaultMpeg4VideoStreamConfig != null);
        }

        /// <summary>
        /// Determine if current codec exists in encoder configuration options. Default to false.
        /// </summary>
        /// <returns>True if can ceate, false if cannot.</returns>
        protected virtual bool CanCreateStream()
        {
            // Requires the options to be loaded by GetVideoEntities first.
            return m_videoEncoderConfigurationOptions.H264 != null || m_videoEncoderConfigurationOptions.MPEG4 != null || m_videoEncoderConfigurationOptions.JPEG != null;
        }
        #endregion Protected - Helper methods
        #region Private - Helper methods
        /// <summary>
        /// Helper method to build audio input encoders caps. This method will return audio input encodres caps
        /// based on the received profiles. The profiles can be newly created profiles or the unit 
        /// supplied profile.
        /// </summary>
        /// <param name="profileToCreateList">List of profiles</param>
        /// <param name="g711Supported">True if the device supports G.711.</param>
        /// <param name="aacSupported">True if the device supports AAC.</param>
        /// <returns> The list of audio encoder caps</returns>
        private List<EntityCapsConfiguration> BuildAudioEncodersCaps(IEnumerable<OnvifServicesLatest.Profile> profileToCreateList, bool g711Supported, bool aacSupported)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::BuildAudioEncodersCaps: Entry.");

            var encoderCapsList = new List<EntityCapsConfiguration>();

            // With no default audio input caps, an empty list is returned and no audio inputs are
            // described.
            EntityCapsConfiguration encoderConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder);

            if (encoderConfig == null)
            {
                return encoderCapsList;
            }

            // Check if unit support multicast streaming.
            bool isMulticastSupported = OnvifMediaHelpers.IsMulticastSupported(m_mediaCapabilities);
            // Build encoder caps based on latest profile list.
            foreach (OnvifServicesLatest.Profile profile in profileToCreateList)
            {
                // Each profile gives one audio input caps entry, numbered from 1 in profile order.
                EntityCapsConfiguration encoderCaps = new EntityCapsConfiguration(encoderConfig)
                {
                    Name = $"ONVIF Audio Input {encoderCapsList.Count + 1}"
                };

                DebugTrace.Info("ONVIF", m_unitGuid, $"Media1Client::BuildAudioEncodersCaps: Building caps for encoder: {encoderCaps.Name}.");

                // Since the default audio input encoder has limited number of capabilities.
                // We need to remove/reset some parameter value.
                var encoderParams = encoderCaps.Capabilities;
                OnvifServicesLatest.AudioEncoderConfigurationOption[] aecOptionList = null;

                // Token-specific options take priority. Without them the encoding list comes from
                // the device-wide flags.
                if (m_audioEncoderConfigurationSpecificOptions.ContainsKey(profile.AudioEncoderConfiguration.token))
                {
                    aecOptionList = m_audioEncoderConfigurationSpecificOptions[profile.AudioEncoderConfiguration.token].Options;
                }

                // If unit does not support multicast mode, we need to remove support of this transport protocol.
                if (!isMulticastSupported)
                {
                    // Remove multicast media connection
                    OnvifMediaHelpers.RemoveAudioConnectionType(encoderParams, "multicast_udp");
                }

                // These tokens let later requests address this profile and its audio
                // configurations on the device.
                encoderCaps.InternalCapabilities.UpdateOrAdd(ParameterType.OnvifProfileToken, profile.token);
                encoderCaps.InternalCapabilities.UpdateOrAdd(ParameterType.OnvifAudioEncoderConfigurationToken, profile.AudioEncoderConfiguration.token);
                encoderCaps.InternalCapabilities.UpdateOrAdd(ParameterType.OnvifAudioSourceConfigurationToken, profile.AudioSourceConfiguration.token);
                encoderCaps.InternalCapabilities.UpdateOrAdd(ParameterType.OnvifAudioSourceToken, profile.AudioSourceConfiguration.SourceToken);
                // Build supported encoding
                var supportedEncodingList = new List<string>();
                if (aecOptionList == null)
                {
                    // Only one encoding is listed here, and AAC is preferred over G.711. When
                    // neither is supported, the entry is an empty string.
                    supportedEncodingList.Add(aacSupported ? "aac" : (g711Supported ? "g711" : string.Empty));
                }
                else
                {
                    // AAC is listed before G.711 when both options are present, so the joined list
                    // reads "aac,g711".
                    if (aecOptionList.Any(option => option.Encoding == OnvifServicesLatest.AudioEncoding.AAC))
                    {
                        supportedEncodingList.Add("aac");
                    }

                    if (aecOptionList.Any(option => option.Encoding == OnvifServicesLatest.AudioEncoding.G711))
                    {
                        supportedEncodingList.Add("g711");
                    }
                }

                // It is possible that the medaia service does not report any supported AEC option.
                encoderParams.UpdateOrAdd(ParameterType.OnvifSupportedEncoding, string.Join(",", supportedEncodingList));

                OnvifServicesLatest.AudioEncoderConfigurationOption generalAecOption = null;

                if (aecOptionList != null)
                {
                    generalAecOption = aecOptionList.FirstOrDefault(aecOption => aecOption.Encoding == OnvifServicesLatest.AudioEncoding.AAC);
                }

                // The medaia service might not report AAC option, we should not update the caps then.
                bool aacOptionSupported = aacSupported && generalAecOption != null;

                if (aacOptionSupported)
                {
                    // Build sample rate list
                    string sampleRateListCaps =
                        OnvifMediaHelpers.CreateSampleRateListCaps(generalAecOption.SampleRateList, ref m_sampleRateMultiplicationFactor);
                    if (!string.IsNullOrEmpty(sampleRateListCaps))
                    {
                        encoderParams.UpdateOrAdd(ParameterType.OnvifSupportedSampleRates, sampleRateListCaps);
                    }
                    else
                    {
                        // An empty sample-rate list marks the sample rate as not clampable instead
                        // of publishing an empty list.
                        encoderParams.UpdateOrAdd(ParameterType.OnvifIsSampleRateClampable, false);
                    }

                    // Build bit rate list
                    string bitRateListCaps =
                        OnvifMediaHelpers.CreateBitRateListCaps(generalAecOption.BitrateList, out m_bitRateMultiplicationFactor);
                    if (!string.IsNullOrEmpty(bitRateListCaps))
                    {
                        encoderParams.UpdateOrAdd(ParameterType.OnvifSupportedBitrates, bitRateListCaps);
                    }
                    else
                    {
                        encoderParams.UpdateOrAdd(ParameterType.OnvifIsBitrateClampable, false);
                    }
                }
                else
                {
                    // Without AAC options, neither the bit rate nor the sample rate is offered as
                    // clampable.
                    encoderParams.UpdateOrAdd(ParameterType.OnvifIsBitrateClampable, false);
                    encoderParams.UpdateOrAdd(ParameterType.OnvifIsSampleRateClampable, false);
                }

                encoderCapsList.Add(encoderCaps);
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::BuildAudioEncodersCaps: Exit.");

            return encoderCapsList;
        }
        #endregion Private - Helper methods
    }
}
