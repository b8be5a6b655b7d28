/*
 * Turns PTZ commands into protocol requests sent through the controller's ProtocolClient, running
 * each one as a CCR iterator task. ControlPtz looks up a handler for the command type in a table
 * built in the constructor, then runs that handler inside a SafeIterativeTask. Each handler builds
 * one protocol command from the request parameters, sends it, captures the reply string through a
 * callback, and checks it with Guard.Validate once the send task has finished. Pan, tilt and zoom
 * share a single move command that carries all three speeds. The handlers therefore keep the last
 * speeds in fields, and each start or stop changes only its own axes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using Types = UnitDriverCommon.ParameterType;

namespace GarvoNo.Sdk.Ptz {
    internal sealed class PtzController : ControllerBase {
        /// <summary>
        /// Maps each supported command type to its handler. It is filled once by InitializeHandlers
        /// and only read afterwards.
        /// </summary>
        Dictionary<UnitDriverCommon.CommandType, PtzCommandHandler> m_ptzCommandHandlers;
        /// <summary>
        /// Last speeds sent for each axis. Every move command carries all three, so these fields
        /// let a pan/tilt change keep the current zoom and a zoom change keep the current pan and
        /// tilt.
        /// </summary>
        int m_tiltSpeed;
        int m_panSpeed;
        int m_zoomSpeed;

        public PtzController(string name, int controlPort, DispatcherQueue dispatcherQueue)
            : base(name, controlPort, dispatcherQueue, true) {
            InitializeHandlers();
        }

        /// <summary>
        /// Nothing needs to happen on connect; the iterator ends at once.
        /// </summary>
        protected override IEnumerator<ITask> OnConnected(UnitDriverBase.ResponseMsg responseMsg) {
            // dummy method
            yield break;
        }

        /// <summary>
        /// Signature every table entry must match: the request parameters, plus the response
        /// message passed on to SendReceiveCommand.
        /// </summary>
        private delegate IEnumerator<ITask> PtzCommandHandler(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg);

        public IEnumerator<ITask> ControlPtz(UnitDriverCommon.CommandType command, UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            PtzCommandHandler commandHandler;
            // An unmapped command is only logged, and the iterator ends without sending anything
            // to the unit.
            if (false == m_ptzCommandHandlers.TryGetValue(command, out commandHandler)) {
                FireOnDebugInfo("Unimplemented PTZ command {0}.", command);
                yield break;
            }
            FireOnDebugInfo("Sending PTZ command {0}.", command);
            // The lambda defers calling the handler until the task runs, so the handler's iterator
            // is created inside the SafeIterativeTask.
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return commandHandler(ptzParams, responseMsg);
            });
        }

        /// <summary>
        /// Not called by the handlers shown, which use the one-argument overload. Returns false
        /// with -1 when the response is not OK or has no '=' part.
        /// </summary>
        private static bool IsResponseValid(string resultString, out int returnValue) {
            Response response = new Response(resultString);
            if (false == response.IsOk) {
                returnValue = -1;
                return false;
            }
            // Success message format: "<ok> =<control parameter value>"
            string[] contents = resultString.Substring(resultString.IndexOf(' ') + 1).Trim().Split('=');
            if (2 > contents.Length) {
                returnValue = -1;
                return false;
            }
            // Yields false if the text after '=' is not an integer. Anything after a second '=' is
            // ignored.
            return Int32.TryParse(contents[1], out returnValue);
        }

        /// <summary>
        /// Only the OK status is checked; any value in the reply is not parsed.
        /// </summary>
        private static bool IsResponseValid(string resultString) {
            Response response = new Response(resultString);
            return response.IsOk;
        }

        private IEnumerator<ITask> GotoPreset(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            int presetId = 0;
            UnitDriverCommon.ParamValuePair param = null;
            // Without a GOTO_PRESET parameter, presetId stays 0 and preset 0 is requested.
            if (ptzParams.TryGetValue(Types.GOTO_PRESET, out param)) {
                param.TryGetIntValue(ref presetId);
            }
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzGotoPresetCommand(presetId), s => { response = s; }, responseMsg, true, false);
            });
            // response is set by the callback during the send, so it can only be checked after the
            // yielded task has completed.
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> Home(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.PtzHomeCommand, s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private void InitializeHandlers() {
            // Dictionary.Add throws on a duplicate key, so each command type may appear only once
            // here. Eleven commands are mapped.
            m_ptzCommandHandlers = new Dictionary<UnitDriverCommon.CommandType, PtzCommandHandler>();
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StartPanTilt, new PtzCommandHandler(StartPanTilt));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StopPanTilt,  new PtzCommandHandler(StopPanTilt));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StartZoom,     new PtzCommandHandler(StartZoom));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StopZoom,      new PtzCommandHandler(StopZoom));

            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StartIris,     new PtzCommandHandler(StartIris));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StopIris,      new PtzCommandHandler(StopIris));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StartFocus,    new PtzCommandHandler(StartFocus));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.StopFocus,     new PtzCommandHandler(StopFocus));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.GoToHomePosition,           new PtzCommandHandler(Home));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.OnUnitGotoPresetPosition,    new PtzCommandHandler(GotoPreset));
            m_ptzCommandHandlers.Add(UnitDriverCommon.CommandType.OnUnitSetPresetPosition,    new PtzCommandHandler(SetPreset));
        }

        private IEnumerator<ITask> SetPreset(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            int presetId = 0;
            UnitDriverCommon.ParamValuePair param = null;
            // The preset number is read from GOTO_PRESET here as well, so setting and going to a
            // preset use the same parameter key.
            if (ptzParams.TryGetValue(Types.GOTO_PRESET, out param)) {
                param.TryGetIntValue(ref presetId);
            }
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzSetPresetCommand(presetId), s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StartFocus(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            int focusSpeed = 0;
            UnitDriverCommon.ParamValuePair param = null;
            if (ptzParams.TryGetValue(Types.FOCUS_DIRECTION, out param)) {
                // Any direction other than "far" gives -50. If FOCUS_DIRECTION is missing, the
                // speed sent is 0.
                focusSpeed = param.Value == "far" ? 50 : -50;
            }
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzFocusCommand(focusSpeed), s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StartIris(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            int irisSpeed = 0;
            UnitDriverCommon.ParamValuePair param = null;
            if (ptzParams.TryGetValue(Types.IRIS_DIRECTION, out param)) {
                // Any direction other than "open" gives -50. If IRIS_DIRECTION is missing, the
                // speed sent is 0.
                irisSpeed = param.Value == "open" ? 50 : -50;
            }
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzIrisCommand(irisSpeed), s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StartPanTilt(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            UnitDriverCommon.ParamValuePair param = null;
            // A missing PAN_SPEED or TILT_SPEED leaves that axis at its previous speed, so a
            // request carrying only a tilt speed keeps panning as before.
            if (ptzParams.TryGetValue(Types.PAN_SPEED, out param)) {
                param.TryGetIntValue(ref m_panSpeed);
            }
            if (ptzParams.TryGetValue(Types.TILT_SPEED, out param)) {
                param.TryGetIntValue(ref m_tiltSpeed);
            }
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                // The fields are read when the task runs, not when the lambda is made, and the
                // current zoom speed is sent along with them.
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzMoveCameraCommand(m_panSpeed, m_tiltSpeed, m_zoomSpeed), s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StartZoom(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            UnitDriverCommon.ParamValuePair param = null;
            UnitDriverCommon.ParamValuePair speedParam = null;
            // Without ZOOM_DIRECTION, the zoom speed is left as it is and the move command is
            // resent with the stored speeds.
            if (ptzParams.TryGetValue(Types.ZOOM_DIRECTION, out param)) {
                if (ptzParams.TryGetValue(Types.ZOOM_SPEED, out speedParam)) {
                    speedParam.TryGetIntValue(ref m_zoomSpeed);
                }
                // The sign is set from the direction alone. If zoom_speed is missing, the magnitude
                // of the stored value is used.
                m_zoomSpeed = Math.Abs(m_zoomSpeed);
                // Example: stored speed -30, direction "wide" and no ZOOM_SPEED gives Abs(-30) =
                // 30, then -30. With ZOOM_SPEED 40 and any other direction, the result is 40.
                if (param.Value == "wide") {
                    m_zoomSpeed = -m_zoomSpeed;
                }
            }
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzMoveCameraCommand(m_panSpeed, m_tiltSpeed, m_zoomSpeed), s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StopFocus(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.PtzStopFocusCommand, s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StopIris(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            string response = null;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.PtzStopIrisCommand, s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StopPanTilt(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            string response = null;
            // Only pan and tilt are cleared, so a zoom in progress keeps its speed in the command
            // sent next.
            m_panSpeed  = 0;
            m_tiltSpeed = 0;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzMoveCameraCommand(m_panSpeed, m_tiltSpeed, m_zoomSpeed), s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }

        private IEnumerator<ITask> StopZoom(UnitDriverCommon.ParamValuePairContainer ptzParams, UnitDriverBase.ResponseMsg responseMsg) {
            string response = null;
            // Only zoom is cleared, so any pan or tilt movement continues at its stored speeds.
            m_zoomSpeed = 0;
            yield return new UnitDriverBase.SafeIterativeTask(() => {
                return ProtocolClient.SendReceiveCommand(Protocol.GetPtzMoveCameraCommand(m_panSpeed, m_tiltSpeed, m_zoomSpeed), s => { response = s; }, responseMsg, true, false);
            });
            Guard.Validate(IsResponseValid(response), "PTZ command failed", onDebugErrorFromMember);
        }
    }
}
