/*
 * Discovers PTZ capabilities for an ONVIF unit as a CCR iterator and adds one PTZ capability entry
 * per video source that can get a PTZ configuration. It first loads every PTZ configuration from
 * the PTZ service as a pool of tokens. It then walks the video source entries, picks a
 * configuration for each (a profile-compatible one when the unit supports it), and has the media
 * client attach it to the profile. For each source it creates and initializes an OnvifPtzVer12 in
 * m_ptz, keyed by video source token, and copies its limits, presets and optional lens-control
 * flags into a new entry appended to the caps builder. The shared responseMsg carries status
 * between steps and is reset wherever a failure should not stop the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.PTZ;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFUnitDriver.Ptz;
using OnvifServicesLatest;
using PtzService = OnvifServicesLatest.PTZ;
using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common.Parameters;

namespace ONVIFUnitDriver
{
   public partial class OnvifUnit
   {
      // PTZ
      protected virtual IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
      {
         DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: Entry.");
         // PTZ discovery goes ahead only when the unit has a PtzMotor template with capabilities
         // and a PTZ service address; otherwise the else branch at the end reports "No ptz
         // capabilities."
         EntityCapsConfiguration ptzEntityConf = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
         if (ptzEntityConf != null && ptzEntityConf.Capabilities != null && !String.IsNullOrEmpty(m_ptzServiceXAddr))
         {
            PTZConfiguration[] ptzConfigurations = null;

            ITask startInitPtzTask = null;
            PTZClientCcr ptzClient = null;
            List<string> ptzConfigurationsTokens = null;
            uint ptzInstanceId = 0;
            // One client serves every OnvifPtzVer12 created below. It is disposed here only on the
            // early failure path.
            ptzClient = new PTZClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, m_ptzServiceXAddr, false);
            // Choice resumes on either the result or a fault; a fault is written into responseMsg,
            // so success is judged by responseMsg.IsOk() and not by the delegate having run.
            yield return PortSetExtensions.Choice(ptzClient.GetConfigurationsCcr(new PtzService.GetConfigurations()),
               delegate(PTZConfiguration[] res) { ptzConfigurations = res; },
               e => SoapFaultHelper.HandleServiceException(responseMsg, e)
               );

            if (responseMsg.IsOk() && ptzConfigurations != null && ptzConfigurations.Length > 0)
            {
               // This token list is the pool of configurations still free to assign; tokens are
               // removed from it further down as sources claim them.
               ptzConfigurationsTokens = ptzConfigurations.Select(c => c.token).ToList();
            }

            // A failed call and an empty or missing configuration list are handled the same way:
            // the error is recorded, the client is released and no PTZ entries are built.
            if (!responseMsg.IsOk() || ptzConfigurationsTokens == null || !ptzConfigurationsTokens.Any())
            {
               DebugTrace.Warning("ONVIF", m_unitGuid, "GetPtzCaps: PTZ service client is not working.");
               responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "PTZ service client is not working.");
               ptzClient.Dispose();
               yield break;
            }

            // The unit-wide VideoSourcePTZSupport flag decides whether to ask for
            // profile-compatible configurations; it stays false when the parameter is absent.
            bool vsPtzSupport = false;
            ParamValuePair vsPtzSupportPair;
            if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.VideoSourcePTZSupport,
               out vsPtzSupportPair))
            {
               vsPtzSupportPair.TryGetBoolValue(ref vsPtzSupport);
            }

            // Only entries with an explicit instance count are candidates. FindAll builds that
            // candidate list before the loop, separately from the PTZ entries the loop appends to
            // the same collection.
            foreach (var ptzConfiguration in m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.FindAll(v => v.NumberOfInstancesSpecified))
            {
               // A source declared with zero instances gets no PTZ.
               if (ptzConfiguration.NumberOfInstancesSpecified && ptzConfiguration.NumberOfInstances == 0)
               {
                  continue;
               }
               // The counter goes up before any of the later skips, so it counts sources
               // attempted. If the second source is skipped for lack of a compatible
               // configuration, the third is numbered 3.
               ptzInstanceId++;
               var vsToken = ptzConfiguration.InternalCapabilities.GetPairOfType(ParameterType.VideoSourceToken).Value;
               // Assumes each video source entry has at least one sub-entity carrying a
               // profile token (Internal_ONVIF_ProfileToken); First() and the indexer throw otherwise.
               var profToken = ptzConfiguration.SubEntitiesCapsConfiguration.First().InternalCapabilities[ParameterType.Internal_ONVIF_ProfileToken].Value;
               string ptzConfToken = null;
               // This clears any failure left by the previous source so that each source is judged
               // on its own calls.
               responseMsg.ResetToOkStatus();
               if (vsPtzSupport)
               {
                  PTZConfiguration[] compatiblePtzConfigurations = null;
                  // This asks the device which configurations can be used with this source's
                  // profile.
                  yield return PortSetExtensions.Choice(ptzClient.GetCompatibleConfigurationsCcr(new PtzService.GetCompatibleConfigurations { ProfileToken = profToken }),
                     delegate(PTZConfiguration[] res) { compatiblePtzConfigurations = res; },
                     e => SoapFaultHelper.HandleServiceException(responseMsg, e)
                     );
                  if (responseMsg.IsOk() && compatiblePtzConfigurations != null && compatiblePtzConfigurations.Length > 0)
                  {
                     // The first compatible configuration that is still in the pool is taken; if
                     // none is left, this source is skipped. When the call fails or returns
                     // nothing, ptzConfToken stays null and the choice is left to the media
                     // client.
                     var compatiblePtzConfiguration = compatiblePtzConfigurations.FirstOrDefault(c => ptzConfigurationsTokens.Contains(c.token));
                     if (compatiblePtzConfiguration == null)
                     {
                        continue;
                     }
                     ptzConfToken = compatiblePtzConfiguration.token;
                  }
               }

               if (m_mediaClient != null)
               {
                  // Iterator methods cannot take ref parameters, so the wrapper lets
                  // AddPtzConfiguration hand back the token it finally used.
                  ReferenceWrapper<string> ptzConfTokenReference = new ReferenceWrapper<string>(ptzConfToken);
                  startInitPtzTask = new SafeIterativeTask(() => m_mediaClient.AddPtzConfiguration(responseMsg, ptzConfTokenReference, vsToken, ptzConfigurationsTokens, profToken));
                  yield return startInitPtzTask;
                  ptzConfToken = ptzConfTokenReference.Reference;
               }

               // A failure to attach the configuration skips only this source; the loop continues
               // with the next one.
               if (!responseMsg.IsOk())
               {
                  DebugTrace.Warning("ONVIF", m_unitGuid, String.Format("GetPtzCaps: Unable to add ptz configuration {0} to profile {1}.", ptzConfToken, profToken));
                  continue;
               }
               bool isPtzSingleton = false;
               // Unless PtzSingletonPerVideoSource is present and true, the used token leaves the
               // pool so no other source can claim it. When it is true, the one configuration
               // stays available to every source. vsPtzSupportPair is reused here as a scratch out
               // variable.
               if (!m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.PtzSingletonPerVideoSource, out vsPtzSupportPair)
                  || !vsPtzSupportPair.TryGetBoolValue(ref isPtzSingleton) || !isPtzSingleton)
               {
                  ptzConfigurationsTokens.Remove(ptzConfToken);
               }

               // Each source gets its own copy of the PtzMotor template, so the edits below do not
               // touch the template or other sources.
               var ptzCaps = new EntityCapsConfiguration(ptzEntityConf);

               // The controller is stored before initialization and replaces any earlier
               // controller for the same video source token.
               m_ptz[vsToken] = new OnvifPtzVer12(ptzClient, ptzCaps, profToken, ptzConfToken);

               responseMsg.ResetToOkStatus();
               // Unlike the other per-source failures, a failed Initialize ends the whole method.
               // Remaining sources are not processed, and this source's capability entry is not
               // added.
               startInitPtzTask = new SafeIterativeTask(() => m_ptz[vsToken].Initialize(responseMsg));
               yield return startInitPtzTask;
               if (!responseMsg.IsOk())
               {
                  DebugTrace.Warning("ONVIF", m_unitGuid, String.Format("GetPtzCaps: Unable to initialize Ptz (PTZ Conf {0}, Video Source {1})", ptzConfToken, vsToken));
                  yield break;
               }
               // The local copy is captured by the InitializePresets lambda below.
               var ptz = m_ptz[vsToken];
               // Continuous pan/tilt and zoom support each feed both the continuous and the
               // relative-continuous direction capabilities.
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzPanTiltContSupportedDirections, m_ptz[vsToken].IsContinuousPanTiltSupported);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzRelativeMovementContSupportedDirections, m_ptz[vsToken].IsContinuousPanTiltSupported);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzZoomContSupportedDirections, m_ptz[vsToken].IsContinuousZoomSupported);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzRelativeMovementContZoomSupportedDirections, m_ptz[vsToken].IsContinuousZoomSupported);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzNumOfPresets, m_ptz[vsToken].MaximumNumberOfPresets);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzSupportedAux, m_ptz[vsToken].NumberOfAuxiliaryCommands);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzHomePositionSupported, m_ptz[vsToken].IsHomeSupported);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzcapsPanMin, (int)m_ptz[vsToken].MinPan);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzcapsPanMax, (int)m_ptz[vsToken].MaxPan);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzcapsTiltMin, (int)m_ptz[vsToken].MinTilt);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzcapsTiltMax, (int)m_ptz[vsToken].MaxTilt);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzcapsZoomMax, (int)m_ptz[vsToken].MaxZoomFactor);
               // Decimal position format is always advertised.
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzFormatDecimalSupported, true);
               // These three checks only switch features off when unsupported; when supported, the
               // template's value is left as it was.
               if (!m_ptz[vsToken].IsAbsolutePositionSupported)
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzAbsoluteMovementSupportedDirections, false);
               }
               if (!m_ptz[vsToken].IsRelativePositionSupported)
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzRelativeMovementSupportedDirections, false);
               }
               // Without GetPosition support the status query is switched off.
               if (!m_ptz[vsToken].IsGetPositionSupported)
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzGetStatusSupported, false);
               }

               // Space ranges are published only for the coordinate spaces the controller reports
               // as supported; otherwise the template values remain.
               if (m_ptz[vsToken].IsSphericalSpaceSupported)
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzSpacePanRangeMax, m_ptz[vsToken].SphericalSpacePanMax);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzSpacePanRangeMin, m_ptz[vsToken].SphericalSpacePanMin);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzSpaceTiltRangeMax, m_ptz[vsToken].SphericalSpaceTiltMax);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzSpaceTiltRangeMin, m_ptz[vsToken].SphericalSpaceTiltMin);
               }
               if (m_ptz[vsToken].IsUnknownSpacePanTiltSupported)
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzUnknownSpacePanRangeMax, m_ptz[vsToken].UnknownSpacePanMax);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzUnknownSpacePanRangeMin, m_ptz[vsToken].UnknownSpacePanMin);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzUnknownSpaceTiltRangeMax, m_ptz[vsToken].UnknownSpaceTiltMax);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzUnknownSpaceTiltRangeMin, m_ptz[vsToken].UnknownSpaceTiltMin);
               }
               if (m_ptz[vsToken].IsZoomFactorSpaceSupported)
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzSpaceZoomRangeMax, m_ptz[vsToken].ZoomFactorSpaceMax);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzSpaceZoomRangeMin, m_ptz[vsToken].ZoomFactorSpaceMin);
               }
               if (m_ptz[vsToken].IsUnknownSpaceZoomSupported)
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzUnknownSpaceZoomRangeMax, m_ptz[vsToken].UnknownSpaceZoomMax);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzUnknownSpaceZoomRangeMin, m_ptz[vsToken].UnknownSpaceZoomMin);
               }
               // A preset initialization failure is not fatal: preset-related features are
               // switched off and the error is cleared so the source is still added.
               startInitPtzTask = new SafeIterativeTask(() => ptz.InitializePresets(responseMsg));
               yield return startInitPtzTask;
               if (!responseMsg.IsOk())
               {
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzPanTiltAbsoluteMovementSupported, false);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PresetWrite, false);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PresetRecallByToken, false);
                  responseMsg.ResetToOkStatus();
               }
               else
               {
                  // On success, preset features depend on the device's preset limit; for example,
                  // a limit of 0 switches off absolute pan/tilt movement, preset writing and
                  // recall by token.
                  var isSupported = (m_ptz[vsToken].MaximumNumberOfPresets > 0);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzPanTiltAbsoluteMovementSupported, isSupported);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PresetWrite, isSupported);
                  ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PresetRecallByToken, isSupported);
               }
               // Preset tours allow only manual and manual-pause secondary states; schedule and
               // patrol states are always off.
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.DeviceEntityCommandMaxConcurrentCommands, 0);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PresetTourMaxTours, m_ptz[vsToken].NumberOfPresetTours);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.EntitySecondaryStateManual, m_ptz[vsToken].IsPresetTourSupported);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.EntitySecondaryStateManualPause, m_ptz[vsToken].IsPresetTourSupported);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.EntitySecondaryStateSchedule, false);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.EntitySecondaryStateSchedulePause, false);

               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.EntitySecondaryStatePatrol, false);
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.EntitySecondaryStatePatrolPause, false);

               // Lens control is optional and depends on the imaging service; its controller is
               // kept per video source alongside m_ptz.
               if (m_imagingService != null)
               {
                  OnvifLensControl lensCtrl = new OnvifLensControl(m_imagingService, vsToken);
                  m_lensControl[vsToken] = lensCtrl;
                  startInitPtzTask = new SafeIterativeTask(() => lensCtrl.CapabilitiesInitialization(responseMsg));
                  yield return startInitPtzTask;
                  if (responseMsg.IsOk())
                  {
                     bool isAbsoluteCaps = false;
                     ParamValuePair focusAndOpticsParam;
                     // Absolute focus counts only if the template's internal
                     // ImagingFocusAndOpticsControl flag is true and the lens also reports
                     // absolute focus.
                     if (ptzCaps.InternalCapabilities.TryGetValue(ParameterType.ImagingFocusAndOpticsControl,
                        out focusAndOpticsParam) && focusAndOpticsParam.TryGetBoolValue(ref isAbsoluteCaps))
                     {
                        isAbsoluteCaps &= lensCtrl.IsAbsoluteFocusSupported();
                     }

                     // The non-short-circuit | evaluates both sides. Focus capabilities turn on
                     // when either plain focus support or the absolute-focus result above holds.
                     if (lensCtrl.IsFocusSupported() | isAbsoluteCaps)
                     {
                        ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzAbsoluteFocusSupported, true);
                        ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzRelativeFocusSupported, true);

                        if (lensCtrl.IsFocusAutoSupported())
                        {
                           ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzAutoModeSupported, true);
                           ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzFocusAutoModeSupported, true);
                           ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzFocusAutomaticSupported, true);
                        }
                     }

                     // Iris capabilities are set independently of focus; auto iris also sets the
                     // shared PtzAutoModeSupported flag.
                     if (lensCtrl.IsIrisSupported())
                     {
                        ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzAbsoluteIrisSupported, true);
                        ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzRelativeIrisSupported, true);

                        if (lensCtrl.IsIrisAutoSupported())
                        {
                           ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzAutoModeSupported, true);
                           ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzIrisAutoModeSupported, true);
                           ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PtzMechanicIrisSupported, true);
                        }
                     }
                  }
                  else
                  {
                     // A lens-control failure is logged and cleared. The source keeps its PTZ
                     // entry, but its lens controller is set to null.
                     if (responseMsg.Exception != null)
                     {
                        DebugTrace.Warning("ONVIF", responseMsg.UnitGuid, responseMsg.Exception.Message, CommandType.GetDeviceEntityCaps.ToString());
                     }
                     responseMsg.ResetToOkStatus();
                     m_lensControl[vsToken] = null;
                  }
               }

               // Each entry represents exactly one PTZ instance; NumberOfPtzInstances carries the
               // running source counter rather than a total.
               ptzCaps.NumberOfInstances = 1;
               ptzCaps.Capabilities.UpdateOrAdd(ParameterType.NumberOfPtzInstances, ptzInstanceId);
               // The video source token links this entry back to its m_ptz and m_lensControl
               // entries.
               ptzCaps.InternalCapabilities.UpdateOrAdd(ParameterType.VideoSourcesToken, vsToken);
               m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(ptzCaps);
               // Once the pool is empty, no configuration is left for the remaining sources, so
               // the scan stops.
               if (!ptzConfigurationsTokens.Any())
               {
                  break;
               }
            }
         }
         else
         {
            // This branch covers a missing template, missing template capabilities or no PTZ
            // service address; the error is recorded and nothing is queried.
            responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "No ptz capabilities.");
            DebugTrace.Warning("ONVIF", m_unitGuid, "GetPtzCaps: No ptz capabilities.");
            yield break;
         }
         // This is reached after the loop finishes or stops on an empty pool; the early
         // yield-break paths skip this trace.
         DebugTrace.Info("ONVIF", m_unitGuid, "GetPtzCaps: Exit.");
      }
   }
}
