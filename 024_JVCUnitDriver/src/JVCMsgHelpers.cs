/*
 * Holds the constants and conversions the JVC driver uses for the unit's HTTP API: path segments,
 * dotted parameter names, value keywords, quality bounds per frame size and codec identifiers. The
 * static helpers translate between the unit's frame-size keywords and "WIDTHxHEIGHT" resolution
 * strings, and scale a percentage into a quality value with a "k" suffix. None of them keep state.
 * Names containing "{0}" are templates, meant to be filled with an index through string.Format
 * before use.
 */
using System;
using UnitDriverBase;

namespace JVCUnitDriver
{
    public class JVCMsgHelpers : MsgHelpers
    {
        #region const path name

        /// <summary>
        /// Numeric codec identifiers, separate from the string keywords value_encode_jpeg and
        /// value_encode_mpeg4.
        /// </summary>
        public const int MjpegId = 1;
        public const int Mpeg4Id = 2;

        public const uint internal_param_max_iframeinterval = 255;

        /// <summary>
        /// Each min/max pair below is in the form ConvertQuality takes, so 0% maps to the min and
        /// 100% maps to the max for that frame size. For VGA, 0% gives "10k" and 100% gives "100k".
        /// </summary>
        public const uint internal_param_qvga_min_quality = 3;
        public const uint internal_param_qvga_max_quality = 33;

        public const uint internal_param_vga_min_quality = 10;
        public const uint internal_param_vga_max_quality = 100;

        public const uint internal_param_quadvga_min_quality = 40;
        public const uint internal_param_quadvga_max_quality = 200;

        /// <summary>
        /// Path segments carry no slashes, so anything joining them must add the separators.
        /// </summary>
        public const string root_path = "api";
		public const string video_path = "video";
        public const string param_path = "param";
        public const string video_encode = "encode";
        public const string video_framerate = "framerate";
        public const string video_framesize = "framesize";
        public const string video_boundary = "boundary";

        public const string param_system = "system";
        public const string param_system_status = "system.status";
        public const string param_system_model = "system.model";
        public const string param_system_mode = "system.mode";

        public const string param_network = "network";
        public const string param_network_interface = "network.interface";
        /// <summary>
        /// Unlike the {0} templates, this name fixes the interface index at 1 and has no
        /// placeholder, so string.Format returns it unchanged.
        /// </summary>
        public const string param_network_interface_status = "network.interface(1).status";
        public const string param_network_interface_subnetmask = "network.interface.subnetmask";
        public const string param_network_interface_dhcp_status = "network.interface.dhcp.status";
        public const string param_network_interface_ip = "network.interface.ip";
        public const string param_network_interface_mac = "network.interface.mac";
        /// <summary>
        /// The parentheses are literal text in the name; only braces matter to string.Format.
        /// </summary>
        public const string param_network_gateway = "network.gateway(ipv4)";
        public const string param_network_http_port = "network.http.port";
        public const string param_network_http_port_status = "network.http(configuration).status";
        /// <summary>
        /// Template example: string.Format(param_network_destination_x_port, 2) gives
        /// "network.destination(2).port".
        /// </summary>
        public const string param_network_destination_x = "network.destination({0})";
        public const string param_network_destination_x_status = "network.destination({0}).status";
        public const string param_network_destination_x_host = "network.destination({0}).host";
        public const string param_network_destination_x_port = "network.destination({0}).port";
        public const string param_network_destination_x_framerate = "network.destination({0}).framerate";

        public const string param_encode_x = "encode({0})";
        public const string param_encode_x_framerate = "encode({0}).framerate";
        public const string param_encode_x_framesize = "encode({0}).framesize";
        public const string param_encode_x_bitrate = "encode({0}).bitrate";
        public const string param_encode_x_iframeinterval = "encode({0}).iframeinterval";
        public const string param_encode_x_quality = "encode({0}).quality";
        public const string param_encode_x_cbr_mode = "encode({0}).cbr_mode";

        public const string param_camera = "camera";
        public const string param_camera_status = "camera.status";
        public const string param_camera_identify = "camera.identify";
        public const string param_camera_detection_status = "camera.detection.status";
        public const string param_camera_image = "camera.image";
        public const string param_camera_image_pedestal = "camera.image.pedestal";
        public const string param_camera_image_gamma = "camera.image.gamma";
        public const string param_camera_image_gamma_activelevel = "camera.image.gamma.activelevel";
        public const string param_camera_image_enhance = "camera.image.enhance";
        public const string param_camera_image_enhance_band = "camera.image.enhance.band";
        public const string param_camera_image_color = "camera.image.color";
        public const string param_camera_auto_exposure_reference = "camera.image.auto_exposure.reference";
        public const string param_camera_destination = "camera.destination";
        public const string param_camera_destination_status = "camera.destination.status";
        public const string param_camera_destination_level = "camera.destination.level";
        public const string param_camera_destination_area = "camera.destination.area";

