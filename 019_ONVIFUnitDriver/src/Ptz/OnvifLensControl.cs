/*
 * Drives the lens of one ONVIF video source through an Imaging service client.
 * CapabilitiesInitialization must run first. It caches the imaging options and, when manual focus
 * is offered, the focus move options. The Is...Supported checks and the step computations read
 * those caches. ExecuteLensControlCommand routes each command to one of two CCR iterators. One
 * edits a cached copy of the imaging settings (iris step, auto iris and auto focus toggles),
 * writes it back and re-reads it. The other issues continuous or absolute focus moves or a focus
 * stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cameras.Common;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Imaging;
using ONVIFCommunicationLayer.Imaging;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Ptz
{
    /// <summary>
    /// Holds per-source lens state; all service calls use the same video source token, and the
    /// cached options and settings are reused across commands.
    /// </summary>
    public class OnvifLensControl
    {
        private readonly ImagingPortClientCcr m_imagingClientCcr;
        /// <summary>
        /// Cached result of GetOptions; stays null if that call returned nothing, which makes the
        /// focus-auto and iris checks return false.
        /// </summary>
        private ImagingOptions20 m_imagingOptions;
        /// <summary>
        /// Cached result of GetMoveOptions; stays null when manual focus is not listed or the
        /// request failed, so both focus-move checks return false.
        /// </summary>
        private MoveOptions20 m_moveOptions;
        /// <summary>
        /// Lazily loaded on the first imaging-settings command, edited in place, sent back whole,
        /// then replaced by the device's read-back.
        /// </summary>
        private ImagingSettings20 m_imagingSettings;
        private readonly string m_videoSourceToken;

        /// <summary>
        /// Set only after GetOptions succeeds; until then ExecuteLensControlCommand dispatches
        /// nothing.
        /// </summary>
        private bool m_lensControlInitialized;
        /// <summary>
        /// Computed on the first iris step from the options' iris range and kept for later steps.
        /// </summary>
        private float? m_irisStep;
        /// <summary>
        /// Fraction of the iris range moved per step, e.g. range 1..16 gives a step of 15 * 0.1 =
        /// 1.5.
        /// </summary>
        private const float IrisStepRelative = 0.1f;

        /// <summary> Constructor. </summary>
        /// <param name="imagingPortClientCcr"> The ONVIF Imaging port client. </param>
        /// <param name="videoSourceToken"> The token of the video source whose lens is controlled. </param>
        public OnvifLensControl(ImagingPortClientCcr imagingPortClientCcr, string videoSourceToken)
        {
            m_imagingClientCcr = imagingPortClientCcr;
            m_videoSourceToken = videoSourceToken;
        }

        /// <summary> Configures lens control functionality on this camera. </summary>
        /// <param name="responseMsg"> Receives the error of a failed request. </param>
        public IEnumerator<ITask> CapabilitiesInitialization(ResponseMsg responseMsg)
        {
            // Without a client or a token the method does nothing and the control stays
            // uninitialized.
            if (m_imagingClientCcr != null && !string.IsNullOrEmpty(m_videoSourceToken))
            {
                yield return m_imagingClientCcr.GetOptionsCcr(new GetOptions
                {
                    VideoSourceToken = m_videoSourceToken,
                }).Choice(result => m_imagingOptions = result != null ? result.ImagingOptions : null, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                // A GetOptions failure is recorded on responseMsg by the error handler; stopping
                // here leaves m_lensControlInitialized false.
                if (!responseMsg.IsOk())
                {
                    yield break;
                }

                // Move options are only requested when manual focus mode is offered, since focus
                // moves need the lens out of auto focus.
                if (m_imagingOptions != null && m_imagingOptions.Focus != null &&
                    m_imagingOptions.Focus.AutoFocusModes != null && m_imagingOptions.Focus.AutoFocusModes.Contains(AutoFocusMode.MANUAL))
                {
                    // Failures of GetMoveOptions are swallowed by the empty handler, so
                    // initialization still completes with m_moveOptions left null.
                    yield return m_imagingClientCcr.GetMoveOptionsCcr(new GetMoveOptions
                    {
                        VideoSourceToken = m_videoSourceToken,
                    }).Choice(result => m_moveOptions = result != null ? result.MoveOptions : null, CcrServiceBase.EmptyHandler);
                }

                // Reached even when move options were skipped or failed; focus support is then
                // judged by the null checks in the Is...Supported methods.
                m_lensControlInitialized = true;
            }
        }

        /// <summary> Gets whether focus is supported by current camera and can be changed through a console command. </summary>
        public bool IsFocusSupported()
        {
            // The speed range must straddle zero because BuildFocusMove uses Min as the "near"
            // speed and Max as the "far" speed, the sign giving the direction.
            return m_moveOptions != null && m_moveOptions.Continuous != null &&
                m_moveOptions.Continuous.Speed != null && m_moveOptions.Continuous.Speed.Min < 0 && m_moveOptions.Continuous.Speed.Max > 0;
        }

        /// <summary> Gets whether focus is supported by current camera and can be changed through an absolute position. </summary>
        public bool IsAbsoluteFocusSupported()
        {
            // A range with Min equal to Max would make every percentage step in
            // ExecuteFocusMoveCommand move by zero.
            return m_moveOptions != null && m_moveOptions.Absolute != null &&
                   m_moveOptions.Absolute.Position != null && m_moveOptions.Absolute.Position.Min != m_moveOptions.Absolute.Position.Max;
        }

        /// <summary> Gets whether auto focus is supported by current camera. </summary>
        public bool IsFocusAutoSupported()
        {
            // Both modes are required so that the auto-focus toggle has something to switch
            // between.
            return m_imagingOptions != null && m_imagingOptions.Focus != null && m_imagingOptions.Focus.AutoFocusModes != null &&
                m_imagingOptions.Focus.AutoFocusModes.Contains(AutoFocusMode.AUTO) && m_imagingOptions.Focus.AutoFocusModes.Contains(AutoFocusMode.MANUAL);
        }

        /// <summary> Gets whether iris can be changed manually. </summary>
        public bool IsIrisSupported()
        {
            // Iris changes are sent with exposure mode MANUAL, so MANUAL must be offered and the
            // iris range must be non-empty.
            return m_imagingOptions != null && m_imagingOptions.Exposure != null && m_imagingOptions.Exposure.Mode != null &&
                m_imagingOptions.Exposure.Mode.Contains(ExposureMode.MANUAL) && m_imagingOptions.Exposure.Iris != null &&
                m_imagingOptions.Exposure.Iris.Min < m_imagingOptions.Exposure.Iris.Max;
        }

        /// <summary> Gets whether the camera supports both automatic and manual exposure. </summary>
        public bool IsIrisAutoSupported()
        {
            return m_imagingOptions != null && m_imagingOptions.Exposure != null && m_imagingOptions.Exposure.Mode != null &&
                m_imagingOptions.Exposure.Mode.Contains(ExposureMode.MANUAL) && m_imagingOptions.Exposure.Mode.Contains(ExposureMode.AUTO);
        }

        /// <summary>Execute lens control command. </summary>
        /// <param name="responseMsg">The output containing the result of the operation. </param>
        /// <param name="sendCommandParams">Arguments of execution.</param>
        public IEnumerator<ITask> ExecuteLensControlCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Commands before a successful CapabilitiesInitialization are ignored; only the status
            // reset below runs.
            if (m_lensControlInitialized)
            {
                // StartIris, StopIris and SpecificCommand go to the imaging-settings iterator, and
                // StartFocus and StopFocus go to the focus-move iterator; other command types send
                // nothing.
                switch (sendCommandParams.CommandType)
                {
                    case CommandType.StartIris:  // iris step
                    case CommandType.StopIris:  // iris stop
                        yield return new SafeIterativeTask(() => ExecuteImagingSettingsCommand(responseMsg, sendCommandParams));
                        break;

                    case CommandType.StartFocus:  // continuous focus
                    case CommandType.StopFocus:  // focus stop
                        yield return new SafeIterativeTask(() => ExecuteFocusMoveCommand(responseMsg, sendCommandParams));
                        break;

                    // Special PTZ command used for auto-focus, iris or other lens options
                    case CommandType.SpecificCommand:
                    {
                        ParamValuePair pvPair;
                        var mode = 0;
                        // A specific command is only forwarded when its code parameter is present
                        // and parses as an integer; the code itself is interpreted in
                        // ExecuteImagingSettingsCommand.
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PTZ_SPECIFIC_CMD_CODE, out pvPair) && pvPair.TryGetIntValue(ref mode))
                        {
                            yield return new SafeIterativeTask(() => ExecuteImagingSettingsCommand(responseMsg, sendCommandParams));
                        }
                    }
                        break;
                }
            }

            responseMsg.ResetToOkStatus();
        }

        private IEnumerator<ITask> ExecuteImagingSettingsCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The first call fetches settings; if that fails the cache stays null, every branch
            // below skips its change, and no set request is sent.
            if (m_imagingSettings == null)
            {
                yield return m_imagingClientCcr.GetImagingSettingsCcr(new GetImagingSettings
                {
                    VideoSourceToken = m_videoSourceToken,
                }).Choice(result => m_imagingSettings = result != null ? result.ImagingSettings : null, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }

            bool sendSetCommand = false;
            // StopIris has no case here, so it only triggers the lazy fetch above.
            switch (sendCommandParams.CommandType)
            {
                case CommandType.StartIris:
                    if (m_imagingSettings != null && m_imagingSettings.Exposure != null && m_imagingSettings.Exposure.IrisSpecified)
                    {
                        // Null means no usable IRIS_DIR parameter was given.
                        var newRelativeIris = ComputeIrisPosition(m_imagingSettings.Exposure.Iris, sendCommandParams);
                        // Skipping an unchanged value avoids a set request when the step was
                        // clamped at a range limit, e.g. already at Max and asked to move further.
                        if (newRelativeIris.HasValue && newRelativeIris.Value != m_imagingSettings.Exposure.Iris)
                        {
                            m_imagingSettings.Exposure.Iris = newRelativeIris.Value;
                            // The new iris value is sent together with MANUAL exposure mode,
                            // replacing whatever mode the cached settings held.
                            m_imagingSettings.Exposure.Mode = ExposureMode.MANUAL;
                            sendSetCommand = true;
                        }
                    }

                    break;

                case CommandType.SpecificCommand:
                    {
                        ParamValuePair pvPair;
                        var mode = 0;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PTZ_SPECIFIC_CMD_CODE, out pvPair) && pvPair.TryGetIntValue(ref mode))
                        {
                            // Codes other than the four auto iris and auto focus codes fall
                            // through without changing anything.
                            switch ((PTZSpecificCommandCode)mode)
                            {
                                case PTZSpecificCommandCode.AutoIrisOn:
                                case PTZSpecificCommandCode.AutoIrisOff:
                                    if (m_imagingSettings != null && m_imagingSettings.Exposure != null)
                                    {
                                        // AutoIrisOn maps to AUTO exposure and AutoIrisOff to
                                        // MANUAL.
                                        m_imagingSettings.Exposure.Mode = mode == (int)PTZSpecificCommandCode.AutoIrisOn ? ExposureMode.AUTO : ExposureMode.MANUAL;
                                        sendSetCommand = true;
                                    }

                                    break;

                                case PTZSpecificCommandCode.AutoFocusOn:
                                case PTZSpecificCommandCode.AutoFocusOff:
                                    if (m_imagingSettings != null && m_imagingSettings.Focus != null)
                                    {
                                        // AutoFocusOn maps to AUTO focus and AutoFocusOff to
                                        // MANUAL.
                                        m_imagingSettings.Focus.AutoFocusMode = mode == (int)PTZSpecificCommandCode.AutoFocusOn ? AutoFocusMode.AUTO : AutoFocusMode.MANUAL;
                                        sendSetCommand = true;
                                    }

                                    break;
                            }
                        }
                    }

                    break;
            }

            if (sendSetCommand)
            {
                // The whole cached settings object is sent, so any field edited above goes out
                // together with the rest of the cached values.
                yield return m_imagingClientCcr.SetImagingSettingsCcr(new SetImagingSettings
                {
                    VideoSourceToken = m_videoSourceToken,
                    ImagingSettings = m_imagingSettings,
                }).Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                // On a failed set the read-back is skipped, and the cache keeps the locally edited
                // values.
                if (!responseMsg.IsOk())
                {
                    yield break;
                }

                // Read back the settings as applied by the device
                yield return m_imagingClientCcr.GetImagingSettingsCcr(new GetImagingSettings
                {
                    VideoSourceToken = m_videoSourceToken,
                }).Choice(result => m_imagingSettings = result != null ? result.ImagingSettings : null, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }
        }

        private IEnumerator<ITask> ExecuteFocusMoveCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // StopIris-style commands never reach here; only StartFocus and StopFocus are handled.
            switch (sendCommandParams.CommandType)
            {
                case CommandType.StopFocus:
                    // Stop is only sent when continuous focus is supported; a device limited to
                    // absolute focus gets no stop request.
                    if (IsFocusSupported())
                    {
                        yield return m_imagingClientCcr.StopCcr(new Stop
                        {
                            VideoSourceToken = m_videoSourceToken,
                        }).Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                    }

                    break;

                case CommandType.StartFocus:
                {
                    // Continuous focus is preferred; the absolute path is used only when
                    // continuous speeds are unusable.
                    if (IsFocusSupported())
                    {
                        var focusMove = BuildFocusMove(sendCommandParams);
                        // Null means FOCUS_DIR was missing or empty, so no move is sent.
                        if (focusMove != null && focusMove.Continuous.Speed != 0.0f)
                        {
                            yield return m_imagingClientCcr.MoveCcr(new Move
                            {
                                VideoSourceToken = m_videoSourceToken,
                                Focus = focusMove,
                            }).Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        }
                    }
                    else if (IsAbsoluteFocusSupported())
                    {
                        ImagingStatus20 imagingStatus = null;
                        // Each start command moves by a fixed share of the full range rather than
                        // running until a stop.
                        var percentageStep = GetAbsoluteMovePercentage(sendCommandParams);
                        yield return m_imagingClientCcr.GetStatusCcr(new GetStatus
                        {
                            VideoSourceToken = m_videoSourceToken,
                        }).Choice(result => imagingStatus = result != null ? result.Status : null, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        // A GetStatus failure has already been recorded on responseMsg, so no move
                        // is attempted.
                        if (!responseMsg.IsOk())
                        {
                            yield break;
                        }

                        if (imagingStatus != null && imagingStatus.FocusStatus20 != null)
                        {
                            // compute move step by using ImagingStatus for current position and MoveOptions for focus limits
                            var moveRange = m_moveOptions.Absolute.Position.Max - m_moveOptions.Absolute.Position.Min;
                            // For example, range 0..1000, current position 500 and a "near" step
                            // of -0.01 give 500 + 1000 * -0.01 = 490.
                            var absolutePosition = imagingStatus.FocusStatus20.Position + moveRange * percentageStep;
                            // The target is clamped to the range, so repeated steps stop at Min or
                            // Max.
                            absolutePosition = Math.Min(m_moveOptions.Absolute.Position.Max, Math.Max(m_moveOptions.Absolute.Position.Min, absolutePosition));
                            var focusMove = new FocusMove
                            {
                                Absolute = new AbsoluteFocus
                                {
                                    Position = absolutePosition,
                                },
                            };

                            yield return m_imagingClientCcr.MoveCcr(new Move
                            {
                                VideoSourceToken = m_videoSourceToken,
                                Focus = focusMove,
                            }).Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        }
                        else
                        {
                            // Reached when the device returned no focus status, since the current
                            // position is needed to compute the target.
                            responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Unable to set absolute focus.");
                        }
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Returns the clamped target iris value for one open or close step, or null when IRIS_DIR
        /// is absent or empty.
        /// </summary>
        private float? ComputeIrisPosition(float actualAperture, Command sendCommandParams)
        {
            float? position = null;
            ParamValuePair pvPair;
            if (sendCommandParams.Params.TryGetValue(ParameterType.IRIS_DIR, out pvPair) && !string.IsNullOrEmpty(pvPair.Value))
            {
                if (!m_irisStep.HasValue)
                {
                    // The step is 10% of the iris range rounded to two decimals, made positive,
                    // e.g. Min -20, Max 0 gives 2.0.
                    m_irisStep = Math.Abs((float)Math.Round((m_imagingOptions.Exposure.Iris.Max - m_imagingOptions.Exposure.Iris.Min) * IrisStepRelative, 2));
                }

                position = actualAperture;

                // close or open iris
                if (pvPair.Value.Contains("open"))
                {
                    // The direction flips with the sign of Min: with Min below zero opening adds
                    // the step (-10 becomes -8 for step 2), otherwise opening subtracts it.
                    position = position + (m_imagingOptions.Exposure.Iris.Min < 0 ? m_irisStep : - m_irisStep);
                }
                else
                {
                    position = position + (m_imagingOptions.Exposure.Iris.Min < 0 ? - m_irisStep : m_irisStep);
                }

                // Clamped to the options' iris range, so a step past a limit lands exactly on it.
                position = Math.Min(Math.Max(m_imagingOptions.Exposure.Iris.Min, position.Value), m_imagingOptions.Exposure.Iris.Max);
            }

            return position;
        }

        /// <summary>
        /// Returns a continuous focus move for FOCUS_DIR, or null when that parameter is absent or
        /// empty.
        /// </summary>
        private FocusMove BuildFocusMove(Command sendCommandParams)
        {
            FocusMove focusMove = null;

            ParamValuePair pvPair;
            if (sendCommandParams.Params.TryGetValue(ParameterType.FOCUS_DIR, out pvPair) && !string.IsNullOrEmpty(pvPair.Value))
            {
                // The default speed is the negative Min speed, so any value without "far" moves
                // towards near.
                focusMove = new FocusMove
                {
                    Continuous = new ContinuousFocus
                    {
                        Speed = m_moveOptions.Continuous.Speed.Min,
                    },
                };

                if (pvPair.Value.Contains("far"))
                {
                    // Focus on infinity
                    focusMove.Continuous.Speed = m_moveOptions.Continuous.Speed.Max;
                }
            }

            return focusMove;
        }

        /// <summary>
        /// Returns a 1% step of the absolute focus range, negated for a "near" direction.
        /// </summary>
        private float GetAbsoluteMovePercentage(Command sendCommandParams)
        {
            float percentageStep = 0.01f;

            ParamValuePair pvPair;
            if (sendCommandParams.Params.TryGetValue(ParameterType.FOCUS_DIR, out pvPair) &&
                !string.IsNullOrEmpty(pvPair.Value) && pvPair.Value.Contains("near"))
            {
                // Any other value, including a missing parameter, keeps the positive step and
                // moves towards far.
                percentageStep *= -1;
            }

            return percentageStep;
        }
    }
}
