/*
 * Translates generic PTZ commands (pan/tilt, zoom, focus, iris, numbered actions and on-screen
 * menu navigation) into calls to the Dahua network SDK for one logged-in device. ExecuteCommand is
 * the single entry point: it filters out anything that is not a PTZ motor, takes the motor's
 * zero-based number as the SDK channel, and either issues a stop call directly or hands off to a
 * private helper. The helpers read their parameters from the command, map them to an SDK control
 * type and speed arguments, and then call CLIENT_DHPTZControl or CLIENT_DHPTZControlEx. Every SDK
 * call uses the shared LoginId, so it has to be set before any command is executed.
 */
using System;
using DahuaUnitDriver.DahuaSdk;
using UnitDriverCommon;

// ReSharper disable once CheckNamespace
namespace DahuaUnitDriver.DahuaSdk
{
    public class DahuaPtz
    {
        /// <summary>
        /// SDK login handle passed as the first argument of every control call; it defaults to 0
        /// until the owner sets it.
        /// </summary>
        public int LoginId { get; set; }

        /// <summary>
        /// Bit flags so that one pan bit and one tilt bit can be combined; StartPanTilt sets at
        /// most one of each, which gives the eight combinations its switch handles.
        /// </summary>
        [Flags]
        private enum PanTiltDirection
        {
            PanLeft = 0x1,
            PanRight = 0x2,
            TiltUp = 0x4,
            TiltDown = 0x8,
        }

