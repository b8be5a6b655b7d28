#pragma warning disable 1591

namespace NextivaWS {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MediaStreamQuality", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum MediaStreamQuality {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Low = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Full = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Best = 2,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NextivaWSFaultType", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum NextivaWSFaultType {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplicationAccessDenied = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AccessDenied = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AuthenticationFailed = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BookmarkPostTimeCannotBeInFuture = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CameraNotPTZ = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CannotDeleteBookmarkCreatedByOtherUser = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_CallerDoesNotHaveAUserSession = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_MaximumSiteBandwidthReached = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_MaximumUserBandwidthReached = 8,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_MaximumPassthroughSessionsReached = 9,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_MaximumTranscodedSessionsReached = 10,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_AudioNotAvailable = 11,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_MediaGatewayServiceNotPresent = 12,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_NoMediaGatewayAvailable = 13,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_VideoLanCapacityThresholdReached = 14,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MediaLoad_Error = 15,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToAddBookmark = 16,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToArchiveBookmark = 17,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToDeleteBookmark = 18,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeneralError = 19,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImageNotFound = 20,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidArgument = 21,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidPTZPanPosition = 22,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidPTZSpeed = 23,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidPTZTiltPosition = 24,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidPTZZoomPosition = 25,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NextivaServiceCannotBeReached = 26,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoCameraRights = 27,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoClipsFound = 28,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PTZAccessDenied = 29,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PTZIsLocked = 30,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PTZPriorityTooLow = 31,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PTZCommandFailure = 32,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PTZCommandTimeout = 33,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PTZCommandNotSupported = 34,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerConnectionFailedForVideoQuery = 35,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SiteMismatch = 36,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TooManyRemoteUsers = 37,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrustNotEstablished = 38,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UndefinedConnectionMode = 39,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnknownConnectionError = 40,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ValidationAlreadyExists = 41,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ValidationPropertyMaximumValue = 42,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ValidationPropertyMinimumValue = 43,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WebSessionIsInvalidOrNotFound = 44,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToDeleteWorkspace = 45,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToSaveWorkspace = 46,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToGetWorkspaceBasicInfo = 47,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToGetWorkspaceInfo = 48,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PtzCapabilities", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum PtzCapabilities : ulong {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PanWithoutSpeed = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PanWithSpeed = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetPanSpeed = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetPanSpeed = 8,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AutoPan = 16,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TiltWithoutSpeed = 32,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TiltWithSpeed = 64,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetTiltSpeed = 128,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetTiltSpeed = 256,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ZoomWithoutSpeed = 512,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ZoomWithSpeed = 1024,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetZoomSpeed = 2048,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetZoomSpeed = 4096,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FocusWithoutSpeed = 8192,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FocusWithSpeed = 16384,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetFocusSpeed = 32768,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetFocusSpeed = 65536,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetAutoFocusMode = 131072,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IrisWithoutSpeed = 262144,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IrisWithSpeed = 524288,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetIrisSpeed = 1048576,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetIrisSpeed = 2097152,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetAutoIrisMode = 4194304,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GoToPreset = 8388608,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetPreset = 16777216,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClearPreset = 33554432,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetNbOfSupportedPresets = 67108864,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RecordPattern = 134217728,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RunPattern = 268435456,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StopRunningPattern = 536870912,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClearPattern = 1073741824,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetNbOfSupportedPatterns = 2147483648,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuOn = 4294967296,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuOff = 8589934592,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuLeft = 17179869184,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuRight = 34359738368,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuUp = 68719476736,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuDown = 137438953472,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuEnter = 274877906944,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuPrevious = 549755813888,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MenuNext = 1099511627776,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetAuxiliary = 2199023255552,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClearAuxiliary = 4398046511104,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetAuxiliaryState = 8796093022208,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetNbOfSupportedAuxiliaries = 17592186044416,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllStop = 35184372088832,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlipCamera180Degrees = 70368744177664,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetCameraToHomePosition = 140737488355328,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetCameraPosition = 281474976710656,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SetCameraPosition = 562949953421312,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RebootPtzCamera = 1125899906842624,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CombinedPanTilt = 2251799813685248,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Passthrough = 4503599627370496,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PtzFeature", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum PtzFeature {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Iris = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Focus = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AutoPan = 2,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PtzFeatureModes", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum PtzFeatureModes {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Off = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ON = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Auto = 2,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PtzMenuCommand", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum PtzMenuCommand {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Show = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hide = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Up = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Down = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Left = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Right = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Enter = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Next = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Previous = 8,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PtzOperation", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum PtzOperation {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PanRight = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PanLeft = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TiltUp = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TiltDown = 8,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ZoomTele = 16,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ZoomWide = 32,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FocusNear = 64,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FocusFar = 128,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IrisOpen = 256,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IrisClose = 512,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllStop = 1024,
    }
}
#pragma warning restore 1591
