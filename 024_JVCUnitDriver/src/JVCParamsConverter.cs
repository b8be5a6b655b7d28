/*
 * Fills a singleton table that links each driver ParameterType to a JVC message parameter and its
 * text name. An entry can also carry converters for values sent to the unit and for values read
 * back from it. The static constructor calls Init once. Converters that return
 * JVCMsgParamValuePair handle outgoing values: they get the entity caps, for an index taken from
 * caps.Number, and the outgoing list, to which they can add extra pairs. Converters that return
 * ParamValuePair turn a unit reply into a driver value. Names that contain {0} carry an index
 * placeholder.
 */
using System;
using System.Globalization;

using UnitDriverCommon;
using UnitDriverBase;

namespace JVCUnitDriver
{
    public sealed class JVCParamsConverter : ParamsConverter<EJVCMsgParam, JVCMsgParamValuePair, JVCMsgParamValuePairList>
    {
        public static readonly JVCParamsConverter instance = new JVCParamsConverter();

        static JVCParamsConverter ()
        {
            instance.Init();
        }

        /// <summary>
        /// After the type, enum and name, the first optional argument is the outgoing converter and
        /// the second the incoming one, as the overload pairs ConvertAsIs and ConvertBool show.
        /// </summary>
        protected override void Init()
        {
            // System
            Add(ParameterType.RRConnectStatusNone, EJVCMsgParam.E_JVCMsg_unknown, "");
            Add(ParameterType.RRConnectStatusVideo, EJVCMsgParam.E_JVCMsg_video_encode, "encode");
            Add(ParameterType.RRConnectStatusVideoFrameRate, EJVCMsgParam.E_JVCMsg_video_framerate, "framerate");
            Add(ParameterType.RRConnectStatusVideoResolution, EJVCMsgParam.E_JVCMsg_video_boundary, "boundary");
            Add(ParameterType.RRConnectStatusVideoQuality, EJVCMsgParam.E_JVCMsg_video_framesize, "framesize");
            Add(ParameterType.DeviceMode, EJVCMsgParam.E_JVCMsg_param_system_mode, "system.mode");
            
            // Network
            Add(ParameterType.IPv4Address, EJVCMsgParam.E_JVCMsg_param_network_interface_ip, "network.interface.ip", ConvertAsIs, ConvertAsIs);
            Add(ParameterType.IPv4SubnetMask, EJVCMsgParam.E_JVCMsg_param_network_interface_subnetmask, "network.interface.subnetmask", ConvertAsIs, ConvertAsIs);
            // "(ipv4)" is part of the literal name and not an index placeholder.
            Add(ParameterType.IPv4Gateway, EJVCMsgParam.E_JVCMsg_param_network_gateway, "network.gateway(ipv4)", ConvertAsIs, ConvertAsIs);
            Add(ParameterType.HWAddress, EJVCMsgParam.E_JVCMsg_param_network_interface_mac, "network.interface.mac");
            Add(ParameterType.NetworkLink, EJVCMsgParam.E_JVCMsg_param_network_interface_status, "network.interface(1).status");
            Add(ParameterType.RRUseDHCP, EJVCMsgParam.E_JVCMsg_param_network_interface_dhcp_status, "network.interface.dhcp.status", ConvertBool, ConvertBool);
            Add(ParameterType.RRHTTPSendingPort, EJVCMsgParam.E_JVCMsg_param_network_http_port, "network.http.port", ConvertAsIs, ConvertAsIs);
            Add(ParameterType.RRConnectStatusNetworkHttpPort, EJVCMsgParam.E_JVCMsg_param_network_http_port_status, "network.http(configuration).status");
            // The {0} is an index, while network.interface(1).status above uses a fixed index of
            // 1.
            Add(ParameterType.RRConnectStatusNetworkDestinationAddress, EJVCMsgParam.E_JVCMsg_param_network_destination_x_status, "network.destination({0}).status");

            // Video
            Add(ParameterType.VideoInput_Stream_FrameRate, EJVCMsgParam.E_JVCMsg_param_encode_x_framerate, "encode({0}).framerate", ConvertFrameRate);
            // The bitrate is scaled by appending three zeros, so "512" is sent as "512000".
            Add(ParameterType.Bitrate, EJVCMsgParam.E_JVCMsg_param_encode_x_bitrate, "encode({0}).bitrate", ConvertBitRate);
            Add(ParameterType.VideoInput_Stream_Resolution, EJVCMsgParam.E_JVCMsg_param_encode_x_framesize, "encode({0}).framesize");
            Add(ParameterType.CompressionLevel, EJVCMsgParam.E_JVCMsg_param_encode_x_quality, "encode({0}).quality");
            // Key frame intervals above 255 are clamped to 255.
            Add(ParameterType.KeyFrameInterval, EJVCMsgParam.E_JVCMsg_param_encode_x_iframeinterval, "encode({0}).iframeinterval", ConvertKeyFrameInterval);
            Add(ParameterType.BitRateControlMethod, EJVCMsgParam.E_JVCMsg_param_encode_x_cbr_mode , "encode({0}).cbr_mode");            

            // Multicast
            Add(ParameterType.MulticastDestinationAddress, EJVCMsgParam.E_JVCMsg_param_network_destination_x_host, "network.destination({0}).host", ConvertUsingEntityCaps);
            // Both destination entries take their index from the entity number in caps and ignore
            // any Num on the pair.
            Add(ParameterType.VideoRTPPort, EJVCMsgParam.E_JVCMsg_param_network_destination_x_port, "network.destination({0}).port", ConvertUsingEntityCaps);

            // Output pin
            Add(ParameterType.RRPinStateValuePair, EJVCMsgParam.E_JVCMsg_param_peripheral_output_pin_pin_x_status, "peripheral.output_pin.pin({0}).status", ConvertPinState);
            // Duration has no converter, while pin state is converted by ConvertPinState.
            Add(ParameterType.RRPinDurationValuePair, EJVCMsgParam.E_JVCMsg_param_peripheral_output_pin_pin_x_duration, "peripheral.output_pin.pin({0}).duration");

            // Misc
            Add(ParameterType.RRIdentifier, EJVCMsgParam.E_JVCMsg_param_camera_identify, "camera.identify");

            // Custom
            Add(ParameterType.RRBrightness, EJVCMsgParam.E_JVCMsg_param_camera_image_color, "camera.image.color", ConvertAsIs);
            // Brightness is mapped onto the camera's auto exposure reference by
            // ConvertBrigthnessToExposureCompensation.
            Add(ParameterType.RRBrigthnessAutoExposureReference, EJVCMsgParam.E_JVCMsg_param_camera_auto_exposure_reference, "camera.image.auto_exposure.reference", ConvertBrigthnessToExposureCompensation);
            Add(ParameterType.RRConnectStatusSystem, EJVCMsgParam.E_JVCMsg_param_system_status, "system.status");
            Add(ParameterType.DeviceModel, EJVCMsgParam.E_JVCMsg_param_system_model, "system.model");
            // Motion detection status goes through ConvertBool in both directions.
            Add(ParameterType.RRConnectStatusVideoMotionSensor, EJVCMsgParam.E_JVCMsg_param_camera_detection_status, "camera.detection.status", ConvertBool, ConvertBool);
        }

