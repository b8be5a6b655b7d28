/*
 * Holds the protocol vocabulary for the unit, together with the encoding and parsing used on both
 * sides of its HTTP exchange. The constants give exact command words, parameter names or
 * templates, flag and mode values, and argument positions. EscapeString and UnescapeString turn
 * the characters that would break a query (space, quote, '&', '=', backslash) into backslash-hex
 * codes and back. ParseResponseParameters splits a response body on '&' and passes each piece to
 * BuildPairFromString, which splits it on '=' and builds a typed pair. The two date converters
 * turn a DateTime into UTC text, one with a colon and one with a dot before the milliseconds.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

using UnitDriverCommon;
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    public class BoschDivar700MsgHelpers : MsgHelpers
    {
        /// <summary>
        /// Each group of int constants gives zero-based argument positions for one request,
        /// followed by a NumberOfParameters count that is one more than the largest position in the
        /// group: PTZ action uses 0 and 1 with a count of 2, and PTZ control uses 1 through 6 with
        /// a count of 7.
        /// </summary>
        public const int PTZCameraNumber = 0;
        public const int PTZActionNumber = 1;
        
        public const int PTZActionNumberOfParameters = 2;
        public const int PTZControlPanSpeed = 1;
        public const int PTZControlTiltSpeed = 2;
        public const int PTZControlZoomSpeed = 3;
        public const int PTZControlFocusSpeed = 4;
        public const int PTZControlIrisSpeed = 5;
        public const int PTZControlFunctionCode = 6;

        public const int PTZControlNumberOfParameters = 7;

        public const int CancelJobId = 0;
        
        public const int CancelJobNumberOfParameters = 1;

        public const int ModifyStreamRequestJobId = 0;
        public const int ModifyStreamRequestMap = 1;

        public const int ModifyStreamRequestNumberOfParameters = 2;

        public const int ModifyPlaybackRequestJobId = 0;
        public const int ModifyPlaybackRequestMap = 1;
        public const int ModifyPlaybackRequestStartTime = 2;
        public const int ModifyPlaybackRequestKeyFrame = 3;
        public const int ModifyPlaybackRequestReverse = 4;

        public const int ModifyPlaybackRequestNumberOfParameters = 5;

        /// <summary>
        /// Timeline queries use positions 0 through 7, so their count is 8.
        /// </summary>
        public const int QueryTimelineStartTime = 0;
        public const int QueryTimelineEndTime = 1;
        public const int QueryTimelineMap = 2;
        public const int QueryTimelineSessionId = 3;
        public const int QueryTimelineEntityGuid = 4;
        public const int QueryTimelineUnitGuid = 5;
        public const int QueryTimelineContextId = 6;
        public const int QueryTimelineScanDaysOnly = 7;

        public const int QueryTimelineNumberOfParameters = 8;

        public const int QueryCamMapMaxCam = 0;
        public const int QueryCamMapNumberOfParameters = 1;

        public const int QueryPtzMapMaxCam = 0;
        public const int QueryPtzMapNumberOfParameters = 1;

        /// <summary>
        /// The request message uses this as the URI path, with its serialized pairs as the query.
        /// </summary>
        public const string RootPath = "cli.cgi";
        
        /// <summary>
        /// These are the exact command words; go by each value, not the name prefix, since
        /// CmdsSatusStop and CmdsAlarmClear hold "MR-" words.
        /// </summary>
        public const string CmdrCam = "MR-CAM";
        public const string CmdrModelNumber = "MR-MODEL-NUMBER";
        public const string CmdrMac = "MR-NETWORK-MAC";
        public const string CmdrName = "MR-REMOTE-DVR-ID-STRING";
        public const string CmdrNumCameras = "MR-REMOTE-NUM-CAMERAS";
        public const string CmdrProfile = "MR-PROFILE";
        public const string CmdrVideoSystemInputModes = "MR-VIDEO-SYSTEM-INPUT-MODES";
        
        public const string CmdConfig = "CONFIG";
        public const string CmdsListCancel = "MS-LIST-CANCEL";
        public const string CmdsListProgress = "MS-LIST-PROGRESS";
        public const string CmdsLiveList = "MS-LIVE-LIST";
        public const string CmdsLiveParms = "MS-LIVE-PARMS";
        public const string CmdsPlaybackList = "MS-PLAYBACK-LIST";
        public const string CmdsPlaybackParms = "MS-PLAYBACK-PARMS";
        public const string CmdsTimelineList = "MS-TIMELINE-LIST";
        public const string CmdrRemoteList = "MR-REMOTE-LIST-STATUS";
        
        public const string CmdAuxOff = "AUX-OFF";
        public const string CmdAuxOn = "AUX-ON";
        public const string CmdAuxToggle = "AUX-TOGGLE";
        public const string CmdLatchAuxOn = "LATCH-AUX-ON";
        public const string CmdLatchAuxOff = "LATCH-AUX-OFF";
        public const string CmdPtzPrepos = "PREPOS";
        public const string CmdPtzPreposSet = "PREPOS-SET";
        public const string CmdPtzControl = "VARSPEED-PTZ";
        
        public const string CmdrAlarmStatus = "MR-ALARM-STATUS";
        public const string CmdsInputState = "MS-INPUT-STATE";
        public const string CmdrMotionStatus = "MR-MOTION-STATUS";
        public const string CmdrVideolossStatus = "MR-VIDEOLOSS-STATUS";
        public const string CmdrInputStatus = "MR-INPUT-STATUS";
        public const string CmdrStatus = "MR-REMOTE-STATUS";
        public const string CmdsSatusStop = "MR-REMOTE-STOP-STATUS";
        public const string CmdsAlarmClear = "MR-REMOTE-ALARM-CLEAR";
        public const string CmdrVideoInterval = "MR-REMOTE-VIDEO-INTERVAL";
        
        public const string CmdrUserNumber = "MR-REMOTE-USER-NUMBER";
        public const string CmdrValidateLogin = "MR-REMOTE-VALIDATE-LOGIN";
        public const string CmdsLogout = "MS-REMOTE-LOGOUT";

        public const string CmdReset = "RESET-SYSTEM";

        public const string ParamCmd = "cmd";
        public const string ParamDevice = "Device";
        /// <summary>
        /// Composite format templates: formatting ParamProfileXVideoInputYNormalIPS with 2 and 5
        /// gives "Behaviour.Profile(2).VideoInput(5).Record.Normal.IPS".
        /// </summary>
        public const string ParamVideoInputX = "Device.VideoInput({0})";
        public const string ParamVideoInputXIsControllable = "Device.VideoInput({0}).IsControllable";
        public const string ParamVideoInputXIsConnected = "Device.VideoInput({0}).IsConnected";
        public const string ParamBehaviour = "Behaviour";
        public const string ParamProfileX = "Behaviour.Profile({0})";
        public const string ParamProfileXVideoInputY = "Behaviour.Profile({0}).VideoInput({1})";
        public const string ParamProfileXVideoInputYNormal = "Behaviour.Profile({0}).VideoInput({1}).Record.Normal";
        public const string ParamProfileXVideoInputYNormalResolution = "Behaviour.Profile({0}).VideoInput({1}).Record.Normal.Resolution";
        public const string ParamProfileXVideoInputYNormalIPS = "Behaviour.Profile({0}).VideoInput({1}).Record.Normal.IPS";
        public const string ParamCommit = "/commit";
        
        public const string ParamJobId = "jobId";
        public const string ParamSession = "sessionHandle";
        public const string ParamSessionValue = "value";   // For example, sessionHandle=value
        public const string ParamInputMap = "inputMap";
        public const string ParamKeyframeMap = "keyframeMap";
        public const string ParamPlaybackHandle = "playbackHandle";
        public const string ParamStartTime = "startTime";
        public const string ParamGoto = "goto";
        public const string ParamReverse = "reverse";
        public const string ParamFlush = "flush";
        public const string ParamStop = "stop";
        public const string ParamAudio = "audio";
        public const string ParamIframes = "iFrames";
        public const string ParamEndTime = "endTime";
        public const string ParamGranularity = "granularity";
        public const string ParamTimelineOperation = "timelineOperation";

        public const string ParamCameraNumber = "cameraNumber";
        public const string ParamAuxCommand = "auxCommand";
        public const string ParamPresetNumber = "presetNumber";
        public const string ParamPanSpeed = "panSpeed";
        public const string ParamTiltSpeed = "tiltSpeed";
        public const string ParamZoomSpeed = "zoomSpeed";
        public const string ParamFocusSpeed = "focusSpeed";
        public const string ParamIrisSpeed = "irisSpeed";
        public const string ParamFunctionCode = "functionCode";

        public const string ParamInputNumber = "inputNumber";
        public const string ParamInputState = "inputState";

        public const string ParamUserName = "userName";
        public const string ParamPassword = "password";

        public const string ParamReturnCode = "returnCode";
        public const string ParamErrorText = "errorText";

        public const string ParamCameraMap = "cameraMap";
        public const string ParamModelNumber = "modelNumber";
        public const string ParamMacAddress = "macAddress";
        public const string ParamNumCameras = "numCameras";
        public const string ParamProgress = "progressPercent";
        public const string ParamInputAlarmMap = "inputAlarmMap";
        public const string ParamInputTriggerMap = "inputTriggerMap";
        public const string ParamMotionAlarmMap = "motionAlarmMap";
        public const string ParamMotionTriggerMap = "motionTriggerMap";
        public const string ParamVideolossAlarmMap = "videolossAlarmMap";
        public const string ParamVideolossTriggerMap = "videolossTriggerMap";
        public const string ParamUserNumber = "userNumber";
        public const string ParamLoginResult = "loginResult";
        public const string ParamSessionId = "sessionID";
        
        public const string ParamProfileNumber = "profileNumber";
        
        public const string ParamVideoMode = "videoMode";

        public const string EmptyMap = "0";
        public const string ValueTrue = "True";
        public const string ValueFalse = "False";
        public const string FlagOff = "0";
        public const string FlagOn = "1";

        /// <summary>
        /// Video modes are sent and compared as the digit strings "0" to "3", not as integers.
        /// </summary>
        public const string VideoModeUnknown = "0";
        public const string VideoModePAL = "1";
        public const string VideoModeNTSC = "2";
        public const string VideoModeVariable = "3";

        /// <summary>
        /// A colon separates seconds from milliseconds, the same layout
        /// ConvertDateTimeToUnitPlaybackFormat uses for its time part.
        /// </summary>
        public const string DefaultTime = "00:00:00:000";

        /// <summary>
        /// A returnCode of "1" means success.
        /// </summary>
        public const string ReturnOk = "1";

        public const string ReturnErr = "0";
        /// <summary>
        /// loginResult reverses this: "0" is the success value here, so it must not be checked
        /// against ReturnOk.
        /// </summary>
        public const string LoginResultOk = "0";

        /// <summary>
        /// These values are compared as the exact text given, including case.
        /// </summary>
        public const string IPSOneIPS = "OneIPS";
        public const string IPSEightSpeed = "EighthSpeed";
        public const string IPSQuarterSpeed = "QuarterSpeed";
        public const string IPSHalfSpeed = "HalfSpeed";
        public const string IPSFullSpeed = "FullSpeed";

        public const string ResolutionCIF = "CIF";
        public const string Resolution2CIF = "CIF2";
        public const string Resolution4CIF = "CIF4";

        /// <summary>
        /// Each direction code is a distinct bit, so codes can be combined with OR: PanRight with
        /// TiltUp gives 1 | 8 = 9, and AllOff (0) sets no bits.
        /// </summary>
        public const int PTZFunctionCodeAllOff = 0;
        public const int PTZFunctionCodePanRight = 1; //Pan left or right
        public const int PTZFunctionCodePanLeft = 2; //Pan left or right
        public const int PTZFunctionCodeTiltDown = 4; //Tilt up or down
        public const int PTZFunctionCodeTiltUp = 8; //Tilt up or down
        public const int PTZFunctionCodeZoomOut = 16; //Zoom out or in
        public const int PTZFunctionCodeZoomIn = 32; //Zoom out or in
        public const int PTZFunctionCodeFocusNear = 64; //Focus near or far
        public const int PTZFunctionCodeFocusFar = 128; //Focus near or far
        public const int PTZFunctionCodeIrisClose = 256; //Iris close or open
        public const int PTZFunctionCodeIrisOpen = 512; //Iris close or open

        /// <summary>
        /// A template that formats to its one argument unchanged: String.Format with it and 5 gives
        /// "5".
        /// </summary>
        public const string FormatArgument0 = "{0}";

        #region Utility
        /// <summary>
        /// Replaces the five characters that would break query parsing with a backslash and their
        /// two-digit hex code. '&amp;' and '=' are the separators that ParseResponseParameters and
        /// BuildPairFromString split on. For example, "a b=c" becomes "a\20b\3Dc". Every other
        /// character passes through unchanged.
        /// </summary>
        public static String EscapeString(String message)
        {
            // The capacity is only a starting size; escaped characters grow the text past it. A
            // null message gets 0, so Length is never read on null.
            StringBuilder sb = new StringBuilder(message == null ? 0 : message.Length);
            // Null and empty both give a pair of double quotes rather than an empty string.
            // UnescapeString drops quotes, so this turns back into "".
            if (String.IsNullOrEmpty(message))
            {
                sb.Append("\"\"");
                return sb.ToString();
            }

            for (int i = 0; i < message.Length; i++)
            {
                // Each code is the character's value in hex: space is 0x20, quote 0x22, '&' 0x26,
                // '=' 0x3D and backslash 0x5C.
                switch (message[i])
                {
                    case ' ':
                        sb.Append("\\20");
                        break;
                    case '\"':
                        sb.Append("\\22");
                        break;
                    case '&':
                        sb.Append("\\26");
                        break;
                    case '=':
                        sb.Append("\\3D");
                        break;
                    case '\\':
                        sb.Append("\\5C");
                        break;
                    default:
                        sb.Append(message[i]);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// In the general http response strings, the client escapes a few characters with certain combinations.
        /// NVR_1_02_Protocol.pdf, "Command Line Micro Language", MultiLlanguage strings section
        /// The response parameter value, when unescaped, is a Multilanguage string (see NVR_1_02_Protocol.pdf)
        /// </summary>
        /// <param name="message">The escaped string</param>
        /// <returns>The unescaped string</returns>
        public static String UnescapeString(String message)
        {
            // Null or empty input gives "". Otherwise each character is copied except quotes and
            // backslash codes, so "\22a\26b" turns back into "\"a&b".
            StringBuilder sb = new StringBuilder(message == null ? 0 : message.Length);
            if (!String.IsNullOrEmpty(message))
            {
                for (int i = 0; i < message.Length; i++)
                {
                    switch (message[i])
                    {
                        // A raw double quote is dropped wherever it appears. A quote that was
                        // encoded as \22 is still restored, because the switch checks only input
                        // characters.
                        case '\"':
                            break;

                        case '\\':
                            ushort code;
                            // i + 2 < Length ensures two characters follow the backslash. For
                            // "\3D" (length 3) at i = 0, 2 < 3 holds, and hex "3D" gives '='.
                            if (i + 2 < message.Length && UInt16.TryParse(string.Format("{0}{1}", message[i + 1], message[i + 2]), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                sb.Append((Char)code);
                                // The two hex digits are skipped so the loop does not copy them
                                // again.
                                i += 2;
                            }
                            // If fewer than two characters follow or they are not hex, only the
                            // backslash is dropped, and the next characters are copied as plain
                            // text: "\3" becomes "3".
                            break;
                        default:
                            sb.Append(message[i]);
                            break;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The response must not be null, since Split is called on it directly. Empty pieces are
        /// dropped, so "a=1&amp;&amp;b=2&amp;" yields two pairs, and only null results from
        /// BuildPairFromString are left out of the list.
        /// </summary>
        static public BoschDivar700MsgParamValuePairList ParseResponseParameters(string response)
        {
            BoschDivar700MsgParamValuePairList messageList = new BoschDivar700MsgParamValuePairList();
            BoschDivar700MsgParamValuePair param;

            string[] messageItems = response.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in messageItems)
            {
                param = BuildPairFromString (item);
                if (param != null)
                {
                    messageList.Add(param);
                }
            }
            return messageList;
        }

        public static BoschDivar700MsgParamValuePair BuildPairFromString(string paramValueText)
        {
            BoschDivar700MsgParamValuePair pair;

            if (String.IsNullOrEmpty (paramValueText))
            {
                pair = null;
            }
            else
            {
                // Empty pieces are dropped here too, so "a=" gives one piece (a valueless pair)
                // and "=v" gives one piece, "v", which is then taken as the parameter name. Values
                // stay escaped; UnescapeString is not applied here.
                string[] paramValArr = paramValueText.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                switch (paramValArr.Length)
                {
                    // The text is looked up as a parameter through the shared converter instance,
                    // and the pair is built with no value.
                    case 1: // just a single param, usually from a GET response
                        pair = BoschDivar700ParamValuePairBuilder.BuildValueless(BoschDivar700ParamsConverter.s_instance.GetParameterEnum(paramValArr[0]));
                        break;
                    case 2: // regular param,val pair
                        pair = BoschDivar700ParamValuePairBuilder.Build(BoschDivar700ParamsConverter.s_instance.GetParameterEnum(paramValArr[0]), paramValArr[1]);
                        break;
                    // Only the first two pieces are used, so "a=b=c" gives parameter "a" with
                    // value "b" and "c" is dropped.
                    default: // more than one "=", treated as a standard 2-item param,value pair
                        pair = BoschDivar700ParamValuePairBuilder.Build(BoschDivar700ParamsConverter.s_instance.GetParameterEnum(paramValArr[0]), paramValArr[1]);
                        break;
                }// end switch
            }
            return pair;
        }

        /// <summary>
        /// Converts the time to UTC in the unit's playback format.
        /// </summary>
        /// <param name="time">a dateTime object that has not been returned from the client</param>
        /// <returns>yyyy-MM-ddTHH:mm:ss:fff</returns>
        public static string ConvertDateTimeToUnitPlaybackFormat(DateTime time)
        {
            // ToUniversalTime leaves a Utc value as it is and converts Local or Unspecified from
            // local time. The invariant culture keeps the colons fixed whatever the current
            // culture, so 17:55:12.926 UTC on 2014-01-17 gives "2014-01-17T17:55:12:926".
            return time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss:fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// AWP2 documentation:  All TimeStamp attributes use the same format: UTC yyyy-mm-ddThh:mm:ss.fffZ 
        /// Example: UTC time “17.01.2014 17:55:12.926” would be submitted as “2014-01-17T17:55:12.926Z.”
        /// </summary>
        /// <param name="time">a dateTime object that has not been returned from the client</param>
        /// <returns>yyyy-MM-ddTHH:mm:ss.fffZ"</returns>
        public static string ConvertDateTimeToOmnicastPlaybackFormat(DateTime time)
        {
            // It differs from the unit format only in the dot before the milliseconds and the
            // trailing 'Z', which is copied as a literal character.
            return time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
