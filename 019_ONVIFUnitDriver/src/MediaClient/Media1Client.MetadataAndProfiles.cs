using Microsoft.Ccr.Core;
using OnvifCommon;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;
using Latest = OnvifServicesLatest;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media1Client : IMediaClient, IDisposable
    {
        /// <summary>
        /// Gets the Metadata stream caps.
        /// </summary>
        /// <param name="responseMsg">The response message.</param>
        /// <returns></returns>
        public IEnumerator<ITask> GetMetadataStreamCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetMetadataStreamCaps: Entry.");

            EntityCapsConfiguration defaultMetadataConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.MetadataStream);

            if (defaultMetadataConfig == null)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetMetadataStreamCaps: No default configuration for Metadata stream in caps.");
                yield break; // exit iterator                
            }

            // get Metadata profiles
            List<Profile> metadataProfiles = new List<Profile>();
            List<Profile> excludedProfiles = new List<Profile>();
            // The prefix "OmniV4Met" is a plain StartsWith match, so "OmniV4Met12" is also
            // returned; the exact name comparison below picks the right profile.
            yield return new SafeIterativeTask(() => GetPrefixedProfiles(responseMsg, "OmniV4Met", metadataProfiles, excludedProfiles, m_mediaService));

            // iterate through device video source configurations to find an appropriate metada profile. 
            // If not found, try to create. If failed, just don't add them and let UD operate without them.
            List<EntityCapsConfiguration> metadataCapsList = new List<EntityCapsConfiguration>();
            int videoSourceNum = 0;
            // Only the first configuration per SourceToken is kept, so each physical video source
            // gets at most one metadata profile even when several configurations share it.
            IEnumerable<VideoSourceConfiguration> videoSourceConfigs = m_videoSourceConfigList.GroupBy(vsc => vsc.SourceToken).Select(g => g.FirstOrDefault());
            foreach (VideoSourceConfiguration c in videoSourceConfigs)
            {
                // Incremented before the token check, so a source skipped for a missing token
                // still consumes its number and later profile names keep their position
                // (OmniV4Met1, OmniV4Met2, ...).
                videoSourceNum++;

                string videoSourceConfigToken = c?.token;
                if (string.IsNullOrEmpty(videoSourceConfigToken))
                {
                    continue;
                }

                // The name is the lookup key on later runs; changing the format makes existing
                // device profiles unmatched, and they would be recreated on each start.
                string profileName = $"OmniV4Met{videoSourceNum}";

                // check to see if there's an appropriate Metadata profile for this source video configuration
                Profile metadataProfile = metadataProfiles.FirstOrDefault(p => p.Name == profileName);
                string metadataProfileToken = null;
                bool profileCreated = false;

                // found a profile with correct name
                if (metadataProfile != null)
                {
                    metadataProfileToken = metadataProfile.token;

                    // if profile does not have metadata configuration, or the metadata profile does not have the correct video source configuration reference, 
                    // delete this profile
                    if (metadataProfile.MetadataConfiguration == null || metadataProfile.VideoSourceConfiguration?.token != videoSourceConfigToken)
                    {
                        // A failed delete is only recorded in responseMsg; the status is reset
                        // before the create call that follows.
                        yield return m_mediaService.DeleteProfileCcr(new DeleteProfile() { ProfileToken = metadataProfile.token }).Choice(result => { }, exception =>
                        {
                            ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            return;
                        });

                        // we deleted the profile (or tried to), so set to null so that it will be created
                        metadataProfile = null;
                        // Clearing the token here sends the flow into the create branch instead of
                        // configuring the profile that was just deleted.
                        metadataProfileToken = null;
                    }
                }

                // create a new profile
                if (metadataProfile == null)
                {
                    // create profile with profileName                                                
                    responseMsg.ResetToOkStatus();
                    CreateProfileResponse createResponse = null;

                    yield return m_mediaService.CreateProfileCcr(new CreateProfile() { Name = profileName }).Choice(result => { createResponse = result; }, exception =>
                    {
                        ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        return;
                    });

                    // After a failed create no token is set and the source gets no caps.
                    if (responseMsg.IsOk())
                    {
                        // The token comes from the device response, not from profileName, because
                        // this CreateProfile request passes no Token.
                        metadataProfileToken = createResponse?.Profile?.token;

                        // add a video source configuration to this profile; for media metadata we need the video source to be set
                        yield return m_mediaService.AddVideoSourceConfigurationCcr(new AddVideoSourceConfiguration()
                        {
                            ProfileToken = metadataProfileToken,
                            ConfigurationToken = videoSourceConfigToken
                        }).Choice(result => { }, exception =>
                        {
                            ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            return;
                        });

                        // A profile without a video source is useless for metadata, so the
                        // half-built profile is removed instead of being left on the device.
                        if (!responseMsg.IsOk())
                        {
                            yield return m_mediaService.DeleteProfileCcr(new DeleteProfile() { ProfileToken = metadataProfileToken }).Choice(result => { }, exception =>
                            {
                                ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                return;
                            });

                            // we deleted the profile (or tried to), so set to null so that it will be skipped
                            metadataProfile = null;
                            metadataProfileToken = null;
                        }
                        else
                        {
                            // Marks the profile as created by this run, so only such a profile is
                            // deleted if adding metadata fails; a profile found on the device is
                            // kept.
                            profileCreated = true;
                        }
                    }

                    // Metadata is optional: a failure for this source must not affect the next ones.
                    responseMsg.ResetToOkStatus();
                }

                // if we were successful in getting/creating a matching profile, add metadata configuration to it
                if (!string.IsNullOrEmpty(metadataProfileToken))
                {
                    // add a metadata configuration to this profile; for media metadata we need the video source to be set                                       
                    if (metadataProfile?.MetadataConfiguration == null)
                    {
                        // Reached for a freshly created profile (metadataProfile is null) and
                        // never for an existing profile that already has a metadata configuration.
                        MetadataConfiguration[] metadataConfigs = null;

                        // get compatible metadata configurations
                        yield return m_mediaService.GetCompatibleMetadataConfigurationsCcr(new GetCompatibleMetadataConfigurations() { ProfileToken = metadataProfileToken }).Choice(result => { metadataConfigs = result; }, exception =>
                        {
                            ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            return;
                        });

                        // get the first one
                        MetadataConfiguration metadataConfig = metadataConfigs?.FirstOrDefault();

                        if (responseMsg.IsOk())
                        {
                            // if a compatible metadata configuration was found
                            if (!string.IsNullOrEmpty(metadataConfig?.token))
                            {
                                // add it to the profile
                                yield return m_mediaService.AddMetadataConfigurationCcr(new AddMetadataConfiguration()
                                {
                                    ProfileToken = metadataProfileToken,
                                    ConfigurationToken = metadataConfig.token
                                }).Choice(result => { }, exception =>
                                {
                                    ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                    return;
                                });

                                if (responseMsg.IsOk())
                                {
                                    // A minimal Profile is built locally so the caps step below
                                    // sees a token and a metadata configuration without a second
                                    // device query.
                                    metadataProfile = new Profile() { token = metadataProfileToken, MetadataConfiguration = metadataConfig };
                                }
                                else if (profileCreated)
                                {
                                    // delete profile if it was just created                                    
                                    yield return m_mediaService.DeleteProfileCcr(new DeleteProfile() { ProfileToken = metadataProfileToken }).Choice(result => { }, exception =>
                                    {
                                        ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                        return;
                                    });

                                    // we deleted the profile (or tried to), so set to null so that it will be skipped
                                    metadataProfile = null;
                                }
                            }
                        }

                        // Metadata is optional: every failure in this block is swallowed so the
                        // remaining sources and the caller's stream setup still proceed.
                        responseMsg.ResetToOkStatus(); // return OK anyway                        
                    }
                }

                // add metadata and events caps
                if (!string.IsNullOrEmpty(metadataProfile?.token) && metadataProfile.MetadataConfiguration != null)
                {
                    // remove events configuration explicitly so device does not try to set master event (not required for omni) and is not responsible if things goes wrong
                    if (metadataProfile.MetadataConfiguration.Events?.Filter != null)
                    {
                        // The filter is cleared on the local copy before sending;
                        // SetMetadataConfiguration needs the full configuration, so only this
                        // field changes.
                        metadataProfile.MetadataConfiguration.Events.Filter = null;

                        yield return m_mediaService.SetMetadataConfigurationCcr(new SetMetadataConfiguration() { Configuration = metadataProfile.MetadataConfiguration })
                            .Choice(
                        result => { },
                        exception =>
                        {
                            ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            return;
                        });
                    }

                    // A failed filter removal is ignored and caps are still added, since the
                    // profile already has a usable metadata configuration.
                    responseMsg.ResetToOkStatus(); // return OK anyway                        

                    // build metadata caps object to represent the metadata and events configuration for this profile and add in the metadata caps returned in response                        
                    metadataCapsList.Add(OnvifCommon.OnvifMediaHelpers.BuildMetadataCaps(metadataProfile.token, defaultMetadataConfig, videoSourceNum));
                }
                else
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetMetadataStreamCaps: Couldn't create or fidnd an appropriate Metadata profile for this video source: " + videoSourceConfigToken);
                }

                // Reset for clarity only; the token is declared inside the loop and starts as null
                // on each pass anyway.
                metadataProfileToken = null;
            }

            // remove existing metadata caps if any, and add current
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.MetadataStream);
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(metadataCapsList);

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetMetadataStreamCaps: Exit.");
        }

        /// <summary>
        /// Gets the profiles to create.
        /// </summary>
        /// <param name="videoSourceConfigList">The videoSourceConfigList.</param>
        /// <param name="profileToCreateReturn">The profile to create return.</param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> GetProfilesToCreate(List<OnvifServicesLatest.VideoSourceConfiguration> videoSourceConfigList, GetProfilesToCreateReturnDelegate profileToCreateReturn)
        {
            yield break;
        }

        /// <summary>
        /// Creates a new Media Profile (also called Channel in GUI).
        /// </summary>
        /// <param name="responseMsg">The response message.</param>
        /// <param name="profileToken">The profile token to create.</param>
        /// <returns></returns>
        private IEnumerator<ITask> CreateMediaProfile(ResponseMsg responseMsg, string profileToken)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::CreateMediaProfile: Entry.");

            bool profileCreated = false;
            // Set only after an unused profile was actually deleted; it allows exactly one retry
            // of CreateProfile.
            bool secondChance = false;
            do
            {
                Profile profile = null;
                DebugTrace.Info("ONVIF", m_unitGuid, $"CreateMediaProfile: Trying to create profile: {profileToken}.");
                yield return new SafeIterativeTask(() => CreateProfile(responseMsg, profileToken, p => { profile = p; }));

                if (profile == null)
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, $"CreateMediaProfile: Could not create profile: {profileToken}.");
                }
                else
                {
                    DebugTrace.Info("ONVIF", m_unitGuid, $"CreateMediaProfile: Successfully created profile: {profileToken}.");
                    profileCreated = true;
                }

                //second chance to create a profile
                if (!responseMsg.IsOk() && !secondChance && responseMsg.Exception != null)
                {
                    if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "MaxNVTProfiles"))
                    {
                        DebugTrace.Warning("ONVIF", m_unitGuid, $"Media1Client::CreateMediaProfile: Trying to remove an unused profile to make place for new profile {profileToken}.");
                        // Cleared before the delete so that DeleteUnusedProfile's IsOk check
                        // reflects only the delete result.
                        responseMsg.ResetToOkStatus(); //reset error

                        //find a profile that we can delete
                        Profile profileToDelete = m_profilesDict.Values.FirstOrDefault(p => p.fixedSpecified && !p.@fixed && !p.token.Contains("OmniV4", StringComparison.InvariantCultureIgnoreCase));

                        //did we find a profile to delete?
                        if (profileToDelete != null)
                        {
                            //delete the profile
                            yield return new SafeIterativeTask(() => DeleteUnusedProfile(responseMsg, profileToDelete));

                            // If the delete fails, secondChance stays false and the loop ends with
                            // the delete's error in responseMsg.
                            if (responseMsg.IsOk())
                            {
                                DebugTrace.Info("ONVIF", m_unitGuid, $"Media1Client::CreateMediaProfile: Successfully removed an unused profile. Will retry to create profile: {profileToken}.");
                                secondChance = true;
                            }
                        }
                        else
                        {
                            //need to return an error
                            responseMsg.SetErrorInfo(StatusCode.UnitError, "Maximum number of profiles reached and no profile can be deleted.");
                        }
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "ProfileExists"))
                    {
                        // A profile with this token already existing counts as success, so the
                        // caller does not treat it as a failure.
                        DebugTrace.Info("ONVIF", m_unitGuid, $"CreateMediaProfile: Profile was already created, probably by a failover: {profileToken}.");
                        profileCreated = true;
                        responseMsg.ResetToOkStatus();
                    }
                }
                else
                {
                    // Any other outcome, success included, ends the loop; on a retry this turns
                    // off secondChance so a second MaxNVTProfiles fault does not loop forever.
                    secondChance = false; //we only want to do the second chance try once
                }
            } while (!profileCreated && secondChance);

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::CreateMediaProfile: Exit.");
        }

        /// <summary>
        /// Gets profiles with a prefix or that don't have a prefix
        /// </summary>
        /// <param name="responseMsg">The response message to store result.</param>
        /// <param name="prefix">A string to use as a prefix when searching the name of a profile.</param>
        /// <param name="outProfiles">The profile List to return the result array.</param>
        /// <param name="excludedProfiles">On settup, those profiles that don't match the prefix will be replaced by non customizable or non GUI equivalent ones</param>
        /// <param name="media1Client">The media1Client.</param>
        /// <param name="inputProfiles">The input list of profiles to filter</param>
        /// <returns></returns>
        public static IEnumerator<ITask> GetPrefixedProfiles(ResponseMsg responseMsg, string prefix, List<Profile> outProfiles, List<Profile> excludedProfiles, MediaClientCcr media1Client = null, Profile[] inputProfiles = null)
        {
            //clear 
            outProfiles.Clear();
            // Both lists are cleared before filtering, so callers always get results from this
            // call only, even on early exit.
            excludedProfiles.Clear();

            //check if we need to load all profiles from the device
            if (inputProfiles == null && media1Client != null)
            {
                //retrieve all profiles
                yield return media1Client.GetProfilesCcr(new GetProfiles()).Choice(result =>
                {
                    inputProfiles = result;
                }, exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    return;
                });
            }

            //if we couldn't get the profiles we need to exit now
            if (inputProfiles == null)
            {
                // Reached when GetProfiles failed; the error is left in responseMsg and both lists
                // stay empty.
                yield break;
            }

            //check for profiles
            foreach (Profile profile in inputProfiles)
            {
                // The comparison is culture-sensitive and case-sensitive, and a profile with a
                // null Name throws here.
                if (profile.Name.StartsWith(prefix))
                {
                    //found a media profile
                    outProfiles.Add(profile);
                }
                else if (excludedProfiles != null)
                {
                    excludedProfiles.Add(profile);
                }
            }
        }

        /// <summary>
        /// Instructs the device to create a new profile
        /// </summary>
        /// <param name="responseMsg">The response message.</param>
        /// <param name="profileToken">The profile token</param>
        /// <param name="createProfileReturn">The create profile return.</param>
        /// <returns></returns>
        protected virtual IEnumerator<ITask> CreateProfile(ResponseMsg responseMsg, string profileToken, CreateProfileReturnDelegate createProfileReturn)
        {
            Profile profile = null;

            yield return m_mediaService.CreateProfileCcr(new CreateProfile() { Name = profileToken, Token = profileToken }).Choice(result =>
            {
                profile = result?.Profile;
            }, exception =>
            {
                SoapFaultHelper.HandleServiceException(responseMsg, exception);
                return;
            });

            if (createProfileReturn != null)
            {
                createProfileReturn(profile);
            }
        }

        /// <summary>
        /// Deletes an unused profile.
        /// </summary>
        /// <param name="responseMsg">The response message.</param>
        /// <param name="profileToDelete">The profile to delete.</param>
        /// <returns></returns>
        private IEnumerator<ITask> DeleteUnusedProfile(ResponseMsg responseMsg, Profile profileToDelete)
        {
            //if we have to delete the profile
            yield return m_mediaService.DeleteProfileCcr(new DeleteProfile() { ProfileToken = profileToDelete.token })
                .Choice(result =>
                {
                }, exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    return;
                });

            //check for error
            if (responseMsg.IsOk())
            {
                // The cache is updated only on confirmed deletion, so a failed delete leaves the
                // profile as a candidate for later attempts.
                m_profilesDict.Remove(profileToDelete.token);
            }
            else
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("Media1Client::DeleteUnusedProfile: Failed to delete unused profile {0}.", profileToDelete.token));
            }
        }

        /// <summary>
        /// Deletes the unused profiles.
        /// </summary>
        /// <param name="responseMsg">The response message.</param>
        /// <returns></returns>
        private IEnumerator<ITask> DeleteUnusedProfiles(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::DeleteUnusedProfiles: Entry.");

            //find unused profiles
            var unusedProfiles = new List<Profile>();
            // The candidates are copied into a list first because DeleteUnusedProfile removes
            // entries from m_profilesDict, which would break enumeration of its live Values.
            unusedProfiles.AddRange(m_profilesDict.Values.Where(profile => profile.fixedSpecified && !profile.@fixed && !profile.token.Contains("OmniV4", StringComparison.InvariantCultureIgnoreCase)));

            foreach (Profile profileToDelete in unusedProfiles)
            {
                //if we have to delete the profile
                yield return new SafeIterativeTask(() => DeleteUnusedProfile(responseMsg, profileToDelete));
                // A failed delete does not stop the loop or the caller; each remaining profile is
                // still tried.
                responseMsg.ResetToOkStatus(); //reset any failures to delete a profile
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::DeleteUnusedProfiles: Exit.");
        }

        /// <summary>
        /// Helper to update the list of profiles.
        /// </summary>
        protected void UpdateProfileDict(Latest.Profile[] profiles)
        {
            //clear
            m_profilesDict.Clear();

            //store the profiles
            if (profiles != null && profiles.Length > 0)
            {
                // Replaces the dictionary instance instead of filling it, so callers holding the
                // old reference see the cleared one; duplicate tokens make ToDictionary throw.
                m_profilesDict = profiles.ToDictionary(item => item.token, item => item);
            }
        }
    }
}
