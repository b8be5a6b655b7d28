using CcrCoreServices = Microsoft.Ccr.Core;

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;


// object model
using UnitDriverBase;
using ONVIFUnitDriver;
using UnitDriverCommon;
using ONVIFUnitDriver.MediaClient;
using ONVIFUnitDriver.Ptz;
using OnvifServicesLatest;

using ONVIFProfileG.Playback;

// utils

using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Cameras.Common.Parameters;

using System.ServiceModel.Security.Tokens;
using System.Runtime.CompilerServices;

namespace ONVIFUnitDriver
{
	public partial class OnvifUnit: AbstractUnit, ONVIFProfileG.Playback.IProfileGCallbacks
	{
		// Left out of the build: a repeat of GetCapabilities (OnvifUnit.cs), whose steps this generation names exist nowhere.
#if REPEAT_BUILT_ELSEWHERE
		private IEnumerator<CcrCoreServices.ITask> GetCapabilitiesIterator( ResponseMsg responseMsg )
		{
			DebugTrace.Info( ONVIFDrv_C.claONVIF, m_unitGuid, "ONVIFUnit::GetCapabilities: Entry." );

			var hasToUseDefaultFeatures = m_connectParams.FirstAddFeatureSet == "";
			if( m_deviceService == null )
			{
				responseMsg.SetErrorInfo( ResponseMsg.STATUS_OPERATION_FAILURE, "ONVIFUnit::GetCapabilities: Device service cannot be null." );
                DebugTrace.Error(ONVIFDrv_C.claONVIF, m_unitGuid, "ONVIFUnit::GetCapabilities: Device service cannot be null.");
                yield break;
            }

            CapabilitiesHelpers.RetrievedCapabilities retCaps = null;

            // Use preferred caps function.
            var preferredCapabilitiesRetriever = new CapabilitiesHelpers.PreferredCapabilitiesRetriever( m_deviceService, m_unitGuid );
			// The retriever reports failure through responseMsg rather than by throwing, so the
			// status after this yield decides whether the legacy path runs.
			yield return new UnitDriverBase.SafeIterativeTask( preferredCapabilitiesRetriever.RetrieveCapabilities );

            retCaps = preferredCapabilitiesRetriever.RetrievedCapabilities;
            // Legacy retrieval is chosen when the unit advertises no Media2 service, or when a
            // non-empty feature set was given that omits the Media2 tag. An empty feature set
            // means defaults, which allow Media2.
            bool useLegacyCapabilitiesRetrieval = !retCaps.SupportedMediaServices.Keys.Contains("http://www.onvif.org/ver20/media/wsdl") 
            || (!hasToUseDefaultFeatures && !m_connectParams.FirstAddFeatureSet.Contains(FirstAddFeatureSetTagMedia2));
            
            // An internal configuration value, when present and boolean, overrides the decision
            // computed above in either direction.
            if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(UnitDriverCommon.ParameterType.UseLegacyCapabilitiesRetrieval, out UnitDriverCommon.ParamValuePair capsToUseParam))
            {
                capsToUseParam.TryGetBoolValue(ref useLegacyCapabilitiesRetrieval);
            }

            // Use legacy caps routine if the preferred attempt failed.
            if (useLegacyCapabilitiesRetrieval || !responseMsg.IsOk())
            {
                // The legacy retriever is seeded with the preferred result so it can build on
                // whatever was already retrieved.
                var legacyCapabilitiesRetriever = new CapabilitiesHelpers.LegacyCapabilitiesRetriever(m_deviceService, m_unitGuid, retCaps);
                yield return new UnitDriverBase.SafeIterativeTask(legacyCapabilitiesRetriever.RetrieveCapabilities);
                retCaps = legacyCapabilitiesRetriever.RetrievedCapabilities;
            }

            // If the legacy path also failed, the error status set by the retriever is left in
            // responseMsg for the caller.
            if (!responseMsg.IsOk())
			{
				DebugTrace.Error( ONVIFDrv_C.claONVIF, m_unitGuid, "ONVIFUnit::GetCapabilities: There was a problem retrieving capabilities from the unit.");
				yield break;
			}

