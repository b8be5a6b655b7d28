using System;
using System.Collections.Generic;
using System.Linq;
using Cameras.Common.Driver.Common;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Media2;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFUnitDriver.MediaClient.Media2Helpers;
using OnvifServicesLatest;
using OnvifServicesLatest.Media2;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient
{
    /// <summary>
    /// Media2 client wrapper
    /// </summary>
    public partial class Media2Client : IMediaClient, IDisposable
    {
        #region PrivateMethods

        /// <summary>
        /// Find and delete all stale profiles (mostly system profiles)
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        private IEnumerator<ITask> FindAndDeleteUnusedProfiles(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::DeleteUnusedProfiles: Entry.");

            MediaProfile[] retrievedProfiles = null;
            yield return
                m_mediaClient.GetProfilesCcr(new GetProfiles { Type = new[] { "All" } })
                    .Choice(result => retrievedProfiles = result, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Runs even when the profile request failed, in which case the profiles passed in are
            // null and the failure stays recorded in responseMsg.
            m_videoState.OrganizeProfilesForStreams(retrievedProfiles);

            if (m_videoState.ProfilesToDelete.Any())
            {
                // Deletion runs as a separate task so that its failures, which it clears itself,
                // do not stop the caller.
                yield return new SafeIterativeTask(() => DeleteProfiles(responseMsg));
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::DeleteUnusedProfiles: Exit.");
        }

        /// <summary>
        /// Delete all provided profiles
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        private IEnumerator<ITask> DeleteProfiles(ResponseMsg responseMsg)
        {
            while (m_videoState.ProfilesToDelete.Any())
            {
                // Dequeueing before the request means a profile that fails to delete is not
                // retried.
                var profile = m_videoState.ProfilesToDelete.Dequeue();
                yield return m_mediaClient.DeleteProfileCcr(new DeleteProfile { Token = profile.token })
                    .Choice(result => { }, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                // A profile that cannot be deleted only logs a warning; the status is reset so the
                // remaining profiles are still processed.
                if (!responseMsg.IsOk())
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("Media2Client::DeleteProfiles failed to delete Profile{0}:{1}.", profile.token, profile.Name));
                }
            }
        }

        /// <summary>
        /// Initialize encoders
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        private IEnumerator<ITask> InitializeEncoders(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::InitializeEncoders: Entry.");
            HashSet<string> sourceTokens = null;
            yield return m_mediaClient.GetVideoSourceConfigurationOptionsCcr(new GetConfiguration())
                .Choice(result => sourceTokens = new HashSet<string>(result.Options.VideoSourceTokensAvailable.Distinct()),
                 exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            List<VideoSourceConfiguration> sourceConfigurations = null;
            yield return m_mediaClient.GetVideoSourceConfigurationsCcr(new GetConfiguration())
                .Choice(
                    result => sourceConfigurations = result.ToList(),
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (sourceTokens != null && sourceConfigurations != null)
            {
                m_videoState.InitializeEncoders(sourceTokens, sourceConfigurations);
            }

            // Per-configuration adjustment only runs when the unit reports at least one available
            // source token; an empty set skips straight to reading the encoder limits.
            if (sourceTokens != null && sourceConfigurations != null && sourceTokens.Count() > 0)
            {
                foreach (var sourceConfiguration in sourceConfigurations)
                {
                    // A source that already has an encoder gets no second one.
                    if (m_videoState.GetEncoder(TokenType.VideoSource, sourceConfiguration.SourceToken) != null)
                    {
                        continue;
                    }

                    VideoSourceConfigurationOptions options = null;
                    yield return
                        m_mediaClient.GetVideoSourceConfigurationOptionsCcr(new GetConfiguration { ConfigurationToken = sourceConfiguration.token })
                            .Choice(result => options = result.Options, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // A failure to read options for one configuration stops adjusting the rest,
                    // but the error is cleared so encoder limits are still queried below.
                    if (!responseMsg.IsOk())
                    {
                        responseMsg.ResetToOkStatus();
                        break;
                    }

                    OnvifObjectHelpers.UpdateVideoSourceConfiguration(sourceTokens, sourceConfiguration, options);

                    yield return
                        m_mediaClient.SetVideoSourceConfigurationCcr(new SetVideoSourceConfiguration { Configuration = sourceConfiguration })
                            .Choice(result => { }, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    if (responseMsg.IsOk())
                    {
                        // Removing the token keeps it from being offered again when later
                        // configurations are updated against the remaining set.
                        sourceTokens.Remove(sourceConfiguration.SourceToken);
                        m_videoState.InitializeEncoder(sourceConfiguration);
                    }
                    else
                    {
                        // A rejected configuration is skipped without registering an encoder; the
                        // error is cleared so the next configuration is still tried.
                        responseMsg.ResetToOkStatus();
                    }
                }
            }

            // Limits are queried for every known encoder, including ones registered before the
            // adjustment loop above.
            foreach (var token in m_videoState.GetAllEncoders().Select(r => r.SourceConfigurationToken))
            {
                EncoderInstanceInfo streamLimits = null;
                yield return m_mediaClient.GetVideoEncoderInstancesCcr(new GetVideoEncoderInstances { ConfigurationToken = token })
                    .Choice(result => streamLimits = result.Info, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                m_videoState.UpdateStreamLimits(TokenType.VideoSourceConfiguration, token, streamLimits);
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::InitializeEncoders: Exit.");
        }

        /// <summary>
        /// Initialize streams
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        private IEnumerator<ITask> InitializeStreams(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::InitializeStreams: Entry.");

            // Delete old profiles.
            yield return new SafeIterativeTask(() => FindAndDeleteUnusedProfiles(responseMsg));

            // Get stream options for all video source configurations
            // ONVIF profile streams will be disabled on the next step
            foreach (var encoder in m_videoState.GetAllEncoders())
            {
                // Options are read only for streams already initialized at this point; streams
                // created below are covered by InitializeStreamsAvailableOnUnit.
                yield return new SafeIterativeTask(() => UpdateStreamOptions(responseMsg, encoder));
            }

            // Get indexed VideoEncoder2Configuration configurations and VideoEncoder2Configurations options on the unit
            var sortedVecTokens = new List<string>();
            var indexedVecs = new Dictionary<string, VideoEncoder2Configuration>();
            var indexedVecos = new Dictionary<string, VideoEncoder2ConfigurationOptions[]>();
            yield return new SafeIterativeTask(() => RetrieveAndSortUnusedVecs(responseMsg, sortedVecTokens, indexedVecs, indexedVecos));
            // Without the list of unused VECs no stream can be created, so the method stops here
            // and leaves the error in responseMsg for the caller.
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Exclude tokens that are assigned to fixed streams because those streams are enabled and have to be excluded from profiles.
            sortedVecTokens = sortedVecTokens.Except(m_videoState.GetFixedVecTokens()).ToList();

            // All encoders, that have a remaining stream available for initialization.
            var encoders = m_videoState.GetAllEncoders().Where(e => e.HasRemainingInitializableStream()).ToList();

            // Initialization stop criteria: Either no encoders remaining or a full encoder loop was completed without sucessfully initializing a single encoder.
            int lastUnusedVecTokenCount = int.MaxValue;
            // The loop ends when no encoder is left, no unused VEC token is left, or a full pass
            // over the encoders consumed no token; the last test compares the token count with the
            // count taken at the start of the previous pass, so a pass that leaves it unchanged
            // stops the loop.
            while (encoders.Any() && sortedVecTokens.Any() && sortedVecTokens.Count < lastUnusedVecTokenCount)
            {
                // The stop test compares against this count of unused VEC tokens before the pass.
                lastUnusedVecTokenCount = sortedVecTokens.Count;

                // List encoders, that still have remaining streams after this loop iteration.
                var newEncoders = new List<Encoder>();
                // Walking backwards reverses the order of the encoders on every pass, because
                // encoders kept in this pass are added to the new list in reverse order.
                for (int i = encoders.Count - 1; i >= 0; i--)
                {
                    if (encoders[i].HasRemainingInitializableStream())
                    {
                        // The lambda captures the loop variable i; this relies on the iterator
                        // resuming after the yield before i changes, so the task sees the intended
                        // encoder.
                        yield return new SafeIterativeTask(() => CreateStreamOnUnitAndInitializeStream(responseMsg, encoders[i], sortedVecTokens, indexedVecs, indexedVecos));
                        // An encoder whose stream creation failed is dropped from later passes and
                        // the failure is cleared so the remaining encoders still get their turn.
                        if (!responseMsg.IsOk())
                        {
                            responseMsg.ResetToOkStatus();
                            continue;
                        }
                        // Only encoders that succeeded are kept; whether they still have a stream
                        // left is checked again at the start of the next pass.
                        newEncoders.Add(encoders[i]);
                    }
                }
                encoders = newEncoders;
            }

            // Initialize streams, that are available on the unit and known to UD.
            yield return new SafeIterativeTask(() => InitializeStreamsAvailableOnUnit(responseMsg));

            // Invalidate share lock
            KeepCurrentSessionTransactionAlive(responseMsg);

            // There are no ONVIF profiles and no stream could be initialized, so return failure.
            if (!m_videoState.IsEncoderWithValidStreamPresent())
            {
                // Only a warning is logged; responseMsg is not set to a failure here.
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::InitializeStreams: couldn't initialize any stream using custom profiles.");
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::InitializeStreams: Exit.");
        }

        /// <summary>
        /// Initialize streams, whose configurations are available on the unit and known to UD, but are not initialized so far.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        private IEnumerator<ITask> InitializeStreamsAvailableOnUnit(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::InitializeStreamsAvailableOnUnit: Entry.");
            // InitializeStreams is called inside the trace text, so the stream creation it
            // performs happens as part of building this log message.
            DebugTrace.Info("ONVIF", m_unitGuid, string.Format("Media2Client::InitializeStreamsAvailableOnUnit: create {0} streams.", m_videoState.InitializeStreams()));

            foreach (var encoder in m_videoState.GetAllEncoders())
            {
                // Retrieve stream-options afterwards, if there are available streams.
                yield return new SafeIterativeTask(() => UpdateStreamOptions(responseMsg, encoder));
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::InitializeStreamsAvailableOnUnit: Exit.");
        }

        #endregion


        #region Encoders

        #region Stream Options
        /// <summary>
        /// Efficiently retrieve the stream options supported by a VEC
        /// </summary>
        /// <param name="responseMsg">The current response</param>
        /// <param name="vec">The VEC for which to retrieve options</param>
        /// <param name="options">The vecOptions supported by the specified vec</param>
        /// <returns></returns>
        private IEnumerator<ITask> EfficientlyGetStreamOptions(ResponseMsg responseMsg, VideoEncoder2Configuration vec, List<VideoEncoder2ConfigurationOptions> options)
        {
            Encoder encoder;

            // A null VEC yields a null token; when no encoder owns the token nothing is added to
            // the options.
            encoder = m_videoState.GetEncoder(TokenType.VideoEncoderConfiguration, vec?.token);
            if (encoder != null)
            {
                yield return new SafeIterativeTask(() => EfficientlyGetStreamOptions(responseMsg, encoder, vec, options));
            }
        }

        /// <summary>
        /// Efficiently retrieve the stream options supported by a VEC
        /// </summary>
        /// <param name="responseMsg">The current response</param>
        /// <param name="encoder">Encoder containing cached streamConfigurationOptions</param>
        /// <param name="streamConfiguration">The VideoEncoder2Configuration instance</param>
        /// <param name="options">The acquired options</param>
        /// <returns></returns>
        private IEnumerator<ITask> EfficientlyGetStreamOptions(ResponseMsg responseMsg, Encoder encoder, VideoEncoder2Configuration streamConfiguration, List<VideoEncoder2ConfigurationOptions> options)
        {
            VideoEncoder2ConfigurationOptions[] streamOptions;

            // Cached options are used when present; otherwise they are requested from the unit
            // once, which also fills the cache.
            if (!encoder.StreamConfigurationOptions.TryGetValue(streamConfiguration.token, out streamOptions))
            {
                yield return new SafeIterativeTask(() => UpdateStreamOptions(responseMsg, streamConfiguration.token));
            }

            // The second lookup reads what the request above stored; if the request failed,
            // nothing is added and the caller gets an empty result for this VEC.
            if (encoder.StreamConfigurationOptions.TryGetValue(streamConfiguration.token, out streamOptions))
            {
                options.AddRange(streamOptions);
            }
        }

        /// <summary>
        /// Retrieve the stream options supported by every VEC, that is attached to the encoder.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="encoder"></param>
        /// <returns></returns>
        private IEnumerator<ITask> UpdateStreamOptions(ResponseMsg responseMsg, Encoder encoder)
        {
            // Stream slots without a configuration or without a token are skipped, since options
            // can only be requested by token.
            foreach (var vecToken in encoder.InitializedStreamConfigurations.Where(v => v.Value?.token != null).Select(v => v.Value.token))
            {
                yield return new SafeIterativeTask(() => UpdateStreamOptions(responseMsg, vecToken));
            }
        }

        /// <summary>
        /// Retrieve the stream options supported by an individual VEC
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private IEnumerator<ITask> UpdateStreamOptions(ResponseMsg responseMsg, string token)
        {
            VideoEncoder2ConfigurationOptions[] streamOptions = null;
            yield return m_mediaClient.GetVideoEncoderConfigurationOptionsCcr(new GetConfiguration { ConfigurationToken = token })
                .Choice(
                    result => streamOptions = result,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (responseMsg.IsOk())
            {
                // Options are stored only on the encoder that owns this token; if none owns it the
                // result is discarded.
                m_videoState.GetEncoder(TokenType.VideoEncoderConfiguration, token)?.UpdateOrAddStreamOptions(token, streamOptions);
            }
            else
            {
                // A failed options request is cleared so that one VEC does not fail the whole
                // stream initialization.
                responseMsg.ResetToOkStatus();
            }
        }

        #endregion
        #endregion
    }
}
