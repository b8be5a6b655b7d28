/*
 * Turns pan, tilt, zoom, focus, iris, preset, aux and trace commands into HTTP requests for one
 * camera and sends them through the page retriever. The constructor sets most capability flags to
 * off. Only GetPtzCaps can switch them on, and only when the reported PtzType contains "Type2" and
 * pan/tilt or zoom is reported as supported. ExecutePtzCommand checks the matching flag for each
 * command: when it is off it logs a warning and returns, otherwise it yields a task that builds
 * the parameter list and sends it. Two timers keep continuous moves going by posting to the
 * dispatcher queue, one resending the last pan/tilt request and one applying a further iris step.
 * The trace state (CurrentTrace, IsPatternRunning, IsTraceMemorizing) is shared across commands,
 * so manual moves can stop a running trace first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Cameras.Common.Driver.Sunapi;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using SunapiCommon;
using SunapiCommon.Ptz;

namespace SamsungUnitDriver.Ptz
{
    /// <summary>
    /// Class that take care of the specifics of the implementation of the PTZ control for Samsung cameras of type 2.
    /// </summary>
    class SamsungType2Ptz : IPtz, IDisposable
    {
        private readonly ConnectParams m_connectParams;
        private readonly SamsungHttpPageRetriever m_pageRetriever;
        private readonly SamsungUnit m_unit;
        /// <summary>
        /// Mode written into absolute moves as its lowercase enum name; None until
        /// SetType2PtzLimits switches it to Ptz.
        /// </summary>
        private PtzMode m_mode;
        /// <summary>
        /// Fires every 5000 ms while a StartPanTilt is active to resend m_lastPTRequest. It is
        /// started after the move request and stopped before the stop request is sent.
        /// </summary>
        private Timer m_timerPanTilt;
        /// <summary>
        /// Fires every 500 ms between StartIris and StopIris, and each tick moves
        /// m_currentIrisValue one more step in m_irisDir and applies it.
        /// </summary>
        private Timer m_timerIris;
        /// <summary>
        /// Bound used by RequestIrisMsg when closing: the value grows only while the next value
        /// stays below this one.
        /// </summary>
        private readonly int m_irisMaxValue = 18;
        /// <summary>
        /// Last continuous pan/tilt request built by DoPanTiltMove. The pan/tilt timer resends this
        /// same object, so a new StartPanTilt replaces what the timer repeats.
        /// </summary>
        private SamsungHttpRequestMsg m_lastPTRequest;
        /// <summary>
        /// Queue on which timer callbacks post their requests, so each resend runs as a dispatcher
        /// task rather than on the timer's own thread.
        /// </summary>
        private DispatcherQueue m_dispatcherQueue;
        /// <summary>
        /// Raw IrisMode value of the last StartIris. RequestIrisMsg acts only on "open" and "close"
        /// and leaves the iris value unchanged for any other text.
        /// </summary>
        private string m_irisDir;
        /// <summary>
        /// Current manual iris index. It is seeded from the IrisManual value in the capability
        /// reply and changed by one step per iris request.
        /// </summary>
        private int m_currentIrisValue;

        //################################# IPTZ USER METHODS ############################################
        #region IPtz user methods
        public bool IsAbsolutePositionSupported { get; private set; }
        /// <summary>
        /// Settable from outside, and also overwritten by SetType2PtzLimits from the
        /// AutoFocusSupported key; the specific-command and manual-focus flags below simply follow
        /// it.
        /// </summary>
        public bool IsAutoFocusSupported { get; set; }
        public bool IsSpecificCommandsSupported { get { return IsAutoFocusSupported; } }
        public bool IsManualFocusSupported { get { return IsAutoFocusSupported; } }
        public bool IsOneShotAutoFocusSupported { get { return false; } }
        public bool IsSimpleFocusSupported { get { return false; } }
        public bool IsAutoRunSupported { get; protected set; }
        public AutoRunCaps AutoRunXmlCaps { get; protected set; }
        public AutoRunConfig AutoRunXmlConfig { get; protected set; }
        public bool IsFocusSupported { get; private set; }
        public bool IsIrisSupported { get; private set; }
        public bool IsAutoIrisSupported { get; private set; }
        public bool IsManualIrisSupported { get; private set; }
        public bool IsGetPositionSupported { get; private set; }
        public bool IsPanTiltSupported { get; private set; }
        public bool IsPresetSupported { get; private set; }
        public bool IsPtzSupported { get; private set; }
        public bool IsRelativePositionSupported { get; private set; }
        public bool IsUnknownSpaceSupported { get; private set; }
        public bool IsZoomSupported { get; private set; }
        public bool IsOsdMenuOnSupported { get { return false; } }
        public bool IsOsdMenuOffSupported { get { return false; } }
        public bool IsOsdMenuUpSupported { get { return false; } }
        public bool IsOsdMenuDownSupported { get { return false; } }
        public bool IsOsdMenuRightSupported { get { return false; } }
        public bool IsOsdMenuLeftSupported { get { return false; } }
        public bool IsOsdMenuEnterSupported { get { return false; } }
        public bool IsOsdMenuPreviousSupported { get { return false; } }
        public bool IsAuxSupported { get { return true; } }
        public bool IsPatternSupported { get { return true; } }
        public bool IsPresetTourSupported { get { return false; } }
        public bool IsHomePositionSupported { get { return false; } }
        /// <summary>
        /// Read from the MaxPreset key; it stays 0 until capabilities are loaded.
        /// </summary>
        public int MaxNbPresets { get; private set; }
        public float PanMax { get; private set; }
        public float PanMin { get; private set; }
        /// <summary>
        /// Pan and tilt share one speed range, so these four getters forward to PanTiltSpeedMax and
        /// PanTiltSpeedMin.
        /// </summary>
        public int PanSpeedMax { get { return PanTiltSpeedMax; } }
        public int PanSpeedMin { get { return PanTiltSpeedMin; } }
        public int PanTiltSpeedMax { get; private set; }
        public int PanTiltSpeedMin { get; private set; }
        public int PresetBase { get; private set; }
        public float TiltMax { get; private set; }
        public float TiltMin { get; private set; }
        public int TiltSpeedMax { get { return PanTiltSpeedMax; } }
        public int TiltSpeedMin { get { return PanTiltSpeedMin; } }
        public float ZoomMax { get; private set; }
        public float ZoomMin { get; private set; }
        public int ZoomSpeedMax { get; private set; }
        public int ZoomSpeedMin { get; private set; }
        #endregion

        //################################# IPTZ INTERNAL METHODS ############################################
        public SamsungMsgAction UsePtzCgi { get; set; }
        /// <summary>
        /// Returns true only for the AutoFocusOn and AutoFocusOff codes read from PTZControlCode; a
        /// missing or non-integer code gives false. It does not look at IsAutoFocusSupported, which
        /// ExecutePtzCommand checks separately.
        /// </summary>
        internal bool IsSpecificCommandSupported(Command sendCommandParams)
        {
            ParamValuePair paramPTZControlCode;
            var ptzControlCode = 0;
            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZControlCode, out paramPTZControlCode)
                && paramPTZControlCode.TryGetIntValue(ref ptzControlCode))
            {
                var ekos = (PTZSpecificCommandCode)ptzControlCode;
                switch (ekos)
                {
                    case PTZSpecificCommandCode.AutoFocusOn:
                    case PTZSpecificCommandCode.AutoFocusOff:
                        return true;

                    default:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Raised on a thread-pool thread by System.Timers.Timer. It posts a resend of
        /// m_lastPTRequest to the dispatcher queue with fresh response objects whose results are
        /// not read. The same move is therefore repeated every interval until StopPanTilt stops the
        /// timer.
        /// </summary>
        private void TimerPanTiltOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            var internalResponseMsg = new SamsungHttpResponseMsg();
            var responseMsg = new ResponseMsg();

            m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => m_pageRetriever.GetWebPage(m_lastPTRequest, responseMsg, internalResponseMsg)));
        }

        /// <summary>
        /// The next iris step is built here on the timer thread, so m_currentIrisValue changes
        /// before the request is queued. The send itself runs on the dispatcher queue and its
        /// result is not read.
        /// </summary>
        private void TimerIrisOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            var internalResponseMsg = new SamsungHttpResponseMsg();
            var responseMsg = new ResponseMsg();

            var requestMsgIrisCurrentValue = RequestIrisMsg();
            
            m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsgIrisCurrentValue, responseMsg, internalResponseMsg)));
        }

        /// <summary>
        /// Moves m_currentIrisValue by one according to m_irisDir and wraps the new value in an
        /// apply request. Example: with direction "open" and a current value of 5, the value
        /// becomes 4 and the request carries IrisManual "4"; from 1 it stays at 1, because 1 - 1 is
        /// zero.
        /// </summary>
        private SamsungHttpRequestMsg RequestIrisMsg()
        {
            switch (m_irisDir)
            {
                case "open":
                    //Min iris value equal to 1
                    if (m_currentIrisValue - 1 != 0)
                    {
                        m_currentIrisValue -= 1;
                    }
                    break;

                case "close":
                    //Max iris value equal to 18
                    if (m_currentIrisValue + 1 < m_irisMaxValue)
                    {
                        m_currentIrisValue += 1;
                    }
                    break;

            }

            // The updated value is stored before any request is sent, so later ticks continue from
            // it even if a send fails.
            var irisParamList = GetIrisParamList(m_currentIrisValue);

            return new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.IrisControl, irisParamList);
        }


        #region Constructors and IDisposable

        /// <summary>
        /// The page retriever can be supplied; when none is given a new one is created.
        /// Capabilities are reset through SetDefaultLimits, and both timers are built and wired
        /// here but not started.
        /// </summary>
        public SamsungType2Ptz(SamsungUnit unit, ConnectParams connectParams, DispatcherQueue dispatcherQueue, SamsungHttpPageRetriever pageRetriever = null)
        {
            m_connectParams = connectParams;
            m_pageRetriever = pageRetriever ?? new SamsungHttpPageRetriever();
            m_unit = unit;
            UsePtzCgi = SamsungMsgAction.DoPtzCommand;
            IsTraceMemorizing = false;
            IsPatternRunning = false;
            m_dispatcherQueue = dispatcherQueue;

            // Leaves PTZ unsupported until GetPtzCaps confirms the camera type, so every gated
            // command is refused before that call.
            SetDefaultLimits();

            m_timerPanTilt = new Timer
            {
                Interval = 5000,
                AutoReset = true
            };
            m_timerPanTilt.Elapsed += TimerPanTiltOnElapsed;

            m_timerIris = new Timer
            {
                Interval = 500,
                AutoReset = true
            };
            m_timerIris.Elapsed += TimerIrisOnElapsed;
        }

        /// <summary>
        /// Stops each timer before unhooking and disposing it, so no further tick posts a request.
        /// Both fields are then null, so no PTZ command that starts or stops a timer may run after
        /// this call.
        /// </summary>
        public void Dispose()
        {
            
            m_timerPanTilt.Stop();
            m_timerPanTilt.Elapsed -= TimerPanTiltOnElapsed;
            m_timerPanTilt.Dispose();
            m_timerPanTilt = null;

            m_timerIris.Stop();
            m_timerIris.Elapsed -= TimerIrisOnElapsed;
            m_timerIris.Dispose();
            m_timerIris = null;
        }
        #endregion

        #region GetPosition Methods
        /// <summary>
        /// Checks the general PTZ flag and the get-position flag. When either is off it logs and
        /// ends without touching coordinatesXml; otherwise DoGetPosition queries the camera and
        /// fills in the coordinates.
        /// </summary>
        public IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            if (!IsPtzSupported)
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecuteGetPosition: PTZ is not supported.");
                yield break;
            }

            if (!IsGetPositionSupported)
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecuteGetPosition: Cannot execute GetPosition since it is not supported.");
                yield break;
            }

            yield return new SafeIterativeTask(() => DoGetPosition(responseMsg, coordinatesXml));
        }
        #endregion
        #region Encoder Methods
        /// <summary>
        /// Encoder commands are not handled here; because this is an iterator method, the
        /// NotSupportedException is raised when the iterator first runs, not when it is created.
        /// </summary>
        public IEnumerator<ITask> ExecuteEncoderCommand(ResponseMsg responseMsg, EncoderCommand sendCommandParams)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region AutoRun Methods
        /// <summary>
        /// AutoRun configuration is accepted and ignored: the iterator ends at once without
        /// touching responseMsg.
        /// </summary>
        public IEnumerator<ITask> SetSpecificConfig(ResponseMsg responseMsg, AutoRunConfig specificPtzXmlConfig)
        {
            yield break;
        }
        #endregion

        #region PTZ Methods
        /// <summary>
        /// Dispatches one command by its CommandType. In each branch a capability flag that is off
        /// leads to a logged warning and an early end, with nothing sent and responseMsg unchanged;
        /// unknown command types also end silently. Pan/tilt and zoom commands stop a running trace
        /// before they act.
        /// </summary>
        public IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (!IsPtzSupported)
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid,
                    "SamsungType2Ptz::ExecutePtzCommand: PTZ is not supported.");
                yield break;
            }

            switch (sendCommandParams.CommandType)
            {
                case CommandType.OnUnitGotoAbsolutePosition:
                    if (!IsAbsolutePositionSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute GoToAbsolutePosition since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoAbsoluteMove(responseMsg, sendCommandParams));

                    break;

                case CommandType.GoToRelativePosition:
                    if (!IsRelativePositionSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute GoToRelativePosition since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoRelativeMove(responseMsg, sendCommandParams));

                    break;

                case CommandType.StartPanTilt:
                    if (!IsPanTiltSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StartPanTilt since it is not supported.");
                        yield break;
                    }

                    // A running trace is stopped first using CurrentTrace; that stop also clears
                    // IsPatternRunning and IsTraceMemorizing.
                    if (IsPatternRunning)
                        yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, CurrentTrace));

                    yield return new SafeIterativeTask(() => DoPanTiltMove(responseMsg, sendCommandParams));

                    // The timer starts only after the move request, so its first resend comes one
                    // interval (5000 ms) later and repeats the request just stored in
                    // m_lastPTRequest.
                    m_timerPanTilt.Start();
                    break;

                case CommandType.StopPanTilt:
                    if (!IsPanTiltSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StopPanTilt since it is not supported.");
                        yield break;
                    }

                    if (IsPatternRunning)
                        yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, CurrentTrace));

                    // The timer is stopped before the stop request is sent, so no later tick
                    // repeats the move after the stop.
                    m_timerPanTilt.Stop();
                    yield return new SafeIterativeTask(() => DoPanTiltStop(responseMsg, sendCommandParams));
                    break;

                case CommandType.StartZoom:
                    if (!IsZoomSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StartZoom since it is not supported.");
                        yield break;
                    }

                    if (IsPatternRunning)
                        yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, CurrentTrace));

                    yield return new SafeIterativeTask(() => DoZoomMove(responseMsg, sendCommandParams));

                    break;

                case CommandType.StopZoom:
                    if (!IsZoomSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StopZoom since it is not supported.");
                        yield break;
                    }

                    if (IsPatternRunning)
                        yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, CurrentTrace));

                    yield return new SafeIterativeTask(() => DoZoomStop(responseMsg, sendCommandParams));

                    break;

                case CommandType.OnUnitGotoPresetPosition:
                    if (!IsPresetSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute GoToPreset since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, SamsungMsgParam.GoToPreset));

                    break;

                case CommandType.OnUnitSetPresetPosition:
                    if (!IsPresetSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute SetPreset since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, SamsungMsgParam.SetPreset));

                    break;

                case CommandType.OnUnitDeletePresetPosition:
                    if (!IsPresetSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute ClearPreset since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, SamsungMsgParam.ClearPreset));

                    break;

                case CommandType.SetAux:

                    // The aux number is carried in the PTZControlCode parameter. A missing or
                    // non-integer value ends the command here, and the range check is left to
                    // DoAuxCommand.
                    var auxNb = -1;
                    var paramAuxCtrl = sendCommandParams.Params.GetPairOfType(ParameterType.PTZControlCode);
                    if (paramAuxCtrl == null || !paramAuxCtrl.TryGetIntValue(ref auxNb))
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute SetAux since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoAuxCommand(responseMsg, auxNb, true));

                    break;

                case CommandType.ClearAux:
                    // Works like SetAux but sends the low state; for example, aux 1 gives the
                    // action "1:L".
                    var auxToClearNb = -1;
                    var paramAuxClear = sendCommandParams.Params.GetPairOfType(ParameterType.PTZControlCode);
                    if (paramAuxClear == null || !paramAuxClear.TryGetIntValue(ref auxToClearNb))
                    {

                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute ClearAux since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoAuxCommand(responseMsg, auxToClearNb, false));

                    break;

                case CommandType.SpecificCommand:
                    // Runs before the control code is even read, so any specific command,
                    // including an unrecognized one, stops a trace that is running and not being
                    // memorized.
                    yield return new SafeIterativeTask(() => DoStopPatternIfNeeded(responseMsg));

                    ParamValuePair paramPTZCtrl;
                    var ptzControlCodeValue = 0;

                    // A missing or non-integer control code ends the command here, after the trace
                    // stop above.
                    if (!sendCommandParams.Params.TryGetValue(ParameterType.PTZControlCode, out paramPTZCtrl) || !paramPTZCtrl.TryGetIntValue(ref ptzControlCodeValue))
                        yield break;

                    switch ((PTZSpecificCommandCode)ptzControlCodeValue)
                    {
                        // AutoRun start and stop are only logged; nothing is sent to the camera.
                        case PTZSpecificCommandCode.StartAutoRun:
                        case PTZSpecificCommandCode.StopAutoRun:
                            DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Autorun command are not supported");

                            break;

                        case PTZSpecificCommandCode.AutoFocusOn:
                        case PTZSpecificCommandCode.AutoFocusOff:
                            // The same IsAutoFocusSupported flag gates both the on code and the
                            // off code.
                            if (!IsAutoFocusSupported)
                            {
                                var commandText = ptzControlCodeValue == 3 ? "SetFocusAuto" : "SetFocusManual";
                                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, $"SamsungType2Ptz::ExecutePtzCommand: Cannot execute SpecificCommand_{commandText} since it is not supported.");
                                yield break;
                            }

                            yield return new SafeIterativeTask(() => DoAutoFocus(responseMsg, sendCommandParams));

                            break;

                        default:
                            break;
                    }

                    break;

                case CommandType.StartFocus:
                    if (!IsFocusSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StartFocus since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoFocusMove(responseMsg, sendCommandParams));

                    break;

                case CommandType.StopFocus:
                    if (!IsFocusSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StopFocus since it is not supported.");
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => DoFocusStop(responseMsg, sendCommandParams));

                    break;

                case CommandType.StartIris:
                    if (!IsIrisSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StartIris since it is not supported.");
                        yield break;
                    }

                    // The first iris step is sent immediately; the timer then repeats a step every
                    // 500 ms until StopIris.
                    yield return new SafeIterativeTask(() => DoIrisMove(responseMsg, sendCommandParams));

                    m_timerIris.Start();

                    break;

                case CommandType.StopIris:
                    if (!IsIrisSupported)
                    {
                        DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StopIris since it is not supported.");
                        yield break;
                    }

                    // StopIris only halts the stepping timer and sends no request, so the last
                    // applied iris value stays on the camera.
                    m_timerIris.Stop();

                    break;

                case CommandType.ClearPattern:
                    // ClearPattern is answered with a NotImplemented status instead of being sent
                    // to the camera.
                    responseMsg.SetErrorInfo(StatusCode.NotImplemented, "ClearPattern is not supported for this unit.");

                    break;

                case CommandType.OnUnitStartPTZPattern:
                    // A trace that is being memorized is stopped first, which ends the
                    // memorization, before the requested trace starts. A trace that is only
                    // running is not stopped here.
                    if (IsTraceMemorizing)
                        yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, CurrentTrace));

                    yield return new SafeIterativeTask(() => DoStartPattern(responseMsg, sendCommandParams));

                    break;

                case CommandType.OnUnitStopPTZPattern:
                    // The trace to stop comes from the command's PTZControlCode, not from
                    // CurrentTrace.
                    yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, sendCommandParams));
                    break;

                case CommandType.MemorizePattern:
                    // Memorizing is not gated by any capability flag; DoMemorizePattern records
                    // the trace number and sets IsTraceMemorizing.
                    yield return new SafeIterativeTask(() => DoMemorizePattern(responseMsg, sendCommandParams));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the capability and camera queries, then enables PTZ only when PtzType contains
        /// "Type2", both the PanTiltSupported and ZoomSupported keys are present, and at least one
        /// of them parses as true. In any other case, including a failed query or a missing key,
        /// the constructor defaults remain and PTZ stays unsupported.
        /// </summary>
        public IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            var internalResponseMsg = new SamsungHttpResponseMsg();

            //Get Ptz Caps
            yield return new SafeIterativeTask(() => GetType2PtzCapsRequest(responseMsg, internalResponseMsg));

            // A failure of the capability query reaches this check, because GetType2PtzCapsRequest
            // returns before its final ResetToOkStatus call in that case.
            if (!responseMsg.IsOk())
                yield break;


            //Checking PTZ 
            if (internalResponseMsg.ParamsList != null)
            {
                var list = internalResponseMsg.ParamsList;
                var ptzTypeParam = list.Find(SamsungMsgParam.PtzType);
                if (ptzTypeParam != null)
                {
                    if (!string.IsNullOrEmpty(ptzTypeParam.Value)
                        && ptzTypeParam.Value.Contains("Type2")
                        && list.Contains(SamsungMsgParam.PanTiltSupported)
                        && list.Contains(SamsungMsgParam.ZoomSupported))
                    {
                        // Example: PanTiltSupported true with ZoomSupported false still enables
                        // PTZ. SetType2PtzLimits then sets IsZoomSupported from the same list, so
                        // zoom commands stay refused.
                        if (SamsungHelpers.TryParseBool(list.Find(SamsungMsgParam.PanTiltSupported))
                            || SamsungHelpers.TryParseBool(list.Find(SamsungMsgParam.ZoomSupported)))
                        {
                            SetType2PtzLimits(list);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends two requests into the same internalResponseMsg: the capability view, then the
        /// camera submenu view that supplies the iris values. The second request runs only if the
        /// first leaves responseMsg OK, and ResetToOkStatus is called after it whatever it
        /// returned.
        /// </summary>
        private IEnumerator<ITask> GetType2PtzCapsRequest(ResponseMsg responseMsg, SamsungHttpResponseMsg internalResponseMsg)
        {
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Submenu, "capability"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Action, "view")
            };

            //Get Ptz Capabilities
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.GetPtzCaps, paramsList);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk())
                yield break;

            //Get Iris Capabilities
            var paramsIrisList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Submenu, "camera"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Action, "view")
            };

            // The lambdas capture the requestMsg variable, not its value, so it must be reassigned
            // only after the first yielded task has run, as it is here.
            requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.IrisControl, paramsIrisList);
            
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            responseMsg.ResetToOkStatus();
        }

        #endregion

        //##############################################################################################################
        //################################# Method construction methods ################################################
        //##############################################################################################################

        #region Command builders

        private static SamsungValuePairList GetAbsMovementList(PtzMode ptzMode, PtzMove ptzMove, double dPan, double dTilt, double dZoom)
        {
            // Enum values are sent as their lowercase names, so PtzMode.Ptz becomes "ptz" and
            // PtzMove.AbsMove becomes "absmove"; pan, tilt and zoom are passed as doubles.
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Mode, ptzMode.ToString().ToLower()),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Move, ptzMove.ToString().ToLower()),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Pan, dPan),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Tilt, dTilt),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Zoom, dZoom)
            };

            return paramsList;
        }

        private static SamsungValuePairList GetZoomMovementList(PtzZoom zoomDir, int speed)
        {
            // The direction is sent as its lowercase enum name, for example "stop" for
            // PtzZoom.Stop. The speed is the camera speed already converted by ConvertZoomSpeed.
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Zoom, zoomDir.ToString().ToLower()),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Speed, speed)
            };

            return paramsList;
        }

        /// <summary>
        /// Example: irisIndex 7 yields Submenu "camera", Action "apply", IrisManual "7" and Iris
        /// "1"; the index is sent as text.
        /// </summary>
        private static SamsungValuePairList GetIrisParamList(int irisIndex)
        {
            var irisValueList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Submenu, "camera"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Action, "apply"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.IrisManual, irisIndex.ToString()),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Iris, "1")

            };

            return irisValueList;
        }

        private IEnumerator<ITask> DoAbsoluteMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            double dPan;
            double dTilt;
            double dZoom;
            // When pan, tilt and zoom cannot all be read from the command, nothing is sent and
            // responseMsg is left as it was.
            if (SunapiHelpers.GetPanTiltZoom(sendCommandParams.Params, out dPan, out dTilt, out dZoom))
            {
                //Limitation on Pan, Tilt, Zoom value for Type 2
                dPan = SunapiCommon.SunapiHelpers.AdaptSphericalValueToRange((float)dPan, PanMin, PanMax);
                // The limits come from SetType2PtzLimits: pan 0 to 359, tilt -5 to 185, zoom 1 to
                // 20.
                dTilt = SunapiCommon.SunapiHelpers.AdaptSphericalValueToRange((float)dTilt, TiltMin, TiltMax);
                dZoom = SunapiCommon.SunapiHelpers.AdaptSphericalValueToRange((float)dZoom, ZoomMin, ZoomMax);

                // The three adapted values go into an absmove request tagged with m_mode, which is
                // "ptz" once capabilities have been loaded.
                var paramsList = GetAbsMovementList(m_mode, PtzMove.AbsMove, dPan, dTilt, dZoom);
                var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzCommand, paramsList);
                var internalResponseMsg = new SamsungHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
        }

        /// <summary>
        /// Turns a relative move into an absolute one: it reads the current position, adds the
        /// requested offsets and sends an absmove. Example: a current pan of 350 plus an offset of
        /// 20 gives 370, which is then passed to AdaptSphericalValueToRange with the 0 to 359 pan
        /// limits.
        /// </summary>
        private IEnumerator<ITask> DoRelativeMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            double relPan;
            double relTilt;
            double relZoom;
            if (SunapiHelpers.GetPanTiltZoom(sendCommandParams.Params, out relPan, out relTilt, out relZoom))
            {
                //Getting Position
                var internalResponseMsg = new SamsungHttpResponseMsg();
                yield return new SafeIterativeTask(() => DoGetPtzPositionRequest(responseMsg, internalResponseMsg));

                var dPan = 0d;
                var dTilt = 0d;
                var dZoom = 0d;
                // If the position reply lacks pan, tilt or zoom, or one of them cannot be parsed,
                // the move is dropped and nothing is sent.
                if (!GetPanTiltZoom(internalResponseMsg, out dPan, out dTilt, out dZoom))
                    yield break;

                //Calculate the absolute position from the relative position
                var panPos = dPan + relPan;
                var tiltPos = dTilt + relTilt;
                var zoomPos = dZoom + relZoom;

                //Limitation on Pan, Tilt, Zoom value for Type 2
                panPos = SunapiCommon.SunapiHelpers.AdaptSphericalValueToRange((float)panPos, PanMin, PanMax);
                tiltPos = SunapiCommon.SunapiHelpers.AdaptSphericalValueToRange((float)tiltPos, TiltMin, TiltMax);
                zoomPos = SunapiCommon.SunapiHelpers.AdaptSphericalValueToRange((float)zoomPos, ZoomMin, ZoomMax);

                var paramsList = GetAbsMovementList(m_mode, PtzMove.AbsMove, panPos, tiltPos, zoomPos);
                var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzCommand, paramsList);
                // A fresh response object receives the move reply; the position values were
                // already copied out above.
                internalResponseMsg = new SamsungHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
        }

        /// <summary>
        /// Maps AutoFocusOn to FocusMode.Auto, and AutoFocusOff or any other code to Manual. It
        /// then applies the mode through the camera submenu, sending the mode's integer value
        /// formatted with "D".
        /// </summary>
        private IEnumerator<ITask> DoAutoFocus(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair paramPTZControlCode;
            var ptzControlCode = 0;
            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZControlCode, out paramPTZControlCode) && paramPTZControlCode.TryGetIntValue(ref ptzControlCode))
            {
                var focusMode = FocusMode.Manual;

                switch ((PTZSpecificCommandCode)ptzControlCode)
                {

                    case PTZSpecificCommandCode.AutoFocusOn:
                        focusMode = FocusMode.Auto;
                        break;

                    case PTZSpecificCommandCode.AutoFocusOff:
                        focusMode = FocusMode.Manual;
                        break;
                }

                var paramsList = new SamsungValuePairList
                {
                    ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                        .Build(SamsungMsgParam.Submenu, "camera"),

                    ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                        .Build(SamsungMsgParam.Action, "apply"),


                    ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                        .Build(SamsungMsgParam.FocusMode, ((int)focusMode).ToString("D"))
                };

                var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.SetFocusMode, paramsList);
                var internalResponseMsg = new SamsungHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
        }



        /// <summary>
        /// Accepts only numbers from AuxBase up to AuxBase + MaxNbAux - 1, which is just 1 here;
        /// aux 0 or 2 is logged as an error and nothing is sent. A valid call sends the aux submenu
        /// with an action such as "1:H" for set or "1:L" for clear.
        /// </summary>
        private IEnumerator<ITask> DoAuxCommand(ResponseMsg responseMsg, int auxNb, bool state)
        {
            if (auxNb < AuxBase || auxNb >= AuxBase + MaxNbAux)
            {
                DebugTrace.Error("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::DoAuxCommand: Aux number invalid.");
                yield break;
            }

            DebugTrace.Info("Hanwha/Samsung", m_unit.UnitGuid, $"SamsungType2Ptz::DoAuxCommand: Executing aux {auxNb}:{(state ? "H" : "L")}");

            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Submenu, PtzSubmenu.Aux.ToString().ToLower()),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Action, $"{auxNb}:{(state ? "H" : "L")}")
            };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoAuxAction, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// The UddFocusCommand parameter is required; without it nothing is sent.
        /// </summary>
        private IEnumerator<ITask> DoFocusMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair focusDirParam;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.UddFocusCommand, out focusDirParam)) yield break;

            // Only the exact lowercase texts "near" and "far" select a direction; any other text,
            // including "Near", sends a focus stop.
            var focusDir = focusDirParam.Value == "near" ? PtzFocus.Near : (focusDirParam.Value == "far" ? PtzFocus.Far : PtzFocus.Stop);
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Focus, focusDir.ToString().ToLower())
            };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzCommand, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Ignores the command parameters and always sends focus "stop".
        /// </summary>
        private IEnumerator<ITask> DoFocusStop(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Focus, PtzFocus.Stop.ToString().ToLower())
            };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzCommand, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// The raw IrisMode value is stored before stepping, so this first step and the later timer
        /// ticks use the same direction. Without the parameter, neither the direction nor the iris
        /// value changes.
        /// </summary>
        private IEnumerator<ITask> DoIrisMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair irisDirParam;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.IrisMode, out irisDirParam)) yield break;
            m_irisDir = irisDirParam.Value;
            var requestMsg = RequestIrisMsg();
            var internalResponseMsg = new SamsungHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Fills coordinatesXml only when pan, tilt and zoom are all parsed. The same raw camera
        /// values go into both the legacy fields and the unknown-space fields, and ContextDataValue
        /// is set to -1.
        /// </summary>
        private IEnumerator<ITask> DoGetPosition(ResponseMsg responseMsg, PtzNormalizedCoordinates coordinatesXml)
        {
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => DoGetPtzPositionRequest(responseMsg, internalResponseMsg));

            var dPan = 0d;
            var dTilt = 0d;
            var dZoom = 0d;
            if (!GetPanTiltZoom(internalResponseMsg, out dPan, out dTilt, out dZoom))
                yield break;

            coordinatesXml.LegacyPanValue = dPan;
            coordinatesXml.LegacyTiltValue = dTilt;
            coordinatesXml.LegacyZoomValue = dZoom;
            coordinatesXml.ContextDataValue = -1;
            coordinatesXml.UnknownSpacePanValue = dPan;
            coordinatesXml.UnknownSpaceTiltValue = dTilt;
            coordinatesXml.ZoomFactorValue = dZoom;
        }

        /// <summary>
        /// Position query shared by DoGetPosition and DoRelativeMove; the reply lands in the
        /// caller's internalResponseMsg for GetPanTiltZoom to parse.
        /// </summary>
        private IEnumerator<ITask> DoGetPtzPositionRequest(ResponseMsg responseMsg, SamsungHttpResponseMsg internalResponseMsg)
        {
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Query, "ptz")
            };

            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.GetPtzPosition, paramsList);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Builds a continuous move from signed pan and tilt speeds and records it in
        /// m_lastPTRequest for the pan/tilt timer.
        /// </summary>
        private IEnumerator<ITask> DoPanTiltMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (!IsPanTiltSupported)
                yield break;

            var pan = 0;
            var tilt = 0;
            if (!SunapiHelpers.GetPanSpeed(sendCommandParams.Params, out pan) || !SunapiHelpers.GetTiltSpeed(sendCommandParams.Params, out tilt)) yield break;
            var paramsList = new SamsungValuePairList();
            // Speeds from -1 to 1 leave that axis out of the request, and only larger magnitudes
            // add it; for example, pan 50 with tilt 0 sends only Pan and Duration.
            if (pan < -1 || 1 < pan)
            {
                var panVal = ConvertPanTiltSpeed(pan);
                paramsList.Add(ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Pan, panVal));
            }
            if (tilt < -1 || 1 < tilt)
            {
                var tiltVal = ConvertPanTiltSpeed(tilt);
                paramsList.Add(ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Tilt, tiltVal));
            }
            // Duration 10 is added to every move, including one where both axes were left out.
            paramsList.Add(ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Duration, 10));

            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, UsePtzCgi, paramsList);
            // Stored before sending, so the timer repeats this request even if the send below
            // fails.
            m_lastPTRequest = requestMsg;

            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg, false));
        }

        /// <summary>
        /// Stops pan/tilt with mode "ptz" and move "stop", sent through the same UsePtzCgi action
        /// as the move itself.
        /// </summary>
        private IEnumerator<ITask> DoPanTiltStop(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Mode, PtzMode.Ptz.ToString().ToLower()),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Move, PtzMove.Stop.ToString().ToLower())
            };

            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, UsePtzCgi, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg, false));
        }

        /// <summary>
        /// msgParam selects the request key (GoToPreset, SetPreset or ClearPreset), and the preset
        /// number taken from PTZControlCode is sent as its value.
        /// </summary>
        private IEnumerator<ITask> DoPreset(ResponseMsg responseMsg, Command sendCommandParams, SamsungMsgParam msgParam)
        {
            var presetNb = 0;
            var paramPreset = sendCommandParams.Params.GetPairOfType(ParameterType.PTZControlCode);
            if (paramPreset == null || !paramPreset.TryGetIntValue(ref presetNb))
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::DoPreset: Couldn't retrieve preset number.");
                yield break;
            }

            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(msgParam, presetNb)
            };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzCommand, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Needs both the zoom direction and an integer zoom speed; if either is missing it ends
        /// with a warning. The direction text is mapped by SamsungHelpers.GetPtzZoom and the 0 to
        /// 100 speed by ConvertZoomSpeed.
        /// </summary>
        private IEnumerator<ITask> DoZoomMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair zoomDirParam;
            ParamValuePair zoomSpeedParam;
            var zoomSpeed = 0;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.UDDZoomCommand, out zoomDirParam) || !sendCommandParams.Params.TryGetValue(ParameterType.UddZoomSpeed, out zoomSpeedParam) || !zoomSpeedParam.TryGetIntValue(ref zoomSpeed))
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::DoZoomMove: Couldn't retrieve zoom direction and speed.");
                yield break;
            }

            var paramsList = GetZoomMovementList(SamsungHelpers.GetPtzZoom(zoomDirParam.Value), ConvertZoomSpeed(zoomSpeed));

            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, UsePtzCgi, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Always sends zoom "stop" through UsePtzCgi, whatever the command holds.
        /// </summary>
        private IEnumerator<ITask> DoZoomStop(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Zoom, PtzZoom.Stop.ToString().ToLower())
            };

            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, UsePtzCgi, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        #endregion

        /// <summary>
        /// Puts the object in the no-PTZ state used until GetPtzCaps succeeds: mode None, every
        /// range 0 and the flags listed here false. With IsPtzSupported false, ExecutePtzCommand
        /// and ExecuteGetPosition refuse every command.
        /// </summary>
        private void SetDefaultLimits()
        {
            m_mode = PtzMode.None;
            IsPanTiltSupported = false;
            PanMax = 0;
            PanMin = 0;
            TiltMax = 0;
            TiltMin = 0;
            IsZoomSupported = false;
            ZoomMax = 0;
            ZoomMin = 0;
            MaxNbPresets = 0;
            PresetBase = 0;
            IsAbsolutePositionSupported = false;
            IsRelativePositionSupported = false;
            IsGetPositionSupported = false;
            IsUnknownSpaceSupported = false;
            IsPtzSupported = false;
            IsFocusSupported = false;
            IsAutoFocusSupported = false;
            IsPresetSupported = false;
        }

        /// <summary>
        /// Applies fixed ranges for this camera type, then overrides flags, speeds and the iris
        /// value with whatever keys the list holds. Values whose keys are absent keep what they had
        /// before.
        /// </summary>
        private void SetType2PtzLimits(SamsungValuePairList list)
        {
            m_mode = PtzMode.Ptz;

            PanMax = 359;
            PanMin = 0;
            TiltMax = 185; //According to the specifications sheet of the SNP-3371 and SNP-3120
            TiltMin = (float)-5;
            ZoomMax = 20; //According to the specification sheet of the SNP-3371
            ZoomMin = 1;
            PresetBase = 1;
            IsAbsolutePositionSupported = true;
            IsRelativePositionSupported = true;
            IsGetPositionSupported = true;
            IsUnknownSpaceSupported = true;
            IsPtzSupported = true;
            IsFocusSupported = true;
            IsIrisSupported = false;
            IsPresetSupported = true;

            // Keys are read in list order, so when both a speed-max key and a speed-range key
            // appear, the later one decides the maximum.
            foreach (var param in list)
            {
                switch (param.Param)
                {
                    case SamsungMsgParam.PanTiltSupported:
                        IsPanTiltSupported = SamsungHelpers.TryParseBool(param);
                        break;
                    case SamsungMsgParam.PanTiltSpeedMax:
                        PanTiltSpeedMax = SamsungHelpers.TryParseInt32(param);
                        break;
                    case SamsungMsgParam.PanTiltSpeedRange:
                        // The range is a comma list whose first entry is taken as the minimum and
                        // last entry as the maximum. For example, "1,2,3,4,5,6" gives min 1 and
                        // max 6, a single "3" gives 3 for both, and an entry that does not parse
                        // becomes 0.
                        var panTiltSpeedRanges = param.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        int.TryParse(panTiltSpeedRanges.Last(), out var ptUpperBound);
                        int.TryParse(panTiltSpeedRanges.First(), out var ptLowerBound);

                        PanTiltSpeedMax = ptUpperBound;
                        PanTiltSpeedMin = ptLowerBound;
                        break;
                    case SamsungMsgParam.ZoomSupported:
                        IsZoomSupported = SamsungHelpers.TryParseBool(param);
                        break;
                    case SamsungMsgParam.ZoomSpeedMax:
                        ZoomSpeedMax = SamsungHelpers.TryParseInt32(param);
                        break;
                    case SamsungMsgParam.ZoomSpeedRange:
                        var zoomSpeedRanges = param.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        int.TryParse(zoomSpeedRanges.Last(), out var zUpperBound);
                        int.TryParse(zoomSpeedRanges.First(), out var zLowerBound);

                        ZoomSpeedMax = zUpperBound;
                        ZoomSpeedMin = zLowerBound;
                        break;
                    case SamsungMsgParam.MaxPreset:
                        MaxNbPresets = SamsungHelpers.TryParseInt32(param);
                        break;
                    case SamsungMsgParam.AutoFocusSupported:
                        IsAutoFocusSupported = SamsungHelpers.TryParseBool(param);
                        break;
                    case SamsungMsgParam.IrisSupported:
                        IsIrisSupported = SamsungHelpers.TryParseBool(param);
                        break;
                    case SamsungMsgParam.IrisManual:
                        // Read with int.Parse, so a non-integer value raises a FormatException
                        // that ends this method and GetPtzCaps.
                        m_currentIrisValue = int.Parse(param.Value);
                        break;

                } //End switch
            }

            // IsPatternSupported is a constant true, so this condition holds every time, and
            // IsPtzSupported, already set true above, stays true.
            if (IsGetPositionSupported || IsPanTiltSupported || IsZoomSupported || IsAbsolutePositionSupported ||
                IsRelativePositionSupported || IsPresetSupported || IsPatternSupported || IsFocusSupported || IsIrisSupported || IsAutoFocusSupported)
                IsPtzSupported = true;
        }

        /// <summary>
        /// Maps a signed speed of up to 100 onto a camera pan/tilt speed along an exponential
        /// curve; ±101 returns ±PanTiltSpeedMax directly. Otherwise MsgHelpers maps the magnitude
        /// onto the span between e^(PanTiltSpeedMin/2)-1 and e^(PanTiltSpeedMax/2)-1, and 2*ln(x+1)
        /// undoes that form before rounding and restoring the sign. Example with PanTiltSpeedMax 6:
        /// e^3-1 ≈ 19.09, and a mapped value of 19.09 gives 2*ln(20.09) ≈ 6.
        /// </summary>
        public int ConvertPanTiltSpeed(int speed)
        {
            if (speed == 101)
                return PanTiltSpeedMax;
            if (speed == -101)
                return -PanTiltSpeedMax;

            var speedSign = speed >= 0 ? 1 : -1;

            var speedMaxAbsExt = Math.Pow(Math.E, PanTiltSpeedMin / 2d) - 1;
            var speedMaxAbsRove = (Math.Pow(Math.E, (PanTiltSpeedMax / 2d)) - 1);

            var absInput = Math.Abs(speed);
            var ret = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, speedMaxAbsExt, speedMaxAbsRove, absInput);

            return speedSign * (int)Math.Round(2 * Math.Log(ret + 1));
        }

        /// <summary>
        /// 100 and 0 return the bounds directly; every other speed goes through MsgHelpers with
        /// ZoomSpeedMin and ZoomSpeedMax as the target range.
        /// </summary>
        public int ConvertZoomSpeed(int speed)
        {
            if (speed == 100)
                return ZoomSpeedMax;

            if (speed == 0)
                return ZoomSpeedMin;

            return MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, ZoomSpeedMin, ZoomSpeedMax, speed);
        }

        /// <summary>
        /// The outputs start at 0, and the method returns false when pan, tilt or zoom is missing
        /// or cannot be parsed; a parse failure also logs a warning. Values are read with
        /// InvariantCulture and NumberStyles.Any, so "12.5" gives 12.5 whatever the machine's
        /// locale.
        /// </summary>
        private bool GetPanTiltZoom(SamsungHttpResponseMsg internalResponseMsg, out double pan, out double tilt, out double zoom)
        {
            pan = 0;
            tilt = 0;
            zoom = 0;

            if (!internalResponseMsg.Contains(SamsungMsgParam.Pan)
                || !internalResponseMsg.Contains(SamsungMsgParam.Tilt)
                || !internalResponseMsg.Contains(SamsungMsgParam.Zoom))
                return false;

            var ptzPanVal = internalResponseMsg.ParamsList.Find(SamsungMsgParam.Pan).Value;
            var ptzTiltVal = internalResponseMsg.ParamsList.Find(SamsungMsgParam.Tilt).Value;
            var ptzZoomVal = internalResponseMsg.ParamsList.Find(SamsungMsgParam.Zoom).Value;

            if (!double.TryParse(ptzPanVal, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out pan) ||
                !double.TryParse(ptzTiltVal, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out tilt) ||
                !double.TryParse(ptzZoomVal, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out zoom))
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::DoGetPosition: Couldn't parse PTZ position.");
                return false;
            }

            return true;
        }

        //##############################################################################################################
        //########## TRACE METHODS #####################################################################################
        //##############################################################################################################

        #region Trace Methods

        public bool IsTraceMemorizing { get; private set; }

        /// <summary>
        /// Set by DoStartPattern and cleared by DoMemorizePattern and by any stop. Pan/tilt, zoom
        /// and specific commands read it to stop the trace first.
        /// </summary>
        public bool IsPatternRunning { get; private set; }

        /// <summary>
        /// Trace number from the last memorize or start. It is used when another command triggers
        /// the stop, rather than OnUnitStopPTZPattern.
        /// </summary>
        public int CurrentTrace { get; private set; }

        public int MaxNbPattern { get { return 4; } } //Documentation for the Type 2 says 3 but the unit has 4 available

        public int MaxNbPresetTour { get { return 0; } }

        public int PatternBase { get { return 1; } }

        public int PresetTourBase { get { return 0;} }

        /// <summary>
        /// With AuxBase 1, this allows aux number 1 only, as checked in DoAuxCommand.
        /// </summary>
        public int MaxNbAux { get { return 1; } }

        public int AuxBase { get { return 1; } }



        /// <summary>
        /// Sends a memorize action for the trace number in PTZControlCode, then marks that trace
        /// current, with memorizing on and running off. The flags change after the request whatever
        /// its result.
        /// </summary>
        private IEnumerator<ITask> DoMemorizePattern(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var trace = 0;
            var paramTrace = sendCommandParams.Params.GetPairOfType(ParameterType.PTZControlCode);
            if (paramTrace == null || !paramTrace.TryGetIntValue(ref trace))
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StartPattern since it is not supported.");
                yield break;
            }

            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Action, "memorize"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Trace, trace)
            };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzTrace, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            CurrentTrace = trace;
            IsTraceMemorizing = true;
            IsPatternRunning = false;
        }

        /// <summary>
        /// Sends a start action for the given trace and marks it current and running;
        /// IsTraceMemorizing is left as it is.
        /// </summary>
        private IEnumerator<ITask> DoStartPattern(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var trace = 0;
            var paramTrace = sendCommandParams.Params.GetPairOfType(ParameterType.PTZControlCode);
            if (paramTrace == null || !paramTrace.TryGetIntValue(ref trace))
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute RunPattern since it is not supported.");
                yield break;
            }

            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Action, "start"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Trace, trace)
            };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzTrace, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            CurrentTrace = trace;
            IsPatternRunning = true;
        }

        /// <summary>
        /// Reads the trace number from the command and hands off to the integer overload. If the
        /// number is missing it ends with a warning and the flags stay unchanged.
        /// </summary>
        private IEnumerator<ITask> DoStopPattern(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var trace = 0;
            var paramTrace = sendCommandParams.Params.GetPairOfType(ParameterType.PTZControlCode);
            if (paramTrace == null || !paramTrace.TryGetIntValue(ref trace))
            {
                DebugTrace.Warning("Hanwha/Samsung", m_unit.UnitGuid, "SamsungType2Ptz::ExecutePtzCommand: Cannot execute StopPattern since it is not supported.");
                yield break;
            }

            yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, trace));
        }

        /// <summary>
        /// Taking only the current trace into account
        /// </summary>
        public IEnumerator<ITask> DoStopPatternIfNeeded(ResponseMsg responseMsg)
        {
            // A trace that is being memorized is left alone here; only a running trace that is not
            // being memorized is stopped.
            if (!IsTraceMemorizing && IsPatternRunning)
            {
                yield return new SafeIterativeTask(() => DoStopPattern(responseMsg, CurrentTrace));
            }
        }

        /// <summary>
        /// Sends the stop action for the trace, then clears both IsTraceMemorizing and
        /// IsPatternRunning whatever the request returned.
        /// </summary>
        private IEnumerator<ITask> DoStopPattern(ResponseMsg responseMsg, int trace)
        {
            var paramsList = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
                    .Build(SamsungMsgParam.Action, "stop"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Trace, trace)
            };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzTrace, paramsList);
            var internalResponseMsg = new SamsungHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            IsTraceMemorizing = false;
            IsPatternRunning = false;
        }

        #endregion
    }
}