        public const string param_application = "application";
        public const string param_application_event_x = "application.event({0})";
        public const string param_application_event_x_status = "application.event({0}).status";
        public const string param_application_event_x_action = "application.event({0}).action";
        public const string param_application_event_x_trigger = "application.event({0}).trigger";

        public const string param_peripheral = "peripheral";
        public const string param_peripheral_output_pin = "peripheral.output_pin";
        public const string param_peripheral_output_pin_pin_x = "peripheral.output_pin.pin({0})";
        public const string param_peripheral_output_pin_pin_x_status = "peripheral.output_pin.pin({0}).status";
        public const string param_peripheral_output_pin_pin_x_duration = "peripheral.output_pin.pin({0}).duration";
        public const string param_peripheral_input_pin = "peripheral.input_pin";
        public const string param_peripheral_input_pin_pin_x = "peripheral.input_pin.pin({0})";
        public const string param_peripheral_input_pin_pin_x_status = "peripheral.input_pin.pin({0}).status";
        public const string param_peripheral_input_pin_pin_x_duration = "peripheral.input_pin.pin({0}).duration";

        /// <summary>
        /// Value keywords. value_on and value_off equal the literals JVCParamValuePairBuilder
        /// writes for booleans.
        /// </summary>
        public const string value_on  = "on";
        public const string value_off = "off";
        public const string value_start = "start";
        public const string value_stop = "stop";
        public const string value_save = "save";
        public const string value_active = "active";
        public const string value_increment = "+";
        public const string value_decrement = "-";
        public const string value_high = "high";
        public const string value_low = "low";
        public const string value_encode_jpeg = "jpeg";
        public const string value_encode_mpeg4 = "mpeg4";
        public const string value_framesize_qvga = "qvga";
        public const string value_framesize_vga = "vga";
        public const string value_framesize_quadvga = "quadvga";
        public const string value_cbr_mode_afs = "afs";
        public const string value_cbr_mode_cbr = "cbr";
        public const string value_pin_status_make = "make";
        public const string value_pin_status_break = "break";
        public const string value_system_status_initialize = "initialize";
        public const string value_system_status_restart = "restart";

        /// <summary>
        /// Event trigger keywords come in make and break pairs for alarm inputs 1 and 2.
        /// </summary>
        public const string value_event_trigger_make_alarm_1 = "m1";
        public const string value_event_trigger_break_alarm_1 = "b1";
        public const string value_event_trigger_make_alarm_2 = "m2";
        public const string value_event_trigger_break_alarm_2 = "b2";
        public const string value_event_trigger_motion_detection = "v1";
        public const string value_event_trigger_IR_filter_off = "ncbws";
        public const string value_event_trigger_IR_filter_on = "ncbwe";
        public const string value_event_trigger_fan_stop = "efan";

        #endregion

        /// <summary>
        /// Scales a whole-number percentage string into the range from min to max and appends "k".
        /// UInt32.Parse throws on an empty, negative or non-numeric string. Values over 100 are not
        /// clamped, so they give results above max.
        /// </summary>
        public static String ConvertQuality(String percentage, UInt32 min, UInt32 max)
        {
            // max - min and its product with the percentage are uint arithmetic, done before the
            // double multiply. Math.Round rounds half to even, so QVGA at 25% gives 30*25*0.01+3 =
            // 10.5, which rounds to 10 and returns "10k".
            return (Math.Round((Double)((max - min) *
                              (UInt32.Parse(percentage)) * 0.01 + min))).ToString() + "k";
        }

        /// <summary>
        /// Maps the unit's frame-size keyword to a width-by-height string. Matching is exact and
        /// case-sensitive.
        /// </summary>
        public static String JVCFramesizeToOmnicastResolution(String strJVCFramesize)
        {
            switch (strJVCFramesize)
            {
                case value_framesize_qvga:
                    return "320x240";

                case value_framesize_vga:
                    return "640x480";

                case value_framesize_quadvga:
                    return "1280x960";

                // Any other keyword, including null, yields an empty string rather than an
                // exception.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reverses JVCFramesizeToOmnicastResolution for the three known sizes, so those round-trip
        /// unchanged.
        /// </summary>
        public static String OmnicastResolutionToJVCFramesize(String strOmnicastResolution)
        {
            switch (strOmnicastResolution)
            {
                case "320x240":
                    return value_framesize_qvga;

                case "640x480":
                    return value_framesize_vga;

                case "1280x960":
                    return value_framesize_quadvga;

                // Unknown or null resolutions fall back to QVGA, so unlike the forward mapping
                // this never returns an empty string. For example, "800x600" becomes "qvga".
                default:
                    return value_framesize_qvga;
            }
        }
    }
}
