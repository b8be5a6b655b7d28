namespace BoschDivar700UnitDriver
{
    partial class BoschDivar700ClientMsg
    {
        /// <summary>
        /// The slots of a VARSPEED-PTZ message's Parameters, in the order SendPTZCommand reads them
        /// (the PTZControl* positions of BoschDivar700MsgHelpers).
        /// </summary>
        public enum PtzMsgIndex
        {
            CameraNumber = BoschDivar700MsgHelpers.PTZCameraNumber,
            TurnHorizontalSpeed = BoschDivar700MsgHelpers.PTZControlPanSpeed,
            TurnVerticalSpeed = BoschDivar700MsgHelpers.PTZControlTiltSpeed,
            ZoomSpeed = BoschDivar700MsgHelpers.PTZControlZoomSpeed,
            FocusSpeed = BoschDivar700MsgHelpers.PTZControlFocusSpeed,
            IrisSpeed = BoschDivar700MsgHelpers.PTZControlIrisSpeed,
            FunctionCode = BoschDivar700MsgHelpers.PTZControlFunctionCode
        }
    }
}
