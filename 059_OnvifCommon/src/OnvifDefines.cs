namespace OnvifCommon
{
    /// <summary>
    /// Protocol constants: service namespaces and paths, fault subcodes, PTZ space URIs and profile
    /// naming parts.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Ptz", Justification = "Onvif starts off with lower case but it does not work.")]
    public static class OnvifDefines
    {
        #region ONVIF Service Namespaces

        public const string ServiceNamespace_Search = "http://www.onvif.org/ver10/search/wsdl";
        public const string ServiceNamespace_Replay = "http://www.onvif.org/ver10/replay/wsdl";
        public const string ServiceNamespace_Ptz = "http://www.onvif.org/ver20/ptz/wsdl";
        public const string ServiceNamespace_Device = "http://www.onvif.org/ver10/device/wsdl";
        public const string ServiceNamespace_Media1 = "http://www.onvif.org/ver10/media/wsdl";
        public const string ServiceNamespace_Media2 = "http://www.onvif.org/ver20/media/wsdl";
        public const string ServiceNamespace_Imaging = "http://www.onvif.org/ver20/imaging/wsdl";
        public const string ServiceNamespace_DeviceIO = "http://www.onvif.org/ver10/deviceIO/wsdl";
        public const string ServiceNamespace_Events = "http://www.onvif.org/ver10/events/wsdl";
        #endregion

        #region ONVIF ServicePath

        /// <summary>
        /// Appended to the host and optional port in BuildDeviceServiceAddress; changing it changes
        /// the address of every device.
        /// </summary>
        public const string ServicePath_Device = "/onvif/device_service";
        public const string ServicePath_Media = "/onvif/media_service";
        public const string ServicePath_Ptz = "/onvif/ptz_service";



        #endregion

        #region ONVIF Special Values

        /// <summary>
        /// Capability name as it appears in the device's service capabilities.
        /// </summary>
        public const string ServiceCapability_HttpFirmwareUpgrade = "HttpFirmwareUpgrade";

        public const string PtzMotor_ZoomDirection_Tele = "tele";
        public const string PtzMotor_ZoomDirection_Wide = "wide";

        public const string PtzMotor_Focus_Near = "near";
        public const string PtzMotor_Focus_Far = "far";

        public const string PtzMotor_Iris_Open = "open";
        public const string PtzMotor_Iris_Close = "close";

        /// <summary>
        /// Prefix for names of presets created by the driver.
        /// </summary>
        public const string PtzMotor_PresetName_Prefix = "Omni";

        #endregion

        #region ONVIF Fault Codes

        // These values are from ONVIF Core spec section 5.12 and section 5.14 (Table 2 and 3)
        // The descriptions are from the ONVIF Device Management section 5.2.2.3 Error Behavior as these are generalized descriptions

        /// <summary>
        /// Fixed profile cannot be deleted.
        /// </summary>
        public const string FaultCodes_DeletionOfFixedProfile = "DeletionOfFixedProfile";

        /// <summary>
        /// The requested profile does not exist or is not a NVT profile.
        /// </summary>
        public const string FaultCodes_NoProfile = "NoProfile";

        /// <summary>
        /// Maximum Number of Profiles reached.
        /// </summary>
        public const string FaultCodes_MaxNVTProfiles = "MaxNVTProfiles";

        /// <summary>
        /// The requested profile token already exists.
        /// </summary>
        public const string FaultCodes_ProfileExists = "ProfileExists";

        /// <summary>
        /// No Token - The notification topic is not supported
        /// </summary>
        public const string FaultCodes_NoToken = "NoToken";

        /// <summary>
        /// Move in progress, goto home not started.
        /// </summary>
        public const string FaultCodes_MovingPTZ = "MovingPTZ";

        /// <summary>
        /// Maximum number of supported presets reached. preset cannot be set.
        /// </summary>
        public const string FaultCodes_TooManyPresets = "TooManyPresets";

        /// <summary>
        /// No home position supported on the device.
        /// </summary>
        public const string FaultCodes_NoHomePosition = "NoHomePosition";

        /// <summary>
        /// Sender not authorized.
        /// </summary>
        public const string FaultCodes_NotAuthorized = "NotAuthorized";
        /// <summary>
        /// Compared by name against SOAP fault subcodes, so values must match the device's text
        /// exactly.
        /// </summary>
        public const string FaultCodes_ActionNotSupported = "ActionNotSupported";

        public const string FaultCodes_ResourceProblem = "ResourceProblem";

        /// <summary>
        /// Invalid PTZ Pan, Tilt or Zoom Position.
        /// </summary>
        public const string FaultCodes_InvalidPosition = "InvalidPosition";

        /// <summary>
        /// The auxiliary operation activation failed.
        /// </summary>
        public const string FaultCodes_ActivationFailed = "ActivationFailed";

        /// <summary>
        /// Username/password check failed or username token replay detected.
        /// </summary>
        public const string FaultCodes_FailedAuthentication = "FailedAuthentication";

        /// <summary>
        /// Invalid security token
        /// </summary>
        public const string FaultCodes_InvalidSecurityToken = "InvalidSecurityToken";

        /// <summary>
        /// Message is invalid or security token is not allowed.
        /// </summary>
        public const string FaultCodes_InvalidSecurity = "InvalidSecurity";

        /// <summary>
        /// Unsupported hashing algorithm requested.
        /// </summary>
        public const string FaultCodes_UnsupportedAlgorithm = "UnsupportedAlgorithm";

        /// <summary>
        /// Unsupported security token format
        /// </summary>
        public const string FaultCodes_UnsupportedSecurityToken = "UnsupportedSecurityToken";

        /// <summary>
        /// Insufficient credentials to perform the requested operation.
        /// </summary>
        public const string FaultCodes_OperationProhibited = "OperationProhibited";

        /// <summary>
        /// Username token supplied for remote administration is not found.
        /// </summary>
        public const string FaultCodes_SecurityTokenUnavailable = "SecurityTokenUnavailable";

        #endregion

        /// <summary>
        /// ISO 8601 duration of zero, used here to mean no timeout.
        /// </summary>
        public const string Timeout_Infinite = "PT0S";

        /// <summary>
        /// Supported audio sample rates in Hz, in ascending order.
        /// </summary>
        public static readonly int[] AudioSampRate = { 8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000 };
        #region Profile Defines

        /// <summary>
        /// Profile names are assembled from these parts; changing them stops profiles created
        /// earlier from being recognized by name.
        /// </summary>
        public const string Profile_NamePrefix = "OmniV4";
        public const string Profile_InputPrefix = "I";
        public const string Profile_OutputPrefix = "O";
        public const string Profile_ChannelPrefix = "C";
        public const string Profile_StreamPrefix = "S";
        public const string Profile_AudioNameSuffix = "Audio";
        public const string Profile_MetadataSuffix = "Met";
        #endregion

        #region PTZ Position Space URIs

        // Discussion with ONVIF: http://forum.onvif.org/index.php?topic=6683.0
        // The Absolute PTZ Move command may also refer to different position spaces, within its request structure.
        // All implementations need to support the two position spaces for generic pan/tilt/zoom space defined in ver10/tptz.wsdl :

        public const string PositionSpace_PanTiltGenericPosition = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/PositionGenericSpace";
        /// <summary>
        /// Spherical pan/tilt position space in degrees, as opposed to the generic normalized space
        /// above.
        /// </summary>
        public const string PositionSpace_PanTiltSphericalPosition = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/SphericalPositionSpaceDegrees";
        public const string PositionSpace_ZoomGenericPosition = "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionGenericSpace";
        /// <summary>
        /// Zoom position expressed in millimeters of focal length.
        /// </summary>
        public const string PositionSpace_ZoomMillimeterPosition = "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionSpaceMillimeter";

        #endregion

        #region PTZ Translation Space URIs

        /// <summary>
        /// Translation spaces are for relative moves, while the position spaces above are for
        /// absolute moves.
        /// </summary>
        public const string PositionSpace_PanTiltGenericTranslation = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/TranslationGenericSpace";
        public const string PositionSpace_PanTiltSphericalTranslation = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/SphericalTranslationSpaceDegrees";
        public const string PositionSpace_ZoomGenericTranslation = "http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationGenericSpace";
        public const string PositionSpace_ZoomMillimeterTranslation = "http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationSpaceMillimeter";

        #endregion
    }

}