			// ProcessRetrievedCapabilities is expected to create m_mediaClient, which is why the
			// null check comes only after it.
			this.ProcessRetrievedCapabilities( retCaps );

			if( m_mediaClient == null )
			{
				responseMsg.SetErrorInfo( ResponseMsg.STATUS_OPERATION_FAILURE, "ONVIFUnit::GetCapabilities: Media service cannot be null." );
                DebugTrace.Error(ONVIFDrv_C.claONVIF, m_unitGuid, "ONVIFUnit::GetCapabilities: Media service cannot be null.");
                yield break;
            }

            // get stream specific caps
            if (hasToUseDefaultFeatures)
            {
                // With default features, Media2 use is reported back by appending to the feature
                // set. Each entry is followed by a comma, so the string ends in a trailing comma.
                if (m_mediaClient is Media2Client)
                {
                    ((OnGetCapabilitiesParams)responseMsg.ResponseParams).FirstAddFeatureSet += "onvif media2" + ",";
                }
            }

            // Stream, network and general capabilities are mandatory. A failure in any of them
            // stops the sequence and leaves m_Caps unbuilt.
            yield return new UnitDriverBase.SafeIterativeTask(GetStreamSpecificCapabilities);

            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get stream specific caps.");
                yield break;
            }

            // get network related caps
            yield return new UnitDriverBase.SafeIterativeTask(GetNetworkCapabilities);

            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get network caps.");
                yield break;
            }

            // get general caps (clock-capability and other basic caps)
            yield return new UnitDriverBase.SafeIterativeTask(GetGeneralCapabilities);

            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get general caps.");
                yield break;
            }

            // try register to events
            yield return new UnitDriverBase.SafeIterativeTask(GetEventCapabilities);

            // From here on every step is optional. A failure resets the status to OK so the next
            // step starts clean and one missing feature cannot fail the whole unit.
            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, this.m_unitGuid, "GetCapabilities: Unable to register to events. Will not create events hook for this unit.");
            }

            // Get the IO caps
            yield return new UnitDriverBase.SafeIterativeTask(GetIOCapabilities);

            // Where a step owns sub-entities, these are removed on failure so no entity is
            // advertised without its capabilities.
            if (!responseMsg.IsOk())
            {
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == UnitDriverCommon.EntityType.OutputPin);
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get IO caps. Will not create relay outputs for this unit.");
            }

            // get input pin caps
            yield return new UnitDriverBase.SafeIterativeTask(GetInputPinCapabilities);

            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get Input pin caps. Will not create Input Pins for this unit.");
            }

            // get audioEncoder caps
            yield return new UnitDriverBase.SafeIterativeTask(GetAudioEncoderCaps);

            if (!responseMsg.IsOk())
            {
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == UnitDriverCommon.EntityType.AudioEncoder);
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get audio encoder caps. Will not create an audio encoder for this unit.");
            }

            // get audioDecoder caps
            yield return new UnitDriverBase.SafeIterativeTask(GetAudioDecoderCaps);

            if (!responseMsg.IsOk())
            {
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == UnitDriverCommon.EntityType.AudioDecoder);
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get audio decoder caps. Will not create an audio decoder for this unit.");
            }

            // get metadata stream caps
            yield return new UnitDriverBase.SafeIterativeTask(GetMetadataStreamCaps);

            if (!responseMsg.IsOk())
            {
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == UnitDriverCommon.EntityType.MetadataStream);
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get metadata stream caps. Will not create a metadata stream for this unit.");
            }

            // get ptz caps
            yield return new UnitDriverBase.SafeIterativeTask(GetPTZCapabilities);

            if (!responseMsg.IsOk())
            {
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == UnitDriverCommon.EntityType.PtzMotor);
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get ptz caps. Will not create a ptz for this unit.");
            }

            // get imaging caps
            yield return new UnitDriverBase.SafeIterativeTask(GetVideoImagingDetails);

            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get imaging caps. Will not support video attributes for this unit.");
            }

            // get playback caps
            yield return new UnitDriverBase.SafeIterativeTask(GetPlaybackCaps);

            // This checks the status code directly, with the same effect as IsOk in the other
            // steps.
            if (responseMsg.ResponseParams.StatusCode != ResponseMsg.STATUS_OK)
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get playback caps. Will not support video playback for this unit.");
            }

            // hardware motion detection caps
            yield return new UnitDriverBase.SafeIterativeTask(GetHardwareMotionDetectionCapabilities);

            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get hardwareMotiondetection caps. Will not support custom motion zones for this unit.");
            }

            // driver specific caps
            yield return new UnitDriverBase.SafeIterativeTask(GetDriverSpecificCapabilities);
            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Unable to get DriverSpecific caps. Will not support driver specific features for this unit.");
            }

            // Caps are built only after all steps have run, so the entity list reflects every
            // removal made above.
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid, UnitDriverBase.EntityCapsBuilder.GuidScheme.DeviceEndpoint, m_connectParams);

            DebugTrace.Info( ONVIFDrv_C.claONVIF, m_unitGuid, "GetCapabilities: Exit." );
			yield break;
		}
