/*
 * Enumerations that name the parts of a request: the CGI group, the action, the parameter names
 * that SunapiParamsMap turns into text keys, and the submenu. Each member has an explicit number,
 * and newer members are appended after the highest existing value, so the values already in use
 * keep their meaning.
 */
using SunapiCommon.Http;
using System;

namespace SunapiCommon.Http
{
    // Input path/querystring of Submenu
    public enum SunapiMsgCgi
    {
        System = 0,
        Network = 1,
        Security = 2,
        Video = 3,
        Image = 4,
        Server = 5,
        EventRules = 6,
        EventSource = 7,
        EventStatus = 8,
        PtzConfig = 9,
        PtzControl = 10,
        Recording = 11,
        Sdk = 12,
        Media = 13,
        Io = 14,
        // Names the drivers use, added with the next numbers.
        ImageEnhancements = 15,
        /// <summary>
        /// ImageEnhancements also exists in SunapiMsgSubmenu, at 20; the two members are unrelated
        /// values of different enums.
        /// </summary>
        Option = 16,
        LocalOutputCgi = 17
    }

    // Based on Action
    public enum SunapiMsgAction
    {
        /// <summary>
        /// View here is 0, while SunapiMsgParam.View is 108; the enums share some names but not
        /// numbers, so converting between them has to go by name, since casting the integer lands
        /// on an unrelated member.
        /// </summary>
        View = 0,
        Set = 1,
        Control = 2,
        Update = 3,
        Add = 4,
        Install = 5,
        Remove = 6,
        Memorize = 7,
        Monitor = 8,
        MonitorDiff = 9,
        UpdateRequest = 10,
        ViewParam = 11,
    }


    /// <summary>
    /// Each member is a key into SunapiParamsMap, whose GetUnitString returns its text name;
    /// members with X or Y in their names map to templates with {0} and {1} slots that are filled
    /// with String.Format, e.g. Channel_X_DetectionType with 3 gives "Channel.3.DetectionType".
    /// </summary>
    public enum SunapiMsgParam
    {        
        ReturnValue = 0,
        ErrorCode = 1,
        ErrorDetails = 2,
        Attributes = 3,
        ModelName = 4,
        MacAddress = 5,
        FirmwareVersion = 6,
        DeviceType = 7,
        Channel = 8,
        AudioInputEnable = 9,
        Bitrate = 10,
        BitrateControl = 11,
        Compression = 12,
        DecodingType = 13,
        EncodingType = 14,
        EventProfile = 15,
        FrameRate = 16,
        Gain = 17,
        GovLength = 18,
        MediaType = 19,
        MulticastAddress = 20,
        MulticastEnabled = 21,
        MulticastPort = 22,
        Name = 23,
        Profile = 24,
        RecordProfile = 25,
        Resolution = 26,
        RtspOverHttp = 27,
        StreamType = 28,
        TransportProtocol = 29,
        Uri = 30,
        /// <summary>
        /// Unlike the plain EncodingType, RecordProfile and EventProfile members above, this group
        /// maps to names that start with a "Channel.{0}" prefix, so each needs a value for slot 0.
        /// </summary>
        Channel_X_EncodingType = 31,
        Channel_X_NetworkProfile = 32,
        Channel_X_RecordProfile = 33,
        Channel_X_EventProfile = 34,

        H264_General_X_MaxFPS = 35,
        H264_General_X_MaxCBR = 36,
        H264_General_X_MinCBR = 37,
        H264_General_X_MaxVBR = 38,
        H264_General_X_MinVBR = 39,
        Mjpeg_General_X_MaxFPS = 40,
        Mjpeg_General_X_MaxCBR = 41,
        Mjpeg_General_X_MinCBR = 42,
        Mjpeg_General_X_MaxVBR = 43,
        Mjpeg_General_X_MinVBR = 44,
        Mpeg4_General_X_MaxFPS = 45,
        Mpeg4_General_X_MaxCBR = 46,
        Mpeg4_General_X_MinCBR = 47,
        Mpeg4_General_X_MaxVBR = 48,
        Mpeg4_General_X_MinVBR = 49,
        /// <summary>
        /// WiseStreamMode and Mode are separate members, but both map to the same text, "Mode", in
        /// SunapiParamsMap.
        /// </summary>
        WiseStreamMode = 50,
        DetectionType = 51,
        Sensitivity = 52,
        MaxObjectSize = 53,
        MinObjectSize = 54,
        MaxObjectSizeInPixels = 55,
        MinObjectSizeInPixels = 56,
        RoiIndex = 57,
        RoiMode = 58,
        RoiCoordinate = 59,
        Channel_X_DetectionType = 60,
        Channel_X_Sensitivity = 61,
        Channel_X_MaxObjectSize = 62,
        Channel_X_MinObjectSize = 63,
        Channel_X_MaxObjectSizeInPixels = 64,
        Channel_X_MinObjectSizeInPixels = 65,
        Channel_X_RoiIndex = 66,
        Channel_X_RoiMode = 67,
        Channel_X_Roi_Y_Coordinate = 68,
        AlarmInputState = 69,
        Channel_X_EventType = 70,
        Periodicity = 71,
        Pan = 72,
        Tilt = 73,
        Zoom = 74,
        NormalizedSpeed = 75,
        Focus = 76,
        IrisFno = 77,
        IrisMode = 78,
        PIrisMode = 79,
        PIrisPosition = 80,
        Query = 81,
        Continuous = 82,
        Preset = 83,
        SetPreset = 84,
        ClearPreset = 85,
        Mode = 86,
        Trace = 87,
        Group = 88,
        AuxState = 89,
        ActivationTime = 90,
        AutoPanSpeed = 91,
        AutoPanTiltAngle = 92,
        Tour = 93,
        SwingMode = 94,
        SimpleFocus = 95,
        DISEnable = 96,
        AlarmOutputIdleState = 97,
        AlarmOutputState = 98,
        Type = 99,
        FromDate = 100,
        ToDate = 101,
        ChannelIDList = 102,
        TotalCount = 103,
        Recording_StartTime = 104,
        Recording_EndTime = 105,
        Recording_Type = 106,
        // Names the drivers use, added with the next numbers. View and OptionStatus have no
        // entry in SunapiParamsMap.Init.
        SystemSerialNumber = 107,
        View = 108,
        OptionStatus = 109,
        LocalOutput = 110,
        LocalOutputSensor = 111
    }

    public enum SunapiMsgSubmenu
    {
        AlarmInput = 0,
        AlarmOutput = 1,
        AudioInput = 2,
        AudioOutput = 3,
        DeviceInfo = 4,
        VideoAnalysis = 5,
        VideoCodecInfo = 6,
        VideoProfile = 7,
        VideoProfilePolicy = 8,
        /// <summary>
        /// Query and Continuous also exist in SunapiMsgParam, at 81 and 82, so casting a value from
        /// one enum to the other by number picks a different member.
        /// </summary>
        Query = 9,
        Absolute = 10,
        Relative = 11,
        Continuous = 12,
        Preset = 13,
        Trace = 14,
        Group = 15,
        Camera = 16,
        Focus = 17,
        Aux = 18,
        StreamUri = 19,
        ImageEnhancements = 20,
        EventStatus = 21,
        Home = 22,
        Timeline = 23,
        Power = 24,
        AutoRun = 25,
        WiseStream = 26,
        DigitalImageStabilization = 27,
        LocalOutput = 28,
        VideoEncoderProfile = 29
    }
}
