using System;
using System.Xml.Serialization;

namespace UnitDriverCommon
{
    /// <summary>
    /// The kinds of entity in a unit's capability tree. Written by name in the messages' XML and in
    /// the *UnitConfiguration.xml files, so a member is never renamed; new members go at the end.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public enum EntityType
    {
        Unknown,
        Unit,
        VideoEncoder,
        VideoDecoder,
        VideoInput,
        VideoStream,
        MetadataStream,
        AudioEncoder,
        AudioDecoder,
        AudioFeed,
        AudioOutput,
        SerialPort,
        SerialSensor,
        InputPin,
        OutputPin,
        PtzMotor,
        UVP,
        NVR,
        Camera,
        File,
        VideoNotifier,
        VideoOutput,
    }

    /// <summary>
    /// The kind of an unsolicited OnEvent. New members go at the end.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public enum EventType
    {
        Unknown,
        GenericData,
        BetterAuthSchemeEvent,
        VideoImport,
        MotionDetected,
        AlarmInputPinChanged,
        VideoEncoderSignalChanged,
        CameraTampering,
        AudioAlarm,
        CAMERAOBJECTLEFT,
        CAMERAOBJECTREMOVED,
        FaceDetection,
        LineCrossing,
        ObjectEntered,
        ObjectExited,
        OBJECTAPPEARDISAPPEAR,
        FieldAppear,
        FieldDisappear,
        INTRUSIONDETECTED,
        LOITERING,
        FirmwareUpgradeStatus,
        StringEvent,
        StreamVideoInfoChanged,
        PlaybackStartOrResumed,
        PlaybackStartTimeChanged,
        PlaybackTimeBoundChange,
        PlaybackStreamInfo,
        SendSequenceData,
        DownloadEnded,
    }

    /// <summary>
    /// The command a SendCommand carries. New members go at the end.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public enum CommandType
    {
        Unknown,
        Generic,
        OnUnitReady,
        OnUnitPing,
        OnUnitReboot,
        OnShowIdentify,
        OnFullStreamStart,
        OnFullStreamStop,
        OnStreamUriRequest,
        OnKeyFrameRequest,
        OnGetStreamBitmapHeader,
        OnSerialDataSend,
        OnAudioDataSend,
        OnOutputTrigger,
        OnInputPinPoll,
        OnUnitPanLeft,
        OnUnitPanRight,
        OnUnitTiltUp,
        OnUnitTiltDown,
        OnUnitTiltUpLeft,
        OnUnitTiltUpRight,
        OnUnitTiltDownLeft,
        OnUnitTiltDownRight,
        OnUnitZoomIn,
        OnUnitZoomOut,
        OnUnitFocusNear,
        OnUnitFocusFar,
        OnUnitIrisOpen,
        OnUnitIrisClose,
        OnUnitStopPTZ,
        OnUnitContinuousPTZ,
        OnUnitPanTo,
        OnUnitZoomTo,
        OnAbsoluteMove,
        OnUnitGotoAbsolutePosition,
        OnUnitGetCurrentPosition,
        OnUnitSetPresetPosition,
        OnUnitGotoPresetPosition,
        OnUnitGotoPresetPositionByToken,
        OnUnitDeletePresetPosition,
        OnUnitStartPTZPattern,
        OnUnitStopPTZPattern,
        OnUnitStartPTZPatrol,
        OnUnitStopPTZPatrol,
        OnUnitResetPTZ,
        OnUnitSetPTZFocus,
        OnUnitStartAutofocus,
        OnUnitStopAutofocus,
        OnPlaybackStart,
        OnPlaybackStop,
        OnPlaybackPause,
        OnPlaybackSeek,
        OnPlaybackFastForward,
        OnPlaybackRewind,
        OnPlaybackSkipForward,
        OnPlaybackSkipBackward,
        OnPlaybackGetTimelineBounds,
        OnPlaybackClipExport,
        StartPanTilt,
        StopPanTilt,
        StartZoom,
        StopZoom,
        StartFocus,
        StopFocus,
        StartIris,
        StopIris,
        GoToRelativePosition,
        GoToHomePosition,
        SetAux,
        ClearAux,
        MemorizePattern,
        StopRecordingPattern,
        ClearPattern,
        SpecificCommand,
        ShowPTZMenu,
        HidePTZMenu,
        MenuUp,
        MenuDown,
        MenuLeft,
        MenuRight,
        MenuEnter,
        Cancel,
        PtzFlip,
        ACTIVATE_AUTONOMOUS_SCAN,
        DEACTIVATE_AUTONOMOUS_SCAN,
        START_AUTO_PAN_SCAN,
        STOP_AUTO_PAN_SCAN,
        START_AUTO_FLIP,
        STOP_AUTO_FLIP,
        AUTO_STOP,
        AutoFocus,
        OneShotAutoFocus,
        AutoIris,
        ManualIris,
        ZoomLongtermPan,
        ZoomLongtermTilt,
        ZoomLongtermZoom,
        AbsoluteZoom,
        RelativeZoom,
        Save,
        Continous,
        Shift,
        ClearAllTour,
        StartTour,
        StartSwing,
        GetPtzCaps,
        GetDeviceEntityCaps,
        QueryEvent,
        QuerySequence,
        InitReverseQuerySequenceCmd,
        QueryReverseSequenceCmd,
        UnitPlaybackQueryJumps,
        SyncPlayback,
        OmnicastQuery,
        OpenSequence,
        OpenReplay,
        AbortSequence,
        START_STATIC_PLAYBACK,
        START_TIMELINE_PLAYBACK,
        START_EVENTLINE_PLAYBACK,
        START_DEFAULT_PLAYBACK,
        CONFiGURE_RECORDING,
        GET_RECORDING_STATUS,
        START_RECORDING,
        STOP_RECORDING,
    }

