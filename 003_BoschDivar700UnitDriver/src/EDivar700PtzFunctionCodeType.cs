namespace BoschDivar700UnitDriver
{
    /// <summary>
    /// The bits of VARSPEED-PTZ's functionCode (the PTZFunctionCode* values of
    /// BoschDivar700MsgHelpers), under the names BoschDivar700PTZ uses: turn for pan and tilt,
    /// Approach/Withdraw for zoom in/out ("near"/other), Reduce/Zoom for focus near/far
    /// ("close"/other), AutoFocusOn/AutoFocusOff for iris open/close ("wide"/other).
    /// </summary>
    public enum EDivar700PtzFunctionCodeType
    {
        AllOff = BoschDivar700MsgHelpers.PTZFunctionCodeAllOff,
        TurnRight = BoschDivar700MsgHelpers.PTZFunctionCodePanRight,
        TurnLeft = BoschDivar700MsgHelpers.PTZFunctionCodePanLeft,
        TurnDown = BoschDivar700MsgHelpers.PTZFunctionCodeTiltDown,
        TurnUp = BoschDivar700MsgHelpers.PTZFunctionCodeTiltUp,
        Withdraw = BoschDivar700MsgHelpers.PTZFunctionCodeZoomOut,
        Approach = BoschDivar700MsgHelpers.PTZFunctionCodeZoomIn,
        Reduce = BoschDivar700MsgHelpers.PTZFunctionCodeFocusNear,
        Zoom = BoschDivar700MsgHelpers.PTZFunctionCodeFocusFar,
        AutoFocusOff = BoschDivar700MsgHelpers.PTZFunctionCodeIrisClose,
        AutoFocusOn = BoschDivar700MsgHelpers.PTZFunctionCodeIrisOpen
    }
}
