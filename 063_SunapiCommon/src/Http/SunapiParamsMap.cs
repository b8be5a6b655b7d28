/*
 * Translates SunapiMsgParam values into the text parameter names used in requests and replies. A
 * static constructor builds the single Instance and fills its dictionary once through Init; after
 * that, GetUnitString only reads the dictionary. Some names are plain strings; others are
 * String.Format templates built from the private constants, with {0} and {1} slots. Lookups return
 * the raw template, so the caller fills in the slots.
 */
using System;
using System.Collections.Generic;

namespace SunapiCommon.Http
{
    public sealed class SunapiParamsMap
    {
        /// <summary>
        /// The only filled map, built and populated in the static constructor. The class declares
        /// no constructor, so new SunapiParamsMap() compiles but yields an empty dictionary,
        /// because Init is private and is called only from there.
        /// </summary>
        public static readonly SunapiParamsMap Instance;

        /// <summary>
        /// Holds one entry per parameter, because Dictionary.Add rejects a key that is already
        /// present; several keys may still share the same text.
        /// </summary>
        private Dictionary<SunapiMsgParam, string> m_UnitParamDict = new Dictionary<SunapiMsgParam, string>();

        // Macro for getting values from param Unit values.
        private const string H264_General = "H264.General";
        /// <summary>
        /// The constants are joined at compile time; with slot 0 filled by X, H264_General_MaxFPS
        /// becomes "H264.General.X.MaxFPS".
        /// </summary>
        private const string H264_General_Res = H264_General + ".{0}";
        private const string H264_General_MaxFPS = H264_General_Res + ".MaxFPS";
        private const string H264_General_MaxCBR = H264_General_Res + ".MaxCBRTargetBitrate";
        private const string H264_General_MinCBR = H264_General_Res + ".MinCBRTargetBitrate";
        private const string H264_General_MaxVBR = H264_General_Res + ".MaxVBRTargetBitrate";
        private const string H264_General_MinVBR = H264_General_Res + ".MinVBRTargetBitrate";
        /// <summary>
        /// The MJPEG and MPEG4 groups follow the same layout as H264 and differ only in the leading
        /// codec text.
        /// </summary>
        private const string MJPEG_General = "MJPEG.General";
        private const string MJPEG_General_Res = MJPEG_General + ".{0}";
        private const string MJPEG_General_MaxFPS = MJPEG_General_Res + ".MaxFPS";
        private const string MJPEG_General_MaxCBR = MJPEG_General_Res + ".MaxCBRTargetBitrate";
        private const string MJPEG_General_MinCBR = MJPEG_General_Res + ".MinCBRTargetBitrate";
        private const string MJPEG_General_MaxVBR = MJPEG_General_Res + ".MaxVBRTargetBitrate";
        private const string MJPEG_General_MinVBR = MJPEG_General_Res + ".MinVBRTargetBitrate";
        private const string MPEG4_General = "MPEG4.General";
        private const string MPEG4_General_Res = MPEG4_General + ".{0}";
        private const string MPEG4_General_MaxFPS = MPEG4_General_Res + ".MaxFPS";
        private const string MPEG4_General_MaxCBR = MPEG4_General_Res + ".MaxCBRTargetBitrate";
        private const string MPEG4_General_MinCBR = MPEG4_General_Res + ".MinCBRTargetBitrate";
        private const string MPEG4_General_MaxVBR = MPEG4_General_Res + ".MaxVBRTargetBitrate";
        private const string MPEG4_General_MinVBR = MPEG4_General_Res + ".MinVBRTargetBitrate";