    /// <summary>
    /// The command a SendDiscoveryCommand carries. New members go at the end.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public enum DiscoveryCommandType
    {
        Unknown,
        StartDiscovery,
        StopDiscovery,
        RebootUnit,
        ChangeIP,
        ParamThatCannotBeSetSynchronously,
        DriverCommand,
        Probe,
        Harvest,
        UserInput,
        DoDiscoverySync,
    }

    /// <summary>
    /// The kind of an OnDiscoveryEvent. New members go at the end.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public enum DiscoveryEventType
    {
        Unknown,
        UnitDiscovered,
        DiscoveryCompleted,
    }

    /// <summary>
    /// Whether a value in a ParamValuePairResponse was taken.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public enum ValueStatus
    {
        OK,
    }

    /// <summary>
    /// The code a PTZ specific command carries, read from an integer parameter of the command and
    /// cast to this enum. Values start at 1, so a missing or zero code matches no member. New
    /// members go at the end with the next number.
    /// </summary>
    public enum PTZSpecificCommandCode
    {
        AutoFocusOn = 1,
        AutoFocusOff = 2,
        AutoIrisOn = 3,
        AutoIrisOff = 4,
        OneShotAutoFocus = 5,
        StartAutoRun = 6,
        StopAutoRun = 7,
        FocusNear = 8,
        FocusFar = 9,
        IrisOpen = 10,
        IrisClose = 11,
        Focus = 12,
        Iris = 13,
        Zoom = 14,
        Aperture = 15,
        PtzLockCode = 16,
        PtzUnlockCode = 17,
    }

    /// <summary>
    /// The class of a discovered unit. Sent as its name (ToString) in a discovery event parameter,
    /// so a member is never renamed; new members go at the end.
    /// </summary>
    public enum ExtensionUnitClass
    {
        NONE,
        Device,
        Media,
        PTZCamera,
        VideoSource,
        ONVIF,
        ONVIF_PTZ,
    }

    /// <summary>
    /// The SSL status of a discovered unit. Sent as its name (ToString) in a discovery event
    /// parameter, so a member is never renamed; new members go at the end.
    /// </summary>
    public enum ExtensionSslStatus
    {
        NotSupported,
        Required,
    }
}
