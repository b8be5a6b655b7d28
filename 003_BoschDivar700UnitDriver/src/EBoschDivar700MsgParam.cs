/*
 * Lists the kinds of parameter a message can carry, such as command, session, playback, timeline,
 * camera control, input, login and video profile settings. Only Unknown has an explicit value of
 * 0, and each later member is one more than the one before it. So ParamCmd is 1, ParamJobId is 2
 * and ParamCommit is 53.
 */
using UnitDriverBase;
using Cameras.Common;

namespace BoschDivar700UnitDriver
{
    /// <summary>
    /// Adding, removing or reordering a member shifts the numeric value of every member after it,
    /// which changes any value already stored or sent as a number.
    /// </summary>
    public enum EBoschDivar700MsgParam
    {
        /// <summary>
        /// Zero is the default for an unset field of this enum type, so an unassigned parameter
        /// reads as Unknown.
        /// </summary>
        Unknown = 0,
        ParamCmd,
        ParamJobId,
        ParamSession,
        ParamSessionValue,
        ParamInputMap,
        ParamKeyframeMap,
        ParamPlaybackHandle,
        ParamStartTime,
        ParamGoto,
        ParamReverse,
        ParamFlush,
        ParamStop,
        ParamAudio,
        ParamIframes,
        ParamEndTime,
        ParamGranularity,
        ParamTimelineOperation,
        ParamCameraNumber,
        ParamAuxCommand,
        ParamPresetNumber,
        ParamPanSpeed,
        ParamTiltSpeed,
        ParamZoomSpeed,
        ParamFocusSpeed,
        ParamIrisSpeed,
        ParamFunctionCode,
        ParamInputNumber,
        ParamInputState,
        ParamUserName,
        ParamPassword,
        ParamReturnCode,
        ParamErrorText,
        ParamCameraMap,
        ParamModelNumber,
        ParamMacAddress,
        ParamNumCameras,
        ParamProgress,
        ParamInputAlarmMap,
        ParamInputTriggerMap,
        ParamMotionAlarmMap,
        ParamMotionTriggerMap,
        ParamVideolossAlarmMap,
        ParamVideolossTriggerMap,
        ParamUserNumber,
        ParamLoginResult,
        ParamSessionId,
        ParamProfileNumber,
        ParamVideoMode,
        ParamVideoInputXIsControllable,
        ParamVideoInputXIsConnected,
        ParamProfileXVideoInputYNormalResolution,
        ParamProfileXVideoInputYNormalIPS,
        ParamCommit
    } 
}
