using Cameras.Common;
using Cameras.Common.Driver.Sunapi;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using SunapiCommon.MotionDetection;
using SunapiCommon.Ptz;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon
{
    /// <summary>
    /// Holds the per-channel state that the caps-building, set-config and command methods share.
    /// Subclasses can override the virtual caps, set-config and profile-parsing methods and can
    /// change DeviceType through its protected setter.
    /// </summary>
    public class SunapiChannel
    {
        #region Public Properties

        // Properties.
        public int ChannelNumber { get; private set; }
        /// <summary>
        /// Starts false and is changed only by GetEdgePlaybackCaps. While it is false,
        /// DoSendCommand_UnitPlayback returns without handling any playback command.
        /// </summary>
        public bool IsEdgePlaybackSupported { get; private set; }

        /// <summary>
        /// Starts true and is cleared by GetVideoEncoderCaps when the channel's VideoEncodingType
        /// attribute is readable but yields no entries.
        /// </summary>
        public bool IsVideoEncoderPresent { get; protected set; }
        /// <summary>
        /// Set to NWC by the constructor and passed to UpdateSupportedConnectionAndControllerTypes
        /// during caps building, so a subclass that changes it changes the connection and
        /// controller types advertised for every entity of the channel.
        /// </summary>
        protected DeviceType DeviceType { get; set; }

        #endregion Public Properties

        #region Protected Properties

        // Constant Members.
        protected readonly DispatcherQueue m_dispatcherQueue;

        // Members.
        protected readonly SunapiUnitInfo m_unitInfo;
        /// <summary>
        /// Cache of the unit's video profiles indexed by profile number. Slot 0 is always null, so
        /// valid numbers run from 1 to Count-1. The list is null until GetCurrentProfiles allocates
        /// it, so every method that reads Count or indexes it depends on that call. Entries are
        /// replaced by GetCurrentProfilesEx and by accepted updates in
        /// DoSetConfig_VideoStream_VideoSettings.
        /// </summary>
        protected List<SunapiProfile> m_profiles;
        /// <summary>
        /// Profile numbers that MatchProfileToStream has bound to a stream or audio entity during
        /// the current caps pass. The free-a-slot path never deletes these. GetCurrentProfiles
        /// resets the list. Because both audio entities can map to the same existing profile, the
        /// list can hold duplicates.
        /// </summary>
        protected List<int> m_usedProfiles;
        /// <summary>
        /// Shared with the motion detection, PTZ and playback helpers. Every request goes through
        /// GetWebPage, which writes the transport status into responseMsg and the parsed reply
        /// values into the internal response message.
        /// </summary>
        protected readonly SunapiHttpPageRetriever m_pageRetriever;
        /// <summary>
        /// Built once per channel in the constructor. Both hardware motion caps and HwMdParam
        /// settings are delegated to it.
        /// </summary>
        protected readonly SunapiMotionDetection m_motionDetection;
        /// <summary>
        /// Set by GetAudioEncoderCaps only when the CGI description lists an AudioInputEnable
        /// boolean for videoprofile add/update. While it is false, CreateProfile does not parse
        /// AudioInputEnable and GetParamList never sends it. Profiles loaded before that caps step
        /// therefore carry no audio flag read from the unit.
        /// </summary>
        protected bool m_audioInputEnableSupported;

        /// <summary>
        /// Null until GetPtzCaps creates it. ExecutePtzCommand and ExecuteGetPosition dereference
        /// it directly, while GetDriverSpecificCaps checks it for null first.
        /// </summary>
        private SunapiPtz m_ptz;
        /// <summary>
        /// Receives all edge playback commands routed by DoSendCommand_UnitPlayback.
        /// </summary>
        protected SunapiPlayback m_playback;

        /// <summary>
        /// Matches every character outside ASCII letters and digits. Replacing the matches with an
        /// empty string strips them, so "Main-1 (HD)" becomes "Main1HD".
        /// </summary>
        protected static readonly Regex ProfileNameAcceptableCharactersRegex = new Regex("[^a-zA-Z0-9]");

        #endregion Protected Properties

        #region Public Methods

        /// <summary>
        /// Only wires dependencies and defaults. m_profiles stays null until GetCurrentProfiles
        /// runs, and m_ptz stays null until GetPtzCaps runs. The motion detection and playback
        /// helpers receive the same unit info, page retriever and channel number, so their requests
        /// also target this channel.
        /// </summary>
        public SunapiChannel(IUnitDriverCallbacks callbacks, DispatcherQueue dispatcherQueue, SunapiUnitInfo unitInfo, int channelNumber, SunapiHttpPageRetriever pageRetriever)
        {
            this.m_dispatcherQueue = dispatcherQueue;
            this.m_unitInfo = unitInfo;
            this.ChannelNumber = channelNumber;
            this.DeviceType = DeviceType.NWC;
            this.m_pageRetriever = pageRetriever;
            this.m_motionDetection = new SunapiMotionDetection(this.m_unitInfo, this.ChannelNumber, this.m_pageRetriever);
            this.m_usedProfiles = new List<int>();
            // Stays false until GetAudioEncoderCaps finds AudioInputEnable in the CGI description.
            this.m_audioInputEnableSupported = false;

            this.IsEdgePlaybackSupported = false;
            this.IsVideoEncoderPresent = true;
            // The playback helper also gets the dispatcher queue and driver callbacks, which the
            // other helpers do not receive.
            this.m_playback = new SunapiPlayback(this.m_dispatcherQueue, callbacks, unitInfo, pageRetriever, this.ChannelNumber);
        }

        /// <summary>
        /// Accumulate the various configurations for substreams (Audio, Encoder and Decoder).
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="setConfigParams"></param>
        /// <param name="caps"></param>
        /// <returns></returns>
        public IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig: Enter.");
            int profileNumber = 0;
            // The Internal_ProfileNumber that MatchProfileToStream stored during caps building
            // selects the unit profile to change. When it is missing or is not an integer, nothing
            // is dispatched and responseMsg keeps its current status.
            if (caps.InternalParams.TryGetValue(ParameterType.Internal_ProfileNumber, out ParamValuePair profileNumberParam) &&
                profileNumberParam.TryGetIntValue(ref profileNumber))
            {
                // Only video stream, audio encoder and audio decoder entities are handled; other
                // entity types fall through without any request. Each handler runs as a nested
                // iterator, so all of its HTTP round trips finish before Exit is logged.
                switch (caps.Type)
                {
                    case EntityType.VideoStream:
                        yield return new SafeIterativeTask(() => DoSetConfig_VideoStream(responseMsg, setConfigParams, caps, profileNumber));
                        break;

                    case EntityType.AudioEncoder:
                        yield return new SafeIterativeTask(() => DoSetConfig_AudioEncoder(responseMsg, setConfigParams, caps, profileNumber));
                        break;

                    case EntityType.AudioDecoder:
                        yield return new SafeIterativeTask(() => DoSetConfig_AudioDecoder(responseMsg, setConfigParams, caps, profileNumber));
                        break;
                }
            }

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig: Exit.");
        }

        /// <summary>
        /// Retrieve URI for this profile.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="sendCommandParams"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps config)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSendCommand_GetStreamUri: Enter.");

            int profileNumber = 0;
            if (config.InternalParams.TryGetValue(ParameterType.Internal_ProfileNumber, out ParamValuePair paramNumber) &&
                paramNumber.TryGetIntValue(ref profileNumber))
            {
                // Valid numbers are 1 to Count-1 because slot 0 of m_profiles stays null. For
                // example, MaxProfile 10 gives 11 slots, so 10 is accepted and 11 is rejected.
                // Reading Count here requires GetCurrentProfiles to have run.
                if (profileNumber < 1 || profileNumber >= this.m_profiles.Count)
                {
                    DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid,
                        "SunapiChannel::DoSendCommand_GetStreamUri: Profile number found in EntityCaps is out of bound.");
                    yield break;
                }
                // A slot stays null when the unit reported no profile at that index during the
                // last load.
                if (this.m_profiles[profileNumber] == null)
                {
                    DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSendCommand_GetStreamUri: Profile is null.");
                    yield break;
                }

                // Without a StreamType parameter no request is sent, and the response keeps
                // whatever status it already had.
                if (sendCommandParams.Params.TryGetValue(ParameterType.StreamType, out ParamValuePair streamType))
                {
                    // Sends a media/streamuri view request whose parameters GetStreamUriParamsList
                    // builds from the channel, the profile number and the requested stream type.
                    SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.StreamUri, SunapiMsgAction.View,
                        SunapiHelpers.GetStreamUriParamsList(this.m_unitInfo, this.ChannelNumber, profileNumber, streamType.Value, true));

                    SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

                    yield return new SafeIterativeTask(() => this.m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                    // ResponseParams is cast to OnCommand without a check, so the caller must have
                    // built responseMsg for a command. A found URI is returned as an RtspUri
                    // response parameter.
                    OnCommand onCommand = (OnCommand)responseMsg.ResponseParams;
                    // Both an OK transport status and a Uri value in the reply are required. An OK
                    // page without a Uri still gives InvalidConfig.
                    if (responseMsg.IsOk() && internalResponseMsg.Params.Contains(SunapiMsgParam.Uri))
                    {
                        string uri = internalResponseMsg.Params.GetValue(SunapiMsgParam.Uri);
                        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.RtspUri, uri));
                        onCommand.StatusCode = StatusCode.OK;
                    }
                    else
                    {
                        onCommand.StatusCode = StatusCode.InvalidConfig;
                    }
                }
            }

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSendCommand_GetStreamUri: Exit.");
        }

        /// <summary>
        /// Handle commands to be directed towards a edge storage.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="sendCommandParams"></param>
        /// <returns></returns>
        public IEnumerator<ITask> DoSendCommand_UnitPlayback(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSendCommand_UnitPlayback: Enter.");

            // Edge support is decided once by GetEdgePlaybackCaps, so caps building must run
            // before any playback command can be handled.
            if (!this.IsEdgePlaybackSupported)
            {
                DebugTrace.Warning(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, String.Format("SunapiChannel::DoSendCommand_UnitPlayback: Edge playback is not supported on channel {0}. Returning.", this.ChannelNumber));
                yield break;
            }

            // Every branch except OnPlaybackStart calls the playback helper synchronously.
            // OnPlaybackStart is yielded as a task because the helper runs its own iterator there,
            // and it receives m_profiles so the replay can use this channel's cached profiles.
            switch (sendCommandParams.CommandType)
            {
                case CommandType.QueryEvent:
                    this.m_playback.QueryEvent(responseMsg, sendCommandParams);
                    break;
                case CommandType.QuerySequence:
                    this.m_playback.QuerySequence(responseMsg, sendCommandParams);
                    break;

                case CommandType.OnPlaybackClipExport:
                    this.m_playback.ExportSequence(responseMsg, sendCommandParams);
                    break;

                case CommandType.OpenSequence:
                    this.m_playback.OpenSequence(responseMsg, sendCommandParams);
                    break;

                case CommandType.OpenReplay:
                    this.m_playback.InitializeReplay(responseMsg, sendCommandParams);
                    break;

                case CommandType.OnPlaybackStart:
                    yield return new SafeIterativeTask(() => this.m_playback.StartReplay(responseMsg, sendCommandParams, this.m_profiles));
                    break;

                case CommandType.OnPlaybackPause:
                    this.m_playback.PauseReplay(responseMsg, sendCommandParams);
                    break;

                case CommandType.OnPlaybackStop:
                    this.m_playback.StopReplay(responseMsg, sendCommandParams);
                    break;

                case CommandType.AbortSequence:
                    this.m_playback.CancelQuery(responseMsg, sendCommandParams);
                    break;

                // Unknown command types are only logged.
                default:
                    DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSendCommand_UnitPlayback: Command not supported: " + sendCommandParams.CommandType);
                    break;
            }
            // The response leaves this method with OK status after every command, including
            // unsupported ones, whatever status the playback helper set.
            responseMsg.ResetToOkStatus();
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSendCommand_UnitPlayback: Exit.");
        }

        /// <summary>
        /// Handle PTZ commands.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="sendCommandParams"></param>
        /// <returns></returns>
        public IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // m_ptz is assigned only by GetPtzCaps, so PTZ commands depend on caps building having
            // run for this channel.
            yield return new SafeIterativeTask(() => m_ptz.ExecutePtzCommand(responseMsg, sendCommandParams));
        }

        /// <summary>
        /// Handle PTZ position retrieval.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="sendCommandParams"></param>
        /// <param name="coordinatesXml"></param>
        /// <returns></returns>
        public IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            // The coordinates object is passed through unchanged to the PTZ helper, which reads
            // the position.
            yield return new SafeIterativeTask(() => m_ptz.ExecuteGetPosition(responseMsg, sendCommandParams, coordinatesXml));
        }

        /// <summary>
        /// Create an audio encoder configuration of this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributes"></param>
        /// <param name="cgi"></param>
        /// <param name="defaultConfig"></param>
        /// <returns></returns>
        public virtual IEnumerator<ITask> GetAudioEncoderCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributes, SunapiXmlExplorer cgi, EntityCapsConfiguration defaultConfig)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioEncoderCaps: Enter.");
            // Without both explorer documents no audio encoder entity is created.
            if (attributes == null || cgi == null) yield break;

            if (defaultConfig == null)
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioEncoderCaps: No default config found. Skipping.");
                yield break;
            }

            // Both this channel's Limit node and its Support node are required. The Limit node
            // supplies MaxAudioInput; the Support node supplies AudioIn, the codec list and the
            // connection types.
            var maxElement = attributes.GetElement($"./group[@name='Media']/category[@name='Limit']/channel[@number='{this.ChannelNumber}']");
            var supportElement = attributes.GetElement($"./group[@name='Media']/category[@name='Support']/channel[@number='{this.ChannelNumber}']");
            if (maxElement == null || supportElement == null)
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioEncoderCaps: Missing media attributes to determine if audio input is supported by the device.");
                yield break;
            }

            if (!supportElement.GetAttributeValue("./attribute[@name='AudioIn']", out bool audioInput))
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioEncoderCaps: Failed to retrieve AudioIn from attributes cgi. Will not support audio input.");
                yield break;
            }

            if (!maxElement.GetAttributeValue("./attribute[@name='MaxAudioInput']", out int maxAudioInput))
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioEncoderCaps: Failed to retrieve MaxAudioInput from attributes cgi. Will not support audio input.");
                yield break;
            }

            // Audio input is advertised only when AudioIn is true and MaxAudioInput is at least 1.
            // For example, AudioIn true with MaxAudioInput 0 produces no encoder entity.
            if (!audioInput || maxAudioInput <= 0)
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioEncoderCaps: Unit does not support audio input.");
                yield break;
            }

            // Start the audio encoder configuration by copying the driver config for audio encoders.
            var config = new EntityCapsConfiguration(defaultConfig);
            // Tags the copy with this channel's number, the key that later lookups by
            // Internal_ChannelNumber use to tie entities to channels.
            config.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, this.ChannelNumber);

            // Connection and controller types come from the same Support node. The two flags here
            // are (false, true), against (false, false) for the decoder and (true, true) for each
            // video stream.
            SunapiHelpers.UpdateSupportedConnectionAndControllerTypes(supportElement, config, false, true, this.DeviceType);

            // Update SupportedAudioCodecs
            List<string> supportedAudioCodecs = null;
            // The comma list is split, trimmed, lowercased and filtered to SupportedAudioFormats.
            // For example, "AAC, G711,G726" gives [aac, g711]. If the attribute is missing, the
            // method stops and no encoder entity is added.
            if (supportElement.GetAttributeValue("./attribute[@name='AudioEncodingType']", out string audioCodecs))
            {
                supportedAudioCodecs = audioCodecs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select((e) => e.Trim().ToLowerInvariant())
                    .Where((a) => SupportedAudioFormats.Contains(a))
                    .ToList();
            }
            else
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"SunapiChannel::GetAudioEncoderCaps: Failed to extract audio encoding types for channel {this.ChannelNumber}.");
                yield break;
            }

            // If the filter removes every entry, for instance when the unit lists only G726, no
            // encoder entity is added.
            if (supportedAudioCodecs == null || !supportedAudioCodecs.Any())
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"SunapiChannel::GetAudioEncoderCaps: No audio encoding supported by channel. Skipping.");
                yield break;
            }

            // The kept codecs are joined back into a comma list, e.g. "aac,g711", before being
            // stored as SupportedAudioFormats.
            string formats = string.Join(",", supportedAudioCodecs);
            SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.SupportedAudioFormats, ref formats, ',');

            // Update SupportedBitrates
            List<int> supportedBitrates = new List<int>();
            // Reads each enum entry of the audioinput set Bitrate parameter and divides it by 1000
            // with integer division: 64000 becomes 64 and 12800 becomes 12.
            // DoSetConfig_AudioEncoder multiplies by 1000 on the way back, so 64 becomes 64000
            // again. Entries without an integer value attribute are skipped.
            foreach (var node in cgi.GetElements("./cgi[@name='media']/submenu[@name='audioinput']/action[@name='set']/parameter[@name='Bitrate']/dataType/enum/entry"))
            {
                if (node.GetAttribute("value", out int bitrate))
                {
                    supportedBitrates.Add(bitrate / 1000);
                }
            }
            // Bitrate control is advertised only when at least one bitrate entry was found. An
            // empty list gives an empty bitrates string.
            bool hasBitrateSupport = supportedBitrates.Any();
            var bitratesString = string.Join(",", supportedBitrates);

            SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AudioBitRateControl, ref hasBitrateSupport);
            SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.SupportedAudioBitrates, ref bitratesString, ',');

            // Update AudioEnableSupported
            var gainNode = cgi.GetElement("./cgi[@name='media']/submenu[@name='audioinput']/action[@name='set']/parameter[@name='Gain']/dataType/int");
            // Gain support needs an int node with both min and max, with max strictly greater than
            // min; min 0 and max 0, for example, advertises nothing. The stored limits are what
            // DoSetConfig_AudioEncoder later reads to scale a requested gain.
            if (gainNode != null)
            {
                bool minGainFound = gainNode.GetAttribute("min", out int minGain);
                bool maxGainFound = gainNode.GetAttribute("max", out int maxGain);
                if (minGainFound && maxGainFound && maxGain > minGain)
                {
                    bool audioEnableSupported = true;

                    // AudioEnableSupported is always true
                    SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AudioEnableSupported, ref audioEnableSupported);

                    // Set MaxGain and MinGain
                    SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AudioInMaxGain, maxGain, true);
                    SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AudioInMinGain, minGain, true);
                }
            }

            // This flag is derived from the videoprofile add/update CGI description, not from the
            // audio attributes, and it governs CreateProfile and GetParamList for all later
            // profile work on the channel. It is reached only when the audio checks above pass, so
            // otherwise it stays false.
            var updateAudioNode = cgi.GetElement("./cgi[@name='media']/submenu[@name='videoprofile']/action[@name='add/update']/parameter[@name='AudioInputEnable']/dataType/bool");
            this.m_audioInputEnableSupported = (updateAudioNode != null);

            // Binds the audio entity to a unit profile named "AUDIO" (stream number 1 keeps the
            // prefix unsanitized), creating the profile with codec MJPEG if no profile has that
            // name. An MJPEG profile must already be cached for the template lookup inside
            // MatchProfileToStream.
            yield return new SafeIterativeTask(() => this.MatchProfileToStream(responseMsg, config, CodecType.MJPEG, 1, true));

            // The instance count is fixed to 1 only when a profile number was actually recorded;
            // otherwise the count copied from the default config remains.
            int index = 0;
            if (config.InternalCapabilities.TryGetValue(ParameterType.Internal_ProfileNumber, out ParamValuePair paramNumber) &&
                paramNumber.TryGetIntValue(ref index))
            {
                config.NumberOfInstances = 1;
                config.NumberOfInstancesSpecified = true;
            }

            // The entity is added to the unit's caps builder whether or not a profile was bound to
            // it.
            this.m_unitInfo.CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(config);

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioEncoderCaps: Exit.");
        }

        /// <summary>
        /// Create an audio decoder configuration of this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributes"></param>
        /// <param name="cgi"></param>
        /// <param name="defaultConfig"></param>
        /// <returns></returns>
        public virtual IEnumerator<ITask> GetAudioDecoderCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributes, SunapiXmlExplorer cgi, EntityCapsConfiguration defaultConfig)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioDecoderCaps: Enter.");
            // Without both explorer documents no audio decoder entity is created.
            if (attributes == null || cgi == null) yield break;

            if (defaultConfig == null)
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioDecoderCaps: No default config found. Skipping.");
                yield break;
            }

            var maxElement = attributes.GetElement($"./group[@name='Media']/category[@name='Limit']/channel[@number='{this.ChannelNumber}']");
            var supportElement = attributes.GetElement($"./group[@name='Media']/category[@name='Support']/channel[@number='{this.ChannelNumber}']");
            if (maxElement == null || supportElement == null)
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioDecoderCaps: Missing media attributes to determine if audio output is supported by the device.");
                yield break;
            }

            // Audio output is advertised only when DeviceAudioOutput is true and MaxAudioOutput is
            // at least 1. A missing attribute also ends the method with no decoder entity.
            if (!supportElement.GetAttributeValue("./attribute[@name='DeviceAudioOutput']", out bool audioOutput))
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioDecoderCaps: Failed to retrieve DeviceAudioOutput from attributes cgi. Will not support audio output.");
                yield break;
            }

            if (!maxElement.GetAttributeValue("./attribute[@name='MaxAudioOutput']", out int maxAudioOutput))
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioDecoderCaps: Failed to retrieve MaxAudiooutput from attributes cgi. Will not support audio output.");
                yield break;
            }

            if (!audioOutput || maxAudioOutput <= 0)
            {
                DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioDecoderCaps: Unit does not support audio output.");
                yield break;
            }

            // Start the audio decoder configuration by copying the driver config for audio decoders.
            var config = new EntityCapsConfiguration(defaultConfig);
            config.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, this.ChannelNumber);

            // The decoder passes (false, false) to the connection-type helper, unlike the
            // encoder's (false, true).
            SunapiHelpers.UpdateSupportedConnectionAndControllerTypes(supportElement, config, false, false, this.DeviceType);

            // Update SupportedAudioCodecs
            var decodingEntries = cgi.GetElements("./cgi[@name='media']/submenu[@name='audiooutput']/action[@name='set']/parameter[@name='DecodingType']/dataType/enum/entry");
            // Collects the audiooutput DecodingType enum entries, lowercased and kept only if they
            // appear in SupportedAudioFormats; entries G711 and G726 give [g711]. Unlike the
            // encoder, a missing list just leaves this empty, and the check below then stops the
            // method.
            var supportedAudioCodecs = new List<string>();
            foreach (var entry in decodingEntries)
            {
                if (entry.GetAttribute("value", out string audioCodec))
                {
                    var audioCodecLower = audioCodec.ToLowerInvariant();
                    if (SupportedAudioFormats.Contains(audioCodecLower))
                    {
                        supportedAudioCodecs.Add(audioCodecLower);
                    }
                }
            }

            if (!supportedAudioCodecs.Any())
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"SunapiChannel::GetAudioDecoderCaps: No audio data format supported by channel. Skipping.");
                yield break;
            }

            var formats = string.Join(",", supportedAudioCodecs);
            SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.SupportedAudioFormats, ref formats, ',');

            // Update AudioEnableSupported
            var gainNode = cgi.GetElement("./cgi[@name='media']/submenu[@name='audiooutput']/action[@name='set']/parameter[@name='Gain']/dataType/int");
            // Same gain rule as the encoder, read from the audiooutput Gain node: min and max must
            // both be present and max must exceed min before the enable flag and the limits are
            // stored.
            if (gainNode != null)
            {
                bool minGainFound = gainNode.GetAttribute("min", out int minGain);
                bool maxGainFound = gainNode.GetAttribute("max", out int maxGain);
                if (minGainFound && maxGainFound && maxGain > minGain)
                {
                    bool audioEnableSupported = true;

                    // AudioDecoderEnableSupported is always true
                    SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AudioDecoderEnableSupported, ref audioEnableSupported);

                    // Set MaxGain and MinGain
                    SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AudioOutMaxGain, maxGain, true);
                    SunapiHelpers.UpdateNegativeSupportCheck(config, ParameterType.AudioOutMinGain, minGain, true);
                }
            }

            // The decoder asks for the same "AUDIO" name as the encoder, so once the encoder has
            // created or found that profile, the decoder reuses it instead of creating another.
            yield return new SafeIterativeTask(() => this.MatchProfileToStream(responseMsg, config, CodecType.MJPEG, 1, true));

            int index = 0;
            if (config.InternalCapabilities.TryGetValue(ParameterType.Internal_ProfileNumber, out ParamValuePair paramNumber) &&
                paramNumber.TryGetIntValue(ref index))
            {
                config.NumberOfInstances = 1;
                config.NumberOfInstancesSpecified = true;
            }

            // The entity is added to the unit's caps builder whether or not a profile was bound to
            // it.
            this.m_unitInfo.CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(config);

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetAudioDecoderCaps: Exit.");
        }

        /// <summary>
        /// Create a edge storage configuration of this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributes"></param>
        /// <param name="cgi"></param>
        /// <returns></returns>
        public IEnumerator<ITask> GetEdgePlaybackCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributes, SunapiXmlExplorer cgi)
        {
            // Adds no caps entity; it only decides IsEdgePlaybackSupported for this channel.
            if (attributes == null || cgi == null) yield break;

            // Edge playback needs both SearchCalendar and SearchTimeline readable in this
            // channel's Recording support node, and is enabled only when both are true. If either
            // attribute cannot be read, the flag keeps its earlier value.
            if (attributes.GetAttributeValue($"./group[@name='Recording']/category[@name='Support']/channel[@number='{ChannelNumber}']/attribute[@name='SearchCalendar']", out bool calendarSupported) &&
                attributes.GetAttributeValue($"./group[@name='Recording']/category[@name='Support']/channel[@number='{ChannelNumber}']/attribute[@name='SearchTimeline']", out bool timelineSupported))
            {
                this.IsEdgePlaybackSupported = calendarSupported && timelineSupported;
            }
        }

        /// <summary>
        /// Create a PTZ configuration of this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributes"></param>
        /// <param name="cgi"></param>
        /// <param name="defaultPtzConfiguration"></param>
        /// <returns></returns>
        public IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributes, SunapiXmlExplorer cgi, EntityCapsConfiguration defaultPtzConfiguration)
        {
            // Each call builds a new SunapiPtz and replaces any earlier one. The new helper's caps
            // are parsed before UpdatePtzCapabilities turns them into caps entries, so these two
            // steps must stay in this order. The helper receives both the channel number and the
            // next number.
            m_ptz = new SunapiPtz(m_unitInfo, m_dispatcherQueue, ChannelNumber, true, m_pageRetriever);
            yield return new SafeIterativeTask(() => m_ptz.GetPtzCaps(responseMsg, attributes, cgi));
            SunapiHelpers.UpdatePtzCapabilities(m_ptz, this.m_unitInfo.CapsBuilder, defaultPtzConfiguration, this.ChannelNumber, this.ChannelNumber + 1);
        }

        /// <summary>
        /// Create a video encoder configuration of this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributesExplorer"></param>
        /// <param name="cgiExplorer"></param>
        /// <param name="defaultVideoEncoderCaps"></param>
        /// <param name="defaultConfigs"></param>
        /// <returns></returns>
        public virtual IEnumerator<ITask> GetVideoEncoderCaps(
            ResponseMsg responseMsg,
            SunapiXmlExplorer attributesExplorer,
            SunapiXmlExplorer cgiExplorer,
            EntityCapsConfiguration defaultVideoEncoderCaps,
            Dictionary<CodecType, EntityCapsConfiguration> defaultConfigs)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetVideoEncoderCaps: Enter.");

            // The encoder entity starts as a copy of the default encoder caps, renamed and typed
            // as VideoEncoder. Its stream entities are added as its sub-entities below.
            var videoEncoderConfig = new EntityCapsConfiguration(defaultVideoEncoderCaps)
            {
                Name = "Video encoder",
                Type = EntityType.VideoEncoder
            };

            // SupportOverlayEditing is removed from the internal capabilities, and the channel
            // number is added so GetDriverSpecificCaps can find this entity.
            videoEncoderConfig.InternalCapabilities.RemoveAll(ParameterType.SupportOverlayEditing);
            videoEncoderConfig.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, this.ChannelNumber);

            // Without this channel's media Support node, the method returns before adding any
            // encoder entity, and IsVideoEncoderPresent keeps its value.
            var mediaSupportElement = attributesExplorer.GetElement($"./group[@name='Media']/category[@name='Support']/channel[@number='{this.ChannelNumber}']");
            if (mediaSupportElement == null)
            {
                DebugTrace.Warning(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"SunapiChannel::GetVideoEncoderCaps: Could not find channel support element. Skipping this channel: {this.ChannelNumber}");
                yield break;
            }

            List<string> encodingsSupported = null;
            // VideoEncodingType is split, trimmed and lowercased, so "H264, MJPEG" becomes [h264,
            // mjpeg]. Only a failed read leaves the list null.
            if (mediaSupportElement.GetAttributeValue("./attribute[@name='VideoEncodingType']", out string encodingsString))
            {
                encodingsSupported = encodingsString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select((e) => e.Trim().ToLowerInvariant())
                    .ToList();
            }
            else
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"SunapiChannel::GetVideoEncoderCaps: Failed to extract video encoding types for channel {this.ChannelNumber}.");
            }

            if (encodingsSupported == null)
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"SunapiChannel::GetVideoEncoderCaps: No video encoding supported by channel. Skipping.");
                yield break;
            }

            // Streams are created per codec in the order H264, MJPEG, MPEG4. Each stream binds to
            // or creates a unit profile as it goes, so earlier codecs claim profile slots first
            // when the unit's list is full.
            if (encodingsSupported.Any())
            {
                // Get number of each codec stream available
                int nbH264, nbMjpeg, nbMpeg4;
                // Counts come from the fixed table in GetNumberOfStreams. For example, [h264,
                // mjpeg] gives 4 H264 streams, 2 MJPEG streams and no MPEG4 stream.
                GetNumberOfStreams(encodingsSupported, out nbH264, out nbMpeg4, out nbMjpeg);

                // Accumulate configurations for each codec stream
                var matchedProfiles = new List<int>();

                // Create the streams for H264
                yield return new SafeIterativeTask(() => CreateStreamsForCodec(responseMsg, attributesExplorer, cgiExplorer, defaultConfigs, CodecType.H264, nbH264, matchedProfiles, videoEncoderConfig));
                // Create the streams for MJPEG
                yield return new SafeIterativeTask(() => CreateStreamsForCodec(responseMsg, attributesExplorer, cgiExplorer, defaultConfigs, CodecType.MJPEG, nbMjpeg, matchedProfiles, videoEncoderConfig));
                // Create the streams for MPEG4
                yield return new SafeIterativeTask(() => CreateStreamsForCodec(responseMsg, attributesExplorer, cgiExplorer, defaultConfigs, CodecType.MPEG4, nbMpeg4, matchedProfiles, videoEncoderConfig));
            }
            else
            {
                // A readable but empty encoding list still adds the encoder entity, with Enable
                // set to false, and marks the channel as having no video encoder.
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.Enable, false);
                this.IsVideoEncoderPresent = false;
            }

            // One encoder entity per channel, whatever the number of streams beneath it.
            videoEncoderConfig.NumberOfInstances = 1;
            videoEncoderConfig.NumberOfInstancesSpecified = true;

            this.m_unitInfo.CapsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(videoEncoderConfig);

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetVideoEncoderCaps: Exit.");
        }

        /// <summary>
        /// Create a motion detection configuration of this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributesExplorer"></param>
        /// <param name="cgiExplorer"></param>
        /// <returns></returns>
        public IEnumerator<ITask> GetHardwareMotionDetectionCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributesExplorer, SunapiXmlExplorer cgiExplorer)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiChannel::GetHardwareMotionDetectionCaps: Enter.");
            yield return new SafeIterativeTask(() => this.m_motionDetection.GetHardwareMotionDetectionCaps(responseMsg, attributesExplorer, cgiExplorer));
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetHardwareMotionDetectionCaps: Exit.");
        }

        /// <summary>
        /// Parse the CGI and attributes to create driver-specific-capsfor this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        public virtual IEnumerator<ITask> GetDriverSpecificCaps(ResponseMsg responseMsg)
        {
            // Finds this channel's VideoEncoder entities by comparing Internal_ChannelNumber as a
            // string with ChannelNumber. GetVideoEncoderCaps must therefore have run first. Only
            // the first match receives the serialized XML.
            var videoStreamCaps = m_unitInfo.CapsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder).Where((c) =>
                c.InternalCapabilities.TryGetValue(ParameterType.Internal_ChannelNumber, out var channelNumberParam) &&
                channelNumberParam.Value == this.ChannelNumber.ToString()).ToList();

            if (videoStreamCaps.Any())
            {
                var videoEncoderSpecificXmlCaps = new SunapiVideoEncoderSpecificXmlCaps();
                var videoEncoderSpecificXmlConfig = new SunapiVideoEncoderSpecificXmlConfig();

                // PTZ sections are added only if GetPtzCaps ran and the helper reported support.
                // Otherwise empty caps and config objects are still serialized and stored.
                if (m_ptz != null && m_ptz.IsPtzSupported)
                {
                    videoEncoderSpecificXmlCaps.Ptz = new SunapiPtzXmlCaps();
                    videoEncoderSpecificXmlConfig.Ptz = new SunapiPtzXmlConfig();

                    // Finds the PtzMotor entity that UpdatePtzCapabilities created for this
                    // channel, matched by the same string comparison. If there is none, the PTZ
                    // objects stay empty.
                    var ptzEntities = m_unitInfo.CapsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.PtzMotor).Where((p) =>
                        p.InternalCapabilities.TryGetValue(ParameterType.Internal_ChannelNumber, out var ptzChannelNumberParam) &&
                        ptzChannelNumberParam.Value == this.ChannelNumber.ToString()).ToList();

                    if (ptzEntities.Count > 0)
                    {
                        var ptzEntity = ptzEntities.First();

                        bool ptzAutoRunParamBoolValue = false;
                        // AutoRun support comes from the motor entity's AutoRun capability when it
                        // parses as a boolean, and otherwise falls back to what the PTZ helper
                        // detected.
                        if (ptzEntity.Capabilities.TryGetValue(ParameterType.AutoRun, out var ptzAutoRunParam) &&
                            ptzAutoRunParam.TryGetBoolValue(ref ptzAutoRunParamBoolValue))
                        {
                            videoEncoderSpecificXmlCaps.Ptz.AutoRunSupported = ptzAutoRunParamBoolValue;
                        }
                        else
                        {
                            videoEncoderSpecificXmlCaps.Ptz.AutoRunSupported = m_ptz.IsAutoRunSupported;
                        }
                        // Supported auto-run parameters and the current auto-run configuration
                        // always come from the PTZ helper.
                        videoEncoderSpecificXmlCaps.Ptz.SupportedAutoRunParams = m_ptz.AutoRunXmlCaps;
                        videoEncoderSpecificXmlConfig.Ptz.AutoRunConfig = m_ptz.AutoRunXmlConfig;
                    }
                }

                // Serialize and save these caps
                var serializedCaps = XmlInterfaceHelpers.SerializeObject(videoEncoderSpecificXmlCaps);
                var serializedConfig = XmlInterfaceHelpers.SerializeObject(videoEncoderSpecificXmlConfig);

                // UpdateOrAdd means a repeated run replaces the earlier XML on that entity.
                videoStreamCaps.First().Capabilities.UpdateOrAdd(ParameterType.EncoderSpecificXmlCaps, serializedCaps);
                videoStreamCaps.First().Capabilities.UpdateOrAdd(ParameterType.EncoderSpecificXmlConfig, serializedConfig);
            }
            yield break;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Decides what to do with the audio encoder config of a channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="setConfigParams"></param>
        /// <param name="caps"></param>
        /// <param name="profileNumber"></param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> DoSetConfig_AudioEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps, int profileNumber)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioEncoder: Enter.");

            // Same 1 to Count-1 range as the other profile users; slot 0 is never a valid profile.
            if (profileNumber < 1 || profileNumber >= this.m_profiles.Count)
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioEncoder: Profile number is out of bound.");
                yield break;
            }

            // Before any audio setting is sent, the bound profile is updated with AudioInputEnable
            // true plus any video parameters present in setConfigParams, so that profile carries
            // audio on the unit.
            yield return new SafeIterativeTask(() => DoSetConfig_VideoStream_VideoSettings(responseMsg, setConfigParams, caps, profileNumber, true));

            // Retrieve this channel before applying any settings.
            SunapiValuePairList parameters = new SunapiValuePairList()
            { ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, this.ChannelNumber) };

            // The channel is the only fixed entry in the list, which is why the send check below
            // tests for more than one entry. The format is uppercased, so aac is sent as AAC.
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioFormat, out ParamValuePair newAudioSetting))
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.EncodingType, newAudioSetting.Value.ToUpperInvariant()));
            }

            // A bitrate in the caps unit is multiplied back by 1000, so 64 becomes 64000. Values
            // that do not parse as integers are left out.
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioBitrate, out newAudioSetting) &&
                int.TryParse(newAudioSetting.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int newBitrate))
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Bitrate, newBitrate * 1000));
            }

            // Gain is sent only when the requested value and the AudioInMaxGain and AudioInMinGain
            // limits stored at caps time all parse as integers. The requested value is passed with
            // the 0–1000 extension range, and MsgHelpers converts it into the device's min–max
            // range.
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioInGain, out newAudioSetting) &&
                int.TryParse(newAudioSetting.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int newGain) &&
                caps.InternalParams.TryGetValue(ParameterType.AudioInMaxGain, out newAudioSetting) &&
                int.TryParse(newAudioSetting.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int maxGain) &&
                caps.InternalParams.TryGetValue(ParameterType.AudioInMinGain, out newAudioSetting) &&
                int.TryParse(newAudioSetting.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int minGain))
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Gain,
                    MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1000, minGain, maxGain, newGain)));
            }

            // Check if there is at least one parameter to set.
            if (parameters.Count > 1)
            {
                // Sends the changes as a single media/audioinput set request for this channel.
                SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.AudioInput, SunapiMsgAction.Set, parameters);
                SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

                yield return new SafeIterativeTask(() => this.m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                // A transport failure or an ErrorCode in the reply is only logged. ResetToOkStatus
                // keeps an audio input error from failing the surrounding set-config.
                if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                {
                    string errorDetails = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? string.Empty;
                    DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioEncoder: Could not set configuration on audio input stream. " + errorDetails);
                    responseMsg.ResetToOkStatus();
                }
            }
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioEncoder: Exit.");
        }

        /// <summary>
        /// Decides what to do with the audio decoder config of a channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="setConfigParams"></param>
        /// <param name="caps"></param>
        /// <param name="profileNumber"></param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> DoSetConfig_AudioDecoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps, int profileNumber)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioDecoder: Enter.");

            if (profileNumber < 1 || profileNumber >= this.m_profiles.Count)
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioDecoder: Profile number is out of bound.");
                yield break;
            }

            // The decoder path also updates the bound profile with AudioInputEnable true before
            // sending the audio output settings.
            yield return new SafeIterativeTask(() => DoSetConfig_VideoStream_VideoSettings(responseMsg, setConfigParams, caps, profileNumber, true));

            // Retrieve this channel before applying any settings.
            SunapiValuePairList parameters = new SunapiValuePairList()
            { ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, this.ChannelNumber) };

            // The decoding type is uppercased for the unit, e.g. g711 becomes G711.
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioFormat, out ParamValuePair paramPair))
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.DecodingType, paramPair.Value.ToUpperInvariant()));
            }

            // Same gain scaling as the encoder, using the AudioOutMaxGain and AudioOutMinGain
            // limits stored when the decoder caps were built.
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioOutGain, out paramPair) &&
                int.TryParse(paramPair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int newGain) &&
                caps.InternalParams.TryGetValue(ParameterType.AudioOutMaxGain, out paramPair) &&
                int.TryParse(paramPair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int maxGain) &&
                caps.InternalParams.TryGetValue(ParameterType.AudioOutMinGain, out paramPair) &&
                int.TryParse(paramPair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int minGain))
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Gain,
                    MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1000, minGain, maxGain, newGain)));
            }

            // Check if there is at least one parameter to set.
            if (parameters.Count > 1)
            {
                // Sends the changes as a single media/audiooutput set request.
                SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.AudioOutput, SunapiMsgAction.Set, parameters);
                SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

                yield return new SafeIterativeTask(() => this.m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                // A failure is logged and then cleared with ResetToOkStatus, as on the encoder
                // path.
                if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                {
                    string errorDetails = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? string.Empty;
                    DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioDecoder: Could not set configuration on audio input stream. " + errorDetails);
                    responseMsg.ResetToOkStatus();
                }
            }

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_AudioDecoder: Exit.");
        }

        /// <summary>
        /// Decides what to do with the video encoder config of a channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="setConfigParams"></param>
        /// <param name="caps"></param>
        /// <param name="profileNumber"></param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> DoSetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps, int profileNumber)
        {
            // Applies profile settings with AudioInputEnable false, then any hardware motion
            // settings. The motion step runs even when the profile step returns early, because a
            // yield break inside the nested iterator ends only that iterator.
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_VideoStream: Enter.");

            // The range check runs before either step. It also protects the direct indexing done
            // by DoSetConfig_VideoStream_VideoSettings.
            if (profileNumber < 1 || profileNumber >= this.m_profiles.Count)
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_VideoStream: Profile number is out of bound.");
                yield break;
            }

            // Retrieve the corresponding profile, that contain default information from the device.
            yield return new SafeIterativeTask(() => this.DoSetConfig_VideoStream_VideoSettings(responseMsg, setConfigParams, caps, profileNumber, false));

            // Motion settings are handled independently of the video profile.
            yield return new SafeIterativeTask(() => this.DoSetConfig_VideoStream_HardwareMotion(responseMsg, setConfigParams));

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_VideoStream: Exit.");
        }

        /// <summary>
        /// Decides what to do with the video encoder config related to video settings.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="setConfigParams"></param>
        /// <param name="caps"></param>
        /// <param name="profileNumber"></param>
        /// <param name="fEnableAudio"></param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> DoSetConfig_VideoStream_VideoSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps, int profileNumber, bool fEnableAudio)
        {
            // Retrieve the corresponding profile, that contain default information from the device.
            SunapiProfile currentProfile = this.m_profiles[profileNumber];
            // Changes are made on a copy, so the cached entry keeps the unit's last known state
            // until the update is accepted. This method indexes m_profiles directly and relies on
            // the callers' range checks.
            SunapiProfile newProfile = new SunapiProfile(currentProfile);
            // Multicast is forced on for every update. GetParamList sends it only together with a
            // non-null address and a non-zero port.
            newProfile.MulticastEnabled = true;

            // Always try to set AudioInputEnable, since video encoder streams will always require this to be enabled during the creation process
            newProfile.AudioInputEnable = fEnableAudio;

            // Determine if parameters were specified to change some values of the new profile. If no parameter were specified, then Update() will return false.
            if (newProfile.Update(setConfigParams.Params))
            {
                // A Compression value on the 0–100 extension scale replaces newProfile.Compression
                // after conversion into the SupportCompressionMin–SupportCompressionMax range
                // stored in the entity's internal parameters. If any of the three values fails to
                // parse, the value set by Update remains.
                if (setConfigParams.Params.Contains(ParameterType.Compression))
                {
                    int supportCompressionMax = 0;
                    int supportCompressionMin = 0;
                    int newCompression = 0;

                    if (setConfigParams.Params.TryGetValue(ParameterType.Compression, out ParamValuePair compressionValuePair) &&
                        compressionValuePair.TryGetIntValue(ref newCompression) &&
                        caps.InternalParams.TryGetValue(ParameterType.SupportCompressionMax, out ParamValuePair supportCompressionMaxValuePair) &&
                        supportCompressionMaxValuePair.TryGetIntValue(ref supportCompressionMax) &&
                        caps.InternalParams.TryGetValue(ParameterType.SupportCompressionMin, out ParamValuePair supportCompressionMinValuePair) &&
                        supportCompressionMinValuePair.TryGetIntValue(ref supportCompressionMin))
                    {
                        newProfile.Compression = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, supportCompressionMin, supportCompressionMax, newCompression);
                    }
                }

                // Only a differing profile leads to a request, and GetParamList then lists just
                // the fields that changed.
                if (currentProfile != newProfile)
                {
                    SunapiValuePairList parameters = GetParamList(newProfile, currentProfile);

                    // A list of exactly two entries holds only Channel and Profile, meaning
                    // nothing the unit would change, so no request is sent.
                    if (parameters.Count == 2)
                    {
                        yield break;
                    }

                    // Sends one media/videoprofile update request containing only the changed
                    // fields.
                    SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.VideoProfile, SunapiMsgAction.Update, parameters);
                    SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
                    yield return new SafeIterativeTask(() => this.m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                    if (responseMsg.IsOk())
                    {
                        // An ErrorCode in an OK transport reply means the unit reported an error,
                        // so the cached profile is reloaded from the unit rather than replaced by
                        // newProfile.
                        if (internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                        {
                            yield return new SafeIterativeTask(() => GetCurrentProfilesEx(responseMsg, profileNumber));
                        }
                        else
                        {
                            // Caches the new profile so later comparisons start from the values
                            // just sent.
                            this.m_profiles[profileNumber] = newProfile;
                        }

                        // The restart flag is set after any OK transport reply, whether or not the
                        // unit reported an error code, and only when the response carries
                        // OnSetConfigParams.
                        if (responseMsg.ResponseParams is OnSetConfigParams onSetConfigParams)
                        {
                            // A stream restart is required to have the new configuration to be taken into account since we are modifying the multicast.
                            onSetConfigParams.StreamNeedsToBeRestarted = true;
                        }
                    }
                    else
                    {
                        // After a transport failure, the cache stays unchanged and no restart is
                        // requested.
                        DebugTrace.Warning(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::DoSetConfig_VideoStream: Failed to set new config.");
                    }
                }
            }
        }

        /// <summary>
        /// Decides what to do with the video encoder config related to motion detection.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="setConfigParams"></param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> DoSetConfig_VideoStream_HardwareMotion(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Motion settings are forwarded only when an HwMdParam parameter is present.
            if (setConfigParams.Params.Contains(ParameterType.HwMdParam))
            {
                yield return new SafeIterativeTask(() => this.m_motionDetection.ApplyMotionConfig(responseMsg, setConfigParams));
            }
        }

        /// <summary>
        /// Generates a parameter list that contains all elements that changed between the new and old profile.
        /// </summary>
        /// <param name="newProfile"></param>
        /// <param name="oldProfile"></param>
        /// <returns></returns>
        protected virtual SunapiValuePairList GetParamList(SunapiProfile newProfile, SunapiProfile oldProfile)
        {
            // Channel and Profile always come first, so a result of Count 2 means nothing changed.
            // The profile number is taken from the old profile, the entry stored at that index.
            SunapiValuePairList parameters = new SunapiValuePairList();
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, this.ChannelNumber));
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Profile, oldProfile.Number));

            // AudioInputEnable is included only when the unit supports it and the value changed.
            // For example, a video stream set-config on a profile that currently has audio on
            // sends false.
            if (m_audioInputEnableSupported && (newProfile.AudioInputEnable != oldProfile.AudioInputEnable))
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.AudioInputEnable, newProfile.AudioInputEnable));
            }

            if (newProfile.Bitrate != oldProfile.Bitrate)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Bitrate, newProfile.Bitrate));
            }

            // BitrateControl is never sent for MJPEG, even when it changed. Its value is built
            // with the codec name as an extra argument, as GovLength is.
            if (newProfile.BitrateControl != oldProfile.BitrateControl && newProfile.Codec != CodecType.MJPEG)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.BitrateControl, newProfile.BitrateControl, newProfile.Codec.ToString()));
            }

            if (newProfile.Compression != oldProfile.Compression)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Compression, newProfile.Compression));
            }

            if (newProfile.FrameRate != oldProfile.FrameRate)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.FrameRate, newProfile.FrameRate));
            }

            if (newProfile.GovLength != oldProfile.GovLength)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.GovLength, newProfile.GovLength, newProfile.Codec.ToString()));
            }

            if (newProfile.Resolution != oldProfile.Resolution)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Resolution, newProfile.Resolution));
            }

            // Multicast Address, Enabled and Port must be set together otherwise port erratically change between the one given and a random one.
            if ((newProfile.MulticastAddress != null) && (newProfile.MulticastPort != 0) &&
                ((newProfile.MulticastAddress != oldProfile.MulticastAddress) || (newProfile.MulticastEnabled != oldProfile.MulticastEnabled) || (newProfile.MulticastPort != oldProfile.MulticastPort)))
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.MulticastAddress, newProfile.MulticastAddress));
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.MulticastEnabled, newProfile.MulticastEnabled ? "True" : "False"));
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.MulticastPort, newProfile.MulticastPort));
            }

            return parameters;
        }

        /// <summary>
        /// Create the streams for a given codec.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributesExplorer"></param>
        /// <param name="cgiExplorer"></param>
        /// <param name="defaultConfigs"></param>
        /// <param name="codec"></param>
        /// <param name="nbStreams"></param>
        /// <param name="matchedProfiles"></param>
        /// <param name="videoEncoderCaps"></param>
        /// <returns></returns>
        IEnumerator<ITask> CreateStreamsForCodec(ResponseMsg responseMsg, SunapiXmlExplorer attributesExplorer, SunapiXmlExplorer cgiExplorer, Dictionary<CodecType, EntityCapsConfiguration> defaultConfigs, CodecType codec, int nbStreams, List<int> matchedProfiles, EntityCapsConfiguration videoEncoderCaps)
        {
            // Streams are numbered from 1 for each codec. An nbStreams of 0 creates none and never
            // reads defaultConfigs for that codec, but any codec with a non-zero count must have
            // an entry there.
            for (int streamNb = 1; streamNb <= nbStreams; ++streamNb)
            {
                var streamConfig = new EntityCapsConfiguration(defaultConfigs[codec]);

                // Profile binding runs first, so Internal_ProfileNumber is recorded before the
                // supported-value lists are filled.
                yield return new SafeIterativeTask(() => MatchProfileToStream(responseMsg, streamConfig, codec, streamNb, false));

                // For example, the second H264 stream is named "Video Stream H264-2".
                streamConfig.Name = $"Video Stream {codec}-{streamNb}";

                // Each helper fills one supported-value list from the same CGI description. Gov
                // lengths and bitrate are looked up per codec.
                SunapiHelpers.UpdateSupportedResolutions(cgiExplorer, streamConfig);
                SunapiHelpers.UpdateSupportedFramerates(cgiExplorer, streamConfig);
                SunapiHelpers.UpdateSupportedGovLengths(cgiExplorer, streamConfig, codec);
                SunapiHelpers.UpdateSupportedQuality(cgiExplorer, streamConfig);
                // Connection and controller types come from this channel's media Support node with
                // both flags set to true, which is re-read for each stream.
                SunapiHelpers.UpdateSupportedConnectionAndControllerTypes(attributesExplorer.GetElement($"./group[@name='Media']/category[@name='Support']/channel[@number='{this.ChannelNumber}']"),
                  streamConfig, true, true, this.DeviceType);
                SunapiHelpers.UpdateSupportedBitrate(cgiExplorer, streamConfig, codec);
                SunapiHelpers.UpdateSoftwareMotionSupport(streamConfig);

                streamConfig.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, this.ChannelNumber);

                // The current codec only support one instance.
                streamConfig.NumberOfInstances = 1;
                // Each stream is added as a sub-entity of the encoder entity, not directly to the
                // unit's caps builder.
                streamConfig.NumberOfInstancesSpecified = true;

                // The config have been properly updated. We create a sub-stream with this config
                videoEncoderCaps.SubEntitiesCapsConfiguration.Add(streamConfig);
            }
        }

        /// <summary>
        /// Can be overriden by child classes to obtain specific behaviors for which streams to create first
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="streamConfig"></param>
        /// <param name="codec"></param>
        /// <param name="streamNb"></param>
        /// <param name="fIsAudioProfile"></param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> MatchProfileToStream(ResponseMsg responseMsg, EntityCapsConfiguration streamConfig, CodecType codec, int streamNb, bool fIsAudioProfile)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::MatchProfileToStream: Enter.");

            // Find the first profile matching this codec type.
            SunapiProfile streamProfile = m_profiles.First((SunapiProfile profile) => (profile != null) && profile.Codec.Equals(codec));
            // Needs at least one cached, non-null profile with this codec, because First throws
            // InvalidOperationException if there is none. That profile's name is the prefix for
            // video streams; audio always uses "AUDIO".
            string profilePrefix = fIsAudioProfile ? "AUDIO" : streamProfile.Name;
            string sanitizedPrefix = ProfileNameAcceptableCharactersRegex.Replace(profilePrefix, string.Empty);

            // Stream 1 keeps the prefix unsanitized; later streams use the sanitized prefix
            // followed by S and the number. A first profile named "Main-1" gives "Main-1" for
            // stream 1 and "Main1S3" for stream 3.
            string profileName = streamNb != 1 ? $"{sanitizedPrefix}S{streamNb}" : profilePrefix;

            // Check if a profile of the same name exists
            SunapiProfile existingProfile = m_profiles.Find((profile) => profile?.Name?.Equals(profileName) ?? false);

            // Profile already exists on unit
            if (existingProfile != null)
            {
                // Lookup is by exact, case-sensitive name across every cached profile, so a
                // profile created by an earlier caps pass is reused instead of being created
                // again.
                streamConfig.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ProfileNumber, existingProfile.Number);
            }
            // Profile doesn't exists. Needs to be created on unit
            else
            {
                var errorCode = new SunapiErrorCodeWrapper();
                // The wrapper starts at Unknown, and CreateNewProfileOnUnit leaves that value on
                // success. It also stays Unknown when the reply holds neither a profile number nor
                // an error code, in which case no profile number is stored.
                errorCode.ErrorCode = SunapiErrorCode.Unknown;

                yield return new SafeIterativeTask(() => CreateNewProfileOnUnit(responseMsg, streamConfig, codec, profileName, errorCode));

                // If list was full, try to delete an unused profile
                if (errorCode.ErrorCode == SunapiErrorCode.ListIsFull)
                {
                    DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid,
                        "SunapiChannel::MatchProfileToStream: Profile list is full. Will attempt to delete and add a new profile.");

                    // Candidates are the numbers 1 to Count-1 that are not yet bound in this pass.
                    // With 11 slots and used {1, 3}, the candidates are 2 and 4 through 10, tried
                    // in ascending order.
                    IList<int> deletableProfiles = Enumerable.Range(1, m_profiles.Count - 1).Except(m_usedProfiles).ToList();

                    bool profileDeleted = false;

                    // Iterate through the unused profiles and stop at the first one the unit removes.
                    foreach (int i in deletableProfiles)
                    {
                        SunapiValuePairList parameters = new SunapiValuePairList();

                        parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, ChannelNumber));
                        parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Profile, i));

                        SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.VideoProfile, SunapiMsgAction.Remove, parameters);
                        SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
                        // Sends one media/videoprofile remove request per candidate and stops at
                        // the first one the unit accepts without an ErrorCode.
                        yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                        // Determine if delete was successful
                        if (responseMsg.IsOk() && !internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                        {
                            profileDeleted = true;
                            break;
                        }
                    }

                    if (profileDeleted)
                    {
                        // Try to add a new profile again
                        errorCode.ErrorCode = SunapiErrorCode.Unknown;
                        // After a successful delete, profile creation is tried exactly once more;
                        // there is no further deletion round.
                        yield return new SafeIterativeTask(() => CreateNewProfileOnUnit(responseMsg, streamConfig, codec, profileName, errorCode));

                        // After a successful delete, a second failure aborts before the profile
                        // number is recorded as used. A success leaves the Unknown set above.
                        if (errorCode.ErrorCode != SunapiErrorCode.Unknown)
                        {
                            DebugTrace.Warning(this.m_unitInfo.DriverName, this.m_unitInfo.Guid,
                                $"SunapiChannel::MatchProfileToStream: Failed to create profile {profileName} for a second time in a row. Aborting this stream.");
                            yield break;
                        }
                    }
                    else
                    {
                        // If no candidate could be removed, the method returns at once, skipping
                        // the used-profile bookkeeping and the status reset below.
                        DebugTrace.Warning(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"SunapiChannel::MatchProfileToStream: Couldn't make space for profile {profileName}. Stream won't be created.");
                        yield break;
                    }
                }
                else if (errorCode.ErrorCode != SunapiErrorCode.Unknown)
                {
                    // Any other creation error is only logged and the method continues. No profile
                    // number was stored on that path, so nothing is added to m_usedProfiles.
                    DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::MatchProfileToStream: Error occurred: " + errorCode.ErrorCode);
                }
            }

            // Whether the profile was reused or just created, its number is recorded as used so
            // the free-a-slot path will not delete it. The local variable holds the profile
            // number, not a channel number.
            if (streamConfig.InternalCapabilities.TryGetValue(ParameterType.Internal_ProfileNumber, out var channelNumberValue))
            {
                m_usedProfiles.Add(int.Parse(channelNumberValue.Value));
            }

            // Resets the response to OK, so a failed create or delete earlier in this method does
            // not fail the caps building that called it.
            responseMsg.ResetToOkStatus();
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::MatchProfileToStream: Exit.");
        }

        /// <summary>
        /// Call to server to create a new profile with specified parameters
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="streamConfig"></param>
        /// <param name="codec"></param>
        /// <param name="profileName"></param>
        /// <returns></returns>
        IEnumerator<ITask> CreateNewProfileOnUnit(ResponseMsg responseMsg, EntityCapsConfiguration streamConfig, CodecType codec, string profileName, SunapiErrorCodeWrapper errorCode)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiChannel::CreateNewProfileOnUnit: Enter.");

            SunapiValuePairList parameters = new SunapiValuePairList();

            // The add request carries only channel, name and codec; the unit fills in the
            // remaining profile fields with its defaults.
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, ChannelNumber));
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Name, profileName));
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.EncodingType, codec));

            SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.VideoProfile, SunapiMsgAction.Add, parameters);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            // On an OK transport reply, a Profile value is the number of the new profile, and it
            // must lie between 1 and Count-1 to be accepted. For example, 12 with 11 slots is
            // treated as UnknownError.
            if (responseMsg.IsOk())
            {
                // New profile was created successfully
                if (internalResponseMsg.Params.Contains(SunapiMsgParam.Profile))
                {
                    int createdProfile;
                    if (int.TryParse(internalResponseMsg.Params.GetValue(SunapiMsgParam.Profile), out createdProfile) &&
                        createdProfile > 0 && createdProfile < m_profiles.Count)
                    {
                        // Refresh this profile to have default parameters.
                        yield return new SafeIterativeTask(() => GetCurrentProfilesEx(responseMsg, createdProfile));

                        streamConfig.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ProfileNumber, createdProfile);
                    }
                    else
                    {
                        errorCode.ErrorCode = SunapiErrorCode.UnknownError;
                        DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::CreateNewProfileOnUnit: Profile number returned by unit is not an integer.");
                    }
                }
                else if (internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                {
                    // The unit's error string is converted by StringToErrorCode. A ListIsFull
                    // result is what sends MatchProfileToStream down its delete-and-retry path.
                    errorCode.ErrorCode = SunapiHelpers.StringToErrorCode(internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorCode));
                }
            }
            else
            {
                // A transport failure sets UnknownError, and the status code and details from the
                // response are logged.
                errorCode.ErrorCode = SunapiErrorCode.UnknownError;
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid,
                    "SunapiChannel::CreateNewProfileOnUnit: Failed to create a new profile. " + responseMsg.ResponseParams.StatusCode + ": " + responseMsg.ResponseParams.StatusDetails);
            }

            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::CreateNewProfileOnUnit: Exit.");
        }

        /// <summary>
        /// Synchronously retrieve the list of existing video stream configuration on this channel.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public IEnumerator<ITask> GetCurrentProfiles(ResponseMsg responseMsg, SunapiXmlExplorer attributes)
        {
            // MaxProfile from this channel's media Limit node sets how many profile slots the
            // cache gets.
            attributes.GetAttributeValue($"./group[@name='Media']/category[@name='Limit']/channel[@number='{this.ChannelNumber}']/attribute[@name='MaxProfile']", out int maxProfile);

            // Allocates MaxProfile+1 null slots so profile numbers index the list directly and
            // slot 0 is never used; MaxProfile 10 gives slots 0 to 10. Clearing m_usedProfiles at
            // the same time starts a fresh binding pass.
            this.m_profiles = new List<SunapiProfile>(maxProfile + 1);
            this.m_profiles.AddRange(Enumerable.Repeat(null as SunapiProfile, maxProfile + 1)); // Make sure that profile #0 is invalid. This is the way this unit works.
            this.m_usedProfiles = new List<int>();

            // Loads every profile of the channel in one view request.
            yield return new SafeIterativeTask(() => GetCurrentProfilesEx(responseMsg));
        }

        /// <summary>
        /// Fills profile slots from a media/videoprofile view request: all profiles of the channel
        /// when no number is given, or only the requested one. Slots the unit does not report keep
        /// their earlier content.
        /// </summary>
        protected IEnumerator<ITask> GetCurrentProfilesEx(ResponseMsg responseMsg, int? profileNumber = null)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetCurrentProfiles: Enter.");

            SunapiValuePairList parameters = new SunapiValuePairList() { ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, this.ChannelNumber) };
            if (profileNumber.HasValue)
            {
                // Adding Profile limits the reply to that single profile, which is how a single
                // entry is refreshed after an update error or after creation.
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Profile, profileNumber));
            }

            SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.VideoProfile, SunapiMsgAction.View, parameters);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

            yield return new SafeIterativeTask(() => this.m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            // The cache is touched only when the transport status is OK and the reply has no
            // ErrorCode.
            if (responseMsg.IsOk() && !internalResponseMsg.Params.Contains(SunapiMsgParam.ErrorCode))
            {
                try
                {
                    // Reply values with exactly two format items are read as (channel, profile),
                    // and those for this channel are grouped by profile number. For example, a
                    // value with format items 1 and 3 on channel 1 goes into group 3 and helps
                    // build profile 3.
                    foreach (var grouping in internalResponseMsg.Params.Where((p) => null != p.FormatItemValues && 2 == p.FormatItemValues.Length
                                    && int.Parse(p.FormatItemValues[0].ToString()) == this.ChannelNumber).GroupBy((p) => int.Parse(p.FormatItemValues[1].ToString())))
                    {
                        int index = grouping.Key;
                        List<SunapiValuePair> profileParams = grouping.ToList();
                        // Indexes outside 1 to Count-1 are logged and skipped, so a reply cannot
                        // grow the cache.
                        if (index > 0 && index < this.m_profiles.Count)
                        {
                            CreateProfile(index, profileParams, out SunapiProfile newProfile);
                            this.m_profiles[index] = newProfile;
                        }
                        else
                        {
                            DebugTrace.Warning(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetCurrentProfiles: Received an profile index outside of bound.");
                        }
                    }
                    DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetCurrentProfiles: Exit.");
                    // Returning here keeps the Exit line below from being logged twice on the
                    // success path.
                    yield break;
                }
                catch (Exception)
                {
                    // A parse failure inside the query ends the loop. Profiles stored before the
                    // failure stay in the cache, and the rest keep their earlier content.
                    DebugTrace.Warning(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetCurrentProfiles: Failed to parse properly the profile. Skipping it (will create a new one).");
                }
            }
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::GetCurrentProfiles: Exit.");
        }

        /// <summary>
        /// Create a profile from a list of parameters.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="profileParams"></param>
        /// <param name="profile"></param>
        protected virtual void CreateProfile(int index, List<SunapiValuePair> profileParams, out SunapiProfile profile)
        {
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::CreateProfile: Enter.");
            // The caller always receives this blank profile unless every required field below
            // parses. On any exception the blank one is returned, and GetCurrentProfilesEx still
            // stores it in the slot.
            profile = new SunapiProfile();
            SunapiProfile tempProfile = new SunapiProfile();
            try
            {
                SunapiValuePairList parameters = new SunapiValuePairList();
                parameters.AddRange(profileParams);

                if (m_audioInputEnableSupported)
                {
                    // Parsed only when the unit supports AudioInputEnable; bool.Parse accepts
                    // "True" and "False" in any letter case.
                    tempProfile.AudioInputEnable = bool.Parse(parameters.GetValue(SunapiMsgParam.AudioInputEnable));
                }
                // Numbers are parsed with NumberStyles.Any under the invariant culture, so the
                // result does not depend on the machine's regional settings.
                tempProfile.Bitrate = int.Parse(parameters.GetValue(SunapiMsgParam.Bitrate), NumberStyles.Any, CultureInfo.InvariantCulture);
                // Enum.Parse ignores case here, so "H264" and "h264" both give CodecType.H264. An
                // unknown codec name throws, and the blank profile is returned.
                tempProfile.Codec = (CodecType)Enum.Parse(typeof(CodecType), parameters.GetValue(SunapiMsgParam.EncodingType), true);
                tempProfile.Compression = int.Parse(parameters.GetValue(SunapiMsgParam.Compression), NumberStyles.Any, CultureInfo.InvariantCulture);
                tempProfile.FrameRate = int.Parse(parameters.GetValue(SunapiMsgParam.FrameRate), NumberStyles.Any, CultureInfo.InvariantCulture);
                tempProfile.MulticastAddress = parameters.GetValue(SunapiMsgParam.MulticastAddress);
                tempProfile.MulticastEnabled = bool.Parse(parameters.GetValue(SunapiMsgParam.MulticastEnabled));
                tempProfile.MulticastPort = int.Parse(parameters.GetValue(SunapiMsgParam.MulticastPort), NumberStyles.Any, CultureInfo.InvariantCulture);
                tempProfile.Name = parameters.GetValue(SunapiMsgParam.Name);
                // The number comes from the grouping key, not from the reply values, so it always
                // matches the slot the profile is stored in.
                tempProfile.Number = index;
                tempProfile.Resolution = parameters.GetValue(SunapiMsgParam.Resolution);

                // BitrateControl and GovLength are optional, and if they are absent the profile's
                // own values remain.
                if (parameters.Contains(SunapiMsgParam.BitrateControl))
                {
                    tempProfile.BitrateControl = parameters.GetValue(SunapiMsgParam.BitrateControl);
                }
                if (parameters.Contains(SunapiMsgParam.GovLength))
                {
                    tempProfile.GovLength = int.Parse(parameters.GetValue(SunapiMsgParam.GovLength), NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                profile = tempProfile;
            }
            catch (Exception e)
            {
                DebugTrace.Error(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, $"Exception occurred while creating profile: {e.Message}");
            }
            DebugTrace.Info(this.m_unitInfo.DriverName, this.m_unitInfo.Guid, "SunapiChannel::CreateProfile: Exit.");
        }

        /// <summary>
        /// Lowercase, because every codec name read from the unit is lowercased before it is
        /// compared with this list.
        /// </summary>
        protected static readonly string[] SupportedAudioFormats = { "aac", "g711" };

        /// <summary>
        /// Returns if this channel have at least one video profile that is valid.
        /// </summary>
        /// <returns></returns>
        public bool IsAnyProfileValid()
        {
            // True when any cached profile is non-null and has a codec whose numeric value is not
            // 0. Null slots count as invalid, and m_profiles must already be allocated.
            return this.m_profiles.Any((p) => (p != null) && ((int)p.Codec != 0));
        }

        /// <summary>
        /// Get the number of streams for each codec type.
        /// </summary>
        /// <param name="encodingsSupported"></param>
        /// <param name="nbH264"></param>
        /// <param name="nbMpeg4"></param>
        /// <param name="nbMjpeg"></param>
        static void GetNumberOfStreams(List<string> encodingsSupported, out int nbH264, out int nbMpeg4, out int nbMjpeg)
        {
            // Fixed table: h264 and mjpeg give 4 H264 and 2 MJPEG; h264 alone gives 5 H264. H264
            // takes priority, so when it is listed MPEG4 gets no streams. mpeg4 and mjpeg give 4
            // MPEG4 and 2 MJPEG; mpeg4 alone gives 5 MPEG4. When neither h264 nor mpeg4 is listed,
            // 5 MJPEG streams are assigned, whether or not mjpeg is listed.
            nbH264 = 0;
            nbMpeg4 = 0;
            nbMjpeg = 0;
            bool h264 = encodingsSupported.Contains("h264");
            bool mpeg4 = encodingsSupported.Contains("mpeg4");
            bool mjpeg = encodingsSupported.Contains("mjpeg");

            if (h264)
            {
                if (mjpeg)
                {
                    nbH264 = 4;
                    nbMjpeg = 2;
                }
                else
                {
                    nbH264 = 5;
                }
                return;
            }
            else if (mpeg4)
            {
                if (mjpeg)
                {
                    nbMpeg4 = 4;
                    nbMjpeg = 2;
                }
                else
                {
                    nbMpeg4 = 5;
                }
                return;
            }
            nbMjpeg = 5;
        }

        /// <summary>
        /// Checks the correct profile config association, depending on setConfigParams
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private bool IsCorrectProfileInstance(EntityCapsConfiguration c)
        {
            // Returns true only when the entity carries Internal_ChannelNumber equal, as a string,
            // to this channel's number. Entities without that parameter never match.
            if (c.InternalCapabilities.TryGetValue(ParameterType.Internal_ChannelNumber, out ParamValuePair p))
            {
                return (p.Value == ChannelNumber.ToString());
            }
            return false;
        }

        /// <summary>
        /// C# iterator methods cannot take ref or out parameters, so this reference type carries
        /// the error code out of CreateNewProfileOnUnit back to MatchProfileToStream.
        /// </summary>
        protected class SunapiErrorCodeWrapper
        {
            public SunapiErrorCode ErrorCode { get; set; }
        }

        #endregion Protected Methods

        /// <summary>
        /// Checks the correct source channel
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool IsCorrectVideoSourceInstance(EntityCapsConfiguration p)
        {
            // Same string comparison of Internal_ChannelNumber against this channel's number;
            // entities without the parameter give false.
            if (p.InternalCapabilities.TryGetValue(ParameterType.Internal_ChannelNumber, out ParamValuePair paramSource))
            {
                return (paramSource.Value == ChannelNumber.ToString());
            }
            return false;
        }
    }
}