        /// <summary>
        /// Runs one command against a PTZ motor; a null entity or one of any other type is silently
        /// ignored.
        /// </summary>
        public void ExecuteCommand(Command command, EntityCaps ptz)
        {
            if (ptz == null || ptz.Type != EntityType.PtzMotor)
                return;
            // The motor's zero-based index is used unchanged as the SDK channel number for all
            // calls below.
            var ptzNumber = (int)ptz.NumberZeroBased;
            // Command types with no case here fall through without any SDK call; stop cases pass
            // true as the last argument, while start and AUTO_STOP calls pass false.
            switch (command.CommandType)
            {
                case CommandType.StartPanTilt:
                    StartPanTilt(command, ptzNumber);
                    break;
                case CommandType.StopPanTilt:
                    DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)DahuaNetSdk.PTZ_ControlType.STOP,
                        0, 0, 0, true);
                    break;
                case CommandType.StartZoom:
                    StartZoom(command, ptzNumber);
                    break;
                case CommandType.StopZoom:
                    DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)DahuaNetSdk.PTZ_ControlType.ZOOM_STOP,
                        0, 0, 0, true);
                    break;
                case CommandType.StartFocus:
                    StartFocus(command, ptzNumber);
                    break;
                case CommandType.StopFocus:
                    DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)DahuaNetSdk.PTZ_ControlType.FOCUS_STOP,
                        0, 0, 0, true);
                    break;
                case CommandType.StartIris:
                    StartIris(command, ptzNumber);
                    break;
                case CommandType.StopIris:
                    DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)DahuaNetSdk.PTZ_ControlType.IRISE_STOP,
                        0, 0, 0, true);
                    break;
                // Movement to absolute preset position
                case CommandType.OnUnitGotoPresetPosition:
                case CommandType.OnUnitSetPresetPosition:
                case CommandType.ACTIVATE_AUTONOMOUS_SCAN:
                case CommandType.DEACTIVATE_AUTONOMOUS_SCAN:
                case CommandType.START_AUTO_PAN_SCAN:
                case CommandType.STOP_AUTO_PAN_SCAN:
                case CommandType.START_AUTO_FLIP:
                case CommandType.STOP_AUTO_FLIP:
                case CommandType.OnUnitStartPTZPattern:
                    ExecuteNumberedCommand(command, ptzNumber);
                    break;
                case CommandType.ShowPTZMenu:
                case CommandType.HidePTZMenu:
                case CommandType.MenuUp:
                case CommandType.MenuDown:
                case CommandType.MenuLeft:
                case CommandType.MenuRight:
                case CommandType.MenuEnter:
                    ExecuteMenuCommand(command, ptzNumber);
                    break;
                case CommandType.AUTO_STOP:
                    DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)DahuaNetSdk.PTZ_ControlType.AUTO_STOP,
                        0, 0, 0, false);
                    break;
            }
        }

        /// <summary>
        /// Starts a continuous pan/tilt move; nothing is sent, not even a stop, unless SPEED_H and
        /// SPEED_V are both present and both read as integers.
        /// </summary>
        private void StartPanTilt(Command command, int ptzNumber)
        {
            ParamValuePair speedH, speedV;
            var intSpeedH = 0;
            var intSpeedV = 0;
            if (command.Params.TryGetValue(ParameterType.SPEED_H, out speedH)
                && command.Params.TryGetValue(ParameterType.SPEED_V, out speedV)
                && speedH.TryGetIntValue(ref intSpeedH)
                && speedV.TryGetIntValue(ref intSpeedV))
            {
                // Starts with no flags set; the sign of each speed then adds one bit, for example
                // H=3, V=-2 gives PanRight|TiltDown.
                var panTiltDirection = default(PanTiltDirection);
                if (intSpeedH > 0)
                    panTiltDirection |= PanTiltDirection.PanRight;
                else if (intSpeedH < 0)
                    panTiltDirection |= PanTiltDirection.PanLeft;
                if (intSpeedV > 0)
                    panTiltDirection |= PanTiltDirection.TiltUp;
                else if (intSpeedV < 0)
                    panTiltDirection |= PanTiltDirection.TiltDown;
                var dhPtzControlType = -1;
                switch (panTiltDirection)
                {
                    case PanTiltDirection.PanLeft:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.DOWN_LEFT;
                        break;
                    case PanTiltDirection.PanLeft | PanTiltDirection.TiltUp:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.LEFT_DOWN;
                        break;
                    case PanTiltDirection.PanLeft | PanTiltDirection.TiltDown:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.LEFT_UP;
                        break;
                    case PanTiltDirection.PanRight:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.DOWN_RIGHT;
                        break;
                    case PanTiltDirection.PanRight | PanTiltDirection.TiltUp:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.RIGHT_DOWN;
                        break;
                    case PanTiltDirection.PanRight | PanTiltDirection.TiltDown:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.RIGHT_UP;
                        break;
                    case PanTiltDirection.TiltUp:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.UP;
                        break;
                    case PanTiltDirection.TiltDown:
                        dhPtzControlType = (int)DahuaNetSdk.PTZ_ControlType.DOWN;
                        break;
                }
                // Sends a STOP before the new move, so the head is halted before the new direction
                // is applied.
                DahuaNetSdk.CLIENT_DHPTZControlEx(LoginId, ptzNumber, (uint)DahuaNetSdk.PTZ_ControlType.STOP, 0, 0, 0, true);
                // The speeds are converted after the direction has been taken from their raw
                // signs, so the direction does not depend on what the conversion returns.
                intSpeedH = DahuaHelpers.ConvertPtzSpeed(intSpeedH);
                intSpeedV = DahuaHelpers.ConvertPtzSpeed(intSpeedV);
                // When one converted speed is zero, the single-speed call carries the other one as
                // their sum; for example H=4, V=0 sends 4. When both are non-zero, the extended
                // call carries them separately.
                if (intSpeedH == 0 || intSpeedV == 0)
                    DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)dhPtzControlType, 0, intSpeedH + intSpeedV, 0, false);
                else
                    DahuaNetSdk.CLIENT_DHPTZControlEx(LoginId, ptzNumber, (uint)dhPtzControlType, intSpeedH, intSpeedV, 0, false);
            }
        }

        /// <summary>
        /// Starts zooming only when ZOOM_DIRECTION is present and ZOOM reads as an integer; the
        /// speed goes through the same conversion as pan/tilt.
        /// </summary>
        private void StartZoom(Command command, int ptzNumber)
        {
            ParamValuePair direction;
            ParamValuePair zoomSpeed;

            var intZoomSpeed = 0;
            if (command.Params.TryGetValue(ParameterType.ZOOM_DIRECTION, out direction)
                && command.Params.TryGetValue(ParameterType.ZOOM, out zoomSpeed)
                && zoomSpeed.TryGetIntValue(ref intZoomSpeed))
            {
                // The comparison is exact and case-sensitive, so only "wide" zooms out; any other
                // value zooms in.
                var dhPtzzoomDirection = direction.Value == "wide"
                    ? DahuaNetSdk.PTZ_ControlType.ZOOM_OUT
                    : DahuaNetSdk.PTZ_ControlType.ZOOM_ADD;
                DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)dhPtzzoomDirection,
                    0, DahuaHelpers.ConvertPtzSpeed(intZoomSpeed), 0, false);
            }
        }

        /// <summary>
        /// Focus has no speed parameter: a fixed speed of 5 is sent, and any direction other than
        /// exactly "far" focuses near.
        /// </summary>
        private void StartFocus(Command command, int ptzNumber)
        {
            ParamValuePair direction;
            if (command.Params.TryGetValue(ParameterType.FOCUS_DIRECTION, out direction))
            {
                var dhPtzFocus = direction.Value == "far" ? DahuaNetSdk.PTZ_ControlType.FOCUS_FAR : DahuaNetSdk.PTZ_ControlType.FOCUS_NEAR;
                DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)dhPtzFocus,
                    0, 5, 0, false);
            }
        }

        /// <summary>
        /// Same pattern as focus: exactly "open" widens the iris, any other value narrows it,
        /// always at a fixed speed of 5.
        /// </summary>
        private void StartIris(Command command, int ptzNumber)
        {
            ParamValuePair direction;
            if (command.Params.TryGetValue(ParameterType.IRIS_DIRECTION, out direction))
            {
                var dhPtzIrise = direction.Value == "open" ? DahuaNetSdk.PTZ_ControlType.IRISE_LARGE : DahuaNetSdk.PTZ_ControlType.IRISE_SAMLL;
                DahuaNetSdk.CLIENT_DHPTZControl(LoginId, ptzNumber, (uint)dhPtzIrise,
                    0, 5, 0, false);
            }
        }

        /// <summary>
        /// Handles commands that carry a NUMBER parameter (preset, pattern and scan style
        /// commands); without a parseable NUMBER nothing is sent.
        /// </summary>
        private void ExecuteNumberedCommand(Command command, int ptzNumber)
        {
            ParamValuePair number;
            int intNumber = 0;

            int zoomSpeed = 0;
            int panTiltSpeed = 0;
            if (command.Params.TryGetValue(ParameterType.NUMBER, out number)
                && number.TryGetIntValue(ref intNumber))
            {
                // Each of the nine command types that ExecuteCommand routes here has a case, so
                // controlType is always set before the call.
                uint controlType = 0;
                switch (command.CommandType)
                {
                    case CommandType.ACTIVATE_AUTONOMOUS_SCAN:
                        controlType = (int)DahuaNetSdk.PTZ_ControlType.LIGHT_CONTROL_ON;
                        zoomSpeed = intNumber;
                        break;
                    case CommandType.DEACTIVATE_AUTONOMOUS_SCAN:
                        controlType = (int)DahuaNetSdk.PTZ_ControlType.LIGHT_CONTROL_OFF;
                        zoomSpeed = intNumber;
                        break;
                    case CommandType.OnUnitStartPTZPattern:
                        controlType = (int)DahuaNetSdk.PTZ_ControlType.POINT_MOVE_ON;
                        zoomSpeed = intNumber;
                        break;
                    case CommandType.STOP_AUTO_FLIP:
                        controlType = (int) DahuaNetSdk.PTZ_ControlType.FRAME_ZOOM;
                        panTiltSpeed = intNumber;
                        break;
                    case CommandType.START_AUTO_FLIP:
                        controlType = (int) DahuaNetSdk.PTZ_ControlType.FRAME_ZOOM_EXIT;
                        panTiltSpeed = intNumber;
                        break;
                    case CommandType.STOP_AUTO_PAN_SCAN:
                        controlType = 47;
                        panTiltSpeed = intNumber;
                        break;
                    case CommandType.START_AUTO_PAN_SCAN:
                        controlType = (int)DahuaNetSdk.PTZ_ControlType.CLEAR_ALL_RESET_LINE;
                        panTiltSpeed = intNumber;
                        break;
                    case CommandType.OnUnitSetPresetPosition:
                        controlType = (int) DahuaNetSdk.PTZ_ControlType.NEXT_TOUR;
                        panTiltSpeed = intNumber;
                        break;
                    case CommandType.OnUnitGotoPresetPosition:
                        controlType = (int)DahuaNetSdk.PTZ_ControlType.CLEAR_PIP;
                        panTiltSpeed = intNumber;
                        break;
                }
                // Depending on the command, the number travels in either the fourth or the fifth
                // argument; the other one stays 0.
                DahuaNetSdk.CLIENT_DHPTZControlEx(LoginId, ptzNumber, controlType,
                    panTiltSpeed, zoomSpeed, 0, false);
            }
        }

        /// <summary>
        /// Maps menu commands to the SDK's extended control types and sends them through the plain
        /// control call with zero parameters.
        /// </summary>
        public void ExecuteMenuCommand(Command command, int ptzNumber)
        {
            // A command type with no case below keeps the enum's default zero value, and that
            // value is still sent.
            var controlType = default(DahuaNetSdk.EXTPTZ_ControlType);
            switch (command.CommandType)
            {
                case CommandType.ShowPTZMenu:
                    controlType = DahuaNetSdk.EXTPTZ_ControlType.DH_EXTPTZ_OPENMENU;
                    break;
                case CommandType.HidePTZMenu:
                    controlType = DahuaNetSdk.EXTPTZ_ControlType.DH_EXTPTZ_CLOSEMENU;
                    break;
                case CommandType.MenuUp:
                    controlType = DahuaNetSdk.EXTPTZ_ControlType.DH_EXTPTZ_MENUUP;
                    break;
                case CommandType.MenuDown:
                    controlType = DahuaNetSdk.EXTPTZ_ControlType.DH_EXTPTZ_MENUDOWN;
                    break;
                case CommandType.MenuLeft:
                    controlType = DahuaNetSdk.EXTPTZ_ControlType.DH_EXTPTZ_MENULEFT;
                    break;
                case CommandType.MenuRight:
                    controlType = DahuaNetSdk.EXTPTZ_ControlType.DH_EXTPTZ_MENURIGHT;
                    break;
                case CommandType.MenuEnter:
                    controlType = DahuaNetSdk.EXTPTZ_ControlType.DH_EXTPTZ_MENUOK;
                    break;
            }
            DahuaNetSdk.CLIENT_DHPTZControl(LoginId,
                ptzNumber, (uint)controlType, 0, 0, 0, false);
        }
    }
}
