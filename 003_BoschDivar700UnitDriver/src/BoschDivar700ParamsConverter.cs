/*
 * Builds one shared table that maps generic parameter types to Divar 700 message parameters and to
 * the key strings used in unit messages. Two of its entries also rewrite the value. The private
 * constructor fills the table through Init, so the table is complete once s_instance exists, and
 * no other instance can be made. Most entries are NotConverted and have no value converter. The
 * resolution and frame-rate entries pass ConvertResolution and ConvertFrameRate, which turn a
 * requested value into one of the fixed words the unit accepts and build the outgoing pair using
 * the parent entity's zero-based number.
 */
using Cameras.Common.Parameters;
using UnitDriverBase;
using UnitDriverCommon;

namespace BoschDivar700UnitDriver
{
    public sealed class BoschDivar700ParamsConverter : ParamsConverter<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair, BoschDivar700MsgParamValuePairList>
    {
        // ReSharper disable once InconsistentNaming
        public static readonly BoschDivar700ParamsConverter s_instance = new BoschDivar700ParamsConverter();

        private BoschDivar700ParamsConverter()
        {
            // Init is an override on a sealed class, so calling it from the constructor runs this
            // version, and the table is filled before the instance can be reached through
            // s_instance.
            Init();
        }

        protected override void Init()
        {
            // External Param, BoschDivar700MsgParam, generated string, methodToGetValue

            // we need at least one mapping here to satisfy the dynamic param registration when device admin first starts because it will
            // require all ParameterTypes to at least have a pair here.
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.Unknown, ConstTexts.EmptyString);
            