        /// <summary>
        /// String.Format(CHANNEL_X_SENSITIVITY, 2) yields "Channel.2.Sensitivity"; every constant
        /// built on CHANNEL_X needs a value for slot 0.
        /// </summary>
        private const string CHANNEL_X = "Channel.{0}";
        private const string CHANNEL_X_DETECTIONTYPE = CHANNEL_X + ".DetectionType";
        private const string CHANNEL_X_EVENTTYPE = CHANNEL_X + ".EventType";
        private const string CHANNEL_X_SENSITIVITY = CHANNEL_X + ".Sensitivity";
        private const string CHANNEL_X_MAXOBJECTSIZE = CHANNEL_X + ".MaximumObjectSize";
        private const string CHANNEL_X_MINOBJECTSIZE = CHANNEL_X + ".MinimumObjectSize";
        private const string CHANNEL_X_MAXOBJECTSIZEINPIXELS = CHANNEL_X + ".MaximumObjectSizeInPixels";
        private const string CHANNEL_X_MINOBJECTSIZEINPIXELS = CHANNEL_X + ".MinimumObjectSizeInPixels";
        private const string CHANNEL_X_ROIINDEX = CHANNEL_X + ".ROIIndex";
        private const string CHANNEL_X_ROIMODE = CHANNEL_X + ".ROIMode";
        /// <summary>
        /// This template has two slots, so String.Format called with only one argument throws
        /// FormatException, because {1} has no value.
        /// </summary>
        private const string CHANNEL_X_ROI_Y_COORDINATE = CHANNEL_X + ".{1}Coordinate";

        private const string ROI_X = "ROI.{0}";
        /// <summary>
        /// Here slot 0 follows "ROI.", not "Channel.", so this key is filled with a different value
        /// from the CHANNEL_X keys.
        /// </summary>
        private const string ROI_X_COORDINATE = ROI_X + ".Coordinate";

        // AUX
        private const string AUX_X_STATE = "Aux.{0}.State";

        // IO
        private const string ALARMINPUT_X_STATE = "AlarmInput.{0}.State";
        private const string ALARMOUTPUT_X_IDLESTATE = "AlarmOutput.{0}.IdleState";
        private const string ALARMOUTPUT_X_STATE = "AlarmOutput.{0}.State";
        /// <summary>
        /// LOCALOUTPUT_X is both its own map entry and the prefix of LOCALOUTPUT_X_SENSOR, so
        /// changing it changes both keys.
        /// </summary>
        private const string LOCALOUTPUT_X = "LocalOutput.{0}";
        private const string LOCALOUTPUT_X_SENSOR = LOCALOUTPUT_X + ".Sensor";

        // Recording Search
        private const string CHANNEL_X_RESULT_Y = "Channel.{0}Result.{1}";
        /// <summary>
        /// Each of these templates has two slots and needs two arguments when formatted.
        /// </summary>
        private const string CHANNEL_X_RESULT_Y_STARTTIME = CHANNEL_X_RESULT_Y + "StartTime";
        private const string CHANNEL_X_RESULT_Y_ENDTIME = CHANNEL_X_RESULT_Y + "EndTime";
        private const string CHANNEL_X_RESULT_Y_TYPE = CHANNEL_X_RESULT_Y + "Type";

        /// <summary>
        /// The runtime runs this once, before Instance is first read; if Init throws, for example
        /// on a duplicate Add, the error surfaces as TypeInitializationException on every later use
        /// of the class.
        /// </summary>
        static SunapiParamsMap()
        {
            // Instance is assigned before Init fills it, but no other code can read it until this
            // static constructor has finished.
            Instance = new SunapiParamsMap();
            Instance.Init();
        }

        /// <summary>
        /// Uses the dictionary indexer, so a parameter with no entry, such as View or OptionStatus,
        /// throws KeyNotFoundException instead of returning null. The text comes back unformatted;
        /// for templated keys the caller must format it with the right number of arguments.
        /// </summary>
        public string GetUnitString(SunapiMsgParam param)
        {
            return m_UnitParamDict[param];
        }

