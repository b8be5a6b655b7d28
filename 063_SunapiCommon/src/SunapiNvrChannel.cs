/*
 * Reports an NVR channel's video encoder, audio encoder and audio decoder capabilities by adding
 * entries to m_unitInfo.CapsBuilder.Configuration, read from the device's attribute and CGI
 * descriptions. Whether the video stream and audio entries get enabled depends on the channel's
 * network profile number. That number is fetched once by RetrieveNetworkProfileNumber through a
 * media video-profile-policy view request, cached in a field, and used as an index into
 * m_profiles, whose entries CreateProfile parses. The audio decoder path reads the cached number
 * without requesting it, so it can only enable audio after an encoder path has run. The three
 * set-config overrides do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon
{
    /// <summary>
    /// Channel specialisation for units whose DeviceType is NVR; stream and audio entries are tied
    /// to one profile per channel rather than to every profile.
    /// </summary>
    public class SunapiNvrChannel : SunapiChannel
    {
        /// <summary>
        /// Starts at int.MinValue, which fails every "&gt; 0" check below until a successful
        /// retrieval overwrites it; a failed int.TryParse leaves it at 0, which fails those checks
        /// as well.
        /// </summary>
        private int m_networkProfileNumber;
        /// <summary>
        /// Once true, later retrievals return at once and do not touch responseMsg, so a failed
        /// first attempt is not retried and callers fall back on the range checks against
        /// m_profiles.
        /// </summary>
        private bool m_networkProfileNumberRetrieved;

        public SunapiNvrChannel(
            IUnitDriverCallbacks callbacks,
            DispatcherQueue dispatcherQueue,
            SunapiUnitInfo unitInfo,
            int channelNb,
            SunapiHttpPageRetriever pageRetriever)
            : base(
                callbacks,
                dispatcherQueue,
                unitInfo,
                channelNb,
                pageRetriever)
        {
            m_audioInputEnableSupported = true;
            // Sentinel meaning "not known yet"; kept distinct from any value the range checks
            // accept.
            m_networkProfileNumber = int.MinValue;
            m_networkProfileNumberRetrieved = false;
            DeviceType = DeviceType.NVR;
        }

        /// <summary>
        /// Adds exactly one top-level video encoder entry; it holds at most one stream sub-entity,
        /// built from the profile selected by the network profile number, and is reported disabled
        /// when no valid profile is found.
        /// </summary>
        public override IEnumerator<ITask> GetVideoEncoderCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributesExplorer, SunapiXmlExplorer cgiExplorer, EntityCapsConfiguration defaultVideoEncoderCaps, Dictionary<CodecType, EntityCapsConfiguration> defaultConfigs)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetVideoEncoderCaps: Enter.");

            EntityCapsConfiguration videoEncoderConfig = new EntityCapsConfiguration(defaultVideoEncoderCaps)
                {
                    Name = "Video encoder",
                    Type = EntityType.VideoEncoder
                };

            // Remove the appended extra resolutions, the driver will flat those from sub entities.
            videoEncoderConfig.InternalCapabilities.RemoveAll(ParameterType.VIDEO_ENCODER_SUPPORTED_EXTRA_RESOLUTIONS);
            // Tags the entry with its channel so later configuration calls can find which channel
            // it belongs to.
            videoEncoderConfig.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, ChannelNumber);

            // Retrieve the network profile number.
            yield return new SafeIterativeTask(() => RetrieveNetworkProfileNumber(responseMsg));

            // The profile list is only refreshed when the profile number was read; on failure the
            // error status is cleared so caps building carries on and the encoder is simply
            // reported disabled.
            if (responseMsg.IsOk())
            {
                // Get the profile corresponding to the network profile number.
                yield return new SafeIterativeTask(() => GetCurrentProfilesEx(
                    responseMsg,
                    m_networkProfileNumber
                ));
            }
            else
            {
                responseMsg.ResetToOkStatus();
            }

            SunapiHelpers.UpdateSupportedFisheye(attributesExplorer, videoEncoderConfig, ChannelNumber);

            // m_profiles is indexed directly by profile number, so number 0 is never used: number
            // 3, for example, needs Count of at least 4; the MinValue sentinel and the 0 left by a
            // failed parse both fall to the disabled branch.
            if (m_networkProfileNumber > 0 && m_networkProfileNumber < m_profiles.Count)
            {
                CodecType codec = m_profiles[m_networkProfileNumber].Codec;

                // Starts from the default caps for the profile's codec; a profile with codec H264
                // gives the name "Video Stream H264-1".
                EntityCapsConfiguration capsConfig = new EntityCapsConfiguration(defaultConfigs[codec])
                    {
                        Name = string.Format("Video Stream {0}-1", codec)
                    };

                SunapiHelpers.UpdateSupportedResolutions(cgiExplorer, capsConfig);
                SunapiHelpers.UpdateSupportedFramerates(cgiExplorer, capsConfig);
                SunapiHelpers.UpdateSupportedGovLengths(cgiExplorer, capsConfig, codec);
                SunapiHelpers.UpdateSupportedQuality(cgiExplorer, capsConfig);
                // Connection and controller types come from the Media/Support attributes of this
                // channel only, selected by its number in the XPath.
                SunapiHelpers.UpdateSupportedConnectionAndControllerTypes(attributesExplorer.GetElement(
                    string.Format("./group[@name='Media']/category[@name='Support']/channel[@number='{0}']", ChannelNumber)),
                    capsConfig, true, true, DeviceType);
                SunapiHelpers.UpdateSupportedBitrate(cgiExplorer, capsConfig, codec);
                SunapiHelpers.UpdateSoftwareMotionSupport(capsConfig);
                capsConfig.InternalCapabilities.UpdateOrAdd(
                    ParameterType.Internal_ChannelNumber, ChannelNumber);
                // Recording the profile number lets later stream configuration address the same
                // profile the capabilities were read for.
                capsConfig.InternalCapabilities.UpdateOrAdd(
                    ParameterType.Internal_ProfileNumber, m_networkProfileNumber);
                // One stream instance per channel, matching the single network profile it stands
                // for.
                capsConfig.NumberOfInstances = 1;
                capsConfig.NumberOfInstancesSpecified = true;

                videoEncoderConfig.SubEntitiesCapsConfiguration.Add(capsConfig);
            }
            else
            {
                // The encoder entry is still published, but marked disabled, so the channel
                // appears without a usable stream.
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.ENABLED, false);
            }

            videoEncoderConfig.NumberOfInstances = 1;
            videoEncoderConfig.NumberOfInstancesSpecified = true;

            m_unitInfo.CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(videoEncoderConfig);

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetVideoEncoderCaps: Exit.");
        }

        /// <summary>
        /// Builds one audio encoder entry for the channel, disabled by default; it is only enabled
        /// when the device reports audio input, at least one known encoding, and the channel's
        /// network profile has audio input on.
        /// </summary>
        public override IEnumerator<ITask> GetAudioEncoderCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributes, SunapiXmlExplorer cgi, EntityCapsConfiguration defaultConfig)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: Enter.");

            // No entry at all is added when the attribute or CGI descriptions are missing, unlike
            // the later exits, which leave a disabled entry.
            if (attributes == null || cgi == null)
            {
                yield break;
            }

            if (defaultConfig == null)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: No default config found. Skipping.");
                yield break;
            }

            // Copy the microphone in defaults into a new audio encoder.
            var config = new EntityCapsConfiguration(defaultConfig);
            config.NumberOfInstances = 1;
            config.NumberOfInstancesSpecified = true;

            // By default driver should not report audio support.
            config.Capabilities.UpdateOrAdd(ParameterType.ENABLED, false);

            config.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, ChannelNumber);

            // Added before the checks below, so every later early exit still leaves a disabled
            // encoder entry in the caps.
            m_unitInfo.CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(config);

            SunapiXmlExplorer mediaLimits = attributes.GetElement(
                    string.Format("./group[@name='Media']/category[@name='Limit']/channel[@number='{0}']", ChannelNumber));

            SunapiXmlExplorer mediaSupport = attributes.GetElement(
                    string.Format("./group[@name='Media']/category[@name='Support']/channel[@number='{0}']", ChannelNumber));

            if (mediaLimits == null || mediaSupport == null)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: Missing media attributes to determine if audio input is supported by the device.");
                yield break;
            }

            // Check if audio input is supported by this device.
            bool audioInputSupported;
            if (!mediaSupport.GetAttributeValue("./attribute[@name='AudioIn']", out audioInputSupported))
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: Failed to retrieve AudioIn from attributes cgi. Will not support audio input.");
                yield break;
            }

            int maxAudioInput;
            if (!mediaLimits.GetAttributeValue("./attribute[@name='MaxAudioInput']", out maxAudioInput))
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: Failed to retrieve MaxAudioInput from attributes cgi. Will not support audio input.");
                yield break;
            }
            
            // Both conditions must hold: AudioIn true and MaxAudioInput at least 1; a limit of 0
            // disables audio even when AudioIn is true.
            if (!audioInputSupported || maxAudioInput <= 0)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: Unit does not support audio input.");
                yield break;
            }

            SunapiHelpers.UpdateSupportedConnectionAndControllerTypes(mediaSupport, config, false, true, DeviceType);

            string supportedAudioFormatsText;
            List<string> encodingTypes;
            if (mediaSupport.GetAttributeValue("./attribute[@name='AudioEncodingType']", out supportedAudioFormatsText))
            {
                // Splits the comma list, drops empty items, trims and lowercases, then keeps only
                // formats in SupportedAudioFormats; "G711, AAC,," becomes "g711" and "aac" before
                // that filter.
                encodingTypes = supportedAudioFormatsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(e => e.Trim().ToLowerInvariant())
                        .Where(a => SupportedAudioFormats.Contains(a))
                        .ToList();
            }
            else
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("SunapiNvrChannel::GetAudioEncoderCaps: Failed to extract audio encoding types for channel {0}.", ChannelNumber));
                yield break;
            }

            // Reaching here with an empty list means none of the device's encodings is one the
            // driver handles, so the entry stays disabled.
            if (!encodingTypes.Any())
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: No audio encoding supported by channel. Skipping.");
                yield break;
            }

            // Set encode types supported.
            string encodeTypeText = string.Join(",", encodingTypes);
            // The filtered formats are joined back into one comma-separated string for
            // AUDIO_ENCODER_ENCODE_TYPE.
            SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AUDIO_ENCODER_ENCODE_TYPE, 
                ref encodeTypeText, ',');
            
            // Only the first call across the channel sends a request; afterwards the cached number
            // is used and responseMsg keeps its current status.
            yield return new SafeIterativeTask(() => RetrieveNetworkProfileNumber(responseMsg));

            // If channel configured with a profile that has audio input enabled, it becomes possible to enable connection capability.
            if (responseMsg.IsOk()
                && m_networkProfileNumber > 0
                && m_networkProfileNumber < m_profiles.Count
                && m_profiles[m_networkProfileNumber].AudioInputEnable)
            {
                // Audio becomes enabled only here, and the profile number is recorded so later
                // configuration targets the same profile.
                config.Capabilities.UpdateOrAdd(ParameterType.ENABLED, true);
                config.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ProfileNumber, m_networkProfileNumber);
            }
            else
            {
                // The status is cleared on every path that does not enable audio, including a
                // successful request whose profile has audio off, so no error escapes this method.
                responseMsg.ResetToOkStatus();
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioEncoderCaps: Exit.");
        }

        /// <summary>
        /// Mirrors the encoder path for audio output: ChannelAudioOutput and MaxAudioOutput gate
        /// support, and decoding formats come from the CGI enum entries. It does not retrieve the
        /// profile number itself and gates enabling on the profile's AudioInputEnable.
        /// </summary>
        public override IEnumerator<ITask> GetAudioDecoderCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributes, SunapiXmlExplorer cgi, EntityCapsConfiguration defaultConfig)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: Enter.");

            if (attributes == null || cgi == null)
            {
                yield break;
            }

            if (defaultConfig == null)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: No default config found. Skipping.");
                yield break;
            }

            // Copy the speaker in defaults into a new audio decoder.
            var config = new EntityCapsConfiguration(defaultConfig);
            config.NumberOfInstances = 1;
            config.NumberOfInstancesSpecified = true;

            // By default driver should not report audio support.
            config.Capabilities.UpdateOrAdd(ParameterType.ENABLED, false);

            config.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, ChannelNumber);

            // As in the encoder path, the entry is added before validation, so each later exit
            // leaves it present but disabled.
            m_unitInfo.CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(config);

            SunapiXmlExplorer mediaLimits = attributes.GetElement(
                    string.Format("./group[@name='Media']/category[@name='Limit']/channel[@number='{0}']", ChannelNumber));

            SunapiXmlExplorer mediaSupport = attributes.GetElement(
                    string.Format("./group[@name='Media']/category[@name='Support']/channel[@number='{0}']", ChannelNumber));

            if (mediaLimits == null || mediaSupport == null)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: Missing media attributes to determine if audio output is supported by the device.");
                yield break;
            }

            bool audioOutputSupported;
            if (!mediaSupport.GetAttributeValue("./attribute[@name='ChannelAudioOutput']", out audioOutputSupported))
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: Failed to retrieve ChannelAudioOutput from attributes cgi. Will not support audio output.");
                yield break;
            }

            int maxAudioOutput;
            if (!mediaLimits.GetAttributeValue("./attribute[@name='MaxAudioOutput']", out maxAudioOutput))
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: Failed to retrieve MaxAudiooutput from attributes cgi. Will not support audio output.");
                yield break;
            }

            // Requires ChannelAudioOutput true and MaxAudioOutput at least 1.
            if (!audioOutputSupported || maxAudioOutput <= 0)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: Unit does not support audio output.");
                yield break;
            }
            
            SunapiHelpers.UpdateSupportedConnectionAndControllerTypes(mediaSupport, config, false, false, DeviceType);

            // Retrieve supported data formats.
            List<SunapiXmlExplorer> supportedDataFormats = cgi.GetElements(
                    "./cgi[@name='media']/submenu[@name='audiooutput']/action[@name='view']/parameter[@name='DecodingType']/dataType/enum/entry");

            // Collects each enum entry's value attribute, lowercased; entries without a value or
            // with a format outside SupportedAudioFormats are skipped.
            List<string> dataTypes = new List<string>();
            foreach (var explorer in supportedDataFormats)
            {
                string value;
                if (explorer.GetAttribute("value", out value))
                {
                    var dataType = value.ToLowerInvariant();
                    if (SupportedAudioFormats.Contains(dataType))
                    {
                        dataTypes.Add(dataType);
                    }
                }
            }

            if (!dataTypes.Any())
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: No audio data format supported by channel. Skipping.");
                yield break;
            }

            string spText = string.Join(",", dataTypes);
            // Publishes the accepted decoding formats as a comma-separated SupportedAudioFormats
            // value.
            SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.SupportedAudioFormats, 
                ref spText, ',');

            // If channel configured with a profile that has audio input enabled, it becomes possible to enable connection capability.
            if (responseMsg.IsOk()
                && m_networkProfileNumber > 0
                && m_networkProfileNumber < m_profiles.Count
                && m_profiles[m_networkProfileNumber].AudioInputEnable)
            {
                // Depends on m_networkProfileNumber cached by an earlier retrieval; when none has
                // run it is still MinValue and this branch is not taken.
                config.Capabilities.UpdateOrAdd(ParameterType.ENABLED, true);
                config.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ProfileNumber, m_networkProfileNumber);
            }
            else
            {
                // As in the encoder path, any non-enabling outcome clears the status so caps
                // building continues.
                responseMsg.ResetToOkStatus();
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::GetAudioDecoderCaps: Exit.");
            yield break;
        }

        /// <summary>
        /// Parses one profile's value pairs. Fields are filled on a temporary object and copied out
        /// only when every parse succeeds, so a value that bool.Parse, Enum.Parse or int.Parse
        /// rejects yields an empty default profile instead of a half-filled one.
        /// </summary>
        protected override void CreateProfile(int index, List<SunapiValuePair> profileParams, out SunapiProfile profile)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::CreateProfile: Enter.");

            profile = new SunapiProfile();

            SunapiProfile tmpProfile = new SunapiProfile();
            try
            {
                SunapiValuePairList values = new SunapiValuePairList();
                values.AddRange(profileParams);

                tmpProfile.AudioInputEnable = bool.Parse(values.GetValue(SunapiMsgParam.AudioInputEnable));
                // Case-insensitive, so the device's text need not match the enum name's casing.
                tmpProfile.Codec = (CodecType)Enum.Parse(typeof(CodecType), values.GetValue(SunapiMsgParam.EncodingType), true);
                // NumberStyles.Any with the invariant culture accepts group separators and
                // surrounding spaces, so " 1,000 " parses as 1000.
                tmpProfile.Compression = int.Parse(values.GetValue(SunapiMsgParam.Compression), NumberStyles.Any, CultureInfo.InvariantCulture);
                tmpProfile.FrameRate = int.Parse(values.GetValue(SunapiMsgParam.FrameRate), NumberStyles.Any, CultureInfo.InvariantCulture);
                tmpProfile.Name = values.GetValue(SunapiMsgParam.Name);
                // The profile number is the index passed in by the caller, not a value read from
                // the device.
                tmpProfile.Number = index;
                tmpProfile.Resolution = values.GetValue(SunapiMsgParam.Resolution);

                profile = tmpProfile;
            }
            catch (Exception e)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("SunapiNvrChannel::CreateProfile: Exception occurred while creating profile: {0}", e.Message));
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiNvrChannel::CreateProfile: Exit.");
        }

        /// <summary>
        /// Ends at once without touching responseMsg, so configuring the audio decoder on this
        /// channel sends nothing and reports the caller's existing status.
        /// </summary>
        protected override IEnumerator<ITask> DoSetConfig_AudioDecoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps, int profileNumber)
        {
            yield break;
        }

        /// <summary>
        /// Likewise a no-op for audio encoder settings.
        /// </summary>
        protected override IEnumerator<ITask> DoSetConfig_AudioEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps, int profileNumber)
        {
            yield break;
        }

        /// <summary>
        /// Likewise a no-op for video stream settings, whatever fEnableAudio is.
        /// </summary>
        protected override IEnumerator<ITask> DoSetConfig_VideoStream_VideoSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps, int profileNumber, bool fEnableAudio)
        {
            yield break;
        }

        /// <summary>
        /// Fills m_networkProfileNumber from the media video profile policy. It sets responseMsg to
        /// an error only when the reply holds no error code but has no usable entry for this
        /// channel.
        /// </summary>
        private IEnumerator<ITask> RetrieveNetworkProfileNumber(ResponseMsg responseMsg)
        {
            if (m_networkProfileNumberRetrieved)
            {
                yield break;
            }

            // Set before the request so a failing request is not repeated on later calls.
            m_networkProfileNumberRetrieved = true;

            SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media,
                SunapiMsgSubmenu.VideoProfilePolicy, SunapiMsgAction.View, null);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

            // The transport result goes into responseMsg and the parsed parameters into
            // internalResponseMsg.
            yield return new SafeIterativeTask(() => 
                    m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            
            // A reply carrying an ErrorCode parameter is ignored without setting an error, leaving
            // the number at its sentinel.
            if (responseMsg.IsOk())
            {
                // Parse the CGI response.
                if (!internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                {
                    // Read media network profile policy.
                    SunapiValuePair profilePair =
                        internalResponseMsg.Params.FirstOrDefault(
                            p => p != null && p.Param == SunapiMsgParam.Channel_X_NetworkProfile &&
                                 p.FormatItemValues != null &&
                                 ChannelNumber.ToString().Equals(p.FormatItemValues[0]));

                    // Picks the Channel_X_NetworkProfile pair whose first format item equals this
                    // channel's number as text: for channel 2, a pair for "2" with value "3"
                    // yields 3. A missing pair or non-integer value is an error.
                    if (profilePair == null || !int.TryParse(profilePair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture,
                            out m_networkProfileNumber))
                    {
                        // Callers clear this status after their range checks fail, so it only
                        // affects the caps they build.
                        responseMsg.SetErrorInfo(StatusCode.UnitError,
                            "SunapiNvrChannel::RetrieveNetworkProfileNumber: profile number couldn't be retrieved.");
                    }
                }
            }
        }
    }
}
