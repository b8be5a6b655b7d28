/*
 * Translates parameters between the extension side and a Basler unit's message parameters, through
 * one shared Instance whose table Init fills when the type is initialized. The extension side is
 * keyed by ParameterType with string values; the unit side is keyed by EBaslerMsgParam. Each Init
 * entry pairs the two keys with a unit string and optional conversion delegates, and entries with
 * a known ParameterType also record a group action that GetGroupAction reports. Conversions toward
 * the unit often read device data from a second list passed in by the caller: GetMin/GetMax
 * limits, the frame rate mode and scaling list, the motion map or the serial line config. The
 * public Convert* entry points append results to a caller-owned list, putting a selector pair
 * (region or IO group index) right before the value it qualifies.
 */
using Cameras.Common.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnitDriverBase;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    /// <summary>
    /// Builds on the generic ParamsConverter; the inherited Add, ConvertPair and ConvertParam
    /// handle the registered key/string/delegate mappings, and this class adds the group-action
    /// dictionary and the Basler-specific conversions.
    /// </summary>
    internal sealed class BaslerParamsConverter
        : UnitDriverBase.ParamsConverter<EBaslerMsgParam, BaslerMsgParamValuePair, BaslerMsgValuePairList>
    {
        /// <summary>
        /// Shared instance built and initialized by the static constructor. Init is protected, so
        /// an instance created any other way would keep an empty table.
        /// </summary>
        public static readonly BaslerParamsConverter Instance;
        /// <summary>
        /// Separator for every comma-separated string built or split here, such as frame rate lists
        /// and motion map rows. Builders append it after each item and trim it off the ends when
        /// done.
        /// </summary>
        private const char LantedorSeparationChar = ',';

        /// <summary>
        /// Marks a run in a motion map string: "value*count" stands for count copies of value,
        /// which ConvertLantedorMapToBaslerMap expands.
        /// </summary>
        private const char LantedorMultiplicationChar = '*';

        // Static initializer that creates the class at initialization time
        static BaslerParamsConverter()
        {
            Instance = new BaslerParamsConverter();
            // Init runs after construction. m_ExtParamGroupDict has a field initializer, so it
            // already exists when Init's Add calls write into it, even though it is declared after
            // Init.
            Instance.Init();
        }

        /// <summary>
        /// The arguments decide which Add overload is used. Calls without an EBaslerGroupAction go
        /// straight to the inherited Add, such as the IO.State entry whose fifth argument is a
        /// to-extension delegate. Calls ending in a group action go to the private overloads below.
        /// A null delegate means the entry supplies no conversion of its own for that direction.
        /// </summary>
        protected override void Init()
        {
            //ExtensionParam,    UnitParam,    UnitString,   value convertion,   value convertion ToUnit, group
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_unknown,
                "", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_system_model,
                "SysInfo.ModelName", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_system_mac,
                "SysInfo.MACAddress", null);


            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_video_mode,
                "mode", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_video_buffer,
                "buffer", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_multicast,
                "multicast", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_operation_mode,
                "Global.OperationMode", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_param,
                "Parameter_{0}_{1}", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_stream_selector,
                "Stream.StreamSelector", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_stream_alarm_buffer_size,
                "Stream.AlarmBufferSize", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_stream_post_alarm_buffer_size,
                "Stream.PostAlarmBufferSize", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_stream_alarm_buffer_disable,
                "Stream.AlarmBufferDisable", null);

            Add(ParameterType.UnknownParameter,
                EBaslerMsgParam.E_BaslerMsg_sensor_frame_rate_mode,
                "Sensor.FrameRateMode", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_network_commit, "Network.Commit", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_streaming_multicast, "Streaming.Multicast",
                null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_streaming_multicastOnDemand,
                "Streaming.MulticastOnDemand", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_streaming_enabled, "Streaming.Enabled",
                null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_streaming_commit, "Streaming.Commit",
                null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_system_reboot, "System.Reboot", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_serial_forwarding, "Serial.Forwarding",
                null);

            // Serial.LineConfig passes a group, but its ParameterType is UnknownParameter, so the
            // private Add does not record it and GetGroupAction cannot return SerialCommit for it.
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_serial_line_config, "Serial.LineConfig",
                null, EBaslerGroupAction.SerialCommit);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_serial_mode, "Serial.Mode", null,
                EBaslerGroupAction.SerialCommit);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_serial_commit, "Serial.Commit", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_alarm_source_selector,
                "Alarm.SourceSelector", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_alarm_source_enable, "Alarm.SourceEnable",
                null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_alarm_action_selector,
                "Alarm.ActionSelector", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_alarm_action_enable, "Alarm.ActionEnable",
                null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_alarm_action_httpUrl, "Alarm.HTTPURL",
                null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_alarm_action_httpUrlEnd,
                "Alarm.HTTPURLAlarmEnd", null);

            // With a single delegate, the private overload resolves ConvertAsIs to its
            // ConvertToUnit form and registers no to-extension delegate. GetGroupAction will
            // report StreamingCommit for VideoStreamingRTSPPort.
            Add(ParameterType.VideoStreamingRTSPPort, EBaslerMsgParam.E_BaslerMsg_streaming_rtsp_port,
                "Streaming.RTSPPort", ConvertAsIs, EBaslerGroupAction.StreamingCommit);

            Add(ParameterType.VideoSerialPort, EBaslerMsgParam.E_BaslerMsg_serial_port, "Serial.Port", ConvertAsIs,
                EBaslerGroupAction.SerialCommit);

            // Both ConvertBool overloads are passed, and each method group is resolved by the
            // delegate type of its parameter. The first turns true/false into 1/0; the second
            // turns "1" back into "True".
            Add(ParameterType.VideoDataUseDHCP, EBaslerMsgParam.E_BaslerMsg_network_dhcp, "Network.DHCP", ConvertBool,
                ConvertBool, EBaslerGroupAction.NetworkCommit);

            Add(ParameterType.VideoDataStaticIP, EBaslerMsgParam.E_BaslerMsg_network_static_ip, "Network.IPAddress",
                ConvertAsIs, ConvertAsIs, EBaslerGroupAction.NetworkCommit);

            Add(ParameterType.VideoDataStaticGateway, EBaslerMsgParam.E_BaslerMsg_network_static_gateway,
                "Network.Gateway", ConvertAsIs, ConvertAsIs, EBaslerGroupAction.NetworkCommit);

            // The extension side uses a dotted mask and the unit a prefix length for
            // Network.NetPrefix; the two ConvertSubnetMask overloads translate in each direction.
            Add(ParameterType.VideoDataStaticMask, EBaslerMsgParam.E_BaslerMsg_network_static_subnet_mask,
                "Network.NetPrefix", ConvertSubnetMask, ConvertSubnetMask, EBaslerGroupAction.NetworkCommit);

            Add(ParameterType.VideoStreamingMulticastIP, EBaslerMsgParam.E_BaslerMsg_streaming_multicast_ip,
                "Streaming.MulticastIP", ConvertAsIs, EBaslerGroupAction.StreamingCommit);

            Add(ParameterType.VideoStreamingMulticastPort, EBaslerMsgParam.E_BaslerMsg_streaming_multicast_port,
                "Streaming.MulticastPort", ConvertAsIs, EBaslerGroupAction.StreamingCommit);

            Add(ParameterType.ConfigAppearanceSaturation, EBaslerMsgParam.E_BaslerMsg_imageControls_saturation,
                "ImageControls.Saturation", ConvertSaturation);

            Add(ParameterType.ConfigAppearanceBrightness, EBaslerMsgParam.E_BaslerMsg_imageControls_exposure_offset,
                "ImageControls.ExposureOffset", ConvertBrightness);

            // ConvertFrameRateScaling needs the current scaling list and the sensor frame rate
            // mode to be present in the caller's additional list.
            Add(ParameterType.VideoChannelFrameRateScaling, EBaslerMsgParam.E_BaslerMsg_stream_frame_rate_scaling,
                "Stream.FrameRateScaling", ConvertFrameRateScaling, EBaslerGroupAction.Configure);

            // Bit rate values go to the unit unchanged. Replies come back through ConvertBitRate,
            // which only maps GetMin and GetMax replies.
            Add(ParameterType.VideoChannelBitRate, EBaslerMsgParam.E_BaslerMsg_stream_bit_rate, "Stream.Bitrate",
                ConvertAsIs, ConvertBitRate, EBaslerGroupAction.SelectStream);

            Add(ParameterType.VideoChannelEncodingMode, EBaslerMsgParam.E_BaslerMsg_stream_encoder_Mode,
                "Stream.EncoderMode", ConvertBitRateModeToUnit, ConvertBitRateModeToExt,
                EBaslerGroupAction.SelectStream);

            Add(ParameterType.VideoChannelQuality, EBaslerMsgParam.E_BaslerMsg_stream_quality, "Stream.Quality",
                ConvertQuality, EBaslerGroupAction.SelectStream);

            // This ConvertEncoding runs only toward the unit; the public ConvertEncoding(string)
            // maps unit names back.
            Add(ParameterType.ConfigVideoChannelEncoding, EBaslerMsgParam.E_BaslerMsg_stream_encoder_type,
                "Stream.EncoderType", ConvertEncoding, EBaslerGroupAction.Configure);

            // The extension GOP value is in seconds and the unit value in milliseconds;
            // ConvertGopSecond multiplies by 1000 and clamps the result.
            Add(ParameterType.VideoChannelGopLength, EBaslerMsgParam.E_BaslerMsg_stream_gop_milisecond,
                "Stream.GopLength_ms", ConvertGopSecond, EBaslerGroupAction.SelectStream);

            Add(ParameterType.VideoSerialBaudRate,
                EBaslerMsgParam.E_BaslerMsg_serial_baud_rate,
                "Serial.BaudRate",
                ConvertBaudRate, EBaslerGroupAction.SerialCommit);

            // ConvertInputPinMode and ConvertOutputPinState pass caps.NumberZeroBased as an extra
            // builder argument for these entries, whose unit strings contain {0}.
            Add(ParameterType.IOInputSensorMode, EBaslerMsgParam.E_BaslerMsg_inputPin_mode, "IOPins.InputPin{0}Mode",
                ConvertInputPinMode);

            Add(ParameterType.IOOutputState, EBaslerMsgParam.E_BaslerMsg_outputPin_state, "IOPins.OutputPin{0}",
                ConvertOutputPinState);

            //IO Group
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_iogroup_selector, "IO.IOSelector", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_iogroup_direction, "IO.Direction", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_iogroup_triggerMode, "IO.Invert", null);

            // This entry has only a to-extension delegate: a "1" read from IO.State is reported as
            // IOOutputState "active", and anything else as "normal".
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_iogroup_state, "IO.State", null,
                ConvertIOState);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_iogroup_function, "IO.Function", null);


            //Motion Detection
            Add(ParameterType.MotionDetectionRegionNumber, EBaslerMsgParam.E_BaslerMsg_Motion_RoiSelector,
                "Motion.RegionSelector", ConvertAsIs);

            // Extension "True" becomes "On"; any other value becomes "Off".
            Add(ParameterType.MotionDetectionEnabled, EBaslerMsgParam.E_BaslerMsg_Motion_Enabled,
                "Motion.MotionDetectionMode", ConvertOnOff);

            Add(ParameterType.MotionDetectionRegionEnabled, EBaslerMsgParam.E_BaslerMsg_Motion_RoiEnabled,
                "E_BaslerMsg_Motion_RoiEnabled", ConvertAsIs);

            // No delegate is registered for this entry. ConvertMotionPosition, which takes the
            // mask height and width, is public and is not registered in the table.
            Add(ParameterType.MotionDetectionRegionCoordinates, EBaslerMsgParam.E_BaslerMsg_Motion_RoiPosition,
                "Motion.Mask", null);

            // ConvertMotionSensibility inverts sensitivity. ConvertThreshold scales the threshold
            // by the motion map in the additional list, which ConvertMotion places there first.
            Add(ParameterType.MotionDetectionRegionSensibility, EBaslerMsgParam.E_BaslerMsg_Motion_RoiSensibility,
                "Motion.Sensitivity", ConvertMotionSensibility);

            Add(ParameterType.MotionDetectionRegionDetectionThreshold, EBaslerMsgParam.E_BaslerMsg_Motion_RoiThreshold,
                "Motion.MotionThreshold", ConvertThreshold);

            // Motion.MotionLimit has no extension parameter. ConvertMotion writes 100000 to it
            // after each threshold, the same full scale that ConvertThreshold uses.
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Motion_RoiLimit, "Motion.MotionLimit",
                null);

            //Sensor Cropping
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Left, "Sensor.AOILeft",
                null);
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Top, "Sensor.AOITop",
                null);
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Width, "Sensor.AOIWidth",
                null);
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Height, "Sensor.AOIHeight",
                null);

            //Stream Cropping
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Left, "Stream.AOILeft",
                null);
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Top, "Stream.AOITop", null);
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Width, "Stream.AOIWidth",
                null);
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Height, "Stream.AOIHeight",
                null);

            // sensor cropping limits
            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Max_Width,
                "Sensor.AOIWidthMax", null);

            Add(ParameterType.UnknownParameter, EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Max_Height,
                "Sensor.AOIHeightMax", null);
        }

        /// <summary>
        /// Maps extension parameters to the group action recorded by the private Add overloads.
        /// Dictionary.Add throws on a duplicate key, so registering the same ParameterType twice
        /// with a group would fail during Init.
        /// </summary>
        private readonly Dictionary<ParameterType, EBaslerGroupAction> m_ExtParamGroupDict =
            new Dictionary<ParameterType, EBaslerGroupAction>();

        /// <summary>
        /// One-delegate form: forwards with no to-extension delegate.
        /// </summary>
        private void Add(
            ParameterType extParam,
            EBaslerMsgParam unitParam,
            string unitString,
            ParamsConverter<EBaslerMsgParam, BaslerMsgParamValuePair, BaslerMsgValuePairList>.ConvertToUnit
                convertionDelegate,
            EBaslerGroupAction group)
        {
            Add(extParam, unitParam, unitString, convertionDelegate, null, group);
        }

        private void Add(
            ParameterType extParam,
            EBaslerMsgParam unitParam,
            string unitString,
            ParamsConverter<EBaslerMsgParam, BaslerMsgParamValuePair, BaslerMsgValuePairList>.ConvertToUnit
                convertionDelegate,
            ParamsConverter<EBaslerMsgParam, BaslerMsgParamValuePair, BaslerMsgValuePairList>.ConvertToExt
                convertionToExtDelegate,
            EBaslerGroupAction group)
        {
            // UnknownParameter is shared by several entries that carry a group, such as
            // Serial.LineConfig and Serial.Mode. Adding it would throw on the second such entry,
            // so its group is not recorded.
            if (extParam != ParameterType.UnknownParameter)
            {
                m_ExtParamGroupDict.Add(extParam, group);
            }

            // The mapping is registered in the inherited table only after the group is recorded,
            // so if Dictionary.Add throws, the mapping is not registered either.
            Add(extParam, unitParam, unitString, convertionDelegate, convertionToExtDelegate);
        }

        /// <summary>
        /// Returns the recorded group. Types registered without one, such as
        /// ConfigAppearanceSaturation, and types never registered get Nothing.
        /// </summary>
        public EBaslerGroupAction GetGroupAction(ParameterType parameterType)
        {
            if (m_ExtParamGroupDict.ContainsKey(parameterType))
            {
                return m_ExtParamGroupDict[parameterType];
            }

            return EBaslerGroupAction.Nothing;
        }

        /// <summary>
        /// Converts one motion-detection pair and appends the results to list; other ParameterTypes
        /// match no case and add nothing. When the pair carries a region number, a RoiSelector pair
        /// with the zero-based index goes in first, so the value follows its region selection: Num
        /// 3 gives selector "2". The selector always uses SetValue, while value pairs use
        /// msgAction. cropping supplies the mask height used to clear a region.
        /// </summary>
        public void ConvertMotion(ParamValuePair p,
            BaslerMsgValuePairList list, BaslerMsgValuePairList additionalInformationList, EntityCaps currentEntityCaps,
            EBaslerMsgAction msgAction, BaslerCroppingHelper cropping)
        {
            switch (p.ParamEnum)
            {
                case ParameterType.MotionDetectionRegionCoordinates:
                case ParameterType.MotionDetectionRegionSensibility:
                {
                    // Coordinates and sensitivity are converted through the registered table with
                    // msgAction stamped on the result. A null result adds nothing, selector
                    // included.
                    var unitPair = ConvertPair(p, currentEntityCaps, additionalInformationList, msgAction);
                    if (unitPair != null)
                    {
                        if (p.NumSpecified)
                        {
                            var selector = new BaslerMsgParamValuePair
                            {
                                MsgAction = EBaslerMsgAction.SetValue,
                                Param = EBaslerMsgParam.E_BaslerMsg_Motion_RoiSelector,
                                Value = (p.Num - 1).ToString()
                            };
                            list.Add(selector);
                        }

                        list.Add(unitPair);
                    }

                    break;
                }
                case ParameterType.MotionDetectionRegionEnabled:
                {
                    // Only disabling is handled: the exact string "False" replaces the region's
                    // mask with all-zero rows. Any other value, including "True" or "false", adds
                    // nothing.
                    if (p.Value == "False")
                    {
                        var unitPair = new BaslerMsgParamValuePair
                        {
                            MsgAction = msgAction,
                            Param = EBaslerMsgParam.E_BaslerMsg_Motion_RoiPosition,
                            Value = ConvertLantedorMapToBaslerMap("00000000*" + cropping.MaskSize.Height)
                        };
                        if (unitPair != null)
                        {
                            if (p.NumSpecified)
                            {
                                var selector = new BaslerMsgParamValuePair
                                {
                                    MsgAction = EBaslerMsgAction.SetValue,
                                    Param = EBaslerMsgParam.E_BaslerMsg_Motion_RoiSelector,
                                    Value = (p.Num - 1).ToString()
                                };
                                list.Add(selector);
                            }

                            list.Add(unitPair);
                        }
                    }

                    break;
                }
                case ParameterType.MotionDetectionRegionDetectionThreshold:
                {
                    // The threshold depends on the share of active cells in the region's mask. A
                    // mask already added to list is therefore copied into
                    // additionalInformationList, where ConvertThreshold reads it. Without one,
                    // ConvertThreshold uses whatever mask the additional list already holds, or a
                    // ratio of 1. The mask pair must be added to list before the threshold is
                    // converted.
                    var roi = list.Find(EBaslerMsgParam.E_BaslerMsg_Motion_RoiPosition);
                    if (roi != null)
                    {
                        //Add motionMap to additionalInformation, so that threshold can be properly calculated
                        additionalInformationList.UpdateOrAdd(roi);
                    }

                    var unitPair = ConvertPair(p, currentEntityCaps, additionalInformationList, msgAction);
                    if (unitPair != null)
                    {
                        if (p.NumSpecified)
                        {
                            var selector = new BaslerMsgParamValuePair
                            {
                                MsgAction = EBaslerMsgAction.SetValue,
                                Param = EBaslerMsgParam.E_BaslerMsg_Motion_RoiSelector,
                                Value = (p.Num - 1).ToString()
                            };
                            list.Add(selector);
                        }

                        list.Add(unitPair);
                        // The limit follows the threshold and uses the same 100000 full scale that
                        // ConvertThreshold scales to.
                        list.Add(BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_Motion_RoiLimit,
                            EBaslerMsgAction.SetValue, 100000));
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Always reports IOOutputState, whatever parameter the source pair carries.
        /// </summary>
        private static ParamValuePair ConvertIOState(BaslerMsgParamValuePair sourcePair, EntityCaps caps)
        {
            var value = sourcePair.Value == "1" ? "active" : "normal";
            return new ParamValuePair(ParameterType.IOOutputState, value);
        }

        /// <summary>
        /// Extracts frame rates from entries shaped like (number,"Fps_…") in val and returns their
        /// whole parts as a comma list. Underscores in the capture become decimal points and the
        /// result is floored, so a capture of 12_5 gives 12.5 and then 12; captures 25 and 12_5
        /// give "25,12". A capture that is not a number after the replacement makes double.Parse
        /// throw. No matches gives an empty string.
        /// </summary>
        public string ConvertFrameRateList(string val)
        {
            // The lazy capture stops at the first quote followed by a closing parenthesis.
            // Singleline lets it span line breaks, and IgnoreCase accepts any letter case in the
            // prefix.
            var re = new Regex("\\(\\d+,\"Fps_(.*?)\"\\)", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            var matches =
                re.Matches(val)
                    .Cast<Match>()
                    .Where(m => m.Success)
                    .Select(m => m.Groups[1].ToString())
                    .Select(s => s.Replace('_', '.'))
                    .Select(f => Convert.ToInt32(Math.Floor((double.Parse(f, CultureInfo.InvariantCulture)))));

            var sb = new StringBuilder();
            foreach (var i in matches)
            {
                sb.Append(i);
                sb.Append(LantedorSeparationChar);
            }

            // Trim removes the separator left after the last item.
            return sb.ToString().Trim(LantedorSeparationChar);
        }

        /// <summary>
        /// When IO groups are not supported, the pair is converted directly through its table
        /// entry. Otherwise the converted value is re-addressed: a group selector with the entity's
        /// zero-based number is appended, followed by the group parameter, both as SetValue
        /// whatever msgAction is. A null conversion adds nothing.
        /// </summary>
        public void ConvertIO(bool ioGroupSupported, ParamValuePair p,
            BaslerMsgValuePairList list, BaslerMsgValuePairList additionalInformationList, EntityCaps currentEntityCaps,
            EBaslerMsgAction msgAction)
        {
            if (!ioGroupSupported)
            {
                ConvertAndAddToList(p, list, additionalInformationList, currentEntityCaps, msgAction);
            }
            else
            {
                var unitPair = ConvertPair(p, currentEntityCaps, additionalInformationList, msgAction);
                if (unitPair != null)
                {
                    var needsToBeAdded = true;
                    var groupSelect = new BaslerMsgParamValuePair
                    {
                        MsgAction = EBaslerMsgAction.SetValue,
                        Param = EBaslerMsgParam.E_BaslerMsg_iogroup_selector,
                        Value = currentEntityCaps.NumberZeroBased.ToString()
                    };
                    var groupParam = new BaslerMsgParamValuePair
                    {
                        MsgAction = EBaslerMsgAction.SetValue,
                        Value = unitPair.Value
                    };

                    // IOOutputState reuses the converted value ("1" for "close", otherwise "0") as
                    // IO.State. IOInputSensorMode writes its own "0"/"1" to IO.Invert instead of
                    // the "Normal"/"Inverted" text the table produces.
                    switch (p.ParamEnum)
                    {
                        case ParameterType.IOOutputState:
                            groupParam.Param = EBaslerMsgParam.E_BaslerMsg_iogroup_state;
                            // An output state on anything other than an OutputPin adds neither the
                            // selector nor the value.
                            if (currentEntityCaps.Type != EntityType.OutputPin)
                            {
                                needsToBeAdded = false; //ignore call because it is a non-configurable input
                            }

                            break;
                        case ParameterType.IOInputSensorMode:
                            groupParam.Param = EBaslerMsgParam.E_BaslerMsg_iogroup_triggerMode;
                            // "normally_open" means no inversion and gives "0"; any other mode
                            // gives "1".
                            groupParam.Value = p.Value == "normally_open" ? "0" : "1";
                            break;
                    }

                    if (needsToBeAdded)
                    {
                        list.Add(groupSelect);
                        list.Add(groupParam);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a unit mode string to the IO.Invert flag: only "Inverted" gives "1".
        /// </summary>
        public string ConvertIOMode(string mode) => (mode == "Inverted") ? "1" : "0";

        /// <summary>
        /// Wraps the inherited conversion and overwrites the message action on the result. Any
        /// action set inside a delegate, such as the SetValue most of them use, is replaced by
        /// msgAction. A null result is returned unchanged.
        /// </summary>
        public BaslerMsgParamValuePair ConvertPair(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList unitParamList, EBaslerMsgAction msgAction)
        {
            var pair = base.ConvertPair(extPair, caps, unitParamList);
            if (pair != null)
            {
                pair.MsgAction = msgAction;
            }

            return pair;
        }

        private BaslerMsgParamValuePair ConvertThreshold(ParamValuePair sourcePair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var sValue = baslerList.GetValue(EBaslerMsgParam.E_BaslerMsg_Motion_RoiPosition);
            double activeBlocksRatio = 1;

            if (sValue != null)
            {
                activeBlocksRatio = GetActiveBlocksRatio(sValue);
            }

            var value = Convert.ToDouble(sourcePair.Value, CultureInfo.InvariantCulture);

            if (value < 1)
            {
                value = 1;
            }
            else if (value > 100)
            {
                value = 100;
            }

            var scaledThreshold = Math.Floor(value / 100.0 * 100000 * activeBlocksRatio);
            return
                ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.Build(
                    ConvertParam(sourcePair.ParamEnum),
                    (int)scaledThreshold);
        }

        /// <summary>
        /// To-extension pass-through: maps the key and keeps the value text.
        /// </summary>
        private ParamValuePair ConvertAsIs(BaslerMsgParamValuePair sourcePair, EntityCaps caps)
        {
            return new ParamValuePair(ConvertParam(sourcePair.Param), sourcePair.Value);
        }

        /// <summary>
        /// To-unit pass-through. The pair is built without an action, which ConvertPair then sets.
        /// </summary>
        private BaslerMsgParamValuePair ConvertAsIs(ParamValuePair sourcePair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            return
                ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.Build(
                    ConvertParam(sourcePair.ParamEnum),
                    sourcePair.Value);
        }

        /// <summary>
        /// A case-insensitive "true" gives "1"; every other value, including an empty one, gives
        /// "0". A null Value throws.
        /// </summary>
        private BaslerMsgParamValuePair ConvertBool(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = extPair.Value.ToLower() == "true" ? "1" : "0";
            return ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.Build(
                ConvertParam(extPair.ParamEnum),
                value);
        }

        /// <summary>
        /// Only "1" reads back as "True".
        /// </summary>
        private ParamValuePair ConvertBool(BaslerMsgParamValuePair sourcePair, EntityCaps caps)
        {
            var value = sourcePair.Value == "1" ? "True" : "False";
            return new ParamValuePair(ConvertParam(sourcePair.Param), value);
        }

        /// <summary>
        /// Unit replies to GetMin or GetMax become VideoChannelBitRateMin or VideoChannelBitRateMax
        /// with the value unchanged. Any other action yields an UnknownParameter pair.
        /// </summary>
        private static ParamValuePair ConvertBitRate(BaslerMsgParamValuePair sourcePair, EntityCaps caps)
        {
            var extensionParamType = ParameterType.UnknownParameter;
            if (sourcePair.MsgAction == EBaslerMsgAction.GetMin)
            {
                extensionParamType = ParameterType.VideoChannelBitRateMin;
            }
            else if (sourcePair.MsgAction == EBaslerMsgAction.GetMax)
            {
                extensionParamType = ParameterType.VideoChannelBitRateMax;
            }

            return new ParamValuePair(extensionParamType, sourcePair.Value);
        }

        /// <summary>
        /// Maps to unit encoder names without regard to case. An unrecognised value sends an empty
        /// string.
        /// </summary>
        private BaslerMsgParamValuePair ConvertEncoding(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = string.Empty;
            switch (extPair.Value.ToLower())
            {
                case "mpeg4":
                    value = "MPEG4";
                    break;
                case "h264":
                    value = "H_264";
                    break;
                case "mjpeg":
                    value = "JPEG";
                    break;
            }

            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum),
                EBaslerMsgAction.SetValue,
                value);
        }

        /// <summary>
        /// Lists the frame rate reachable with each scaling in the unit's scaling list, as whole
        /// numbers separated by commas. Each num_denom pair scales the sensor frame rate: with a
        /// frame rate of 30 and pairs 1_1 and 1_3, the result is "30,10". Both the scaling list and
        /// the frame rate mode pairs must be present in baslerList.
        /// </summary>
        public string ConvertFrameRateListAndScaling(BaslerMsgValuePairList baslerList)
        {
            var frameRateScalingsList = baslerList.Find(EBaslerMsgParam.E_BaslerMsg_stream_frame_rate_scaling).Value;
            var frameRate =
                ConvertFrameRateMode(baslerList.Find(EBaslerMsgParam.E_BaslerMsg_sensor_frame_rate_mode).Value);

            var matches = Regex.Matches(frameRateScalingsList, @"([0-9]+)_([0-9]+)",
                RegexOptions.IgnoreCase);

            var sb = new StringBuilder();
            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    var num = int.Parse(match.Groups[1].Value);
                    var denom = int.Parse(match.Groups[2].Value);
                    // frameRate is a float, so the product and quotient are computed in float
                    // before flooring: 25 × 1 / 3 = 8.33 gives 8.
                    sb.Append(Convert.ToInt32(Math.Floor((frameRate * num / denom))));
                    sb.Append(LantedorSeparationChar);
                }
            }

            return sb.ToString().Trim(LantedorSeparationChar);
        }

        /// <summary>
        /// Picks the unit scaling whose resulting frame rate is closest to the requested one. With
        /// frame rate 30 and scalings 1_1, 1_2 and 1_3, the rates are 30, 15 and 10; a request of
        /// 12 has differences 18, 3 and 2, so "FpsScale_1_3" is sent. On a tie the earlier scaling
        /// wins because the comparison is strict. If no scaling matches, the value stays empty.
        /// </summary>
        private BaslerMsgParamValuePair ConvertFrameRateScaling(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            // Only a clone of the current culture is changed, leaving the shared culture
            // untouched. NumberStyles.Any includes the currency style, under which this decimal
            // separator applies to the parse below.
            var cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat.CurrencyDecimalSeparator = ".";

            var frameRateScalingsList = baslerList.Find(EBaslerMsgParam.E_BaslerMsg_stream_frame_rate_scaling).Value;
            var frameRate =
                ConvertFrameRateMode(baslerList.Find(EBaslerMsgParam.E_BaslerMsg_sensor_frame_rate_mode).Value);
            var inputFrameRate = float.Parse(extPair.Value, NumberStyles.Any, cultureInfo);

            var matches = Regex.Matches(frameRateScalingsList, @"([0-9]+)_([0-9]+)",
                RegexOptions.IgnoreCase);

            var driverValue = string.Empty;
            var lowestDifference = float.PositiveInfinity;

            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    var num = int.Parse(match.Groups[1].Value);
                    var denom = int.Parse(match.Groups[2].Value);
                    var actualFrameRate = frameRate * num / denom;
                    // Absolute difference between the reachable rate and the requested rate.
                    var difference = actualFrameRate >= inputFrameRate ? actualFrameRate - inputFrameRate : inputFrameRate - actualFrameRate;
                    if (difference < lowestDifference)
                    {
                        lowestDifference = difference;
                        driverValue = $"FpsScale_{(int)num}_{(int)denom}";
                    }
                }
            }

            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue,
                driverValue);
        }

        /// <summary>
        /// Extension seconds times 1000 gives milliseconds, clamped to the unit's GetMin/GetMax for
        /// the GOP parameter; 2 becomes 2000 when that lies within the limits. If either limit is
        /// missing from baslerList, both count as 0 and every value becomes 0.
        /// </summary>
        private BaslerMsgParamValuePair ConvertGopSecond(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = GetValueInRange(EBaslerMsgParam.E_BaslerMsg_stream_gop_milisecond, baslerList,
                int.Parse(extPair.Value) * 1000);
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue, value);
        }

        /// <summary>
        /// Same clamping as ConvertGopSecond, without the seconds-to-milliseconds scaling.
        /// </summary>
        private BaslerMsgParamValuePair ConvertQuality(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = GetValueInRange(EBaslerMsgParam.E_BaslerMsg_stream_quality, baslerList,
                int.Parse(extPair.Value));
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue, value);
        }

        /// <summary>
        /// Maps the 0–100 extension scale onto the unit's saturation limits through MsgHelpers.
        /// Limits missing from baslerList are passed as 0 and 0.
        /// </summary>
        private BaslerMsgParamValuePair ConvertSaturation(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var convertedSaturation = ConvertRange(0, 100, EBaslerMsgParam.E_BaslerMsg_imageControls_saturation,
                baslerList, int.Parse(extPair.Value));
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue,
                convertedSaturation);
        }

        /// <summary>
        /// Brightness is sent as the exposure offset and mapped the same way as saturation.
        /// </summary>
        private BaslerMsgParamValuePair ConvertBrightness(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var convertedBrightness = ConvertRange(0, 100,
                EBaslerMsgParam.E_BaslerMsg_imageControls_exposure_offset,
                baslerList, int.Parse(extPair.Value));
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue,
                convertedBrightness);
        }

        /// <summary>
        /// The extension's dotted mask is converted to prefix-length form for Network.NetPrefix.
        /// Text that IPAddress.Parse rejects throws.
        /// </summary>
        private BaslerMsgParamValuePair ConvertSubnetMask(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = MsgHelpers.ConvertFromSubnetMaskToPrefixLenghtNotation(IPAddress.Parse(extPair.Value));
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue,
                value);
        }

        /// <summary>
        /// Reverse direction: an integer prefix from the unit becomes dotted mask text.
        /// </summary>
        private ParamValuePair ConvertSubnetMask(BaslerMsgParamValuePair sourcePair, EntityCaps caps)
        {
            var value = MsgHelpers.ConvertFromPrefixLenghtToSubnetMaskNotation(int.Parse(sourcePair.Value));
            return new ParamValuePair(ConvertParam(sourcePair.Param), value.ToString());
        }

        /// <summary>
        /// Prefixes the rate with "B_": "9600" becomes "B_9600".
        /// </summary>
        private BaslerMsgParamValuePair ConvertBaudRate(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = string.Format("B_{0}", extPair.Value);
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue,
                value);
        }

        /// <summary>
        /// "normally_open" gives "Normal" and any other value gives "Inverted". The zero-based
        /// entity number goes to the builder with it.
        /// </summary>
        private BaslerMsgParamValuePair ConvertInputPinMode(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = extPair.Value == "normally_open" ? "Normal" : "Inverted";
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue,
                value, caps.NumberZeroBased);
        }

        /// <summary>
        /// "close" gives "1" and anything else "0", addressed with the entity's zero-based number.
        /// </summary>
        private BaslerMsgParamValuePair ConvertOutputPinState(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = extPair.Value == "close" ? "1" : "0";
            return BaslerParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), EBaslerMsgAction.SetValue,
                value, caps.NumberZeroBased);
        }

        /// <summary>
        /// Exact "True" selects VBR and anything else CBR. The key is fixed here rather than
        /// derived from extPair.
        /// </summary>
        private BaslerMsgParamValuePair ConvertBitRateModeToUnit(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = extPair.Value == "True" ? "VBR" : "CBR";
            return ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.Build(
                EBaslerMsgParam.E_BaslerMsg_stream_encoder_Mode,
                value);
        }

        /// <summary>
        /// Reports VideoChannelBitRateMode as a bool that is true only for "VBR".
        /// </summary>
        private ParamValuePair ConvertBitRateModeToExt(BaslerMsgParamValuePair sourcePair, EntityCaps caps)
        {
            return new ParamValuePair(ParameterType.VideoChannelBitRateMode, sourcePair.Value == "VBR");
        }

        // Motion
        public static string ConvertLantedorMapToBaslerMap(string motionMap)
        {
            var sb = new StringBuilder();
            var ranges = motionMap.Split(LantedorSeparationChar);
            foreach (var range in ranges)
            {
                if (range.Contains(LantedorMultiplicationChar))
                {
                    var pair = range.Split(LantedorMultiplicationChar);
                    var cnt = Convert.ToInt32(pair[1]);
                    for (var i = 0; i < cnt; i++)
                    {
                        sb.Append(pair[0]);
                        sb.Append(LantedorSeparationChar.ToString());
                    }
                }
                else
                {
                    sb.Append(range);
                    sb.Append(LantedorSeparationChar.ToString());
                }
            }

            return sb.ToString().Trim(LantedorSeparationChar);
        }

        /// <summary>
        /// Inverts sensitivity into the unit's scale: 30 becomes 70 and 0 becomes 100, but 100
        /// becomes 1 rather than 0. Values above 100 come out negative.
        /// </summary>
        private BaslerMsgParamValuePair ConvertMotionSensibility(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = Convert.ToInt32(extPair.Value) != 100 ? (100 - Convert.ToInt32(extPair.Value)).ToString() : "1";
            return ParamValuePairBuilder<EBaslerMsgParam, BaslerMsgParamValuePair>.Build(
                ConvertParam(extPair.ParamEnum),
                value);
        }

        /// <summary>
        /// Builds a region mask for the unit. If the parent caps flag
        /// VideoChannelMotionMaskAsByteArray as true, the extension value is already a map and is
        /// only expanded. Otherwise it holds four comma-separated fractions: row start, column
        /// start, row end and column end. These are scaled by maskHeight and maskWidth, and every
        /// cell inside the box is set. Returns null when a start is not less than its end on either
        /// axis.
        /// </summary>
        public BaslerMsgParamValuePair ConvertMotionPosition(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList, int maskHeight, int maskWidth)
        {
            var driverDefinesMotionMap = false;

            if (caps.ParentCaps.Params.TryGetValue(ParameterType.VideoChannelMotionMaskAsByteArray,
                out var VideoChannelMotionMaskAsByteArrayPair))
            {
                // A missing or null pair leaves the flag false.
                VideoChannelMotionMaskAsByteArrayPair?.TryGetBoolValue(ref driverDefinesMotionMap);
            }

            if (driverDefinesMotionMap)
            {
                return BaslerParamValuePairBuilder.Build(
                    ConvertParam(extPair.ParamEnum),
                    EBaslerMsgAction.SetValue,
                    ConvertLantedorMapToBaslerMap(extPair.Value));
            }

            var coords = extPair.Value.Split(',').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();

            // This check runs before any cells are built. A value with fewer than four items makes
            // the indexing throw.
            if (coords[0] >= coords[2] || coords[1] >= coords[3])
            {
                //block Height and block Width cannot be negative
                return null;
            }

            // Starts are floored and ends are ceiled, and the tests below are inclusive, so partly
            // covered cells count. With maskHeight 10, maskWidth 20 and fractions 0,0,0.5,0.5,
            // rows 0–5 and columns 0–10 are set.
            var convertedCoord = new double[]
            {
                Math.Floor(coords[0] * maskHeight), Math.Floor(coords[1] * maskWidth), Math.Ceiling(coords[2] * maskHeight),
                Math.Ceiling(coords[3] * maskWidth)
            };

            var value = new StringBuilder();

            // the motion mask as 5 hexadecimal characters so its internal width must be a multiple of 5
            var numPadBits = maskWidth % 5 == 0 ? 0 : 5 - (maskWidth - ((maskWidth / 5) * 5));
            var paddedMask = maskWidth + numPadBits;

            for (var y = 0; y < maskHeight; ++y)
            {
                var binary = new StringBuilder();
                for (var x = 0; x < maskWidth; ++x)
                {
                    binary.Append(y >= convertedCoord[0] && y <= convertedCoord[2] &&
                                  x >= convertedCoord[1] && x <= convertedCoord[3]
                        ? '1'
                        : '0');
                }

                // add padded bits
                for (var x = 0; x < numPadBits; ++x)
                {
                    binary.Append('0');
                }

                // Each row becomes one hex string, with paddedMask / 5 as the helper's second
                // argument (3 for width 12). Rows are separated by commas.
                value.Append(MsgHelpers.BinaryStringToHexString(binary.ToString(), paddedMask / 5));
                value.Append(LantedorSeparationChar);
            }

            return BaslerParamValuePairBuilder.Build(
                ConvertParam(extPair.ParamEnum),
                EBaslerMsgAction.SetValue,
                value.ToString().Trim(LantedorSeparationChar));
        }

        /// <summary>
        /// Exact "True" gives "On"; anything else gives "Off".
        /// </summary>
        private BaslerMsgParamValuePair ConvertOnOff(ParamValuePair extPair, EntityCaps caps,
            BaslerMsgValuePairList baslerList)
        {
            var value = extPair.Value == "True" ? "On" : "Off";
            return BaslerParamValuePairBuilder.Build(
                ConvertParam(extPair.ParamEnum),
                EBaslerMsgAction.SetValue,
                value);
        }

        /// <summary>
        /// Reads the first number in the mode string, with an optional _M part, as a decimal: "30"
        /// gives 30 and "29_97" gives 29.97. With more than one _M part only the last is kept,
        /// since a repeated group holds its last capture. A string with no digits gives 0.
        /// </summary>
        private float ConvertFrameRateMode(string frameRateMode)
        {
            var v = Regex.Matches(frameRateMode, @"([0-9]+)(_([0-9]+))*", RegexOptions.IgnoreCase);
            var value = "0";
            if (v.Count >= 1)
            {
                value = v[0].Groups[1].Value; //N
                if (v[0].Groups[3].Success)
                {
                    value += "." + v[0].Groups[3].Value; //M
                }
            }

            var cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat.CurrencyDecimalSeparator = ".";
            return float.Parse(value, NumberStyles.Any, cultureInfo);
        }

        // Getting Range Helpers
        private int GetValueInRange(EBaslerMsgParam msgParam, BaslerMsgValuePairList baslerList, int value)
        {
            GetMinMax(msgParam, baslerList, out var minVal, out var maxVal);
            return Math.Max(Math.Min(value, maxVal), minVal);
        }

        /// <summary>
        /// Hands the mapping to MsgHelpers with the extension range and the unit limits read from
        /// baslerList.
        /// </summary>
        private static int ConvertRange(int extMin, int extMax, EBaslerMsgParam msgParam,
            BaslerMsgValuePairList baslerList, int value)
        {
            GetMinMax(msgParam, baslerList, out var minVal, out var maxVal);
            return MsgHelpers.ConvertExtensionRangeToDriverRangeValue(extMin, extMax, minVal, maxVal,
                value);
        }

        /// <summary>
        /// Reads the GetMin and GetMax reply pairs for msgParam. Both must be present; if either is
        /// missing, both outputs stay 0. Non-integer values make int.Parse throw.
        /// </summary>
        private static void GetMinMax(EBaslerMsgParam msgParam, BaslerMsgValuePairList baslerList, out int min,
            out int max)
        {
            var minPair = baslerList.Find(msgParam, EBaslerMsgAction.GetMin);
            var maxPair = baslerList.Find(msgParam, EBaslerMsgAction.GetMax);
            min = 0;
            max = 0;

            if (minPair != null && maxPair != null)
            {
                min = int.Parse(minPair.Value);
                max = int.Parse(maxPair.Value);
            }
        }

        /// <summary>
        /// Converts through the table with msgAction and appends the result; a null result adds
        /// nothing.
        /// </summary>
        public void ConvertAndAddToList(ParamValuePair p,
            BaslerMsgValuePairList list,
            BaslerMsgValuePairList additionalInformationList, EntityCaps currentEntityCaps, EBaslerMsgAction msgAction)
        {
            var pair = ConvertPair(p, currentEntityCaps, additionalInformationList, msgAction);
            if (pair != null)
            {
                list.Add(pair);
            }
        }

        /// <summary>
        /// Stores the raw unit value under the mapped ParameterType without running any conversion
        /// delegate, updating an existing entry if there is one.
        /// </summary>
        public void ConvertInternalCapsAndAddToList(
            BaslerMsgParamValuePair baslerPair, ParamValuePairContainer internalCaps)
        {
            var internalCapParam = ConvertParam(baslerPair.Param);
            internalCaps.UpdateOrAdd(internalCapParam, baslerPair.Value);
        }

        /// <summary>
        /// Rewrites the unit's current serial line config with any data bits, parity and stop bits
        /// present in sourceList; settings that are absent keep their characters. Regex.Replace
        /// changes every match, and the steps run in this order. Example: "8N1" with data bits 7,
        /// parity "even" and stop bits 2 becomes "7E2". Parity uses only its upper-cased first
        /// letter, so its value must not be empty. The line config pair must be present in the
        /// additional list.
        /// </summary>
        public string ConvertLineConfigToUnit(ParamValuePairContainer sourceList,
            BaslerMsgValuePairList additionnalInformationList)
        {
            var lineConfig = additionnalInformationList.Find(EBaslerMsgParam.E_BaslerMsg_serial_line_config).Value;

            var dataBits = sourceList.GetPairOfType(ParameterType.VideoSerialDataBits);
            var parity = sourceList.GetPairOfType(ParameterType.VideoSerialParity);
            var stopBits = sourceList.GetPairOfType(ParameterType.VideoSerialStopBits);

            if (dataBits != null)
            {
                lineConfig = Regex.Replace(lineConfig, "7|8", dataBits.Value);
            }

            if (parity != null)
            {
                lineConfig = Regex.Replace(lineConfig, "N|E|O", parity.Value.ToUpper()[0].ToString());
            }

            if (stopBits != null)
            {
                lineConfig = Regex.Replace(lineConfig, "1|2", stopBits.Value);
            }

            return lineConfig;
        }

        /// <summary>
        /// Reverses the private ConvertEncoding. Both H_264 and H_264_HIGH give "h264", "Off" gives
        /// "off", and any other name gives an empty string.
        /// </summary>
        public string ConvertEncoding(string baslerEncoding)
        {
            var convertedEncoding = string.Empty;
            switch (baslerEncoding)
            {
                case "MPEG4":
                    convertedEncoding = "mpeg4";
                    break;
                case "Off":
                    convertedEncoding = "Off".ToLower();
                    break;
                case "H_264":
                case "H_264_HIGH":
                    convertedEncoding = "h264";
                    break;
                case "JPEG":
                    convertedEncoding = "mjpeg";
                    break;
            }

            return convertedEncoding;
        }

        /// <summary>
        /// Returns the share of mask cells that are set, treating each hex digit as four cells and
        /// counting its one bits. Characters that are not hex digits, such as the comma between
        /// rows, are not counted. Example: "F0,80" has four digits with 4 + 0 + 1 + 0 = 5 bits set
        /// out of 16, giving 0.3125. An empty map gives 0. Upper-casing first lets lowercase digits
        /// count.
        /// </summary>
        private double GetActiveBlocksRatio(string motionMap)
        {
            var nbOfRedBlocks = 0;
            var NbOfBlocks = 0;
            motionMap = motionMap.ToUpperInvariant();
            for (var i = 0; i < motionMap.Length; i++)
            {
                NbOfBlocks = NbOfBlocks + 1;

                switch (motionMap[i])
                {
                    case '0':
                        break;
                    case '1':
                    case '2':
                    case '4':
                    case '8':
                        nbOfRedBlocks = nbOfRedBlocks + 1;
                        break;
                    case '3':
                    case '5':
                    case '6':
                    case '9':
                    case 'A':
                    case 'C':
                        nbOfRedBlocks = nbOfRedBlocks + 2;
                        break;
                    case '7':
                    case 'B':
                    case 'D':
                    case 'E':
                        nbOfRedBlocks = nbOfRedBlocks + 3;
                        break;
                    case 'F':
                        nbOfRedBlocks = nbOfRedBlocks + 4;
                        break;
                    default:
                        // A non-hex character undoes the increment made for it above.
                        NbOfBlocks = NbOfBlocks - 1;
                        break;
                }
            }

            // Each counted hex digit stands for four cells.
            NbOfBlocks = NbOfBlocks * 4;
            if (NbOfBlocks == 0)
            {
                return 0;
            }

            return (double)nbOfRedBlocks / (double)NbOfBlocks;
        }
    }
}
