/*
 * Specializes the ONVIF Media1 and Media2 clients for Hanwha/Samsung units. Both clients send any
 * video-stream configuration that includes motion detection to a delegate supplied by the caller.
 * After the base class discovers capabilities, both also set the motion detection capability of
 * the first video encoder sub-entity to 0. After base video entity discovery, the Media1 client
 * reads SUNAPI video profiles over HTTP, follows each event profile to its encoder profile, and
 * drops from the shared encoder configuration list any configuration held by a Media1 profile of
 * the same name. It can also give the audio profiles named in an entity's parameters the
 * smallest-resolution encoder configuration, using ONVIF GetProfiles and SetProfile. Steps run as
 * CCR iterator tasks that report through responseMsg, and most failures are logged and end the
 * step early.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using ONVIFUnitDriver;
using ONVIFUnitDriver.MediaClient;
using SunapiCommon.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver.MediaClient
{
    using Media = OnvifServicesLatest.Media;
    using Media2 = OnvifServicesLatest.Media2;

    /// <summary>
    /// Media1 client that adds motion detection routing, event-profile encoder pruning and
    /// audio-profile encoder reassignment to the base ONVIF behaviour.
    /// </summary>
    internal class SamsungMedia1Client : Media1Client
    {
        #region Delegates
        /// <summary>
        /// Coroutine the owner supplies to apply motion detection settings, run in place of the
        /// base stream configuration.
        /// </summary>
        public delegate IEnumerator<ITask> ApplyMotionConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams);
        #endregion Delegates

        #region Fields
        /// <summary>
        /// Set once by either constructor and invoked only from SetConfig_VideoStream.
        /// </summary>
        private readonly ApplyMotionConfig m_applyMotionConfig;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Overload taking the generic MediaCapabilities; the base class is built from these and
        /// the delegate is stored as given.
        /// </summary>
        public SamsungMedia1Client(Guid unitGuid, EntityCapsBuilder capsBuilder, DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams, MediaCapabilities mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive,
            ApplyMotionConfig applyMotionConfig)
            :
            base(unitGuid, capsBuilder, dispatcherQueue, connectParams, mediaCapabilities, keepCurrentSessionTransactionAlive)
        {
            m_applyMotionConfig = applyMotionConfig;
        }

        /// <summary>
        /// Overload for a known service address with ONVIF Media capabilities; it otherwise behaves
        /// like the first constructor.
        /// </summary>
        public SamsungMedia1Client(Guid unitGuid, EntityCapsBuilder capsBuilder, DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams, string XAddr, Media.Capabilities mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive,
            ApplyMotionConfig applyMotionConfig)
            :
            base(unitGuid, capsBuilder, dispatcherQueue, connectParams, XAddr, mediaCapabilities,
                keepCurrentSessionTransactionAlive)
        {
            m_applyMotionConfig = applyMotionConfig;
        }
        #endregion Constructors

        #region Public methods
        /// <summary>
        /// Runs base discovery first, so m_videoEncoderConfigList and m_profilesDict are filled
        /// before any event-profile encoder is removed from them.
        /// </summary>
        protected override IEnumerator<ITask> GetVideoEntities(ResponseMsg responseMsg)
        {
            DebugTrace.Info("Hanwha/Samsung", m_unitGuid, $"{nameof(SamsungMedia1Client)}::{nameof(GetVideoEntities)}: Entry.");

            yield return new SafeIterativeTask(() => base.GetVideoEntities(responseMsg));

            if(responseMsg.IsOk())
            {
                // Pruning runs only when base discovery succeeded; with a failed response the
                // encoder list is left as the base built it.
                yield return new SafeIterativeTask(() => RemoveVECUsedForEmailProfile(responseMsg));
                // Pruning is best-effort: a failed SUNAPI read inside it must not fail the video
                // entity discovery that already succeeded.
                responseMsg.ResetToOkStatus();
            }

            DebugTrace.Info("Hanwha/Samsung", m_unitGuid, $"{nameof(SamsungMedia1Client)}::{nameof(GetVideoEntities)}: Exit.");
        }

        /// <summary>
        /// Lets the base compute stream caps, then overrides the motion detection capability on the
        /// resulting encoder sub-entity.
        /// </summary>
        public override IEnumerator<ITask> GetVideoStreamSpecificCaps(ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => base.GetVideoStreamSpecificCaps(responseMsg));

            var encoders = m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder).ToList();
            // More than one encoder is only logged; the code still updates the first one and
            // leaves the others untouched.
            if (encoders.Count > 1)
            {
                DebugTrace.Error("Hanwha/Samsung", m_unitGuid,
                    $"{nameof(SamsungMedia1Client)}::{nameof(GetVideoStreamSpecificCaps)}: Shouldn't have more than 1 video encoder for a Samsung unit. Motion detection capabilities may be wrong.");
            }
            if (encoders.Any())
            {
                // UpdateOrAdd sets the value whether or not the base added the parameter; with no
                // encoder entries nothing is written.
                encoders.First().InternalCapabilities.UpdateOrAdd(ParameterType.MotionDetectionCapabilities, 0);
            }
        }

        /// <summary>
        /// Routes the whole request either to the motion delegate or to the base, never both.
        /// </summary>
        public override IEnumerator<ITask> SetConfig_VideoStream(
            ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            DebugTrace.Info("Hanwha/Samsung", m_unitGuid,
                $"{nameof(SamsungMedia1Client)}::{nameof(SetConfig_VideoStream)}: Enter.");

            // If MotionDetection is among the parameters, the delegate gets the full
            // SetConfigParams and the base never sees any other parameter sent in the same call.
            if (setConfigParams.Params.Contains(ParameterType.MotionDetection))
            {
                yield return new SafeIterativeTask(() => m_applyMotionConfig(responseMsg, setConfigParams));
            }
            else
            {
                yield return new SafeIterativeTask(() => base.SetConfig_VideoStream(responseMsg, setConfigParams, caps));
            }

            DebugTrace.Info("Hanwha/Samsung", m_unitGuid,
                $"{nameof(SamsungMedia1Client)}::{nameof(SetConfig_VideoStream)}: Exit.");
        }

        /// <summary>
        /// Gives each audio profile named in caps the smallest-resolution encoder configuration
        /// from m_videoEncoderConfigList, via GetProfiles, per-configuration
        /// GetVideoEncoderConfigurationOptions and SetProfile. It returns early, unchanged, when
        /// tokens, profiles or a usable configuration are missing.
        /// </summary>
        internal IEnumerator<ITask> ReduceVideoEncoderConfigurationInAudioProfiles(ResponseMsg responseMsg, EntityCaps caps)
        {
            // AudioOutChannelsRef holds a comma-separated list of profile tokens; for example
            // "a,b" gives two tokens, and a missing parameter gives null.
            var audioProfiles = caps.InternalParams.TryGetValue(ParameterType.AudioOutChannelsRef,
                out ParamValuePair audioProfileTokensCsvPair)
                ? audioProfileTokensCsvPair.Value.Split(',')
                : null;

            if (audioProfiles == null)
            {
                //Should never happen because the Audio Output Device has this parameter, and at least one Audio Output Device must exist
                DebugTrace.Error("Hanwha/Samsung", m_unitGuid,
                    $"{nameof(SamsungMedia1Client)}::{nameof(ReduceVideoEncoderConfigurationInAudioProfiles)}: Audio profiles not found.");
                yield break;
            }

            // One ONVIF media client is used for every call below and is disposed when the block
            // exits, including on an early yield break.
            using (var mediaClient = new Media.OnvifMediaServices(m_mediaService))
            {
                mediaClient.InitializationParams = m_mediaService.ConnectParams;
                mediaClient.Timeout = ClientBuilder.OnvifWCFSendTimeout;

                OnvifServicesLatest.Profile[] profiles = null;
                // Service exceptions are written into responseMsg, which is why IsOk is checked
                // right after the call.
                Handler<Exception> onException = exception =>
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                // The profiles array is filled by the callback, so it stays null if the call
                // produced no result.
                yield return new SafeIterativeTask(() => mediaClient.GetProfiles(_ => profiles = _, onException));

                if (!responseMsg.IsOk()) yield break;

                // Keeps only device profiles whose token is in the parameter list; tokens with no
                // matching profile are ignored.
                var audioTokens = profiles?.Where(c => audioProfiles.Contains(c.token)).ToArray();
                if(audioTokens == null || !audioTokens.Any())
                {
                    DebugTrace.Error("Hanwha/Samsung", m_unitGuid,
                        $"{nameof(SamsungMedia1Client)}::{nameof(ReduceVideoEncoderConfigurationInAudioProfiles)}: Audio profiles not found.");
                    yield break;
                }

                //Find a video encoder configuration within the tolerance of recommended configurations for audio
                OnvifServicesLatest.VideoEncoderConfiguration vec = null;
                // Each configuration costs one options request, done in turn.
                foreach (var v in m_videoEncoderConfigList)
                {
                    OnvifServicesLatest.VideoEncoderConfigurationOptions videoEncoderConfigurationOptions = null;
                    yield return new SafeIterativeTask(() => mediaClient.GetVideoEncoderConfigurationOptions(v.token,
                        mediaClient.GetCurrentProfileToken(), (result) => videoEncoderConfigurationOptions = result?.Options));

                    // A configuration is skipped when the response is not OK or no options came
                    // back, so it can never become the chosen one.
                    if (!responseMsg.IsOk() || (videoEncoderConfigurationOptions == null)) continue;

                    // A configuration whose options report no H264 audio encoding entries is
                    // skipped, because Min and Max have no value for an empty sequence.
                    if (!videoEncoderConfigurationOptions.H264.AudioEncodingOptions.Any()) continue;
                    var lowRes = videoEncoderConfigurationOptions.H264.AudioEncodingOptions.Select(r => r.resolution.Height * r.resolution.Width).Min();
                    var highRes = videoEncoderConfigurationOptions.H264.AudioEncodingOptions.Select(r => r.resolution.Height * r.resolution.Width).Max();
                    var availableResolutions = videoEncoderConfigurationOptions.H264.ResolutionsAvailable.OrderByDescending(r => r.Height * r.Width).ToArray();
                    var configResult = availableResolutions.FirstOrDefault(r =>
                                        r.Height * r.Width <= (highRes + (0.4 * (highRes - lowRes)))
                                        );

                    var selectedConfResult = configResult ?? availableResolutions.First();
                    // The chosen configuration is the one with the smallest pixel area among those
                    // not skipped. For example, 1920x1080 (2073600) is replaced by 640x480
                    // (307200); on equal areas the earlier one stays.
                    if (vec == null || (vec.Resolution.Height * vec.Resolution.Width > v.Resolution.Height * v.Resolution.Width))
                    {
                        vec = v;
                        DebugTrace.Info(
                            "Hanwha/Samsung", m_unitGuid,
                            $"SamsungMedia1Client::ReduceVideoEncoderConfigurationInAudioProfiles: Candidate VEC: {vec.Name}, {vec.Resolution.Width}x{vec.Resolution.Height}, profile count {m_videoEncoderConfigList.Count}");
                    }
                }

                // Null here means every configuration was skipped, so the audio profiles are not
                // edited.
                if(vec == null)
                {
                    DebugTrace.Error("Hanwha/Samsung", m_unitGuid,
                        $"{nameof(SamsungMedia1Client)}::{nameof(ReduceVideoEncoderConfigurationInAudioProfiles)}: No VEC appropriate for audio found. Skipping editing of audio profiles.");
                    yield break;
                }

                // Each profile object is modified in place and sent whole with SetProfile, so its
                // other settings come from the GetProfiles result.
                foreach (var t in audioTokens)
                {
                    //Reconfigure audio profiles
                    t.VideoEncoderConfiguration = vec;
                    yield return new SafeIterativeTask(()=> mediaClient.SetProfile(t, new Action(() =>
                        {
                            // The notification is queued only through the success callback, so a
                            // profile that fails to update produces none.
                            MediaNotificationsContainer.AddMedia1ProfileEntityNotification(t);
                        })));

                    // A failed profile is logged and the loop goes on to the remaining profiles.
                    if (responseMsg.IsOk()) continue;
                    DebugTrace.Error(
                        "Hanwha/Samsung", m_unitGuid,
                        $"SamsungMedia1Client::ReduceVideoEncoderConfigurationInAudioProfiles: Failed to set Audio Profile '{t.token}' with VEC '{vec.token}'.");
                }
            }

            DebugTrace.Info("Hanwha/Samsung", m_unitGuid, $"{nameof(SamsungMedia1Client)}::{nameof(ReduceVideoEncoderConfigurationInAudioProfiles)}: Exit.");
        }

        /// <summary>
        /// Uses the SUNAPI CGI interface, because ONVIF does not expose the event profiles. It
        /// lists them, then for each reads its encoder profile and strips the encoder configuration
        /// that profile uses from m_videoEncoderConfigList.
        /// </summary>
        internal IEnumerator<ITask> RemoveVECUsedForEmailProfile(ResponseMsg responseMsg)
        {
            DebugTrace.Info("Hanwha/Samsung", m_unitGuid, $"{nameof(SamsungMedia1Client)}::{nameof(RemoveVECUsedForEmailProfile)}: Entry.");

            //Check connect parameters
            if (m_mediaService?.ConnectParams == null)
            {
                // Every later request is built from these connect parameters, so without them
                // nothing can be read.
                DebugTrace.Error("Hanwha/Samsung", m_unitGuid, $"{nameof(SamsungMedia1Client)}::{nameof(RemoveVECUsedForEmailProfile)}: No connect params found in media profile.");
                yield break;
            }

            //Get possible profile list
            List<Profile> profileList = null;
            // The profile list comes back through the callback; if it is never set, the count
            // check is skipped and pruning goes ahead.
            yield return new SafeIterativeTask(() => GetProfilesToCreate(
                m_videoSourceConfigList, (List<Profile> profilesToCreate) => { profileList = profilesToCreate; }));

            //If not enough VEC's, exit
            if (profileList != null && m_videoEncoderConfigList.Count <= profileList.Count)
            {
                // Removal needs more configurations than profiles to create; for example, 3
                // configurations and 3 profiles ends here and leaves all 3.
                DebugTrace.Error(
                    "Hanwha/Samsung", m_unitGuid,
                    $"SamsungMedia1Client::RemoveVECUsedForEmailProfile: Not enough VECs available to remove the one that is used by the Samsung Event profile. One stream will be limited to 5 fps.");
                yield break;
            }

            //Prepare SSM Get Profile request, since it's not wrapped in ONVIF
            var pageRetriever = new SunapiHttpPageRetriever();
            // A ViewParam request on the VideoProfile submenu with no extra parameters, filled
            // into internalResponseMsg.
            var requestMsg = new SunapiCgiRequestMsg(m_mediaService.ConnectParams,
                SunapiMsgCgi.ImageEnhancements, SunapiMsgSubmenu.VideoProfile, SunapiMsgAction.ViewParam, null);
            var internalResponseMsg = new SunapiHttpResponseMsg();

            //Read Samsung Event profile using SSM interface
            yield return new SafeIterativeTask(() => pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            //Check and update VEC for event profiles
            if (responseMsg.IsOk() && !internalResponseMsg.Params.Contains(SunapiMsgParam.ReturnValue))
            {
                // A reply carrying ReturnValue is treated as failure; otherwise every EventProfile
                // entry is processed in turn.
                var eventProfiles = internalResponseMsg.Params.FindAll(SunapiMsgParam.EventProfile);
                foreach (var eventProfile in eventProfiles)
                {
                    // Each event profile may remove configurations, so later iterations see the
                    // shortened list.
                    yield return new SafeIterativeTask(() => FindAndRemoveVECFromEventProfile(responseMsg, eventProfile));
                }
            }

            DebugTrace.Info("Hanwha/Samsung", m_unitGuid, $"{nameof(SamsungMedia1Client)}::{nameof(RemoveVECUsedForEmailProfile)}: Exit.");
        }

        /// <summary>
        /// Reads the encoder profile linked to one event profile and removes its configuration from
        /// the list.
        /// </summary>
        internal IEnumerator<ITask> FindAndRemoveVECFromEventProfile(
            ResponseMsg responseMsg, SunapiValuePair eventProfile)
        {
            //Check format for Role (index 0 - String getter)
            var eventRole = eventProfile.FormatItemValues.FirstOrDefault() as string;

            // Both the entry's value and its first format item must parse as integers, or nothing
            // is requested.
            if (int.TryParse(eventProfile.Value, out int eventProfileType)
                && int.TryParse(eventRole, out int requiredActionRole))
            {
                //Prepare SSM Get Profile request, since it's not wrapped in ONVIF
                var pageRetriever = new SunapiHttpPageRetriever();
                // The role is sent as Type and the event profile value as View.
                var requestParams = new SunapiValuePairList
                {
                    ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Type, requiredActionRole),
                    ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.View, eventProfileType)
                };

                // Same CGI as the profile listing, but on the VideoEncoderProfile submenu with the
                // parameters above.
                var requestMsg = new SunapiCgiRequestMsg(m_mediaService.ConnectParams,
                    SunapiMsgCgi.ImageEnhancements, SunapiMsgSubmenu.VideoEncoderProfile, SunapiMsgAction.ViewParam,
                    requestParams);
                var internalResponseMsg = new SunapiHttpResponseMsg();

                //Read Samsung Event profile using SSM interface
                yield return new SafeIterativeTask(() => pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                //Check and update VEC for event profiles
                if (responseMsg.IsOk() && !internalResponseMsg.Params.Contains(SunapiMsgParam.ReturnValue))
                {
                    // Runs only on an OK response without ReturnValue, the same success rule used
                    // for the listing.
                    RemoveVECUsedByProfile(internalResponseMsg);
                }
            }
        }

        /// <summary>
        /// Matches the Name entries in a SUNAPI reply against the Media1 profiles by name, and
        /// deletes from m_videoEncoderConfigList every configuration whose token is used by a
        /// matching profile.
        /// </summary>
        internal void RemoveVECUsedByProfile(SunapiHttpResponseMsg profileInternalResponseMsg)
        {
            // The query is lazy, so it is enumerated again for each Contains check in the filter
            // below.
            var profileNames = profileInternalResponseMsg.Params.FindAll(SunapiMsgParam.Name).Select(x => x.Value);

            //Find the Media1 profile referenced by the event profile that was last read, and remove the VEC from the VEC list
            foreach (var profile in m_profilesDict.Where(profile => profile.Value?.Name != null && profileNames.Contains(profile.Value.Name)).Select(x => x.Value))
            {
                //The event profile contains a profile token, which is used to find the referenced VEC token, and remove from the VEC list
                var vecToken = profile?.VideoEncoderConfiguration?.token;
                // A matched profile with no encoder configuration or token removes nothing.
                if (vecToken != null)
                {
                    // RemoveAll drops every entry with that token, including duplicates; the list
                    // is shared with the base class and with
                    // ReduceVideoEncoderConfigurationInAudioProfiles.
                    m_videoEncoderConfigList.RemoveAll(vec=> vec.token == vecToken);
                    DebugTrace.Info("Hanwha/Samsung", m_unitGuid, $"{nameof(SamsungMedia1Client)}::{nameof(RemoveVECUsedForEmailProfile)}: Removing token {vecToken} used by the event profile.");
                }
            }
        }

        #endregion Public methods
    }

    /// <summary>
    /// Media2 client with the same motion detection routing and capability override as the Media1
    /// client, but without the encoder pruning or audio profile edits.
    /// </summary>
    public class SamsungMedia2Client : Media2Client
    {
        #region Delegates
        /// <summary>
        /// Coroutine supplied by the owner to apply motion detection settings in place of the base
        /// stream configuration.
        /// </summary>
        public delegate IEnumerator<ITask> ApplyMotionConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams);
        #endregion Delegates

        #region Fields
        /// <summary>
        /// Set once in the constructor and used only by SetConfig_VideoStream.
        /// </summary>
        private readonly ApplyMotionConfig m_applyMotionConfig;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Builds the Media2 base from the service address and Media2 capabilities, and keeps the
        /// motion delegate.
        /// </summary>
        public SamsungMedia2Client(
            Guid unitGuid, EntityCapsBuilder capsBuilder, DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams, string xAddr, Media2.Capabilities2 mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive, ApplyMotionConfig applyMotionConfig)
            :
            base(unitGuid, capsBuilder, dispatcherQueue, connectParams, xAddr, mediaCapabilities, keepCurrentSessionTransactionAlive)
        {
            m_applyMotionConfig = applyMotionConfig;
        }
        #endregion Constructors

        #region Public methods
        /// <summary>
        /// Same steps as the Media1 override: base caps first, then the motion capability on the
        /// first encoder sub-entity.
        /// </summary>
        public override IEnumerator<ITask> GetVideoStreamSpecificCaps(ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => base.GetVideoStreamSpecificCaps(responseMsg));

            var encoders = m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder).ToList();
            if (encoders.Count > 1)
            {
                DebugTrace.Error("Hanwha/Samsung", m_unitGuid,
                    $"{nameof(SamsungMedia2Client)}::{nameof(GetVideoStreamSpecificCaps)}: Shouldn't have more than 1 video encoder for a Samsung unit. Motion detection capabilities may be wrong.");
            }
            if (encoders.Any())
            {
                // Writes 0 whether or not the base set the parameter; with no encoder entries
                // nothing changes.
                encoders.First().InternalCapabilities.UpdateOrAdd(ParameterType.MotionDetectionCapabilities, 0);
            }
        }

        /// <summary>
        /// Sends the request either to the motion delegate or to the base, never to both.
        /// </summary>
        public override IEnumerator<ITask> SetConfig_VideoStream(
            ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            DebugTrace.Info("Hanwha/Samsung", m_unitGuid,
                $"{nameof(SamsungMedia2Client)}::{nameof(SetConfig_VideoStream)}: Enter.");

            // When MotionDetection is present, no other parameter in this call reaches the base
            // Media2 configuration.
            if (setConfigParams.Params.Contains(ParameterType.MotionDetection))
            {
                yield return new SafeIterativeTask(() => m_applyMotionConfig(responseMsg, setConfigParams));
            }
            else
            {
                yield return new SafeIterativeTask(() => base.SetConfig_VideoStream(responseMsg, setConfigParams, caps));
            }

            DebugTrace.Info("Hanwha/Samsung", m_unitGuid,
                $"{nameof(SamsungMedia2Client)}::{nameof(SetConfig_VideoStream)}: Exit.");
        }
        #endregion Public methods
    }
}
