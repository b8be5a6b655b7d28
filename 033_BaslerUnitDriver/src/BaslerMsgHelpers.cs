/*
 * Gathers the Basler-specific wire strings and limits on top of MsgHelpers, from which the
 * assign_sep and pair_sep separators are inherited. In the request code, param_path is the CGI
 * path, action_count and action_number build the "NumActions" and "Action_{i}" keys, and
 * action_separator joins a parameter string to its action name.
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    /// <summary>
    /// helper class to deal with message logic that is specific to the Basler
    /// </summary>
    public class BaslerMsgHelpers : MsgHelpers
    {
        #region Constants
        /// <summary>
        /// Eight zero characters, the same width as the rows BaslerCroppingHelper writes for fully
        /// cropped mask rows.
        /// </summary>
        public const string default_mask_value = "00000000";
        public const short max_roi_number = 1;
        public const short max_roi_number_supported_camera = 5;
        public const int threshold_unit = 100000;
        public const char active_mask_value = '1';
        public const char inactive_mask_value = '0';
        /// <summary>
        /// The same character that BaslerCroppingHelper and MotionMap split mask rows on.
        /// </summary>
        public const char mask_separator = ',';
        // Video Modes
        public const string video_off = "Off";
        public const string video_mjpeg = "mjpeg";
        public const string video_mpeg4 = "mpeg4";
        public const string video_h264 = "h264";
        // Actions
        public const string action_separator = ".";
        // Basler specific constants
        public const string encoder_mode_cbr = "CBR";
        public const string encoder_mode_vbr = "VBR";
        // Http Server parameters
        public const string http_server_urlpath = "baslerevents";
        public const string http_server_urlpath_on = "On";
        public const string http_server_urlpath_off = "Off";
        // header after param
        public const string param_base = "cgi-bin/";
        /// <summary>
        /// Composed at compile time as "cgi-bin/param_if.cgi". BaslerParamHttpRequestMsg returns it
        /// as the request path.
        /// </summary>
        public const string param_path = param_base + "param_if.cgi";
        public const string mjpeg_path = param_base + "mjpeg";
        // action
        public const string action_count = "NumActions";
        /// <summary>
        /// The {0} placeholder takes the zero-based position of the pair in the request list: i = 2
        /// gives "Action_2". The reply parser maps "Name_2=..." back to that same position.
        /// </summary>
        public const string action_number = "Action_{0}";
        public const string value_output = "Output";
        public const string value_input = "Input";
        // event
        public const string event_input = "Source_PIO";
        public const string event_motion = "Source_Motion";
        public const string event_alarmNumber = "nr";// seems to be undocumented
        /// <summary>
        /// The {0} placeholders here are filled by string.Format with a region number.
        /// </summary>
        public const string motion_region = "MotionRegion_{0}";
        public const string motion_level = "MotionLevel_{0}";
        public const string motion_disabled = "False";

        public const string value_on = "On";
        public const string value_off = "Off";
        public const string value_normal = "Normal";
        public const string value_inverted = "Inverted";
        public const string value_configure = "Configure";
        public const string value_mode_live = "live";
        public const string value_mpeg4 = "MPEG4";
        public const string value_h264 = "H_264";
        public const string value_h264_high = "H_264_HIGH";
        public const string value_mjpeg = "JPEG";
        public const string value_inputPinSource = "PIO";
        public const string value_motionSource = "MotionDetection";
        public const string value_action_http = "HTTP";
        public const string value_function_output = "UserOutput";
        public const string value_function_input = "AlarmTrigger";

        public const string value_serial_mode_raw = "S_RAW";
        #endregion Constants
    }
}
