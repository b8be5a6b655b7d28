/*
 * Names the request actions and the parameters used to build requests to the unit and to look up
 * values in its replies. Connecting uses the List action with MacAddress.
 */
namespace SeldeTix
{
    public enum EvderelMsgAction
    {
        /// <summary>
        /// As the zero value, this is what an uninitialised EvderelMsgAction holds.
        /// </summary>
        NoAction,
        List,
        Update,
        Add,
        Remove,
        Reboot,
        Ptz,
        PtzConfig
    }

    public enum EvderelMsgParam
    {
        /// <summary>
        /// As the zero value, Unknown is the default for an unset parameter field.
        /// </summary>
        Unknown,
        MacAddress,
        ProductModelName,
        VideoStreamResolutions,
        EventHttpServerUrl,
        MotionEventHttpServerEnabled,
        MotionEventHttpServerSelected,
        MotionEventHttpServerParameters,
        MotionDetectionEnabled,
        MotionZoneEnabled,
        MotionZoneEventInterval,
        MotionZoneSamplingInterval,
        MotionZoneSensitivity,
        MotionZoneThreshold,
        MotionZoneLeft,
        MotionZoneRight,
        MotionZoneTop,
        MotionZoneBottom,
        PtzSupported,
        PtzContinuousPanTilt,
        PtzContinuousZoom,
        PtzContinuousFocus,
        PtzAbsolutePan,
        PtzAbsoluteTilt,
        PtzAbsoluteZoom,
        PtzRelativePan,
        PtzRelativeTilt,
        PtzRelativeZoom,
        PtzQuery,
        PtzAutoFocus,
        PtzSetPreset,
        PtzGotoPreset,
        PtzClearPreset
    }
}
