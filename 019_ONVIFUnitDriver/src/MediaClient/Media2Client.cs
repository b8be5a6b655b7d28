/*
 * Wraps an ONVIF Media2 service client and runs multi-step device exchanges as CCR iterator tasks.
 * Each yield waits for one SOAP call, and any failure is recorded on the caller's ResponseMsg
 * instead of being thrown. The constructor reads multicast and RTSP-over-TCP support from the
 * reported streaming capabilities. AddPtzConfiguration picks a PTZ configuration token and
 * attaches it to a media profile. GetAudioDecoderCaps walks each distinct audio output, reuses or
 * creates an audio-out profile for it, fetches decoder options, and replaces the AudioDecoder
 * entries in the caps builder. The decoder dictionary, audio profile token list and
 * format-to-encoding map persist across calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Media2;
using ONVIFCommunicationLayer.ServiceWrappers;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using ONVIFUnitDriver.MediaClient.Media2Helpers;
using OnvifServicesLatest;
using OnvifServicesLatest.Media2;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media2Client : IMediaClient, IDisposable
    {
        /// <summary>
        /// Holds the caps configuration whose AudioDecoder sub-entities GetAudioDecoderCaps
        /// rewrites.
        /// </summary>
        protected EntityCapsBuilder m_capsBuilder;
        /// <summary>
        /// Every SOAP call in this class goes through this client, and Dispose(true) disposes it.
        /// </summary>
        protected Media2ClientCcr m_mediaClient;
        protected Guid m_unitGuid;
        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// A flag is true only when the device both marks the field as specified and sets it, so an
        /// absent field counts as unsupported.
        /// </summary>
        private bool m_isMulticastSupported;
        private bool m_isRtspOverTcpSupported;
        private VideoState m_videoState;

        private Dictionary<string, AudioEncoder2Configuration> m_initializedAudioEncoders;
        /// <summary>
        /// Keyed by audio decoder configuration token. A profile whose decoder token is already
        /// present is not reused as-is by GetAudioDecoderCaps.
        /// </summary>
        private Dictionary<string, AudioDecoderConfiguration> m_initializedAudioDecoders;
        /// <summary>
        /// Tokens of profiles that produced decoder caps, with no duplicates.
        /// </summary>
        private List<string> m_audioProfileTokens;

        private int m_sampleRateMultiplicationFactor;
        private int m_bitRateMultiplicationFactor;

        /// <summary>
        /// GetAudioDecoderCaps calls this once, after the audio output entities have been collected
        /// successfully.
        /// </summary>
        private KeepCurrentSessionTransactionAliveDelegate KeepCurrentSessionTransactionAlive;

        /// <summary>
        /// Maps a data-format string to the device's encoding name. A later option set with the
        /// same format overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, string> m_audioDataFormatToEncoding;

        public Media2Client(
            Guid unitGuid,
            EntityCapsBuilder capsBuilder,
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            string xAddr,
            Capabilities2 mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive)
        {
            m_mediaClient = new Media2ClientCcr(dispatcherQueue, connectParams, xAddr, false);
            m_capsBuilder = capsBuilder;
            m_unitGuid = unitGuid;
            m_videoState = new VideoState();

            m_initializedAudioEncoders = new Dictionary<string, AudioEncoder2Configuration>();
            m_initializedAudioDecoders = new Dictionary<string, AudioDecoderConfiguration>();
            m_audioProfileTokens = new List<string>();

            m_audioDataFormatToEncoding = new Dictionary<string, string>();

            // Null capabilities leave both transport flags false.
            if (mediaCapabilities != null)
            {
                m_isMulticastSupported = mediaCapabilities.StreamingCapabilities.RTPMulticastSpecified && mediaCapabilities.StreamingCapabilities.RTPMulticast;
                m_isRtspOverTcpSupported = mediaCapabilities.StreamingCapabilities.RTP_RTSP_TCPSpecified && mediaCapabilities.StreamingCapabilities.RTP_RTSP_TCP;
            }
            else
            {
                m_isMulticastSupported = false;
                m_isRtspOverTcpSupported = false;
            }

            KeepCurrentSessionTransactionAlive = keepCurrentSessionTransactionAlive;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed resources are released only on the Dispose() path, but the flag is set either
        /// way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_mediaClient != null)
                    {
                        m_mediaClient.Dispose();
                    }
                }

                m_isDisposed = true;
            }
        }

        /// <summary>
        /// chosenPtzConfToken is both input and output, and a token the caller supplies is used
        /// directly. Otherwise the method prefers the PTZ configuration of a fixed PTZ profile on
        /// the same video source, then falls back to the first candidate. For example, with
        /// candidates ["ptzA","ptzB"] and a fixed profile on vsToken carrying ptzB, it picks ptzB;
        /// with no such profile it picks ptzA. With an empty list nothing is added.
        /// </summary>
        public IEnumerator<ITask> AddPtzConfiguration(
            ResponseMsg responseMsg, ReferenceWrapper<string> chosenPtzConfToken, string vsToken,  List<string> ptzConfigurationsTokens, string mediaProfToken)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::AddPtzConfiguration: Entry.");

            if (string.IsNullOrEmpty(chosenPtzConfToken.Reference))
            {
                MediaProfile[] profiles = null;

                var task = new GetProfiles
                {
                    Type = new[] { "PTZ" }
                };

                // On failure the fault is recorded and profiles stays null, so the search below
                // yields null and the fallback applies.
                yield return m_mediaClient.GetProfilesCcr(task).Choice(
                    (result) =>
                    {
                        profiles = result;
                    },
                    (exception) =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });

                // The video source match ignores case, and only profiles flagged fixed that carry
                // both a PTZ token and a node token qualify.
                var fixedProf = profiles?.FirstOrDefault(prof => prof?.Configurations?.VideoSource?.SourceToken?.Equals(vsToken, StringComparison.InvariantCultureIgnoreCase) == true &&
                                        !string.IsNullOrEmpty(prof.Configurations.PTZ?.token) && !string.IsNullOrEmpty(prof.Configurations.PTZ.NodeToken) && prof.fixedSpecified && prof.@fixed);
                // The fixed profile's token must also be one of the caller's candidates, or it is
                // ignored.
                if (fixedProf != null && ptzConfigurationsTokens.Any(tok => tok.Equals(fixedProf.Configurations.PTZ.token, StringComparison.InvariantCultureIgnoreCase)))
                {
                    chosenPtzConfToken.Reference = fixedProf.Configurations.PTZ.token;
                }
            }

            if (string.IsNullOrEmpty(chosenPtzConfToken.Reference))
            {
                chosenPtzConfToken.Reference = ptzConfigurationsTokens.FirstOrDefault();
            }

            if (!string.IsNullOrEmpty(chosenPtzConfToken.Reference))
            {
                // Clears any GetProfiles fault so that a fallback choice can still succeed and
                // only an AddConfiguration fault is reported.
                responseMsg.ResetToOkStatus();

                var task = new AddConfiguration
                {
                    ProfileToken = mediaProfToken,
                    Configuration = new ConfigurationRef[]
                    {
                        new ConfigurationRef
                        {
                            Type = "PTZ",
                            Token = chosenPtzConfToken.Reference
                        }
                    }
                };

                // The response body is ignored; only a fault changes responseMsg.
                yield return m_mediaClient.AddConfigurationCcr(task).Choice(
                    result =>
                    {
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::AddPtzConfiguration: Exit.");
        }

        /// <summary>
        /// Builds one decoder caps entry per audio output that can be bound to a usable audio-out
        /// profile, then swaps these entries into the caps builder. Failures on single outputs are
        /// tolerated and end as a warning. An early failure while collecting entities aborts the
        /// call before anything changes.
        /// </summary>
        public IEnumerator<ITask> GetAudioDecoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetAudioDecoderCaps: Entry.");
            ReferenceWrapper<EntityCapsConfiguration> defaultAudioDecoderConfigRef = new ReferenceWrapper<EntityCapsConfiguration>(null);

            ReferenceWrapper<AudioOutputConfigurationOptions> audioOutputConfigurationOptionsRef
                    = new ReferenceWrapper<AudioOutputConfigurationOptions>(null);

            List<AudioOutputConfiguration> audioOutputConfiguration = new List<AudioOutputConfiguration>();

            List<MediaProfile> profiles = new List<MediaProfile>();

            // The nested iterator returns its results by filling the reference wrappers and lists
            // in place.
            yield return new SafeIterativeTask(
                () => GetAudioOutputEntities(
                        responseMsg,
                        defaultAudioDecoderConfigRef,
                        audioOutputConfigurationOptionsRef,
                        audioOutputConfiguration,
                        profiles));
            // Stops before the keep-alive call and leaves the caps builder untouched.
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            KeepCurrentSessionTransactionAlive(responseMsg);

            EntityCapsConfiguration defaultAudioDecoderConfig = defaultAudioDecoderConfigRef.Reference;
            AudioOutputConfigurationOptions audioOutputConfigurationOptions = audioOutputConfigurationOptionsRef.Reference;

            // Tracks outputs not yet initialized: each success removes its token, and the
            // remaining count is logged at the end.
            var outputTokens = audioOutputConfigurationOptions.OutputTokensAvailable.Distinct().ToList();
            // Grouping by OutputToken keeps the first configuration per output, so each output is
            // handled once.
            var audioOutputsFromUnit = from oc in audioOutputConfiguration
                                       group oc by oc.OutputToken into aog
                                       select aog.FirstOrDefault();

            // Reuse candidates are non-fixed profiles named with the audio prefix that already
            // have both an audio output and a decoder.
            var audioProfiles = profiles.Where(p => p != null
                                    && (!p.fixedSpecified || !p.@fixed)
                                    && p.Name != null
                                    && p.Name.Contains(OnvifObjectHelpers.ProfileNameAudioPrefix)
                                    && p.Configurations?.AudioOutput != null
                                    && p.Configurations.AudioDecoder != null);

            List<EntityCapsConfiguration> decoderCapsList = new List<EntityCapsConfiguration>();

            foreach (var audioOutputConfig in audioOutputsFromUnit)
            {
                bool createProfile = true;

                // Output tokens are compared with ordinal, case-sensitive equality.
                MediaProfile aProfile = audioProfiles.FirstOrDefault(ap => ap.Configurations.AudioOutput.OutputToken == audioOutputConfig.OutputToken);
                List<AudioEncoder2ConfigurationOptions> adco = null;

                if (aProfile != null)
                {
                    var task = new GetConfiguration
                    {
                        ConfigurationToken = aProfile.Configurations.AudioDecoder.token,
                        ProfileToken = aProfile.token
                    };

                    yield return m_mediaClient.GetAudioDecoderConfigurationOptionsCcr(task).Choice(
                        result =>
                        {
                            adco = result?.ToList();
                        },
                        exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

                    // The existing profile is kept only if the options were fetched, at least one
                    // encoding is supported, and its decoder token is not yet initialized.
                    // Otherwise a profile is created or found below.
                    if (responseMsg.IsOk() && adco != null
                        && adco.Any(a => OnvifObjectHelpers.IsAudioOutEncodingSupported(a.Encoding)
                                && !m_initializedAudioDecoders.ContainsKey(aProfile.Configurations.AudioDecoder.token)))
                    {
                        createProfile = false;
                    }
                }

                if (createProfile)
                {
                    ReferenceWrapper<MediaProfile> aProfileRef = new ReferenceWrapper<MediaProfile>(null);
                    // The last argument is the 1-based index of the decoder being built. After two
                    // successful outputs it is 3, and a failed output does not advance it.
                    yield return new SafeIterativeTask(
                        () => CreateOrFindCompatibleAudioOutProfile(responseMsg, profiles, aProfileRef, audioOutputConfig, decoderCapsList.Count + 1));
                    aProfile = aProfileRef.Reference;

                    // AddAudioDecoder fills this fresh list. If the profile already has a decoder,
                    // the list stays empty and the options are fetched below.
                    adco = new List<AudioEncoder2ConfigurationOptions>();
                    if (aProfile?.Configurations != null && aProfile.Configurations.AudioDecoder == null)
                    {
                        yield return new SafeIterativeTask(
                            () => AddAudioDecoder(responseMsg, aProfile, adco));
                    }
                }

                if (aProfile?.Configurations?.AudioOutput != null && aProfile.Configurations.AudioDecoder != null)
                {
                    // Null or empty options, whether from the reuse check or from AddAudioDecoder,
                    // trigger a fresh options request.
                    if (adco == null || !adco.Any())
                    {
                        var task = new GetConfiguration()
                        {
                            ConfigurationToken = aProfile.Configurations.AudioDecoder.token,
                            ProfileToken = aProfile.token
                        };

                        yield return m_mediaClient.GetAudioDecoderConfigurationOptionsCcr(task).Choice(
                            result =>
                            {
                                adco = result?.ToList();
                            },
                            exception =>
                            {
                                SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            });
                    }

                    // Entries are recorded only when the option set passes IsAudioOutSupported, so
                    // outputs that fail it get no caps and stay in outputTokens.
                    if (IsAudioOutSupported(adco))
                    {
                        adco?.ForEach(o =>
                        {
                            m_audioDataFormatToEncoding[OnvifObjectHelpers.ConvertAudioEncodingToDataFormat(o.Encoding)] = o.Encoding;
                        });

                        // Clears faults left by earlier attempts, so one successful output leaves
                        // the overall status OK.
                        responseMsg.ResetToOkStatus();
                        EntityCapsConfiguration decoderCaps = BuildAudioDecoderCaps(aProfile, adco, defaultAudioDecoderConfig, decoderCapsList.Count + 1);
                        decoderCapsList.Add(decoderCaps);
                        m_initializedAudioDecoders.Add(aProfile.Configurations.AudioDecoder.token, aProfile.Configurations.AudioDecoder);
                        outputTokens.Remove(audioOutputConfig.OutputToken);

                        if (!m_audioProfileTokens.Contains(aProfile.token))
                        {
                            m_audioProfileTokens.Add(aProfile.token);
                        }
                    }
                }
            }

            // Uninitialized outputs are only logged; they do not fail the call.
            if (outputTokens.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, $"Media2Client::GetAudioDecoderCaps: Not all audio outputs could be initialized. Remaining number of audio outputs: {outputTokens.Count}");
            }

            // Removing before adding makes repeated calls replace decoder entries rather than pile
            // them up, and other entity types are left as they are. If no output succeeded, no
            // decoder entries remain.
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.AudioDecoder);
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(decoderCapsList);

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetAudioDecoderCaps: Exit.");
        }
    }
}
