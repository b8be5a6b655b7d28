/*
 * Drives pan-tilt-zoom for one camera model by combining two back ends. A SamsungType2Ptz built
 * here supplies most capability values and handles focus, iris, zoom-stop, pattern and specific
 * commands. The supplied ONVIF PTZ object answers position reads, preset and positioning support,
 * and every command not routed elsewhere. ExecutePtzCommand is the one switch that picks a back
 * end per CommandType, often asking the type-2 object first to stop a running pattern. OSD menu
 * commands skip both back ends and are posted directly over HTTP, paced against the end time of
 * the previous menu move kept in m_lastMenuCommandEnded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cameras.Common;
using Microsoft.Ccr.Core;
using ONVIFUnitDriver.Ptz;
using Cameras.Common.Driver.Sunapi;
using SunapiCommon;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver.Ptz
{
    // Not support: SUNAPI shift - ptz (Note: ONVIF only)
    internal class SamsungSpe101Ptz : SunapiCommon.Ptz.IPtz, IDisposable
    {
        /// <summary>
        /// Set only after a MenuUp/Down/Left/Right sequence finishes. Starting at MinValue makes
        /// the elapsed time huge, so after clamping to the 900 ms ceiling the first menu command
        /// waits nothing.
        /// </summary>
        private DateTime m_lastMenuCommandEnded = DateTime.MinValue;
        /// <summary>
        /// Milliseconds waited after each menu post, before the caller's next step, which is the
        /// stop request for navigation moves.
        /// </summary>
        private const int m_stopMenuCommandsDelay = 100;
        /// <summary>
        /// Minimum spacing in milliseconds between the end of one menu navigation move and the
        /// start of the next menu post.
        /// </summary>
        private const int m_menuCommandsDelay = 900;

        /// <summary>
        /// Absolute and relative positioning and presets are answered from the ONVIF object. Most
        /// other capabilities come from the type-2 object. The OSD menu, auto-focus and
        /// specific-command flags are fixed values.
        /// </summary>
        public bool IsAbsolutePositionSupported { get { return m_onvifPtz.IsAbsolutePositionSupported; } }
        public bool IsAutoFocusSupported { get { return true; } }
        public bool IsSpecificCommandsSupported { get { return true; } }
        public bool IsManualFocusSupported { get { return false; } }
        public bool IsSimpleFocusSupported { get { return false; } }
        public bool IsOneShotAutoFocusSupported { get { return false; } }
        public bool IsAutoRunSupported { get { return m_type2Ptz.IsAutoRunSupported; } }
        public AutoRunCaps AutoRunXmlCaps { get { return m_type2Ptz.AutoRunXmlCaps; } }
        public AutoRunConfig AutoRunXmlConfig { get { return m_type2Ptz.AutoRunXmlConfig; } }
        public bool IsFocusSupported { get { return m_type2Ptz.IsFocusSupported; } }
        public bool IsIrisSupported { get { return m_type2Ptz.IsIrisSupported; } }
        public bool IsAutoIrisSupported { get { return m_type2Ptz.IsAutoIrisSupported; } }
        public bool IsManualIrisSupported { get { return false; } }

        public bool IsGetPositionSupported { get { return m_type2Ptz.IsGetPositionSupported; } }
        public bool IsPanTiltSupported { get { return m_type2Ptz.IsPanTiltSupported; } }
        /// <summary>
        /// Presets count as supported whenever ONVIF reports at least one preset slot, regardless
        /// of the type-2 MaxNbPresets value below.
        /// </summary>
        public bool IsPresetSupported { get { return m_onvifPtz.MaximumNumberOfPresets > 0; } }
        public bool IsPtzSupported { get { return m_type2Ptz.IsPtzSupported; } }
        public bool IsRelativePositionSupported { get { return m_onvifPtz.IsRelativePositionSupported; } }
        public bool IsUnknownSpaceSupported { get { return m_type2Ptz.IsUnknownSpaceSupported; } }
        public bool IsZoomSupported { get { return m_type2Ptz.IsZoomSupported; } }
        public bool IsPatternSupported { get { return m_type2Ptz.IsPatternSupported; } }
        public bool IsPresetTourSupported { get { return m_type2Ptz.IsPresetTourSupported; } }
        public bool IsOsdMenuOnSupported { get { return true; } }
        public bool IsOsdMenuOffSupported { get { return true; } }
        public bool IsOsdMenuUpSupported { get { return true; } }
        public bool IsOsdMenuDownSupported { get { return true; } }
        public bool IsOsdMenuRightSupported { get { return true; } }
        public bool IsOsdMenuLeftSupported { get { return true; } }
        public bool IsOsdMenuEnterSupported { get { return true; } }
        public bool IsOsdMenuPreviousSupported { get { return true; } }
        public bool IsAuxSupported { get { return m_type2Ptz.IsAuxSupported; } }
        public bool IsHomePositionSupported { get { return m_type2Ptz.IsHomePositionSupported; } }
        public int MaxNbPresets { get { return m_type2Ptz.MaxNbPresets; } }
        public int PresetBase { get { return m_type2Ptz.PresetBase; } }
        public int PanTiltSpeedMax { get { return m_type2Ptz.PanTiltSpeedMax; } }
        public int PanTiltSpeedMin { get { return m_type2Ptz.PanTiltSpeedMin; } }
        public float PanMax { get { return m_type2Ptz.PanMax; } }
        public float PanMin { get { return m_type2Ptz.PanMin; } }
        /// <summary>
        /// Pan and tilt share one speed range, so the separate pan and tilt speed limits return the
        /// combined pan/tilt limits.
        /// </summary>
        public int PanSpeedMax { get { return PanTiltSpeedMax; } }
        public int PanSpeedMin { get { return PanTiltSpeedMin; } }
        public float TiltMax { get { return m_type2Ptz.TiltMax; } }
        public float TiltMin { get { return m_type2Ptz.TiltMin; } }
        public int TiltSpeedMax { get { return PanTiltSpeedMax; } }
        public int TiltSpeedMin { get { return PanTiltSpeedMin; } }
        public float ZoomMax { get { return m_type2Ptz.ZoomMax; } }
        public float ZoomMin { get { return m_type2Ptz.ZoomMin; } }
        public int ZoomSpeedMax { get { return m_type2Ptz.ZoomSpeedMax; } }
        public int ZoomSpeedMin { get { return m_type2Ptz.ZoomSpeedMin; } }
        public bool IsTraceMemorizing { get { return m_type2Ptz.IsTraceMemorizing; } }
        public bool IsPatternRunning { get { return m_type2Ptz.IsPatternRunning; } }
        public int CurrentTrace { get { return m_type2Ptz.CurrentTrace; } }
        public int MaxNbPattern { get { return m_type2Ptz.MaxNbPattern; } }
        public int MaxNbPresetTour { get { return m_type2Ptz.MaxNbPresetTour; } }
        public int PatternBase { get { return m_type2Ptz.PatternBase; } }
        public int PresetTourBase { get { return m_type2Ptz.PresetTourBase; } }
        public int MaxNbAux { get { return m_type2Ptz.MaxNbAux; } }
        public int AuxBase { get { return m_type2Ptz.AuxBase; } }

        private readonly ConnectParams m_connectParams;
        private readonly SamsungHttpPageRetriever m_pageRetriever;
        private readonly SamsungUnit m_unit;
        private readonly IOnvifPtz m_onvifPtz;
        private SamsungType2Ptz m_type2Ptz;
        private readonly DispatcherQueue m_dispatcherQueue;

        public SamsungSpe101Ptz(SamsungUnit unit, ConnectParams connectParams, IOnvifPtz onvifPtz, DispatcherQueue dispatcherQueue)
        {
            m_connectParams = connectParams;
            m_pageRetriever = new SamsungHttpPageRetriever();
            m_unit = unit;
            m_onvifPtz = onvifPtz;
            m_dispatcherQueue = dispatcherQueue;
            // Built from the same unit, connection parameters and dispatcher queue as this object,
            // with the final argument passed as null.
            m_type2Ptz = new SamsungType2Ptz(m_unit, m_connectParams, m_dispatcherQueue, null);
        }

        public void Dispose()
        {
        }

        public IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => m_type2Ptz.GetPtzCaps(responseMsg));

            // These two assignments run after the type-2 capability query and override whatever it
            // set. Auto-focus is then always reported, and PTZ moves in the type-2 object use the
            // DoPtzMoveCommand action.
            m_type2Ptz.IsAutoFocusSupported = true;
            m_type2Ptz.UsePtzCgi = SamsungMsgAction.DoPtzMoveCommand;
        }

        public IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            // Position is read through ONVIF rather than through the type-2 object.
            yield return new SafeIterativeTask(() => m_onvifPtz.ExecuteGetPosition(responseMsg, sendCommandParams, coordinatesXml));
        }

        public IEnumerator<ITask> ExecuteEncoderCommand(ResponseMsg responseMsg, EncoderCommand sendCommandParams)
        {
            throw new NotImplementedException();
        }

        public IEnumerator<ITask> SetSpecificConfig(ResponseMsg responseMsg, AutoRunConfig specificPtzXmlConfig)
        {
            yield return new SafeIterativeTask(() => m_type2Ptz.SetSpecificConfig(responseMsg, specificPtzXmlConfig));
        }

        /// <summary>
        /// Each branch yields its steps in sequence, so a pattern stop or menu stop finishes before
        /// the next request goes out.
        /// </summary>
        public IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            switch (sendCommandParams.CommandType)
            {
                // Each navigation move posts the direction, then a mode=ptz, move=stop request.
                // Only after both complete does it stamp the end time that DelayMenuCommands
                // measures from.
                case CommandType.MenuUp:
                    yield return new SafeIterativeTask(() => DoMenuAction(responseMsg, SamsungMsgParam.Move, "up")); 
                    yield return new SafeIterativeTask(() => DoStopAction(responseMsg));
                    m_lastMenuCommandEnded = DateTime.UtcNow;
                    break;
                case CommandType.MenuDown: 
                    yield return new SafeIterativeTask(() => DoMenuAction(responseMsg, SamsungMsgParam.Move, "down"));
                    yield return new SafeIterativeTask(() => DoStopAction(responseMsg));
                    m_lastMenuCommandEnded = DateTime.UtcNow;
                    break;
                case CommandType.MenuRight: 
                    yield return new SafeIterativeTask(() => DoMenuAction(responseMsg, SamsungMsgParam.Move, "right"));
                    yield return new SafeIterativeTask(() => DoStopAction(responseMsg));
                    m_lastMenuCommandEnded = DateTime.UtcNow;
                    break;
                case CommandType.MenuLeft: 
                    yield return new SafeIterativeTask(() => DoMenuAction(responseMsg, SamsungMsgParam.Move, "left"));
                    yield return new SafeIterativeTask(() => DoStopAction(responseMsg));
                    m_lastMenuCommandEnded = DateTime.UtcNow;
                    break;
                // Cancel, menu-on and enter post a single menu action with no stop and leave
                // m_lastMenuCommandEnded unchanged, so they are paced only against the last
                // navigation move.
                case CommandType.Cancel: yield return new SafeIterativeTask(() => DoMenuAction(responseMsg, SamsungMsgParam.Menu, "cancel")); break;
                case CommandType.ShowPTZMenu: yield return new SafeIterativeTask(() => DoMenuAction(responseMsg, SamsungMsgParam.Menu, "on")); break;
                case CommandType.MenuEnter: yield return new SafeIterativeTask(() => DoMenuAction(responseMsg, SamsungMsgParam.Menu, "enter")); break;
                // Focus, iris, long-term zoom and zoom-stop commands go straight to the type-2
                // object without stopping a running pattern.
                case CommandType.AutoFocus:
                case CommandType.StopFocus:
                case CommandType.OneShotAutoFocus:
                case CommandType.StopIris:
                case CommandType.AutoIris:
                case CommandType.ManualIris:
                case CommandType.ZoomLongtermPan:
                case CommandType.ZoomLongtermTilt:
                case CommandType.ZoomLongtermZoom:
                case CommandType.StopZoom:
                    yield return new SafeIterativeTask(() => m_type2Ptz.ExecutePtzCommand(responseMsg, sendCommandParams));
                    break;
                // A running pattern is stopped first. The type-2 object takes the command if it
                // recognizes it; otherwise ONVIF receives it.
                case CommandType.SpecificCommand:
                    yield return new SafeIterativeTask(() => m_type2Ptz.DoStopPatternIfNeeded(responseMsg));
                    if (m_type2Ptz.IsSpecificCommandSupported(sendCommandParams))
                        yield return new SafeIterativeTask(() => m_type2Ptz.ExecutePtzCommand(responseMsg, sendCommandParams));
                    else
                        yield return new SafeIterativeTask(() => m_onvifPtz.ExecutePtzCommand(responseMsg, sendCommandParams));
                    break;

                // Absolute zoom and save stop a pattern, then go to the unit's lens control. When
                // the unit has no lens control, no request is sent.
                case CommandType.AbsoluteZoom:
                case CommandType.Save:
                    yield return new SafeIterativeTask(() => m_type2Ptz.DoStopPatternIfNeeded(responseMsg));
                    if (m_unit.LensControl != null)
                        yield return new SafeIterativeTask(() => m_unit.LensControl.ExecuteLensControlCommand(responseMsg, sendCommandParams));
                    break;

                // Relative zoom and on-unit patrol start skip the pattern stop and are also sent
                // only when lens control exists.
                case CommandType.RelativeZoom:
                case CommandType.OnUnitStartPTZPatrol:
                    if (m_unit.LensControl != null)
                        yield return new SafeIterativeTask(() => m_unit.LensControl.ExecuteLensControlCommand(responseMsg, sendCommandParams));
                    break;

                // Continuous moves, shift, patrol stop, and tour and swing commands stop a pattern
                // before being handed to ONVIF.
                case CommandType.Continous:
                case CommandType.Shift:
                case CommandType.OnUnitStopPTZPatrol:
                case CommandType.ClearAllTour:
                case CommandType.StartTour:
                case CommandType.StartSwing:
                    yield return new SafeIterativeTask(() => m_type2Ptz.DoStopPatternIfNeeded(responseMsg));
                    yield return new SafeIterativeTask(() => m_onvifPtz.ExecutePtzCommand(responseMsg, sendCommandParams));
                    break;

                // Every other command type goes to ONVIF unchanged, with no pattern stop.
                default:
                    yield return new SafeIterativeTask(() => m_onvifPtz.ExecutePtzCommand(responseMsg, sendCommandParams));
                    break;
            }
        }

        /// <summary>
        /// Waits out the remaining pacing delay, then posts one param=value pair with the
        /// DoMenuAction action. After that it waits 100 ms, so the caller's next request does not
        /// follow the post immediately. The caller's responseMsg is passed through to the page
        /// retriever.
        /// </summary>
        private IEnumerator<ITask> DoMenuAction(ResponseMsg responseMsg, SamsungMsgParam param, string value)
        {
            yield return new SafeIterativeTask(DelayMenuCommands);

            var postData = new SamsungValuePairList { ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(param, value) };
            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoMenuAction, postData);
            var internalResponseMsg = new SamsungHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            yield return CcrHelpers.CcrWait(m_stopMenuCommandsDelay, m_dispatcherQueue);
        }

        /// <summary>
        /// Sends mode=ptz and move=stop through the DoPtzCommand action, with no delay before or
        /// after it.
        /// </summary>
        private IEnumerator<ITask> DoStopAction(ResponseMsg responseMsg)
        {
            var value = new SamsungValuePairList
            {
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Mode, "ptz"),
                ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>.Build(SamsungMsgParam.Move, "stop"),
            };

            var requestMsg = new SamsungHttpRequestMsg(m_connectParams, SamsungMsgAction.DoPtzCommand, value);
            var internalResponseMsg = new SamsungHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Computes how much of the 900 ms spacing is still left since m_lastMenuCommandEnded and
        /// waits only that long. Example: 300 ms elapsed gives 900 - 300 = 600 ms of waiting. With
        /// 1500 ms elapsed, the value clamps to 900, giving 0, so there is no wait.
        /// </summary>
        private IEnumerator<ITask> DelayMenuCommands()
        {
            double timeSinceLastCommand = (DateTime.UtcNow - m_lastMenuCommandEnded).TotalMilliseconds;
            // Clamping the elapsed time to 0..900 keeps the result within 0..900. If the clock
            // moved backwards, the negative elapsed value clamps to 0 and produces the full 900 ms
            // wait.
            int timeToDelay = (int)(m_menuCommandsDelay - Math.Max(0, Math.Min(timeSinceLastCommand, m_menuCommandsDelay)));
            if (timeToDelay > 0)
                yield return CcrHelpers.CcrWait(Math.Min(timeToDelay, m_menuCommandsDelay), m_dispatcherQueue);
        }
    }
}
