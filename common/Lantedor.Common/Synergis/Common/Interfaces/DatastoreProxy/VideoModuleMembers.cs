// Members of the directory interfaces that the video client module (054) calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOEntity
    {
        /// <summary>True when the entity (a role, a unit, a camera) is online.</summary>
        bool Running { get; }

        /// <summary>The number users give the entity (keyboards and monitors call it by it); null when it has none.</summary>
        int? LogicalID { get; }

        /// <summary>The kind of entity within its type (a camera's <see cref="CameraType"/> as a number).</summary>
        int SubType { get; }

        /// <summary>True when the user may not change the entity (it belongs to another system).</summary>
        bool IsReadOnly { get; }
    }

    public partial interface IBOCamera
    {
        Guid Unit { get; }
        CameraType CameraSubType { get; set; }
        bool IsSequence { get; }
        bool IsWearableCamera { get; }
        bool IsNative { get; }
        bool IsPluginCamera { get; }
        ExternalSystemType OriginalExternalSystemType { get; }
        Guid OmnicastCameraGuid { get; }
        TimeZoneInfo TimeZone { get; }
        double Latitude { get; }
        double Longitude { get; }
        TimeSpan FederationUserViewingLimitation { get; }
        SignalState SignalState { get; }

        /// <summary>The camera's streams by their usage (live, recording, ...).</summary>
        IDictionary<StreamUsage, Guid> StreamUsages { get; }
        /// <summary>The camera's archived streams (one per archiver recording it).</summary>
        List<Guid> ArchivedStreams { get; }
        IList<MetadataStreamInfo> MetadataStreams { get; }
        /// <summary>The recording state of the camera on each role (archiver, auxiliary archiver) that records it.</summary>
        IDictionary<Guid, RecordingState> OwnersRecordingStates { get; }
        Guid AudioStreamIn { get; set; }
        Guid AudioStreamOut { get; set; }

        bool IsPlaybackCapabilitiesSupported(CameraPlaybackCapabilties capabilities);
        void StartRecording();
        void StopRecording();
        /// <summary>Asks the camera's archivers to record for the length given (zero: until stopped) on behalf of the
        /// target (a user or device, or none); true when the request was taken.</summary>
        bool StartRecording(TimeSpan length, Lantedor.Archiver.Entities.Entities.RecordingInitiator initiator, Guid target);
        /// <summary>Withdraws the target's recording request.</summary>
        void StopRecording(Guid target);
        void AddBookmark(string message, DateTime time, bool isPlayback);
        IBlockCameraInfo BlockCameraInfo { get; }
        /// <summary>Lifts the blocking of the camera's video between the two times, at the user's blocking level.</summary>
        void Unblock(DateTime start, DateTime end, int userBlockingLevel);
        List<IDigitalZoomPreset> DigitalZoomPresets { get; set; }

        PTZCapabilitiesXml PTZCapabilities { get; set; }
        /// <summary>The analog PTZ protocol (its legacy id) of the camera.</summary>
        int PtzProtocol { get; set; }
        int PtzAddress { get; set; }
        Guid PtzSerialPortId { get; set; }
        bool IsPtzDisabledByUser { get; set; }
        /// <summary>The PTZ coordinates' calibration, as XML.</summary>
        string PtzSpecificConfig { get; set; }
        string PtzGetPresetName(int preset);
        string PtzGetPatternName(int pattern);
        string PtzGetPresetTourName(int presetTour);
        string PtzGetAuxName(int aux);
        void PtzSetPresetName(int preset, string name);
        void PtzSetPatternName(int pattern, string name);
        void PtzSetPresetTourName(int presetTour, string name);
        void PtzSetAuxName(int aux, string name);
        void StartPattern(int pattern);
        void StartPresetTour(int presetTour);
        void StopPresetTour();
        /// <summary>The camera's lens (a dewarped fisheye or panomorph lens); null for a plain lens.</summary>
        Lantedor.VideoSurveillance.Common.ILens Lens { get; set; }
        /// <summary>The commands the camera's encoder supports beside the standard ones (054's tile menu); empty when none.</summary>
        System.Collections.Generic.IEnumerable<IEncoderCommandInfo> SupportedEncoderCommands { get; }
        /// <summary>Sends one of the encoder's own commands to the camera.</summary>
        void LaunchEncoderCommand(uint commandIdentifier);
    }

    public partial interface IBOVideoUnit
    {
        Guid ExtensionId { get; }
        string Manufacturer { get; }
        string Model { get; }
        string FirmwareVersion { get; }
        string SerialNumber { get; }
        PhysicalAddress PhysicalAddress { get; }
        string IPAddress { get; set; }
        IPAddress SubnetMask { get; set; }
        IPAddress Gateway { get; set; }
        string HostName { get; set; }
        bool Dhcp { get; set; }
        int CommandPort { get; set; }
        int SecureCommandPort { get; set; }
        int DiscoveryPort { get; set; }
        bool SecureConnection { get; set; }
        string Username { get; set; }
        SecureString Password { get; set; }
        bool UseDefaultCredentials { get; set; }
        string WebPage { get; }
        string XmlConfig { get; set; }
        string XmlCapabilities { get; }
        VideoUnitCapabilities VideoUnitCapabilities { get; }
        bool SupportsSSL { get; }
        bool SupportsAudio { get; }
        bool SupportsReboot { get; }
        bool SupportsIdentify { get; }
        bool SupportsFirmwareUpgrade { get; }
        bool SupportsChangeIP { get; }
        bool SupportsChangeCommandPort { get; }
        bool SupportsChangeDiscoveryPort { get; }
        /// <summary>The unit's cameras.</summary>
        List<Guid> Cameras { get; }
        /// <summary>The unit's devices (encoders, inputs, outputs, serial ports).</summary>
        List<Guid> Devices { get; }
        /// <summary>The entities reached through the unit on the network.</summary>
        IEnumerable<Guid> NetworkChildren { get; }
        /// <summary>The unit's devices as the unit lists them (with those that have no entity).</summary>
        List<Lantedor.Synergis.Common.Interfaces.Unit.IUnitDeviceInfo> UnitDeviceInfos { get; set; }
    }

    public partial interface IBOVideoEncoderDevice
    {
        VideoEncoderCapabilities Capabilities { get; }
        VideoEncoderImagingCapabilities ImagingCapabilities { get; }
        int InputNumber { get; }
        bool EncryptionEnabled { get; }
        VideoSignalRate VideoSignalRate { get; set; }
        string XmlConfig { get; set; }
        string XmlCapabilities { get; }
        /// <summary>The encoder's video streams.</summary>
        List<Guid> Streams { get; }
        int DefaultBrightness { get; }
        int DefaultContrast { get; }
        int DefaultHue { get; }
        int DefaultSaturation { get; }
        SettingMode ImageStabilizationMode { get; set; }
        int ImageStabilizationLevel { get; set; }
        SettingMode SupportedBacklightCompensationModes { get; }
        SettingMode SupportedImageStabilizationModes { get; }
        SettingMode SupportedIrCutFilterModes { get; }
        SettingMode SupportedWhiteBalanceModes { get; }
        SettingMode SupportedWideDynamicRangeModes { get; }
        /// <summary>The motion detection settings of the encoder, by the schedule they apply in.</summary>
        IDictionary<Guid, IMotionDetection> MotionDetections { get; }
        void UpdateMotionDetectionSchedule(Guid schedule, IMotionDetection motionDetection);
        void RemoveMotionDetectionSchedule(Guid schedule);
        /// <summary>The picture settings of the encoder, by the schedule they apply in.</summary>
        IDictionary<Guid, VideoAttributes> VideoAttributesSchedules { get; }
        void UpdateVideoAttributesSchedule(Guid schedule, VideoAttributes attributes);
        void RemoveVideoAttributesSchedule(Guid schedule);
    }

    public partial interface IBOVideoStream
    {
        bool IsPresent { get; }
        VideoCompressionAlgorithm VideoCompressionAlgorithm { get; }
        MotionDetectionCapabilities MotionDetectionCapabilities { get; }
        int MotionDetectionDefaultSensitivity { get; }
        int MotionDetectionMaximumZoneNumber { get; }
        MotionDetectionAnalyticsCapabilities CameraApplicationAnalyticsCapabilities { get; }
    }

    public partial interface IBOAnalogMonitor
    {
        /// <summary>The analog monitor device (a decoder output) the monitor shows on.</summary>
        Guid Device { get; }
        Guid Unit { get; }
        Guid AudioStreamIn { get; set; }
        Guid AudioStreamOut { get; set; }
        StreamUsage StreamUsageConnection { get; set; }
        /// <summary>The entity shown on the monitor (a camera, a sequence).</summary>
        Guid ConnectedEntity { get; }
        /// <summary>The alarm shown on the monitor; empty when none.</summary>
        Guid ConnectedAlarmId { get; }
        uint ConnectedAlarmInstance { get; }
        AlarmState ConnectedAlarmState { get; }
        /// <summary>The camera the sequence shown on the monitor is at.</summary>
        Guid ConnectedSequenceCurrentEntity { get; }
        bool IsSequenceRunning { get; }
        void DisplayOnMonitor(Guid entity);
        void RemoveFromMonitor();
        void PlaySequenceOnMonitor();
        void PauseSequenceOnMonitor();
        void NextCameraSequenceOnMonitor();
        void PreviousCameraSequenceOnMonitor();
        void SelectCameraFromSequenceOnMonitor(Guid camera);
    }

    public partial interface IBOAnalogMonitorDevice : IBOEntity
    {
        StreamConnectionType SupportedConnection { get; }
        StreamConnectionType ConfiguredConnection { get; set; }
        VideoSignalRate VideoSignalRate { get; set; }
        int UdpPort { get; set; }
        bool DisplayCameraName { get; set; }
        uint StarveMode { get; set; }
        /// <summary>The device's capabilities (an <see cref="AnalogMonitorCapabilities"/> value).</summary>
        int Capabilities { get; }
    }

    public partial interface IBOVideoUnitOutputDevice : IBOEntity
    {
        IODefaultState DefaultState { get; set; }
    }

    public partial interface IBOArchiverAgent
    {
        /// <summary>The archiver role the agent works for.</summary>
        Guid RoleId { get; }
        /// <summary>The agent's drive groups, each serialized as XML (054's initial configuration writes them).</summary>
        List<string> DriveGroups { get; set; }
    }

    public partial interface IBORole
    {
        /// <summary>The role's agents (one per server it runs on).</summary>
        List<Guid> Agents { get; }
        bool Disabled { get; set; }
        /// <summary>The role's statistics, as XML; empty when it has none.</summary>
        string XmlStatistics { get; }
        void SendAction(Lantedor.Synergis.Routables.Actions.Action action);
    }

    public partial interface IBOTransferGroup : IBOEntity
    {
        TransferGroupType TransferGroupType { get; set; }
        /// <summary>The group's configuration (a serialized TransferGroupXml).</summary>
        string Config { get; set; }
        /// <summary>The entities (cameras, areas, units) the group transfers the archives of.</summary>
        List<Guid> Sources { get; }
        void AddSource(Guid source);
        void RemoveSource(Guid source);
    }

    public partial interface IBOSupportCameras : IBOEntity
    {
        List<Guid> Cameras { get; set; }
    }

    public partial interface IBOAccessPoint
    {
        /// <summary>The cameras that film the access point.</summary>
        List<Guid> Cameras { get; }
    }

    public partial interface IBOArea
    {
        /// <summary>The area's cameras; with <paramref name="recursive"/>, those of the areas below it too.</summary>
        IEnumerable<Guid> GetCameras(bool recursive);
        /// <summary>Starts recording on the area's cameras (for the time given; zero for their default).</summary>
        void TriggerRecordingCameras(bool recursive, TimeSpan duration);
        void AddBookmark(string message, DateTime time);
    }

    public partial interface IBOSchedule
    {
        bool IsArchiverFriendly { get; }
    }

    public partial interface IBOUser
    {
        /// <summary>The user's own settings, as XML (039's unit swap rewrites the devices they name).</summary>
        string XmlData { get; set; }
        Guid LastSelectedCameraForSnapshot { get; set; }
        /// <summary>The user's PTZ and blocking level on the camera.</summary>
        byte GetSecurityLevelForCamera(Guid camera);
    }

    public partial interface IBOSystemConfiguration
    {
        /// <summary>The number (logical id) of the task the system keeps for alarm monitoring, which keyboards select
        /// as a task; null when the system keeps none.</summary>
        int? ReservedAlarmMonitoringTaskId { get; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>The id of the Directory the proxy is connected to (054's viewer picks the network options kept for it).</summary>
        System.Guid DirectoryGuid { get; }
    }
}
