/*
 * Translates one video source's imaging settings on an ONVIF device to and from the driver's
 * parameter pairs, in both directions. GetCapabilities asks the device for its imaging options and
 * caches them in m_imagingOptions. It then turns the supported ranges and mode lists into
 * capability flags and reads the current settings back as parameter values. SetConfig reads the
 * current settings, splits the requested parameters into fixed groups and runs ApplySettings once
 * per group. Each run edits the same settings object and sends it whole to the device. The range
 * conversions used when writing depend on the cached options, so scaled values are only sent after
 * GetCapabilities has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ONVIFUnitDriver;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using Cameras.Common.Parameters;
using UnitDriverCommon;
using OnvifServicesLatest;
using ONVIFCommunicationLayer.ServiceWrappers;


namespace ONVIFUnitDriver.Imaging
{
    public class OnvifImagingControl
    {
        /// <summary>
        /// Options last returned by GetOptions inside GetCapabilities; null before that call or
        /// when the device answered with none. Every ...ToDriver conversion returns null while
        /// this, or the sub-range it needs, is null, and ApplySettings then skips that value
        /// without any error. The ...ToExtension conversions fall back to clamping instead.
        /// </summary>
        private ImagingOptions20 m_imagingOptions;
        /// <summary>
        /// Client used for every request this object sends; GetCapabilities reports an error when
        /// it is null, while SetConfig and ApplySettings use it directly.
        /// </summary>
        private ONVIFCommunicationLayer.Imaging.ImagingPortClientCcr m_imagingService;
        /// <summary>
        /// Identifies the video source on every GetOptions, GetImagingSettings and
        /// SetImagingSettings request sent through this object.
        /// </summary>
        private string m_videoSourceToken;
        /// <summary>
        /// Used only for brightness, contrast and saturation scaling, which go through the unit
        /// rather than through the shared -100..100 helper.
        /// </summary>
        private OnvifUnit m_unit;

        /// <summary>
        /// Stores its arguments without checks; no request is made until GetCapabilities or
        /// SetConfig runs.
        /// </summary>
        public OnvifImagingControl(string videoSourceToken, ONVIFCommunicationLayer.Imaging.ImagingPortClientCcr imagingService, OnvifUnit unit)
        {
            m_videoSourceToken = videoSourceToken;
            m_imagingService = imagingService;
            m_unit = unit;
        }

        /// <summary>
        /// Tells the caller whether SetConfig would send anything for these parameters. The join
        /// yields one element per parameter whose ParamEnum appears in HandledSetConfigParameters.
        /// A container holding Brightness and one unrelated type yields one element and returns
        /// true, and an empty container yields none and returns false.
        /// </summary>
        public static bool IsAnyParameterHandledByImagingControl(ParamValuePairContainer parameters)
        {
            // A null container counts as handling nothing rather than throwing.
            if (parameters != null)
            {
                return parameters.Join(HandledSetConfigParameters, x => x.ParamEnum, x => x, (x, y) => y).Any();
            }
            return false;
        }

        /// <summary>
        /// Holds exactly the fourteen types spread across SetConfigParameterGroups. A type added to
        /// one list but not the other would make this check and SetConfig disagree about what gets
        /// sent.
        /// </summary>
        private static readonly List<ParameterType> HandledSetConfigParameters = new List<ParameterType>()
        {
            ParameterType.VideoInput_Brightness,
            ParameterType.VideoInput_Saturation,
            ParameterType.VideoInput_Contrast,
            ParameterType.VideoInput_Sharpness,
            ParameterType.VideoInput_BacklightCompensationMode,
            ParameterType.VideoInput_BacklightCompensationLevel,
            ParameterType.IRFilterMode,
            ParameterType.VideoInput_WhiteBalanceMode,
            ParameterType.WhiteBalanceRedGain,
            ParameterType.WhiteBalanceBlueGain,
            ParameterType.WDRMode,
            ParameterType.WDRLevel,
            ParameterType.ImageStabilization,
            ParameterType.VideoInput_ImageStabilizationLevel
        };

        /// <summary>
        /// Each inner list becomes at most one SetImagingSettings request. A mode and its level or
        /// gains share a group because ApplySettings only reads a level after reading the matching
        /// mode from the same container, so splitting them would drop the level. The outer order is
        /// the order in which the requests reach the device.
        /// </summary>
        private static readonly List<List<ParameterType>> SetConfigParameterGroups = new List<List<ParameterType>>()
        {
            new List<ParameterType>()
            {
                ParameterType.VideoInput_Brightness, 
                ParameterType.VideoInput_Saturation, 
                ParameterType.VideoInput_Contrast
            },
            new List<ParameterType>()
            {
                ParameterType.VideoInput_Sharpness
            },
            new List<ParameterType>()
            {
                ParameterType.VideoInput_BacklightCompensationMode, 
                ParameterType.VideoInput_BacklightCompensationLevel
            },
            new List<ParameterType>()
            {
                ParameterType.IRFilterMode
            },
            new List<ParameterType>()
            {
                ParameterType.VideoInput_WhiteBalanceMode,
                ParameterType.WhiteBalanceRedGain,
                ParameterType.WhiteBalanceBlueGain
            },
            new List<ParameterType>()
            {
                ParameterType.WDRMode, 
                ParameterType.WDRLevel
            },
            new List<ParameterType>()
            {
                ParameterType.ImageStabilization, 
                ParameterType.VideoInput_ImageStabilizationLevel
            }
        };

        /// <summary>
        /// Writes every recognised parameter in the container into currentSettings in place, then
        /// sends the whole object in one request. The caller still holds the edited object
        /// afterwards, which is how SetConfig accumulates changes across groups. A value is skipped
        /// when its pair is missing or not an integer, when it maps to no device mode, or when
        /// m_imagingOptions lacks its range. A skipped value keeps what the device last reported.
        /// </summary>
        public IEnumerator<ITask> ApplySettings(ParamValuePairContainer parameters, ImagingSettings20 currentSettings, ResponseMsg responseMsg)
        {
            // A success carries nothing back; only a failure changes responseMsg, through the
            // exception handler below.
            var responseHandler = new Handler<OnvifServicesLatest.Imaging.SetImagingSettingsResponse>(CcrServiceBase.EmptyHandler);
            // Records the service exception in responseMsg, which callers check with IsOk once the
            // request has finished.
            var exceptionHandler = new Handler<Exception>(delegate(Exception exception)
            {
                SoapFaultHelper.HandleServiceException(responseMsg, exception);
            });

            // Brightness, contrast and saturation are plain floats on the settings object, so
            // writing them needs no Specified flag or container object.
            ParamValuePair brightnessPair = parameters.GetPairOfType(ParameterType.VideoInput_Brightness);
            int brightness = 0;
            if (brightnessPair != null && brightnessPair.TryGetIntValue(ref brightness))
            {
                // Null here means GetCapabilities has not cached a brightness range, so the
                // requested brightness is silently dropped.
                float? driverVal = ConvertBrightnessToDriver(brightness);
                if (driverVal != null)
                    currentSettings.Brightness = driverVal.Value;
            }
            ParamValuePair contrastPair = parameters.GetPairOfType(ParameterType.VideoInput_Contrast);
            int contrast = 0;
            if (contrastPair != null && contrastPair.TryGetIntValue(ref contrast))
            {
                float? driverVal = ConvertContrastToDriver(contrast);
                if (driverVal != null)
                    currentSettings.Contrast = driverVal.Value;
            }
            ParamValuePair colorSaturationPair = parameters.GetPairOfType(ParameterType.VideoInput_Saturation);
            int colorSaturation = 0;
            if (colorSaturationPair != null && colorSaturationPair.TryGetIntValue(ref colorSaturation))
            {
                float? driverVal = ConvertSaturationToDriver(colorSaturation);
                if (driverVal != null)
                    currentSettings.ColorSaturation = driverVal.Value;
            }
            // Sharpness is scaled by the shared helper: the requested value is treated as lying in
            // -100..100 and mapped into the device's Sharpness Min..Max.
            ParamValuePair sharpnessPair = parameters.GetPairOfType(ParameterType.VideoInput_Sharpness);
            int sharpness = 0;
            if (sharpnessPair != null && sharpnessPair.TryGetIntValue(ref sharpness))
            {
                float? driverVal = ConvertSharpnessToDriver(sharpness);
                if (driverVal != null)
                    currentSettings.Sharpness = driverVal.Value;
            }
            // The incoming integer is cast straight to ImageryMode. Only ON and OFF map to a
            // backlight mode, so AUTO, MANUAL, NONE or a combined flag value leave both mode and
            // level untouched.
            ParamValuePair backlightCompensationModePair = parameters.GetPairOfType(ParameterType.VideoInput_BacklightCompensationMode);
            int backlightCompensationMode = 0;
            if (backlightCompensationModePair != null && backlightCompensationModePair.TryGetIntValue(ref backlightCompensationMode))
            {
                BacklightCompensationMode? mode = ConvertBacklightCompensationMode((ImageryMode) backlightCompensationMode);
                if (mode != null)
                {
                    // The current settings may come back without this block; it is created so the
                    // mode has somewhere to go.
                    if (currentSettings.BacklightCompensation == null)
                        currentSettings.BacklightCompensation = new BacklightCompensation20();
                    currentSettings.BacklightCompensation.Mode = mode.Value;

                    // A level is only read when the new mode is ON and a level pair came in the
                    // same container. When ON arrives without a level, LevelSpecified keeps
                    // whatever the device last reported.
                    if (mode == BacklightCompensationMode.ON)
                    {
                        ParamValuePair blcLevelPair = parameters.GetPairOfType(ParameterType.VideoInput_BacklightCompensationLevel);
                        int blcLevel = 0;
                        if (blcLevelPair != null && blcLevelPair.TryGetIntValue(ref blcLevel))
                        {
                            float? driverVal = ConvertBacklightCompensationLevelToDriver(blcLevel);
                            if (driverVal != null)
                            {
                                currentSettings.BacklightCompensation.LevelSpecified = true;
                                currentSettings.BacklightCompensation.Level = driverVal.Value;
                            }
                        }
                    }
                    else
                    {
                        // Any mode other than ON keeps the level out of the request, so an old
                        // level never accompanies OFF.
                        currentSettings.BacklightCompensation.LevelSpecified = false;
                    }
                }
            }
            // Same pattern as backlight compensation, one level deeper. Here AUTO is also accepted
            // as a mode.
            ParamValuePair imageStabModePair = parameters.GetPairOfType(ParameterType.ImageStabilization);
            int imageStabMode = 0;
            if (imageStabModePair != null && imageStabModePair.TryGetIntValue(ref imageStabMode))
            {
                ImageStabilizationMode? mode = ConvertImageStabilizationMode((ImageryMode) imageStabMode);
                if (mode != null)
                {
                    // Both the Extension container and its ImageStabilization block are created on
                    // demand, in that order, since the second lives inside the first.
                    if (currentSettings.Extension == null)
                        currentSettings.Extension = new ImagingSettingsExtension20();
                    if (currentSettings.Extension.ImageStabilization == null)
                        currentSettings.Extension.ImageStabilization = new ImageStabilization();
                    currentSettings.Extension.ImageStabilization.Mode = mode.Value;

                    if (mode == ImageStabilizationMode.ON)
                    {
                        ParamValuePair imgStabLevelPair = parameters.GetPairOfType(ParameterType.VideoInput_ImageStabilizationLevel);
                        int imgStabLevel = 0;
                        if (imgStabLevelPair != null && imgStabLevelPair.TryGetIntValue(ref imgStabLevel))
                        {
                            float? driverVal = ConvertImageStabilizationLevelToDriver(imgStabLevel);
                            if (driverVal != null)
                            {
                                currentSettings.Extension.ImageStabilization.LevelSpecified = true;
                                currentSettings.Extension.ImageStabilization.Level = driverVal.Value;
                            }
                        }
                    }
                    else
                    {
                        currentSettings.Extension.ImageStabilization.LevelSpecified = false;
                    }
                }
            }
            // The IR cut filter has no level. The Specified flag has to be raised alongside the
            // value so the mode is included when the settings are serialised.
            ParamValuePair irFilterModePair = parameters.GetPairOfType(ParameterType.IRFilterMode);
            int irFilterMode = 0;
            if (irFilterModePair != null && irFilterModePair.TryGetIntValue(ref irFilterMode))
            {
                IrCutFilterMode? mode = ConvertIrCutFilterMode((ImageryMode) irFilterMode);
                if (mode != null)
                {
                    currentSettings.IrCutFilterSpecified = true;
                    currentSettings.IrCutFilter = mode.Value;
                }
            }
            // White balance uses AUTO and MANUAL instead of ON and OFF; only MANUAL reads the
            // gains.
            ParamValuePair wbModePair = parameters.GetPairOfType(ParameterType.VideoInput_WhiteBalanceMode);
            int wbMode = 0;
            if (wbModePair != null && wbModePair.TryGetIntValue(ref wbMode))
            {
                WhiteBalanceMode? mode = ConvertWhiteBalanceMode((ImageryMode) wbMode);
                if (mode != null)
                {
                    if (currentSettings.WhiteBalance == null)
                        currentSettings.WhiteBalance = new WhiteBalance20();
                    currentSettings.WhiteBalance.Mode = mode.Value;

                    if (mode == WhiteBalanceMode.MANUAL)
                    {
                        // The red gain is stored as CrGain but scaled with the options' YrGain
                        // range, and the blue gain likewise as CbGain with YbGain. Each gain is
                        // written independently, so one can change without the other.
                        ParamValuePair wbRedGainPair = parameters.GetPairOfType(ParameterType.WhiteBalanceRedGain);
                        int wbRedGain = 0;
                        if (wbRedGainPair != null && wbRedGainPair.TryGetIntValue(ref wbRedGain))
                        {
                            float? driverVal = ConvertWhiteBalanceRedGainToDriver(wbRedGain);
                            if (driverVal != null)
                            {
                                currentSettings.WhiteBalance.CrGainSpecified = true;
                                currentSettings.WhiteBalance.CrGain = driverVal.Value;
                            }
                        }
                        ParamValuePair wbBlueGainPair = parameters.GetPairOfType(ParameterType.WhiteBalanceBlueGain);
                        int wbBlueGain = 0;
                        if (wbBlueGainPair != null && wbBlueGainPair.TryGetIntValue(ref wbBlueGain))
                        {
                            float? driverVal = ConvertWhiteBalanceBlueGainToDriver(wbBlueGain);
                            if (driverVal != null)
                            {
                                currentSettings.WhiteBalance.CbGainSpecified = true;
                                currentSettings.WhiteBalance.CbGain = driverVal.Value;
                            }
                        }
                    }
                    else
                    {
                        // Under AUTO neither gain is included in the request, whatever the current
                        // settings held.
                        currentSettings.WhiteBalance.CbGainSpecified = false;
                        currentSettings.WhiteBalance.CrGainSpecified = false;
                    }
                }
            }
            // Wide dynamic range follows the backlight pattern: ON and OFF only, with a level read
            // only together with ON.
            ParamValuePair wideDynamicRangeModePair = parameters.GetPairOfType(ParameterType.WDRMode);
            int wideDynamicRangeMode = 0;
            if (wideDynamicRangeModePair != null && wideDynamicRangeModePair.TryGetIntValue(ref wideDynamicRangeMode))
            {
                WideDynamicMode? mode = ConvertWideDynamicRangeMode((ImageryMode) wideDynamicRangeMode);
                if (mode != null)
                {
                    if (currentSettings.WideDynamicRange == null)
                        currentSettings.WideDynamicRange = new WideDynamicRange20();
                    currentSettings.WideDynamicRange.Mode = mode.Value;

                    if (mode == WideDynamicMode.ON)
                    {
                        ParamValuePair wideDynamicRangeLevelPair = parameters.GetPairOfType(ParameterType.WDRLevel);
                        int wideDynamicRangeLevel = 0;
                        if (wideDynamicRangeLevelPair != null && wideDynamicRangeLevelPair.TryGetIntValue(ref wideDynamicRangeLevel))
                        {
                            float? driverVal = ConvertWideDynamicRangeLevelToDriver(wideDynamicRangeLevel);
                            if (driverVal != null)
                            {
                                currentSettings.WideDynamicRange.LevelSpecified = true;
                                currentSettings.WideDynamicRange.Level = driverVal.Value;
                            }
                        }
                    }
                    else
                    {
                        currentSettings.WideDynamicRange.LevelSpecified = false;
                    }
                }
            }

            // The whole settings object goes out, not just the fields touched above, so fields
            // filled by the earlier GetImagingSettings are echoed back unchanged. The iterator
            // resumes after one of the two handlers has run.
            yield return m_imagingService.SetImagingSettingsCcr(new OnvifServicesLatest.Imaging.SetImagingSettings()
            {
                ImagingSettings = currentSettings,
                VideoSourceToken = m_videoSourceToken
            }).Choice(responseHandler, exceptionHandler);
        }

        /// <summary>
        /// Fills videoEncoderConfig.Capabilities in two passes: which imaging features can be
        /// adjusted, from GetOptions, then their current values, from GetImagingSettings. It also
        /// leaves m_imagingOptions cached for later SetConfig calls. Errors go into responseMessage
        /// and end the iterator. Anything already written to the capabilities before a failure
        /// stays there.
        /// </summary>
        public IEnumerator<ITask> GetCapabilities(EntityCapsConfiguration videoEncoderConfig, ResponseMsg responseMessage)
        {
            // Both preconditions are reported as errors instead of throwing, and no request is
            // sent.
            if (m_imagingService == null)
            {
                responseMessage.SetErrorInfo(StatusCode.UnknownError, "Imaging Service not initialized.");
                yield break;
            }

            if (videoEncoderConfig == null)
            {
                responseMessage.SetErrorInfo(StatusCode.UnknownError, "No video encoder config for imaging control.");
                yield break;
            }

            var getOptionsRequest = new OnvifServicesLatest.Imaging.GetOptions()
            {
                VideoSourceToken = m_videoSourceToken
            };
            // A null response clears the cache rather than keeping options from an earlier call,
            // so a later SetConfig cannot scale with outdated ranges.
            yield return m_imagingService.GetOptionsCcr(getOptionsRequest).Choice(
                (OnvifServicesLatest.Imaging.GetOptionsResponse result) =>
                {
                    m_imagingOptions = result?.ImagingOptions;
                },
                delegate(Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMessage, exception);
                });

            // Tells the two failures apart: a service exception has already filled
            // responseMessage, so only an empty answer gets the generic message here.
            if (!responseMessage.IsOk() || m_imagingOptions == null)
            {
                if (responseMessage.IsOk())
                {
                    responseMessage.SetErrorInfo(StatusCode.UnknownError, "Unable to get imaging options for video source " + m_videoSourceToken);
                }
                yield break;
            }

            // A feature counts as adjustable only when its range is non-empty. A device reporting
            // Min equal to Max, say 50..50, leaves the flag as it was.
            if (m_imagingOptions.Brightness != null && m_imagingOptions.Brightness.Min < m_imagingOptions.Brightness.Max)
                EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.BrightnessEnabled);
            if (m_imagingOptions.Contrast != null && m_imagingOptions.Contrast.Min < m_imagingOptions.Contrast.Max)
                EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.ContrastEnabled);
            if (m_imagingOptions.ColorSaturation != null && m_imagingOptions.ColorSaturation.Min < m_imagingOptions.ColorSaturation.Max)
                EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.SaturationEnabled);
            if (m_imagingOptions.Sharpness != null && m_imagingOptions.Sharpness.Min < m_imagingOptions.Sharpness.Max)
                EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.SharpnessEnabled);

            // Backlight compensation is offered when the device gives a real choice of modes (more
            // than one) or an adjustable level. The supported modes are ORed into an ImageryMode
            // bit set, so a device listing OFF and ON reports OFF|ON, and modes with no mapping
            // add NONE. Mode and level support are written only when the enable flag was actually
            // set, so a feature the caller had disabled stays untouched.
            if (m_imagingOptions.BacklightCompensation != null)
            {
                bool blcClear = m_imagingOptions.BacklightCompensation.Mode != null && m_imagingOptions.BacklightCompensation.Mode.Length > 1;
                bool blcExtension = m_imagingOptions.BacklightCompensation.Level != null && m_imagingOptions.BacklightCompensation.Level.Min < m_imagingOptions.BacklightCompensation.Level.Max;
                if (blcClear || blcExtension)
                {
                    if (EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.BacklightCompensationEnabled))
                    {
                        ImageryMode value = ImageryMode.NONE;
                        // Mode may be null when only the level range qualified; the loop then runs
                        // over nothing and the reported set is NONE.
                        foreach (var mode in m_imagingOptions.BacklightCompensation.Mode ?? Enumerable.Empty<BacklightCompensationMode>())
                        {
                            value |= ConvertBacklightCompensationMode(mode);
                        }
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.BacklightCompensationModeSupported, (int) value);
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_BacklightCompensationLevelSupported, blcExtension);
                    }
                }
            }

            // The IR filter has no level, so a single available mode is no choice and nothing is
            // reported.
            if (m_imagingOptions.IrCutFilterModes != null && m_imagingOptions.IrCutFilterModes.Length > 1)
            {
                if (EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.IRFilterEnabled))
                {
                    ImageryMode value = ImageryMode.NONE;
                    foreach (var mode in m_imagingOptions.IrCutFilterModes)
                    {
                        value |= ConvertIrCutFilterMode(mode);
                    }
                    videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.IRFilterModeSupported, (int) value);
                }
            }

            // Red and blue gain support come from the YrGain and YbGain ranges, the same ranges
            // ApplySettings uses to scale those gains. Either gain range alone, or more than one
            // mode, enables white balance.
            if (m_imagingOptions.WhiteBalance != null)
            {
                bool wbClear = m_imagingOptions.WhiteBalance.Mode != null && m_imagingOptions.WhiteBalance.Mode.Length > 1;
                bool wbRedGainExtension = m_imagingOptions.WhiteBalance.YrGain != null
                                    && m_imagingOptions.WhiteBalance.YrGain.Min <
                                    m_imagingOptions.WhiteBalance.YrGain.Max;
                bool wbBlueGainExtension = m_imagingOptions.WhiteBalance.YbGain != null &&
                                    m_imagingOptions.WhiteBalance.YbGain.Min <
                                    m_imagingOptions.WhiteBalance.YbGain.Max;
                if (wbClear || wbRedGainExtension || wbBlueGainExtension)
                {
                    if (EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.WhiteBalanceEnabled))
                    {
                        ImageryMode value = ImageryMode.NONE;
                        foreach (var mode in m_imagingOptions.WhiteBalance.Mode ?? Enumerable.Empty<WhiteBalanceMode>())  
                        {
                            value |= ConvertWhiteBalanceMode(mode);
                        }
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WhiteBalanceModeSupported, (int) value);
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WhiteBalanceBlueGainSupported, wbBlueGainExtension);
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WhiteBalanceRedGainSupported, wbRedGainExtension);
                    }
                }
            }

            // Same rules as backlight compensation: more than one mode or a non-empty level range.
            if (m_imagingOptions.WideDynamicRange != null)
            {
                bool wideDynamicRangeClear = m_imagingOptions.WideDynamicRange.Mode != null && m_imagingOptions.WideDynamicRange.Mode.Length > 1;
                bool wideDynamicRangeExtension = m_imagingOptions.WideDynamicRange.Level != null && m_imagingOptions.WideDynamicRange.Level.Min < m_imagingOptions.WideDynamicRange.Level.Max;
                if (wideDynamicRangeClear || wideDynamicRangeExtension)
                {
                    if (EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.WDREnabled))
                    {
                        ImageryMode value = ImageryMode.NONE;
                        foreach (var mode in m_imagingOptions.WideDynamicRange.Mode ?? Enumerable.Empty<WideDynamicMode>())
                        {
                            value |= ConvertWideDynamicRangeMode(mode);
                        }
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WDRModeSupported, (int) value);
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WDRLevelSupported, wideDynamicRangeExtension);
                    }
                }
            }

            // Image stabilization options sit under Extension, so both must be present before
            // anything is checked.
            if (m_imagingOptions.Extension != null && m_imagingOptions.Extension.ImageStabilization != null)
            {
                bool imageStabClear = m_imagingOptions.Extension.ImageStabilization.Mode != null && m_imagingOptions.Extension.ImageStabilization.Mode.Length > 1;
                bool imageStabExtension = m_imagingOptions.Extension.ImageStabilization.Level != null && m_imagingOptions.Extension.ImageStabilization.Level.Min < m_imagingOptions.Extension.ImageStabilization.Level.Max;

                if (imageStabClear || imageStabExtension)
                {
                    if (EnableParameterIfNotDisabled(videoEncoderConfig, ParameterType.ImageStabilizationEnabled))
                    {
                        ImageryMode value = ImageryMode.NONE;
                        foreach (var mode in m_imagingOptions.Extension.ImageStabilization.Mode ?? Enumerable.Empty<ImageStabilizationMode>())
                        {
                            value |= ConvertImageStabilizationMode(mode);
                        }
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_ImageStabilizationSupported, (int) value);
                        videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_ImageStabilizationLevelSupported, imageStabExtension);
                    }
                }
            }

            // Second pass: current values are read back and stored under the same parameter types
            // SetConfig accepts, converted to the extension scale with the options just cached.
            ImagingSettings20 imagingSettings = null;
            var getSettingsRequest = new OnvifServicesLatest.Imaging.GetImagingSettings()
            {
                VideoSourceToken = m_videoSourceToken
            };
            yield return m_imagingService.GetImagingSettingsCcr(getSettingsRequest).Choice(
                (OnvifServicesLatest.Imaging.GetImagingSettingsResponse result) =>
                {
                    imagingSettings = result?.ImagingSettings;
                },
                delegate(Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMessage, exception);
                });

            // Returns before any current value is written; the capability flags from the first
            // pass remain in place.
            if (!responseMessage.IsOk() || imagingSettings == null)
            {
                if (responseMessage.IsOk())
                {
                    responseMessage.SetErrorInfo(StatusCode.UnitError, "Unable to get imaging settings for video source " + m_videoSourceToken);
                }
                yield break;
            }

            // Brightness, contrast and saturation are not read back here; only sharpness and the
            // blocks below are reported.
            if (imagingSettings.SharpnessSpecified)
            {
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_Sharpness, ConvertSharpnessToExtension(imagingSettings.Sharpness));
            }

            if (imagingSettings.BacklightCompensation != null)
            {
                // A device mode without a mapping is stored as NONE cast to int.
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_BacklightCompensationMode, (int) ConvertBacklightCompensationMode(imagingSettings.BacklightCompensation.Mode));
                if (imagingSettings.BacklightCompensation.LevelSpecified)
                {   
                    // The level is only reported when the device marked it present; otherwise any
                    // earlier entry under this type is left as it was.
                    videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_BacklightCompensationLevel, ConvertBacklightCompensationLevelToExtension(imagingSettings.BacklightCompensation.Level));
                }
            }
            
            if (imagingSettings.Extension != null && imagingSettings.Extension.ImageStabilization != null)
            {
                // The mode is stored through the same ImageryMode mapping used for the
                // supported-mode set, so a current value can be compared against that set.
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.ImageStabilization, (int) ConvertImageStabilizationMode(imagingSettings.Extension.ImageStabilization.Mode));
                if (imagingSettings.Extension.ImageStabilization.LevelSpecified)
                {
                    videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_ImageStabilizationLevel, ConvertImageStabilizationLevelToExtension(imagingSettings.Extension.ImageStabilization.Level));
                }
            }
            
            if (imagingSettings.IrCutFilterSpecified)
            {
                // Only reported when the device marked the IR cut filter value present.
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.IRFilterMode, (int) ConvertIrCutFilterMode(imagingSettings.IrCutFilter));
            }

            if (imagingSettings.WhiteBalance != null)
            {
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.VideoInput_WhiteBalanceMode, (int) ConvertWhiteBalanceMode(imagingSettings.WhiteBalance.Mode));
                // CbGain is reported as the blue gain and CrGain as the red gain, matching how
                // ApplySettings writes them.
                if (imagingSettings.WhiteBalance.CbGainSpecified)
                {
                    videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WhiteBalanceBlueGain, ConvertWhiteBalanceBlueGainToExtension(imagingSettings.WhiteBalance.CbGain));
                }
                if (imagingSettings.WhiteBalance.CrGainSpecified)
                {
                    videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WhiteBalanceRedGain, ConvertWhiteBalanceRedGainToExtension(imagingSettings.WhiteBalance.CrGain));
                }
            }

            if (imagingSettings.WideDynamicRange != null)
            {
                videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WDRMode, (int) ConvertWideDynamicRangeMode(imagingSettings.WideDynamicRange.Mode));
                if (imagingSettings.WideDynamicRange.LevelSpecified)
                {
                    videoEncoderConfig.Capabilities.UpdateOrAdd(ParameterType.WDRLevel, ConvertWideDynamicRangeLevelToExtension(imagingSettings.WideDynamicRange.Level));
                }
            }
        }

        /// <summary>
        /// Sets a capability flag to true unless the caller has already set it to false, and
        /// reports whether it did. A missing entry, an entry that is not a bool, or an entry that
        /// is already true all end with true written and a true result. Only an existing false is
        /// left alone and returns false. Null capabilities also return false, so GetCapabilities
        /// then skips the related mode and level entries.
        /// </summary>
        private static bool EnableParameterIfNotDisabled(EntityCapsConfiguration entityCaps, ParameterType parameter)
        {
            bool updatedValue = false;
            if (entityCaps != null && entityCaps.Capabilities != null)
            {
                ParamValuePair capsValue;
                // Assigned because a ref argument must be definitely assigned; a failed lookup or
                // failed parse decides the condition before this value matters.
                bool enabled = true;
                if (!entityCaps.Capabilities.TryGetValue(parameter, out capsValue) || !capsValue.TryGetBoolValue(ref enabled) || enabled)
                {
                    entityCaps.Capabilities.UpdateOrAdd(parameter, true);
                    updatedValue = true;
                }
            }
            return updatedValue;
        }

        /// <summary>
        /// Scales a device value from drvMin..drvMax into -100..100 through MsgHelpers, then casts
        /// to int, which truncates toward zero rather than rounding.
        /// </summary>
        private static int ConvertImagingSettingToExtension(double value, double drvMin, double drvMax)
        {
            return (int) MsgHelpers.ConvertDriverRangeToExtensionRangeValue((float) drvMin, (float) drvMax, -100.0f, 100.0f, (float) value);
        }

        /// <summary>
        /// Reverse direction: treats value as lying in -100..100 and maps it into drvMin..drvMax.
        /// The float result is kept unrounded for the request.
        /// </summary>
        private static float ConvertImagingSettingToDriver(double value, double drvMin, double drvMax)
        {
            return MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100.0f, 100.0f, (float) drvMin, (float) drvMax, (float) value);
        }

        /// <summary>
        /// Brightness, contrast and saturation go through the unit's own conversion with the device
        /// range, not through ConvertImagingSettingToDriver. All three return null while no range
        /// is cached.
        /// </summary>
        private float? ConvertBrightnessToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.Brightness == null)
                return null;
            return (float) m_unit.ConvertBrightness(value, m_imagingOptions.Brightness.Min, m_imagingOptions.Brightness.Max);
        }

        private float? ConvertContrastToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.Contrast == null)
                return null;
            return (float) m_unit.ConvertContrast(value, m_imagingOptions.Contrast.Min, m_imagingOptions.Contrast.Max);
        }

        private float? ConvertSaturationToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.ColorSaturation == null)
                return null;
            return (float) m_unit.ConvertSaturation(value, m_imagingOptions.ColorSaturation.Min, m_imagingOptions.ColorSaturation.Max);
        }

        /// <summary>
        /// The remaining ...ToDriver helpers share one shape: null when the range is not cached,
        /// otherwise the -100..100 mapping onto that range.
        /// </summary>
        private float? ConvertSharpnessToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.Sharpness == null)
                return null;
            return ConvertImagingSettingToDriver(value, m_imagingOptions.Sharpness.Min, m_imagingOptions.Sharpness.Max);
        }

        private float? ConvertBacklightCompensationLevelToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.BacklightCompensation == null || m_imagingOptions.BacklightCompensation.Level == null)
                return null;
            return ConvertImagingSettingToDriver(value, m_imagingOptions.BacklightCompensation.Level.Min, m_imagingOptions.BacklightCompensation.Level.Max);
        }

        private float? ConvertWhiteBalanceRedGainToDriver(int value)
        {
            // The red gain is scaled with YrGain, the range GetCapabilities checks for red gain
            // support.
            if (m_imagingOptions == null || m_imagingOptions.WhiteBalance == null || m_imagingOptions.WhiteBalance.YrGain == null)
                return null;
            return ConvertImagingSettingToDriver(value, m_imagingOptions.WhiteBalance.YrGain.Min, m_imagingOptions.WhiteBalance.YrGain.Max);
        }

        private float? ConvertWhiteBalanceBlueGainToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.WhiteBalance == null || m_imagingOptions.WhiteBalance.YbGain == null)
                return null;
            return ConvertImagingSettingToDriver(value, m_imagingOptions.WhiteBalance.YbGain.Min, m_imagingOptions.WhiteBalance.YbGain.Max);
        }

        private float? ConvertWideDynamicRangeLevelToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.WideDynamicRange == null || m_imagingOptions.WideDynamicRange.Level == null)
                return null;
            return ConvertImagingSettingToDriver(value, m_imagingOptions.WideDynamicRange.Level.Min, m_imagingOptions.WideDynamicRange.Level.Max);
        }

        private float? ConvertImageStabilizationLevelToDriver(int value)
        {
            if (m_imagingOptions == null || m_imagingOptions.Extension == null 
                || m_imagingOptions.Extension.ImageStabilization == null 
                || m_imagingOptions.Extension.ImageStabilization.Level == null)
                return null;

            return ConvertImagingSettingToDriver(value, m_imagingOptions.Extension.ImageStabilization.Level.Min, m_imagingOptions.Extension.ImageStabilization.Level.Max);
        }

        /// <summary>
        /// Fallback when no range is cached: the device value is taken to be on the -100..100 scale
        /// already, clamped to it, then truncated. For example, 150.7 becomes 100, and -3.9 stays
        /// in range and becomes -3.
        /// </summary>
        private static int CutOffDriverValue(float value)
        {
            return (int) Math.Max(Math.Min(100.0f, value), -100.0f);
        }

        /// <summary>
        /// Each ...ToExtension helper uses the cached range when present and otherwise falls back
        /// to clamping, so reading values back never fails for lack of options.
        /// </summary>
        private int ConvertSharpnessToExtension(float value)
        {
            if (m_imagingOptions == null || m_imagingOptions.Sharpness == null)
                return CutOffDriverValue(value);
            return ConvertImagingSettingToExtension(value, m_imagingOptions.Sharpness.Min, m_imagingOptions.Sharpness.Max);
        }

        private int ConvertBacklightCompensationLevelToExtension(float value)
        {
            if (m_imagingOptions == null || m_imagingOptions.BacklightCompensation == null || m_imagingOptions.BacklightCompensation.Level == null)
                return CutOffDriverValue(value);
            return ConvertImagingSettingToExtension(value, m_imagingOptions.BacklightCompensation.Level.Min, m_imagingOptions.BacklightCompensation.Level.Max);
        }

        private int ConvertWhiteBalanceRedGainToExtension(float value)
        {
            if (m_imagingOptions == null || m_imagingOptions.WhiteBalance == null || m_imagingOptions.WhiteBalance.YrGain == null)
                return CutOffDriverValue(value);
            return ConvertImagingSettingToExtension(value, m_imagingOptions.WhiteBalance.YrGain.Min, m_imagingOptions.WhiteBalance.YrGain.Max);
        }

        private int ConvertWhiteBalanceBlueGainToExtension(float value)
        {
            if (m_imagingOptions == null || m_imagingOptions.WhiteBalance == null || m_imagingOptions.WhiteBalance.YbGain == null)
                return CutOffDriverValue(value);
            return ConvertImagingSettingToExtension(value, m_imagingOptions.WhiteBalance.YbGain.Min, m_imagingOptions.WhiteBalance.YbGain.Max);
        }

        private int ConvertWideDynamicRangeLevelToExtension(float value)
        {
            if (m_imagingOptions == null || m_imagingOptions.WideDynamicRange == null || m_imagingOptions.WideDynamicRange.Level == null)
                return CutOffDriverValue(value);
            return ConvertImagingSettingToExtension(value, m_imagingOptions.WideDynamicRange.Level.Min, m_imagingOptions.WideDynamicRange.Level.Max);
        }
        
        private int ConvertImageStabilizationLevelToExtension(float value)
        {
            if (m_imagingOptions == null || m_imagingOptions.Extension == null 
                || m_imagingOptions.Extension.ImageStabilization == null 
                || m_imagingOptions.Extension.ImageStabilization.Level == null)
                return CutOffDriverValue(value);
            return ConvertImagingSettingToExtension(value, m_imagingOptions.Extension.ImageStabilization.Level.Min, m_imagingOptions.Extension.ImageStabilization.Level.Max);
        }

        /// <summary>
        /// The device-to-parameter mode mappings return NONE for any mode they do not list, which
        /// adds nothing to a supported-mode set in GetCapabilities.
        /// </summary>
        private static ImageryMode ConvertBacklightCompensationMode(BacklightCompensationMode mode)
        {
            ImageryMode value = ImageryMode.NONE;
            switch (mode)
            {
                case BacklightCompensationMode.OFF:
                    value = ImageryMode.OFF;
                    break;
                case BacklightCompensationMode.ON:
                    value = ImageryMode.ON;
                    break;
            }
            return value;
        }

        /// <summary>
        /// The parameter-to-device mappings return null for any ImageryMode without a counterpart,
        /// including combined flag values such as ON|OFF. ApplySettings treats null as nothing to
        /// change.
        /// </summary>
        private static BacklightCompensationMode? ConvertBacklightCompensationMode(ImageryMode mode)
        {
            BacklightCompensationMode? value = null;
            switch (mode)
            {
                case ImageryMode.ON:
                    value = BacklightCompensationMode.ON;
                    break;
                case ImageryMode.OFF:
                    value = BacklightCompensationMode.OFF;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Image stabilization accepts AUTO in addition to ON and OFF.
        /// </summary>
        private static ImageStabilizationMode? ConvertImageStabilizationMode(ImageryMode mode)
        {
            ImageStabilizationMode? value = null;
            switch (mode)
            {
                case ImageryMode.OFF:
                    value = ImageStabilizationMode.OFF;
                    break;
                case ImageryMode.ON:
                    value = ImageStabilizationMode.ON;
                    break;
                case ImageryMode.AUTO:
                    value = ImageStabilizationMode.AUTO;
                    break;
            }
            return value;
        }

        private static ImageryMode ConvertImageStabilizationMode(ImageStabilizationMode mode)
        {
            ImageryMode value = ImageryMode.NONE;
            switch (mode)
            {
                case ImageStabilizationMode.OFF:
                    value = ImageryMode.OFF;
                    break;
                case ImageStabilizationMode.ON:
                    value = ImageryMode.ON;
                    break;
                case ImageStabilizationMode.AUTO:
                    value = ImageryMode.AUTO;
                    break;
            }
            return value;
        }

        /// <summary>
        /// The IR cut filter also has AUTO, so all three single modes map.
        /// </summary>
        private static IrCutFilterMode? ConvertIrCutFilterMode(ImageryMode mode)
        {
            IrCutFilterMode? value = null;
            switch (mode)
            {
                case ImageryMode.OFF:
                    value = IrCutFilterMode.OFF;
                    break;
                case ImageryMode.ON:
                    value = IrCutFilterMode.ON;
                    break;
                case ImageryMode.AUTO:
                    value = IrCutFilterMode.AUTO;
                    break;
            }
            return value;
        }

        private static ImageryMode ConvertIrCutFilterMode(IrCutFilterMode mode)
        {
            ImageryMode value = ImageryMode.NONE;
            switch (mode)
            {
                case IrCutFilterMode.OFF:
                    value = ImageryMode.OFF;
                    break;
                case IrCutFilterMode.ON:
                    value = ImageryMode.ON;
                    break;
                case IrCutFilterMode.AUTO:
                    value = ImageryMode.AUTO;
                    break;
            }
            return value;
        }

        /// <summary>
        /// White balance only knows AUTO and MANUAL; ON and OFF map to null.
        /// </summary>
        private static WhiteBalanceMode? ConvertWhiteBalanceMode(ImageryMode mode)
        {
            WhiteBalanceMode? value = null;
            switch (mode)
            {
                case ImageryMode.AUTO:
                    value = WhiteBalanceMode.AUTO;
                    break;
                case ImageryMode.MANUAL:
                    value = WhiteBalanceMode.MANUAL;
                    break;
            }
            return value;
        }

        private static ImageryMode ConvertWhiteBalanceMode(WhiteBalanceMode mode)
        {
            ImageryMode value = ImageryMode.NONE;
            switch (mode)
            {
                case WhiteBalanceMode.AUTO:
                    value = ImageryMode.AUTO;
                    break;
                case WhiteBalanceMode.MANUAL:
                    value = ImageryMode.MANUAL;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Wide dynamic range only has ON and OFF; anything else reports as NONE.
        /// </summary>
        private static ImageryMode ConvertWideDynamicRangeMode(WideDynamicMode mode)
        {
            ImageryMode value = ImageryMode.NONE;
            switch (mode)
            {
                case WideDynamicMode.OFF:
                    value = ImageryMode.OFF;
                    break;
                case WideDynamicMode.ON:
                    value = ImageryMode.ON;
                    break;
            }
            return value;
        }

        private static WideDynamicMode? ConvertWideDynamicRangeMode(ImageryMode mode)
        {
            WideDynamicMode? value = null;
            switch (mode)
            {
                case ImageryMode.ON:
                    value = WideDynamicMode.ON;
                    break;
                case ImageryMode.OFF:
                    value = WideDynamicMode.OFF;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Reads the current settings once, then sends one SetImagingSettings request per group
        /// that has a matching parameter, stopping at the first failure. Each request carries the
        /// changes of earlier groups too, because every ApplySettings run edits the same
        /// currentSettings. For Brightness, IRFilterMode, WDRMode and WDRLevel it sends three
        /// requests: the brightness group, then the IR group, then the WDR group with both mode and
        /// level.
        /// </summary>
        public IEnumerator<ITask> SetConfig(ParamValuePairContainer parameters, ResponseMsg responseMsg)
        {
            ImagingSettings20 currentSettings = null;
            var request = new OnvifServicesLatest.Imaging.GetImagingSettings()
            {
                VideoSourceToken = m_videoSourceToken
            };
            yield return m_imagingService.GetImagingSettingsCcr(request).Choice(
                (OnvifServicesLatest.Imaging.GetImagingSettingsResponse result) =>
                {
                    currentSettings = result?.ImagingSettings;
                },
                delegate(Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // Nothing is sent when the read failed or returned no settings. A null result leaves
            // responseMsg as it was.
            if (!responseMsg.IsOk() || currentSettings == null)
                yield break;

            foreach (var settingGroup in SetConfigParameterGroups)
            {
                var settings = new ParamValuePairContainer();
                // The join keeps the caller's own pairs whose type is in this group; types outside
                // every group are never sent.
                foreach (var setting in parameters.Join(settingGroup, p => p.ParamEnum, p => p, (p1, p2) => p1))
                    settings.Add(setting);
                // Groups with no requested parameter produce no request at all.
                if (settings.Any())
                {
                    // Runs ApplySettings as a nested task and waits for it, so requests reach the
                    // device one at a time in group order.
                    yield return new IterativeTask(() => ApplySettings(settings, currentSettings, responseMsg));
                    // A failure in one group leaves earlier groups applied on the device and later
                    // groups unsent.
                    if (!responseMsg.IsOk())
                        yield break;
                }
            }
        }
    }
}