#endif

        /// <summary>
        /// Playback stays advertised only when the configuration enables it and both the search and
        /// replay services exist. Otherwise the flag is forced to false so the built caps do not
        /// promise playback.
        /// </summary>
        private IEnumerator<CcrCoreServices.ITask> GetPlaybackCaps()
        {
            DebugTrace.Info(ONVIFDrv_C.claONVIF, m_unitGuid, "GetPlaybackCaps: Entry.");

            bool supportsPlayback = false;
            // A missing or non-boolean PlaybackBackend value counts as unsupported.
            var isPlaybackSupported = m_capsBuilder.Configuration.Capabilities.TryGetValue(UnitDriverCommon.ParameterType.PlaybackBackend, out ParamValuePair capsToUseParam)
                && capsToUseParam.TryGetBoolValue(ref supportsPlayback) && supportsPlayback;

            if (isPlaybackSupported
                && m_searchService != null && m_replayService != null)
            {
                m_unitPlayback = new ONVIFProfileG.Playback.OnvifUnitPlayback(
                    m_searchService, m_replayService, m_unitGuid, m_dispatcherQueue, this);
            }
            else
            {
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.PlaybackBackend, false);
            }

            DebugTrace.Info(ONVIFDrv_C.claONVIF, m_unitGuid, "GetPlaybackCaps: Exit.");
            yield break;
        }

        // Left out of the build, with GetCapabilitiesIterator: PTZ set-up of that generation (GetPtzCaps in OnvifUnit.cs is built).
#if REPEAT_BUILT_ELSEWHERE
        public void UnregisterPtzClient()
        {
            // Only the first PTZ entry is checked. Its client is unregistered only when it is the
            // HTTP implementation, and nothing happens when m_ptz is empty.
            var httpClientPtz = m_ptz.FirstOrDefault().Value?.PtzClient as ONVIFCommunicationLayer.PTZ.PTZClientHTTP;
            if( httpClientPtz != null)
            {
                httpClientPtz.UnregisterOnNewSessionCollectionManagesClients();
            }
        }
#endif

        // Left out of the build, with GetCapabilitiesIterator: PTZ set-up of that generation (GetPtzCaps in OnvifUnit.cs is built).