        /// <summary>
        /// Keeps the value unchanged and passes the pair's Num as the index only when NumSpecified
        /// is true.
        /// </summary>
        private JVCMsgParamValuePair ConvertAsIs(ParamValuePair sourcePair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {
            if (sourcePair.NumSpecified == true)
            {
                return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(sourcePair.ParamEnum), sourcePair.Value, sourcePair.Num);
            }
            else
            {
                return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(sourcePair.ParamEnum), sourcePair.Value);
            }
        }

        /// <summary>
        /// Always indexes by caps.Number cast to int, whatever the incoming pair holds.
        /// </summary>
        private JVCMsgParamValuePair ConvertUsingEntityCaps(ParamValuePair extPair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {
            return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), extPair.Value, (int)caps.Number);
        }

        /// <summary>
        /// Reverses the parameter mapping for a reply and keeps the value text unchanged.
        /// </summary>
        private ParamValuePair ConvertAsIs(JVCMsgParamValuePair sourcePair, EntityCaps caps)
        {
            return new ParamValuePair(ConvertParam(sourcePair.Param), sourcePair.Value);
        }

        private JVCMsgParamValuePair ConvertBool(ParamValuePair extPair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {
            // bool.Parse accepts only "true" or "false", in any case, and throws FormatException
            // for anything else.
            bool boolValue = bool.Parse(extPair.Value);
            if (extPair.NumSpecified == true)
            {
                return JVCParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), boolValue, extPair.Num);
            }
            else
            {
                return JVCParamValuePairBuilder.Build(ConvertParam(extPair.ParamEnum), boolValue);
            }
        }

        private ParamValuePair ConvertBool(JVCMsgParamValuePair sourcePair, EntityCaps caps)
        {
            bool bValue = false;
            // Only "on" gives true; "off" and any other reply text give false.
            switch (sourcePair.Value)
            {
                case "on":
                    bValue = true;
                    break;
                case "off":
                    bValue = false;
                    break;
            }
            return new ParamValuePair(ConvertParam(sourcePair.Param), bValue);
        }
               

        private JVCMsgParamValuePair ConvertFrameRate(ParamValuePair extPair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {
            // For stream 2 a cbr_mode "cbr" pair with the same index is added to the outgoing list
            // next to the framerate. For every other stream null is returned and no framerate pair
            // is produced.
            if (caps.Number == 2)
            {
                jvcList.Add(ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(EJVCMsgParam.E_JVCMsg_param_encode_x_cbr_mode, "cbr", (int)caps.Number));

                return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), extPair.Value, (int)caps.Number);
            }
            else
            {
                return null;
            }
        }

        private JVCMsgParamValuePair ConvertBitRate(ParamValuePair extPair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {
            // This is string concatenation, not arithmetic, so "0" becomes "0000" and a
            // non-numeric value stays non-numeric.
            string conv = extPair.Value + "000";
            return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), conv, (int)caps.Number);
        }

        private JVCMsgParamValuePair ConvertKeyFrameInterval(ParamValuePair extPair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {
            string value = String.Empty;
            
            // A non-numeric or overflowing value makes int.Parse throw; values of 255 or less,
            // negatives included, are sent unchanged.
            if (int.Parse(extPair.Value, CultureInfo.InvariantCulture) > 255)
            {
                value = (255).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                value = extPair.Value;
            }

            return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), value, (int)caps.Number);            
        }

        private JVCMsgParamValuePair ConvertPinState(ParamValuePair extPair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {
            string value = String.Empty;

            // This is the reverse of the mapping in JVCEventClient: "close" becomes "make" and
            // "open" becomes "break", and any other value also falls back to "break".
            switch (extPair.Value)
            {
                case "close":
                    value = "make";
                    break;
                case "open":
                    value = "break";
                    break;
                default:
                    value = "break";
                    break;
            }

            return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), value, (int)caps.Number);
         }

        private JVCMsgParamValuePair ConvertBrigthnessToExposureCompensation(ParamValuePair extPair, EntityCaps caps, JVCMsgParamValuePairList jvcList)
        {

            // The input is parsed with the invariant culture and passed with the constants 0, 100,
            // -9, 0 and 6 to MsgHelpers; the resulting integer is sent without an index.
            int dest = MsgHelpers.ConvertRangeWithOffCenterDefault(0, 100, -9, 0, 6, int.Parse(extPair.Value, CultureInfo.InvariantCulture));

            return ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), dest);
        }       
    }
}
