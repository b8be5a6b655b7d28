using System;
using System.Collections.Generic;
using System.Globalization;
using System.Timers;
using Cameras.Common.Parameters;
using DalraVan.HttpPageRetriever;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace DalraVan.Ptz
{
    internal class QuaretiaPtzTbt : QuaretiaPtzBase
    {
        #region Members

        private const string TRACE_AREA = UnitDriverID.Quaretia;

        private int CurrentPattern { get; set; }
        private float MaxZoomFactor { get; set; }
        private string IrisDirection { get; set; }

        private Timer m_timerIris;
        private readonly DispatcherQueue m_dispatcherQueue;
        private bool m_isDisposed;

        #endregion

        #region Constructors

        public QuaretiaPtzTbt(Guid unitGuid, ConnectParams connectParams, DispatcherQueue dispatcherQueue) : base(unitGuid, connectParams)
        {
            // -1 means no pattern is known to be running or being memorized.
            CurrentPattern = -1;
            // This default is used until GetPtzCaps_Specific reads a value from the unit, and from
            // then on it scales zoom readings in DoGetPosition.
            MaxZoomFactor = 20.0f; // Start with a conservative default value.
            this.m_dispatcherQueue = dispatcherQueue;

            // With a 500 ms interval and AutoReset on, a started iris move repeats twice a second
            // until it is stopped.
            m_timerIris = new Timer(500);
            m_timerIris.AutoReset = true;
            m_timerIris.Elapsed += TimerIrisOnElapsed;
        }

        #endregion

        #region Methods
        #region Public methods

        protected override void Dispose( bool disposing )
        {
            // The flag makes repeated Dispose calls release the timer only once, while
            // base.Dispose is still called every time.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // The timer is stopped and unhooked before it is disposed, so no further
                    // resends are queued from this instance.
                    m_timerIris.Stop();
                    m_timerIris.Elapsed -= TimerIrisOnElapsed;
                    m_timerIris.Dispose();
                    m_timerIris = null;
                }

                m_isDisposed = true;
            }

            base.Dispose( disposing );
        }
        #endregion

        #region Private/protected methods

        /// <summary>
        /// Iterator to grab specific PTZ capabilities.
        /// </summary>
        /// <param name="responseMsg">Message for message responses.</param>
        /// <param name="ptzCaps">Object that will contain our capabilities for this unit.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> GetPtzCaps_Specific(ResponseMsg responseMsg, EntityCapsConfiguration ptzCaps)
        {
            DebugTrace.Info(TRACE_AREA, m_unitGuid, "QuaretiaPtzTbt::GetPtzCaps_Specific: Enter.");

            // I don't know if the variables are static for this driver, so let's get the value from the unit.
            ParamValuePair maxZoomVPair;

            // A value the unit reported is parsed with the invariant culture and replaces the
            // default. If it is missing or cannot be parsed, the default is published instead, so
            // the capability is always present and matches the factor used in DoGetPosition.
            if (ptzCaps.Capabilities.TryGetValue((ParameterType)276, out maxZoomVPair) && float.TryParse(maxZoomVPair.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var optimalZoom))
            {
                // If we actually have a value from the Xml, lets update the factor.
                MaxZoomFactor = optimalZoom;
            }
            else
            {
                // Otherwise set the zoom value.
                ptzCaps.Capabilities.UpdateOrAdd((ParameterType)276, MaxZoomFactor);
            }

            // These flags tell the base class which commands this unit accepts. The capability
            // entries are what gets reported to the platform.
            IsPanTiltSupported = true;
            IsZoomSupported = true;

            // PTZ speed is not supported by drivers, but they still need to be represented in the capabilities.
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)231, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)232, true);

            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)229, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)230, true);
            // Absolute and relative moves are reported as unsupported, which matches the empty
            // DoAbsoluteMove and DoRelativeMove.
            IsAbsolutePositionSupported = false;
            IsRelativePositionSupported = false;
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)270, false);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)271, false);

            IsGetPositionSupported = true;
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)249, true);

            IsPresetSupported = true;
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)220, 200);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)225, 1);

            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)233, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)234, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)235, true);
            IsPatternSupported = true;
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)221, 8);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)226, 1);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)242, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)243, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)244, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)245, false);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)261, true);

            IsAutoFocusSupported = true;
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)263, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)264, true);

            IsIrisSupported = true;
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)236, true);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)237, true);
            // Manual focus is reported as unsupported, which matches the empty DoFocusMove and
            // DoFocusStop.
            IsFocusSupported = false;
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)238, false);
            ptzCaps.Capabilities.UpdateOrAdd((ParameterType)239, false);

            DebugTrace.Info(TRACE_AREA, m_unitGuid, "QuaretiaPtzTbt::GetPtzCaps_Specific: Exit.");
            yield break;
        }

        /// <summary>
        /// Performs the Quaretia camera pan/tilt move action.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator</returns>
        protected override IEnumerator<ITask> DoPanTiltMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Get the PTZ commands.
            if (QuaretiaPtzHelper.TryGetPanSpeed(sendCommandParams.Params, out var panSpeed) && QuaretiaPtzHelper.TryGetTiltSpeed(sendCommandParams.Params, out var tiltSpeed))
            {
                var internalRespMsg = new QuaretiaHttpResponseMsg();

                var paramsList = new QuaretiaValuePairList
                {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.CPanTiltMove, $"{panSpeed},{tiltSpeed}")
                };

                var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));
            }
        }

        /// <summary>
        /// Performs the Quaretia camera pan/tilt stop action.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator</returns>
        protected override IEnumerator<ITask> DoPanTiltStop(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var internalRespMsg = new QuaretiaHttpResponseMsg();

            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.CPanTiltMove, "0,0")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));
        }

        /// <summary>
        /// Performs the Quaretia camera zoom move action.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator</returns>
        protected override IEnumerator<ITask> DoZoomMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Get the PTZ commands.
            if (QuaretiaPtzHelper.TryGetZoomSpeed(sendCommandParams.Params, out var zoomSpeed) && QuaretiaPtzHelper.TryGetZoomDir(sendCommandParams.Params, out var zoomDir))
            {
                var internalRespMsg = new QuaretiaHttpResponseMsg();

                var paramsList = new QuaretiaValuePairList
                {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.CZoomMove, $"{zoomDir * zoomSpeed}")
                };

                var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));
            }
        }

        /// <summary>
        /// Performs the Quaretia camera zoom stop action.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator</returns>
        protected override IEnumerator<ITask> DoZoomStop(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var internalRespMsg = new QuaretiaHttpResponseMsg();

            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.CZoomMove, "0")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));
        }

        /// <summary>
        /// Performs the Quaretia camera get absolute position action.
        /// </summary>
        /// <param name="responseMsg">The "caller's" response message object.</param>
        /// <param name="coordinatesXml">The structure used to store the absolute position in.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoGetPosition(ResponseMsg responseMsg, PtzNormalizedCoordinates coordinatesXml)
        {
            var internalRespMsg = new QuaretiaHttpResponseMsg();

            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.GetPosition, "")
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            // A transport failure, or an error code whose message is not "OK", is logged and the
            // response is reset to OK. A failed position read must not make the caller's command
            // fail.
            if (!responseMsg.IsOk() || internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode) && !internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK"))
            {
                DebugTrace.Warning(TRACE_AREA, m_unitGuid, "Failed to get current PTZ position.");
                responseMsg.ResetToOkStatus();
                yield break;
            }

            // If any of the three values is missing, the coordinates are left unchanged.
            if (!internalRespMsg.Contains(QuaretiaMsgParam.Pan) || !internalRespMsg.Contains(QuaretiaMsgParam.Tilt) || !internalRespMsg.Contains(QuaretiaMsgParam.Zoom))
            {
                DebugTrace.Warning(TRACE_AREA, m_unitGuid, "Unit failed to return a valid PTZ position.");
                // FYI - on GetPosition failures we shouldn't reject commands.
                yield break;
            }

            // The unit returns plain decimal numbers, so they are parsed with the invariant
            // culture to avoid trouble with locales that use a comma separator.
            float panAngle = float.Parse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.Pan), CultureInfo.InvariantCulture);
            float tiltAngle = float.Parse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.Tilt), CultureInfo.InvariantCulture);
            var zoomFactorPercent = float.Parse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.Zoom), CultureInfo.InvariantCulture);
            // The percentage is clamped to 0–100 before scaling, so the zoom factor stays between
            // 1 and MaxZoomFactor.
            if (zoomFactorPercent > 100.0f)
            {
                zoomFactorPercent = 100.0f;
            }
            else if (zoomFactorPercent < 0.0f)
            {
                zoomFactorPercent = 0.0f;
            }

            // We have to get the same range of zoom factors that we're using on the setting side, for consistency.
            // The unit returns the zoom as a percentage, so it is converted to a zoom factor here.
            coordinatesXml.LegacyPanValue = panAngle;
            coordinatesXml.LegacyTiltValue = tiltAngle;
            // The percentage is mapped linearly onto 1..MaxZoomFactor. With the default 20, a
            // value of 0 gives 1, 50 gives 10.5 and 100 gives 20.
            coordinatesXml.LegacyZoomValue = MsgHelpers.ConvertDriverRangeToExtensionRangeValue(0.0f, 100.0f, 1.0f, MaxZoomFactor, zoomFactorPercent);
            // -1 marks the position as indeterminate.
            coordinatesXml.ContextDataValue = -1; // Indeterminate position.
        }

        /// <summary>
        /// Performs the Quaretia camera absolute pan/tilt/zoom move action.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoAbsoluteMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // No request is sent, because absolute moves are reported as unsupported.
            yield break;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoRelativeMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        /// <summary>
        /// Sends the given preset command with the preset number entered.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <param name="presetParam">Preset HTTP parameter to pass to unit.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoPreset(ResponseMsg responseMsg, Command sendCommandParams, QuaretiaMsgParam presetParam)
        {
            // A running pattern would move the camera away from the preset, so it is stopped
            // first.
            yield return new SafeIterativeTask(() => DoStopPatternIfNeeded(responseMsg));

            //Get the preset number
            int presetNumber = 0;
            // If the preset number is missing or not an integer, the command is dropped after any
            // running pattern has already been stopped.
            if (!sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out var presetValuePair) || !presetValuePair.TryGetIntValue(ref presetNumber))
            {
                DebugTrace.Warning(TRACE_AREA, m_unitGuid, "QuaretiaPtzTbt::DoPreset: Couldn't retrieve preset number.");
                yield break;
            }

            var internalRespMsg = new QuaretiaHttpResponseMsg();

            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(presetParam, presetNumber)
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));
        }

        /// <summary>
        /// Starts memorizing the pattern with the number entered.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoMemorizePattern(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield return new SafeIterativeTask(() => DoStopPatternIfNeeded(responseMsg));

            //Get the pattern number
            int patternNumber = 0;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out var patternValuePair) || !patternValuePair.TryGetIntValue(ref patternNumber))
            {
                DebugTrace.Warning(TRACE_AREA, m_unitGuid, "QuaretiaPtzTbt::DoMemorizePattern: Couldn't retrieve pattern number.");
                yield break;
            }

            var internalRespMsg = new QuaretiaHttpResponseMsg();

            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.MemorizePattern, patternNumber)
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            // We need to save our pattern so we can stop it if we need to.
            CurrentPattern = patternNumber;

            // IsPatternMemorizing stays set until a pattern stop request is sent.
            IsPatternMemorizing = true;
        }

        /// <summary>
        /// Starts playback of a pattern. May not be supported by all units.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoStartPattern(ResponseMsg responseMsg, Command sendCommandParams)
        {
            //Get the pattern number
            int patternNumber = 0;
            // PresetNumber also carries the pattern number. A missing or non-integer value only
            // logs a warning and sends nothing.
            if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out var patternValuePair) && patternValuePair.TryGetIntValue(ref patternNumber))
            {
                var internalRespMsg = new QuaretiaHttpResponseMsg();

                var paramsList = new QuaretiaValuePairList
                {
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                    ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.RunPattern, patternNumber)
                };

                var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

                // FYI - just because the response isn't ok doesn't mean the pattern isn't running.
                CurrentPattern = patternNumber;
                IsPatternRunning = true;
            }
            else
            {
                DebugTrace.Warning(TRACE_AREA, m_unitGuid, "QuaretiaPtzTbt::DoMemorizePattern: Couldn't retrieve pattern number.");
            }
        }

        /// <summary>
        /// Stops playback of pattern. May not be supported by all units.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoStopPattern(ResponseMsg responseMsg, Command sendCommandParams)
        {
            //Get the pattern number
            int patternNumber = 0;
            if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair patternValuePair) && patternValuePair.TryGetIntValue(ref patternNumber))
            {
                // The pattern named in the command is stopped, not necessarily the one held in
                // CurrentPattern.
                yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, patternNumber));
            }
            else
            {
                DebugTrace.Warning(TRACE_AREA, m_unitGuid, "QuaretiaPtzTbt::DoMemorizePattern: Couldn't retrieve pattern number.");
            }
        }

        /// <summary>
        /// Sends the stop request for the given pattern number and then clears all local pattern
        /// state.
        /// </summary>
        private IEnumerator<ITask> DoStopPattern(ResponseMsg responseMsg, int patternNumber)
        {
            var internalRespMsg = new QuaretiaHttpResponseMsg();

            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.StopPattern, patternNumber)
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));

            // A response failure likely indicates the pattern is done. If the pattern didn't start, we effectively stop reporting pattern is running here.
            // In order to not get into this deadlock here, we are going to assume the pattern always stops.
            CurrentPattern = -1;
            IsPatternRunning = false;
            IsPatternMemorizing = false;
        }

        protected override IEnumerator<ITask> DoStopPatternIfNeeded(ResponseMsg responseMsg)
        {
            // This runs before presets, memorizing and autofocus, so that a running pattern does
            // not move the camera away from the commanded state.
            if (IsPatternSupported && IsPatternRunning)
            {
                // CurrentPattern holds the number of the last pattern started or memorized, so the
                // stop request targets that pattern.
                yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, CurrentPattern));
            }
        }

        /// <summary>
        /// Stops the movement of the iris. Used in conjunction with <see cref="QuaretiaPtzTbt.DoIrisMove(ResponseMsg, Command)">DoIrisMove</see>
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoIrisStop(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Stopping the timer ends the resends. No explicit stop request is sent, because each
            // step command ends on its own.
            m_timerIris.Stop();
            yield break;
        }

        /// <summary>
        /// Affects a change in the lens' iris parameter, causing the video image to become brighter or
        /// darker. The iris move is repeated by a timer until it is forced to stop using the
        /// <see cref="QuaretiaPtzTbt.DoIrisStop(ResponseMsg, Command)">DoIrisStop</see> method.
        /// Increasing or decreasing iris is accomplished by setting the appropriate parameters prior to calling this method.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoIrisMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Without a direction parameter, no request is sent and the timer is neither started
            // nor stopped.
            if (!sendCommandParams.Params.TryGetValue(ParameterType.Direction, out var directionPair))
                yield break;

            // Only "open" and "close" set a direction. Any other value keeps the direction from
            // the previous call.
            switch (directionPair.Value)
            {
                case "open":
                    IrisDirection = "irisopen";
                    break;
                case "close":
                    IrisDirection = "irisclose";
                    break;
            }

            // IrisDirection is a field rather than a local because the timer callback reads it on
            // every tick. A later DoIrisMove with the other direction changes the direction of the
            // resends already running.
            yield return new SafeIterativeTask(() => DoIrisMove(responseMsg, IrisDirection));

            // For Quaretia, step drive is handled by repeated move and stop commands, managed with a timer.
            m_timerIris.Start();
        }

        /// <summary>
        /// Sends the iris move request to the unit.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="irisDirection">STR: "irisopen" / "irisclose"</param>
        /// <returns>Task iterator.</returns>
        private IEnumerator<ITask> DoIrisMove(ResponseMsg responseMsg, string irisDirection)
        {
            var internalRespMsg = new QuaretiaHttpResponseMsg();

            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.StepMove, irisDirection)
            };

            var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));
        }

        /// <summary>
        /// Sends a new iris move command based on the previous one just to make sure the move is performed the specified amount of time.
        /// </summary>
        private void TimerIrisOnElapsed(Object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Each tick builds its own OK response message, so a failed resend never reaches the
            // caller of the original iris command.
            var responseMsg = new ResponseMsg(m_unitGuid, new ResponseParams(StatusCode.OK, "Status OK"));

            // Move back to main thread.
            m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => DoIrisMove(responseMsg, IrisDirection)));
        }

        /// <summary>
        /// Enables or disables the autofocus mode of the camera.
        /// </summary>
        /// <param name="responseMsg">"Caller's" response message object.</param>
        /// <param name="sendCommandParams">The Send Command params, passed to the driver as a generic data structure.</param>
        /// <returns>Task iterator.</returns>
        protected override IEnumerator<ITask> DoAutoFocus(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Any running pattern is stopped before the focus mode is changed.
            yield return new SafeIterativeTask(() => DoStopPatternIfNeeded(responseMsg));

            // Without an integer command code, nothing is sent after the pattern stop.
            if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair cmdValuePair))
            {
                int cmd = 0;
                if (cmdValuePair.TryGetIntValue(ref cmd))
                {
                    var internalRespMsg = new QuaretiaHttpResponseMsg();

                    int driverFocus;
                    // Auto-on maps to 0 and auto-off maps to 1. Any other code still sends a
                    // request, with -1.
                    switch ((PTZSpecificCommandCode)cmd)
                    {
                        case PTZSpecificCommandCode.AutoFocusOn:
                            driverFocus = 0;
                            break;
                        case PTZSpecificCommandCode.AutoFocusOff:
                            driverFocus = 1;
                            break;
                        default:
                            driverFocus = -1;
                            break;
                    }

                    var paramsList = new QuaretiaValuePairList
                    {
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.PtzId, m_ptzId),
                        ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.AutoFocus, driverFocus)
                    };

                    var requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, paramsList);

                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg));
                }
            }
        }

        /// <summary>
        /// Manual focus is reported as unsupported, so this does nothing.
        /// </summary>
        protected override IEnumerator<ITask> DoFocusStop(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        protected override IEnumerator<ITask> DoFocusMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        /// <summary>
        /// Aux commands send nothing to the unit.
        /// </summary>
        protected override IEnumerator<ITask> DoAuxCommand(ResponseMsg responseMsg, int auxNb, bool value)
        {
            yield break;
        }
        #endregion
        #endregion
    }
}
