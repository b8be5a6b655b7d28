/*
 * Gathers the string constants used by the driver: stream path names, the CGI paths chosen per
 * action, parameter names in the camera's dotted naming, yes/no values, and PTZ command words.
 * Names containing {0} are patterns that string.Format fills with an index.
 */
namespace SeldeTix
{
    using UnitDriverBase;

    using UnitDriverCommon;

    /// <summary>
    /// Contains some methods and properties to handle request and response code 
    /// </summary>
    public class EvderelMsgHelpers : MsgHelpers
    {
        /// <summary>
        /// The new modifier hides the MsgHelpers constants of the same name. Code that reads them
        /// through MsgHelpers still gets the base values.
        /// </summary>
        public new const string MjpegPath = "jpeg";

        public new const string H264Path = "h264";

        /// <summary>
        /// Filled with a stream number; for example, string.Format(H264PathNumber, 2) gives
        /// "h264_2".
        /// </summary>
        public new const string H264PathNumber = "h264_{0}";

#pragma warning disable 1591

        /// <summary>
        /// CGI paths relative to the camera's HTTP root. EvderelHttpRequestMsg picks one from the
        /// action.
        /// </summary>
        public const string PathBase = "cgi-bin/admin/param.cgi";

        /// <summary>
        /// Used for Reboot, which sends no query string.
        /// </summary>
        public const string PathRestart = "cgi-bin/admin/restart.cgi";

        /// <summary>
        /// PTZ requests send their values without percent-escaping.
        /// </summary>
        public const string PathPtzCommand = "cgi-bin/com/ptz.cgi";

        public const string PathPtzConfig = "cgi-bin/com/ptzconfig.cgi";

        public const string HttpEventServerUrlPath = "evderelevents";

        // Parameters used by the driver            
        public const string MacAddress = "Network.eth0.MACAddress";

        public const string ProductModelName = "Brand.ProdFullName";

        public const string VideoStreamResolutions = "Image.I0.Appearance.Resolution";

        public const string Disabled = "disable";

        /// <summary>
        /// The chosen server id matches the H0 segment of EventServerAddress.
        /// </summary>
        public const string HttpEventServerChosen = "H0";

        public const string EventServerAddress = "EventServers.HTTP.H0.Address";

        // Event server paramenter values
        public const string PropertyEnabled = "yes";

        /// <summary>
        /// "yes" and "no" match the text that AddValueParam writes for bool values.
        /// </summary>
        public const string PropertyDisabled = "no";

        // Create event on alarm action parameters
        public const string MotionEventServerEnabled = "Event.E1.Actions.A8.Enabled";

        public const string MotionEventServerSelected = "Event.E1.Actions.A8.Server";

        public const string MotionEventServerParameters = "Event.E1.Actions.A8.CustomParams";

        public const string MotionDetectionEnabled = "Event.E1.Enabled";

        /// <summary>
        /// The zone index fills {0}; zone 2 gives "Motion.M2.Enabled". The page retriever reads the
        /// same digit back from replies.
        /// </summary>
        public const string MotionZoneEnabled = "Motion.M{0}.Enabled";

        /// <summary>
        /// Unlike MotionZoneEnabled, these names are fixed to zone M0.
        /// </summary>
        public const string MotionZoneEventInterval = "Motion.M0.TimeInterval";

        public const string MotionZoneSamplingInterval = "Motion.M0.SamplingInterval";

        public const string MotionZoneSensitivity = "Motion.M0.Sensitivity";

        public const string MotionZoneDetectionLevel = "Motion.M0.DetectionLevel";

        public const string MotionZoneLeft = "Motion.M0.Left";

        public const string MotionZoneRight = "Motion.M0.Right";

        public const string MotionZoneTop = "Motion.M0.Top";

        public const string MotionZoneBottom = "Motion.M0.Bottom";

        public const string On = "on";

        public const string Off = "off";
        
        /// <summary>
        /// Same prefix that Serialize writes before each group name in List requests.
        /// </summary>
        public const string ParameterPrefix = "group=";

        public const string GuidPrefix = "guid=";

        // ----- PTZ ------
        public const string PtzSupported = "Properties.PTZ.PTZ";

        public const string PtzSupportedMatch = "P/T/Z cam";

        public const string PtzZoomFocusSupportedMatch = "Z/F cam";

        public const string PtzContinuousPanTilt = "continuouspantiltmove";

        public const string PtzContinuousZoom = "continuouszoommove";

        public const string PtzContinuousFocus = "continuousfocusmove";

        public const string PtzAbsolutePan = "pan";

        public const string PtzAbsoluteTilt = "tilt";

        public const string PtzAbsoluteZoom = "zoom";

        public const string PtzRelativePan = "rpan";

        public const string PtzRelativeTilt = "rtilt";

        public const string PtzRelativeZoom = "rzoom";

        public const string PtzQuery = "query";

        public const string PtzPosition = "position";

        public const string PtzAutoFocus = "autofocus";

        public const string PtzAutoFocusPush = "pushaf";

        public const string PtzGotoPreset = "gotoserverpresetno";

        public const string PtzSetPreset = "setserverpresetno";

        public const string PtzClearPreset = "removeserverpresetno";

#pragma warning restore 1591
    }
}
