/*
 * Adds coroutine methods, run as CCR iterator tasks, that send media service calls to the device.
 * Each call yields a task whose Choice passes success to a handler, or passes an exception to
 * SoapFaultHelper, which writes the error into responseMsg; IsOk then picks the next step.
 * SetConfig_VideoStream keeps the desired encoder configurations in m_desiredVECDict keyed by
 * token, so the device is read at most once per token and later edits build on the cached entry.
 * The multicast and PTZ methods find the media profile through the entity caps or m_profilesDict,
 * and DeleteUnusedProfile removes successfully deleted profiles from m_profilesDict.
 */
using Cameras.Common;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using OnvifServicesLatest.Event;
using OnvifServicesLatest.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media1Client : IMediaClient, IDisposable
    {
        #region IMedia methods

        /// <summary>
        /// Set configuration by VideoStream
        /// </summary>
        public virtual IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: Entry.");
            // Resetting here makes the later IsOk checks reflect only the calls made in this
            // method.
            responseMsg.ResetToOkStatus();
            // This is null when ResponseParams is not OnSetConfigParams, and the method then takes
            // the error branch that reports a null encoder configuration.
            var setConfigResponse = responseMsg.ResponseParams as OnSetConfigParams;
            var entityCaps = caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (entityCaps == null || entityCaps.Type != EntityType.VideoStream)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: Trying to set VideoStream configuration but unable to get entity caps.");
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Trying to set VideoStream configuration but unable to get entity caps.");
                yield break;
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: Setting config for " + entityCaps.Name + ".");
            // The indexer assumes the entity caps already carry a VideoEncoderToken entry.
            var vecToken = entityCaps.InternalParams[ParameterType.VideoEncoderToken].Value;
            VideoEncoderConfiguration vec = null;

            // A cached entry is reused, so requested changes build on earlier desired values
            // instead of on what the device reports now.
            if (m_desiredVECDict.ContainsKey(vecToken))
            {
                vec = m_desiredVECDict[vecToken];
            }
            else
            {
                // The device is read only on a token's first use, and the PartialDeepCopy result
                // is cached under the returned configuration's token. If the call fails, vec stays
                // null and control reaches the InvalidParameter branch below.
                yield return m_mediaService.GetVideoEncoderConfigurationCcr(new GetVideoEncoderConfiguration() { ConfigurationToken = vecToken })
                    .Choice(response =>
                    {
                        vec = response.Configuration;
                        m_desiredVECDict[vec.token] = OnvifMediaHelpers.PartialDeepCopy(vec);
                    },
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }
            if (vec != null && setConfigResponse != null)
            {
                // The cache is updated, the restart flag set and the device written only when the
                // builder returns true; otherwise only the summary is logged.
                if (OnvifMediaHelpers.BuildVideoEncoderConfiguration(entityCaps, setConfigParams, ref vec))
                {
                    m_desiredVECDict[vecToken] = OnvifMediaHelpers.PartialDeepCopy(vec);
                    // The flag is set before the write, so a restart is still requested when every
                    // later write fails.
                    setConfigResponse.StreamNeedsToBeRestarted = true;
                    yield return m_mediaService.SetVideoEncoderConfigurationCcr(new SetVideoEncoderConfiguration() { Configuration = vec })
                        .Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                    // When the first write is rejected, the error is cleared, the device's options
                    // are read, and one more write is tried with vec capped to those options.
                    if (responseMsg.IsOk() == false)
                    {
                        VideoEncoderConfigurationOptions veco = null;
                        responseMsg.ResetToOkStatus();
                        yield return m_mediaService.GetVideoEncoderConfigurationOptionsCcr(new GetVideoEncoderConfigurationOptions() { ConfigurationToken = vecToken })
                            .Choice(result => { veco = result == null ? null : result.Options; }, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        // The options read failed, so the method ends with that read's error left
                        // in responseMsg.
                        if (responseMsg.IsOk() == false)
                        {
                            DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: " +
                                string.Format("Unable to get specific video encoder configuration options for vec : {0}", vecToken));
                            yield break;
                        }
                        if (veco != null)
                        {
                            // Only vec is capped; the cache entry stored above keeps the uncapped
                            // requested values.
                            OnvifMediaHelpers.CapVECAccordingToVECOptions(veco, ref vec);

                            yield return m_mediaService.SetVideoEncoderConfigurationCcr(new SetVideoEncoderConfiguration() { Configuration = vec })
                                .Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                            if (responseMsg.IsOk() == false)
                            {
                                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: Unable to set video encoder configuration with specific video encoder configuration options.");
                                // This overwrites the fault written by the second write with a
                                // CommunicationFailure status.
                                responseMsg.SetErrorInfo(StatusCode.CommunicationFailure, "Unable to set video stream configurarion.");
                                yield break;
                            }
                        }
                        else
                        {
                            // The first write's error was cleared at the reset above, so in this
                            // case the method ends with an OK status although no write succeeded.
                            DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: " + string.Format("Unable to get video encoder configuration options for video encoder configuration: {0}.", vec.token));
                        }
                    }
                }
                DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: " +
                    "Codec: " + vec.Encoding + " Profile: " + entityCaps.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value + " VEC: " + vec.token + ".");
            }
            else
            {
                // This is also reached when the device read failed or the response params had the
                // wrong type, not only when the configuration itself is null.
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Video encoder configuration " + vecToken + " is null");
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: Video encoder configuration: " + vecToken + " is null");
                yield break;
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_VideoStream: Exit.");
        }

        public IEnumerator<ITask> StartMulticastStreaming(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps caps)
        {
            EntityCaps entityCaps = caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // If the entity is missing, is neither a VideoStream nor an AudioEncoder, or has no
            // profile token, no call is made and responseMsg is left untouched.
            if (entityCaps != null &&
                (entityCaps.Type == EntityType.VideoStream || entityCaps.Type == EntityType.AudioEncoder) &&
                entityCaps.InternalParams.Contains(ParameterType.Internal_ONVIF_ProfileToken))
            {
                // responseMsg is not reset first, so an error already stored in it also makes the
                // check below fail.
                yield return m_mediaService.StartMulticastStreamingCcr(new StartMulticastStreaming()
                {
                    ProfileToken = entityCaps.InternalParams.GetPairOfType(ParameterType.Internal_ONVIF_ProfileToken).Value
                })
                    .Choice(CcrServiceBase.EmptyHandler, exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });
                if (responseMsg.IsOk() == false)
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, string.Format("StartMulticastStreaming: Unable to start the multicast stream for {0}.", entityCaps.Name));
                    yield break;
                }
            }
        }

        public IEnumerator<ITask> StopMulticastStreaming(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps caps)
        {
            EntityCaps entityCaps = caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // This uses the same guard as StartMulticastStreaming, so the unsupported cases end
            // silently here too.
            if (entityCaps != null &&
                (entityCaps.Type == EntityType.VideoStream || entityCaps.Type == EntityType.AudioEncoder) &&
                entityCaps.InternalParams.Contains(ParameterType.Internal_ONVIF_ProfileToken))
            {
                yield return m_mediaService.StopMulticastStreamingCcr(new StopMulticastStreaming()
                {
                    ProfileToken = entityCaps.InternalParams.GetPairOfType(ParameterType.Internal_ONVIF_ProfileToken).Value
                })
                    .Choice(CcrServiceBase.EmptyHandler, exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });
                if (responseMsg.IsOk() == false)
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, string.Format("StopMulticastStreaming: Unable to stop the multicast stream for {0}.", entityCaps.Name));
                    yield break;
                }
            }
        }

        #endregion

        #region Profile management

        public IEnumerator<ITask> DeleteUnusedProfile(Profile profileToDelete, ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::DeleteUnusedProfile: Entry.");
            // The session is kept alive before the delete request is sent.
            KeepCurrentSessionTransactionAlive(responseMsg);
            yield return m_mediaService.DeleteProfileCcr(new DeleteProfile() { ProfileToken = profileToDelete.token })
                .Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            // Because responseMsg is not reset, an earlier error also blocks the removal. On
            // failure the profile stays in m_profilesDict and only a warning is logged.
            if (responseMsg.IsOk())
            {
                DebugTrace.Info("ONVIF", m_unitGuid, string.Format("DeleteUnusedProfile: Successfully deleted Profile: {0}.", profileToDelete.token));
                m_profilesDict.Remove(profileToDelete.token);
            }
            else
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("DeleteUnusedProfile: Profile {0} cannot be deleted.", profileToDelete.token));
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::DeleteUnusedProfile: Exit.");
        }

        /// <summary>
        /// Add a configuration to an specific profile
        /// </summary>
        public IEnumerator<ITask> AddPtzConfiguration(ResponseMsg responseMsg, ReferenceWrapper<string> chosenPtzConfToken, string vsToken, List<string> ptzConfigurationsTokens, string mediaProfToken)
        {
            //First ptz with a vs of the camera conf
            if (string.IsNullOrEmpty(chosenPtzConfToken.Reference))
            {
                // This is the first choice: a fixed profile whose video source token matches
                // vsToken ignoring case and whose PTZ configuration has both a token and a node
                // token.
                var fixedProf = m_profilesDict.Values.FirstOrDefault(prof => { return prof != null && prof.fixedSpecified && prof.@fixed && prof.VideoSourceConfiguration != null && !string.IsNullOrEmpty(prof.VideoSourceConfiguration.SourceToken) &&
                        prof.VideoSourceConfiguration.SourceToken.Equals(vsToken, StringComparison.InvariantCultureIgnoreCase)
                        && prof.PTZConfiguration != null && !string.IsNullOrEmpty(prof.PTZConfiguration.token) && !string.IsNullOrEmpty(prof.PTZConfiguration.NodeToken); });
                // The fixed profile's PTZ token is taken only if it is one of the candidates. For
                // example, candidates "ptz0" and "ptz1" with a fixed profile using "PTZ1" yield
                // "PTZ1", spelled as the profile has it.
                if(fixedProf != null && ptzConfigurationsTokens.Any(tok => { return tok.Equals(fixedProf.PTZConfiguration.token, StringComparison.InvariantCultureIgnoreCase); }))
                {
                    chosenPtzConfToken.Reference = fixedProf.PTZConfiguration.token;
                }
            }
            //Try to find a ptz that takes the first video source if the preferred video source doesn't exists
            if (string.IsNullOrEmpty(chosenPtzConfToken.Reference))
            {
                // The fallback is the first candidate. An empty list leaves the reference null,
                // and then nothing is added.
                chosenPtzConfToken.Reference = ptzConfigurationsTokens.FirstOrDefault();
            }
            // The add call is made only when a token was chosen, mediaProfToken is in
            // m_profilesDict, and that profile has no PTZ configuration or has a different one
            // (compared ignoring case); otherwise the method ends without touching responseMsg.
            Profile profile;
            //Add selected TPZ Configuration to Media Profile
            if (string.IsNullOrEmpty(chosenPtzConfToken.Reference) == false && m_profilesDict.TryGetValue(mediaProfToken, out profile) && (profile.PTZConfiguration == null || chosenPtzConfToken.Reference.Equals(profile.PTZConfiguration.token, StringComparison.InvariantCultureIgnoreCase) == false))
            {
                responseMsg.ResetToOkStatus();
                // The chosen token stays in chosenPtzConfToken for the caller even if this call
                // fails, and m_profilesDict is not updated here.
                yield return m_mediaService.AddPTZConfigurationCcr(new AddPTZConfiguration()
                {
                    ConfigurationToken = chosenPtzConfToken.Reference,
                    ProfileToken = mediaProfToken,
                })
                    .Choice(CcrServiceBase.EmptyHandler, exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        return;
                    });
            }
            yield break;
        }

        #endregion
    }
}