            // These plain entries are registered without a converter, so each one only ties a
            // message parameter to its key string. ParamSession uses "sessionHandle" and
            // ParamSessionId uses "sessionID", so they are separate keys.
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamCmd, "cmd");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamJobId, "jobId");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamSession, "sessionHandle");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamSessionValue, "value");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamInputMap, "inputMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamKeyframeMap, "keyframeMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamPlaybackHandle, "playbackHandle");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamStartTime, "startTime");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamGoto, "goto");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamReverse, "reverse");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamFlush, "flush");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamStop, "stop");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamAudio, "audio");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamIframes, "iFrames");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamEndTime, "endTime");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamGranularity, "granularity");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamTimelineOperation, "timelineOperation");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamCameraNumber, "cameraNumber");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamAuxCommand, "auxCommand");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamPresetNumber, "presetNumber");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamPanSpeed, "panSpeed");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamTiltSpeed, "tiltSpeed");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamZoomSpeed, "zoomSpeed");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamFocusSpeed, "focusSpeed");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamIrisSpeed, "irisSpeed");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamFunctionCode, "functionCode");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamInputNumber, "inputNumber");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamInputState, "inputState");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamUserName, "userName");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamPassword, "password");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamReturnCode, "returnCode");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamErrorText, "errorText");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamCameraMap, "cameraMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamModelNumber, "modelNumber");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamMacAddress, "macAddress");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamNumCameras, "numCameras");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamProgress, "progressPercent");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamInputAlarmMap, "inputAlarmMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamInputTriggerMap, "inputTriggerMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamMotionAlarmMap, "motionAlarmMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamMotionTriggerMap, "motionTriggerMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamVideolossAlarmMap, "videolossAlarmMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamVideolossTriggerMap, "videolossTriggerMap");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamUserNumber, "userNumber");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamLoginResult, "loginResult");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamSessionId, "sessionID");
            // These two keys, and the profile and video-input keys below, contain composite-format
            // placeholders such as {0}, so they are templates to be filled with an index rather
            // than literal names.
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamVideoInputXIsControllable, "Device.VideoInput({0}).IsControllable");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamVideoInputXIsConnected, "Device.VideoInput({0}).IsConnected");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamProfileNumber, "profileNumber");
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamVideoMode, "videoMode");
           
            // Both converted entries carry two placeholders, profile {0} and video input {1},
            // unlike the single-placeholder keys above.
            Add(ParameterType.DvrCameraResolution, EBoschDivar700MsgParam.ParamProfileXVideoInputYNormalResolution, "Behaviour.Profile({0}).VideoInput({1}).Record.Normal.Resolution", ConvertResolution); //=> CIF, 2CIF, 4CIF => CIF, CIF2, CIF4
            Add(ParameterType.DvrCameraFrameRate, EBoschDivar700MsgParam.ParamProfileXVideoInputYNormalIPS, "Behaviour.Profile({0}).VideoInput({1}).Record.Normal.IPS", ConvertFrameRate); //=> 1, 3, 6, 7, 12, 15, 25, 30 => OneIPS, EighthSpeed, QuarterSpeed, QuarterSpeed, HalfSpeed, HalfSpeed, FullSpeed, FullSpeed

            // Unlike every other key in this table, the commit key begins with a slash; it has no
            // converter.
            Add(ParameterType.NotConverted, EBoschDivar700MsgParam.ParamCommit, "/commit");            
        }

        /// <summary>
        /// Keeps the value unchanged and only maps the message parameter back to its external type
        /// through ConvertParam; the caps argument is not read.
        /// </summary>
        private ParamValuePair ConvertAsIs(BoschDivar700MsgParamValuePair sourcePair, EntityCaps caps)
        {
            return new ParamValuePair(ConvertParam(sourcePair.Param), sourcePair.Value);
        }

        /// <summary>
        /// Maps a requested images-per-second value, matched as an exact string, onto the unit's
        /// fixed speed words; the divarList argument is not read. For example, "15" gives
        /// HalfSpeed, while "10" or "60" falls to default and gives FullSpeed.
        /// </summary>
        private BoschDivar700MsgParamValuePair ConvertFrameRate(ParamValuePair extPair, EntityCaps caps, BoschDivar700MsgParamValuePairList divarList)
        {
            string retval;
            // Matching is on the text, so " 15" or "15.0" match no case. A null value also falls
            // to default, because no case here handles null.
            switch (extPair.Value)
            {
                // Map the requested frame rates to the speeds the unit supports as best as possible.
                case "1":
                    retval = "OneIPS";
                    break;
                case "3":
                    retval = "EighthSpeed";
                    break;
                case "6":
                case "7":
                    retval = "QuarterSpeed";
                    break;
                case "12":
                case "15":
                    retval = "HalfSpeed";
                    break;
                case "25":
                case "30":
                    retval = "FullSpeed";
                    break;
                default:
                    // Full speed is the max the unit supports.
                    retval = "FullSpeed";
                    break;
            }

            // The result pairs the converted message parameter with the speed word, passing a
            // "{0}" format and the parent entity's NumberZeroBased cast to int. A null ParentCaps
            // would throw a NullReferenceException here before any pair is built.
            return ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), retval, "{0}", (int) caps.ParentCaps.NumberZeroBased);
        }

        /// <summary>
        /// Follows the same pattern as ConvertFrameRate, but for resolution: "2CIF" becomes CIF2,
        /// "4CIF" becomes CIF4, and "CIF" stays CIF. The list argument is not read.
        /// </summary>
        private BoschDivar700MsgParamValuePair ConvertResolution(ParamValuePair extPair, EntityCaps caps, BoschDivar700MsgParamValuePairList jvcList)
        {
            string retval;
            switch (extPair.Value)
            {
                case "CIF":
                    retval = "CIF";
                    break;
                case "2CIF":
                    retval = "CIF2";
                    break;
                case "4CIF":
                    retval = "CIF4";
                    break;
                // Any other text, such as "QCIF" or an empty string, gets CIF4.
                default:
                    // We default it to maximum resolution which is 4CIF=>CIF4
                    retval = "CIF4";
                    break;
            }

            // Built the same way as the frame-rate pair, so both converted entries take the same
            // parent entity number.
            return ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), retval, "{0}", (int) caps.ParentCaps.NumberZeroBased);
        }
    }
}