#if REPEAT_BUILT_ELSEWHERE
        public IEnumerator<CcrCoreServices.ITask> AddAndInitializePTZConfigs(ResponseMsg responseMsg)
        {
            OnvifServicesLatest.PTZConfiguration[] ptzConfigurations = null;
            // The same handler is passed for both error callbacks, so any SOAP fault or other
            // exception ends up as an error status in responseMsg.
            CcrCoreServices.Handler<Exception> exceptionHandler = (Exception exception) =>
            {
                    ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
            };
            yield return TaskForIterator(m_mediaClient.GetPTZConfigurations(
                responseMsg,
                (PTZConfiguration[] result) => { ptzConfigurations = result; },
                exceptionHandler,
                exceptionHandler
                ));

            // This runs before the status check, so unregistering happens whether or not fetching
            // the configurations succeeded.
            UnregisterPtzClient();

            if (! responseMsg.IsOk())
            {
                yield break;
            }

            // Get a list of compatible PTZ configurations.

            if (m_ptzConfigurationsTokens.Count == 0)
            {
                m_ptzConfigurationsTokens.Add(m_mediaClient.DefaultPtzConfigurationReference);
            }

            // Tokens are compared case-insensitively. A configuration is kept when its token
            // matches any collected token.
            Func<PTZConfiguration, bool> predicate = (PTZConfiguration ptzConf) => m_ptzConfigurationsTokens.Any(tok => tok.Equals(ptzConf.token, StringComparison.InvariantCultureIgnoreCase));
            OnvifServicesLatest.PTZConfiguration[] compatiblePtzConfigurations = ptzConfigurations.Where(predicate).ToArray();

            // Initialize static ptz driver...
            foreach (var ptzConfiguration in compatiblePtzConfigurations)
            {
                var vsToken = ptzConfiguration.token;
                // The PTZ configuration token is used as the key for both the media profile lookup
                // and m_ptz, so each configuration maps to one PTZ instance.
                var mediaProfToken = m_mediaClient.GetMediaProfileTokenForPtzConfiguration(vsToken);

                // Starts empty and is filled in by AddPtzConfiguration.
                UnitDriverCommon.ReferenceWrapper<string> ptzConfTokenReference = new UnitDriverCommon.ReferenceWrapper<string>("");

                yield return TaskForIterator(m_mediaClient.AddPtzConfiguration(
                    responseMsg,
                    ptzConfTokenReference,
                    vsToken,
                    m_ptzConfigurationsTokens,
                    mediaProfToken
                ));


                // A failure while adding any configuration stops the loop, so configurations after
                // it are not processed and those before it stay registered.
                if ( ! responseMsg.IsOk())
                {
                    yield break;
                }

                // If a PTZ configuration currently exists, this means we are in the figuring secondary video sources step.
                if (m_ptz.ContainsKey(vsToken))
                {
                    // An existing entry is reinitialized instead of replaced, which keeps its
                    // presets and lens control.
                    yield return TaskForIterator(m_ptz[vsToken].Initialize(responseMsg));
                }
                else
                {
                    // A new instance is added to m_ptz only when preset initialization
                    // succeeds. A failed one is dropped, and its error status stays
                    // in responseMsg for the next iteration and the caller.
                    IOnvifPtz ptz = CreatePtzInstance(m_connectParams, mediaProfToken, m_eventManSettings);
                    yield return TaskForIterator(ptz.InitializePresets(responseMsg));

                    // If initialize has succeeded, we put the ptz in collection.
                    if (responseMsg.IsOk())
                    {
                        var lensCtrl = new OnvifLensControl(
                            m_connectParams, m_eventManSettings, m_connectParams.Credentials, vsToken, m_dispatcherQueue, m_unitGuid);

                        yield return TaskForIterator(lensCtrl.Initialize(responseMsg));

                        // Lens control is attached only when the camera reports it can be
                        // controlled. Otherwise the PTZ works without it.
                        if (responseMsg.IsOk() && lensCtrl.CanControlLens())
                        {
                            ptz.LensCtrl = lensCtrl;
                        }

                        // We don't always want to relay errors which occur in the lens control class. 
                        // Indeed if do try to initialize a static lens to handle fish eyes, and the fish eye initialization sequence 
                        // causes an internal error on the camera, we merely do not want the lens capabilities. We do not want to throw the 
                        // entire intialization sequence off.
                        responseMsg.ResetToOkStatus();

                        m_ptz.Add(vsToken, ptz);
                    }
                }
            }

            yield break;
        }
#endif
    }
}