        private void Init()
        {
            // The entries are added with Add, so listing a SunapiMsgParam twice throws
            // ArgumentException during static construction; the order of the calls does not affect
            // lookups.
            m_UnitParamDict.Add(SunapiMsgParam.ReturnValue, "return");
            m_UnitParamDict.Add(SunapiMsgParam.ErrorCode, "ErrorCode");
            m_UnitParamDict.Add(SunapiMsgParam.ErrorDetails, "ErrorDetails");
            m_UnitParamDict.Add(SunapiMsgParam.Attributes, "attributes");
            m_UnitParamDict.Add(SunapiMsgParam.ModelName, "Model");
            m_UnitParamDict.Add(SunapiMsgParam.MacAddress, "ConnectedMACAddress");
            m_UnitParamDict.Add(SunapiMsgParam.FirmwareVersion, "FirmwareVersion");
            m_UnitParamDict.Add(SunapiMsgParam.DeviceType, "DeviceType");
            m_UnitParamDict.Add(SunapiMsgParam.Channel, "Channel");
            m_UnitParamDict.Add(SunapiMsgParam.AudioInputEnable, "AudioInputEnable");
            m_UnitParamDict.Add(SunapiMsgParam.Bitrate, "Bitrate");
            // BitrateControl and GovLength put their slot at the front, so the caller supplies the
            // prefix; a prefix X gives "X.BitrateControlType".
            m_UnitParamDict.Add(SunapiMsgParam.BitrateControl, "{0}.BitrateControlType");
            m_UnitParamDict.Add(SunapiMsgParam.Compression, "CompressionLevel");
            m_UnitParamDict.Add(SunapiMsgParam.DecodingType, "DecodingType");
            m_UnitParamDict.Add(SunapiMsgParam.EncodingType, "EncodingType");
            m_UnitParamDict.Add(SunapiMsgParam.EventProfile, "EventProfile");
            m_UnitParamDict.Add(SunapiMsgParam.FrameRate, "FrameRate");
            m_UnitParamDict.Add(SunapiMsgParam.Gain, "Gain");
            m_UnitParamDict.Add(SunapiMsgParam.GovLength, "{0}.GOVLength");
            m_UnitParamDict.Add(SunapiMsgParam.MediaType, "MediaType");
            m_UnitParamDict.Add(SunapiMsgParam.MulticastAddress, "RTPMulticastAddress");
            m_UnitParamDict.Add(SunapiMsgParam.MulticastEnabled, "RTPMulticastEnable");
            m_UnitParamDict.Add(SunapiMsgParam.MulticastPort, "RTPMulticastPort");
            m_UnitParamDict.Add(SunapiMsgParam.Name, "Name");
            m_UnitParamDict.Add(SunapiMsgParam.Profile, "Profile");
            m_UnitParamDict.Add(SunapiMsgParam.RecordProfile, "RecordProfile");
            m_UnitParamDict.Add(SunapiMsgParam.Resolution, "Resolution");
            m_UnitParamDict.Add(SunapiMsgParam.RtspOverHttp, "RTSPOverHTTP");
            m_UnitParamDict.Add(SunapiMsgParam.StreamType, "StreamType");
            m_UnitParamDict.Add(SunapiMsgParam.TransportProtocol, "TransportProtocol");
            m_UnitParamDict.Add(SunapiMsgParam.Uri, "URI");
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_EncodingType, "Channel.{0}.EncodingType");
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_NetworkProfile, "Channel.{0}.NetworkProfile");
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_RecordProfile, "Channel.{0}.RecordProfile");
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_EventProfile, "Channel.{0}.EventProfile");
            m_UnitParamDict.Add(SunapiMsgParam.H264_General_X_MaxFPS, H264_General_MaxFPS);
            m_UnitParamDict.Add(SunapiMsgParam.H264_General_X_MaxCBR, H264_General_MaxCBR);
            m_UnitParamDict.Add(SunapiMsgParam.H264_General_X_MinCBR, H264_General_MinCBR);
            m_UnitParamDict.Add(SunapiMsgParam.H264_General_X_MaxVBR, H264_General_MaxVBR);
            m_UnitParamDict.Add(SunapiMsgParam.H264_General_X_MinVBR, H264_General_MinVBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mjpeg_General_X_MaxFPS, MJPEG_General_MaxFPS);
            m_UnitParamDict.Add(SunapiMsgParam.Mjpeg_General_X_MaxCBR, MJPEG_General_MaxCBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mjpeg_General_X_MinCBR, MJPEG_General_MinCBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mjpeg_General_X_MaxVBR, MJPEG_General_MaxVBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mjpeg_General_X_MinVBR, MJPEG_General_MinVBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mpeg4_General_X_MaxFPS, MPEG4_General_MaxFPS);
            m_UnitParamDict.Add(SunapiMsgParam.Mpeg4_General_X_MaxCBR, MPEG4_General_MaxCBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mpeg4_General_X_MinCBR, MPEG4_General_MinCBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mpeg4_General_X_MaxVBR, MPEG4_General_MaxVBR);
            m_UnitParamDict.Add(SunapiMsgParam.Mpeg4_General_X_MinVBR, MPEG4_General_MinVBR);
            // WiseStreamMode and Mode, further down, both map to "Mode"; this is allowed because
            // only the keys must be unique, not the text.
            m_UnitParamDict.Add(SunapiMsgParam.WiseStreamMode, "Mode");
            m_UnitParamDict.Add(SunapiMsgParam.DetectionType, "DetectionType");
            m_UnitParamDict.Add(SunapiMsgParam.Sensitivity, "Sensitivity");
            m_UnitParamDict.Add(SunapiMsgParam.MaxObjectSize, "MaximumObjectSize");
            m_UnitParamDict.Add(SunapiMsgParam.MinObjectSize, "MinimumObjectSize");
            m_UnitParamDict.Add(SunapiMsgParam.MaxObjectSizeInPixels, "MaximumObjectSizeInPixels");
            m_UnitParamDict.Add(SunapiMsgParam.MinObjectSizeInPixels, "MinimumObjectSizeInPixels");
            m_UnitParamDict.Add(SunapiMsgParam.RoiIndex, "ROIIndex");
            m_UnitParamDict.Add(SunapiMsgParam.RoiMode, "ROIMode");
            // RoiCoordinate is a template while RoiIndex and RoiMode just above are plain names,
            // so only this one needs String.Format.
            m_UnitParamDict.Add(SunapiMsgParam.RoiCoordinate, ROI_X_COORDINATE);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_DetectionType, CHANNEL_X_DETECTIONTYPE);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_Sensitivity, CHANNEL_X_SENSITIVITY);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_MaxObjectSize, CHANNEL_X_MAXOBJECTSIZE);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_MinObjectSize, CHANNEL_X_MINOBJECTSIZE);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_MaxObjectSizeInPixels, CHANNEL_X_MAXOBJECTSIZEINPIXELS);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_MinObjectSizeInPixels, CHANNEL_X_MINOBJECTSIZEINPIXELS);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_RoiIndex, CHANNEL_X_ROIINDEX);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_RoiMode, CHANNEL_X_ROIMODE);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_Roi_Y_Coordinate, CHANNEL_X_ROI_Y_COORDINATE);
            m_UnitParamDict.Add(SunapiMsgParam.Channel_X_EventType, CHANNEL_X_EVENTTYPE);
            m_UnitParamDict.Add(SunapiMsgParam.Periodicity, "Periodicity");
            // AlarmInputState, AuxState and the AlarmOutput keys below each take one value in slot
            // 0; 1 gives "AlarmInput.1.State".
            m_UnitParamDict.Add(SunapiMsgParam.AlarmInputState, ALARMINPUT_X_STATE);
            m_UnitParamDict.Add(SunapiMsgParam.Pan, "Pan");
            m_UnitParamDict.Add(SunapiMsgParam.Tilt, "Tilt");
            m_UnitParamDict.Add(SunapiMsgParam.Zoom, "Zoom");
            m_UnitParamDict.Add(SunapiMsgParam.NormalizedSpeed, "NormalizedSpeed");
            m_UnitParamDict.Add(SunapiMsgParam.Query, "Query");
            m_UnitParamDict.Add(SunapiMsgParam.Focus, "Focus");
            m_UnitParamDict.Add(SunapiMsgParam.Preset, "Preset");
            m_UnitParamDict.Add(SunapiMsgParam.Trace, "Trace");
            m_UnitParamDict.Add(SunapiMsgParam.Mode, "Mode");
            m_UnitParamDict.Add(SunapiMsgParam.IrisFno, "IrisFno");
            m_UnitParamDict.Add(SunapiMsgParam.IrisMode, "IrisMode");
            m_UnitParamDict.Add(SunapiMsgParam.AuxState, AUX_X_STATE);
            m_UnitParamDict.Add(SunapiMsgParam.PIrisPosition, "PIrisPosition");
            m_UnitParamDict.Add(SunapiMsgParam.PIrisMode, "PIrisMode");
            m_UnitParamDict.Add(SunapiMsgParam.Continuous, "Continuous");
            m_UnitParamDict.Add(SunapiMsgParam.SetPreset, "SetPreset");
            m_UnitParamDict.Add(SunapiMsgParam.ClearPreset, "ClearPreset");
            m_UnitParamDict.Add(SunapiMsgParam.Group, "Group");
            m_UnitParamDict.Add(SunapiMsgParam.ActivationTime, "ActivationTime");
            m_UnitParamDict.Add(SunapiMsgParam.AutoPanSpeed, "AutoPanSpeed");
            m_UnitParamDict.Add(SunapiMsgParam.AutoPanTiltAngle, "AutoPanTiltAngle");
            m_UnitParamDict.Add(SunapiMsgParam.Tour, "Tour");
            m_UnitParamDict.Add(SunapiMsgParam.SwingMode, "SwingMode");
            m_UnitParamDict.Add(SunapiMsgParam.SimpleFocus, "SimpleFocus");
            m_UnitParamDict.Add(SunapiMsgParam.DISEnable, "DISEnable");
            m_UnitParamDict.Add(SunapiMsgParam.AlarmOutputIdleState, ALARMOUTPUT_X_IDLESTATE);
            m_UnitParamDict.Add(SunapiMsgParam.AlarmOutputState, ALARMOUTPUT_X_STATE);
            m_UnitParamDict.Add(SunapiMsgParam.Type, "Type");
            m_UnitParamDict.Add(SunapiMsgParam.FromDate, "FromDate");
            m_UnitParamDict.Add(SunapiMsgParam.ToDate, "ToDate");
            m_UnitParamDict.Add(SunapiMsgParam.ChannelIDList, "ChannelIDList");
            m_UnitParamDict.Add(SunapiMsgParam.TotalCount, "TotalCount");
            // The three Recording keys each take two arguments, the first after "Channel." and the
            // second after "Result.".
            m_UnitParamDict.Add(SunapiMsgParam.Recording_StartTime, CHANNEL_X_RESULT_Y_STARTTIME);
            m_UnitParamDict.Add(SunapiMsgParam.Recording_EndTime, CHANNEL_X_RESULT_Y_ENDTIME);
            m_UnitParamDict.Add(SunapiMsgParam.Recording_Type, CHANNEL_X_RESULT_Y_TYPE);
            m_UnitParamDict.Add(SunapiMsgParam.SystemSerialNumber, "SerialNumber");
            m_UnitParamDict.Add(SunapiMsgParam.LocalOutput, LOCALOUTPUT_X);
            // These are the last entries: the dictionary ends with 110 entries against 112
            // SunapiMsgParam members.
            m_UnitParamDict.Add(SunapiMsgParam.LocalOutputSensor, LOCALOUTPUT_X_SENSOR);
        }

        private bool ValidateMap()
        {
            int nbInputs = Enum.GetValues(typeof(SunapiMsgParam)).Length;
            return (VerifyTable() && m_UnitParamDict.Count == nbInputs);
        }

        private bool VerifyTable()
        {
            foreach (SunapiMsgParam param in Enum.GetValues(typeof(SunapiMsgParam)))
            {
            }

            return true;
        }
    }
}
