// Stand-in for the Directory server's entities (continued): the members the video client module (054) reads
// and writes. Values come from the entity's attributes in the Directory file; what the module edits is kept.
// The stand-in drives no camera and records nothing: PTZ moves and blocking go nowhere; a camera's start and stop of
// recording, its pattern and its preset tour are sent as actions to the camera, as the Directory hands them on to the
// role that runs it, and its recording state follows the recording requests it handed on (kept by who asked).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Directory.StandIn
{
    public partial class BOEntity
    {
        /// <summary>True while the entity's running state is Running.</summary>
        public bool Running { get { return RunningState == RunningState.Running; } }

        /// <summary>The LogicalId attribute of the entity's element; null when it has none.</summary>
        public int? LogicalID { get { int id; return int.TryParse(Attribute("LogicalId"), out id) ? id : (int?)null; } }

        /// <summary>The SubType attribute of the entity's element, as a number; 0 when it has none.</summary>
        public virtual int SubType { get { int type; return int.TryParse(Attribute("SubType"), out type) ? type : 0; } }

        /// <summary>The file's entities belong to this system: the user may change them.</summary>
        public bool IsReadOnly { get { return false; } }

        /// <summary>True when the attribute of that name says "true".</summary>
        internal bool AttributeFlag(string name)
        {
            return string.Equals(Attribute(name), "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class BOCamera
    {
        private readonly Dictionary<string, string> m_ptzNames = new Dictionary<string, string>();
        private CameraType? m_cameraSubType;

        public Guid Unit { get { return AttributeGuid("Unit"); } }

        public CameraType CameraSubType
        {
            get { CameraType type; return m_cameraSubType ?? (Enum.TryParse(Attribute("SubType"), out type) ? type : default(CameraType)); }
            set { m_cameraSubType = value; }
        }

        public override int SubType { get { return (int)CameraSubType; } }
        public bool IsSequence { get { return AttributeFlag("IsSequence"); } }
        public bool IsWearableCamera { get { return AttributeFlag("IsWearable"); } }
        /// <summary>A camera of this system's own archiver (not of a plug-in or another system) unless the file says otherwise.</summary>
        public bool IsNative { get { return Attribute("IsNative") != "false"; } }
        public bool IsPluginCamera { get { return AttributeFlag("IsPlugin"); } }
        public ExternalSystemType OriginalExternalSystemType { get { return ExternalSystemType.None; } }
        public Guid OmnicastCameraGuid { get { return Guid.Empty; } }

        /// <summary>The TimeZone attribute (a system time zone id); null when it has none.</summary>
        public TimeZoneInfo TimeZone { get { var id = Attribute("TimeZone"); return id == null ? null : TimeZoneInfo.FindSystemTimeZoneById(id); } }

        public double Latitude { get { double value; return double.TryParse(Attribute("Latitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0; } }
        public double Longitude { get { double value; return double.TryParse(Attribute("Longitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0; } }
        public TimeSpan FederationUserViewingLimitation { get { return TimeSpan.Zero; } }
        public SignalState SignalState { get { return SignalState.SignalPresent; } }

        public IDictionary<StreamUsage, Guid> StreamUsages { get; } = new Dictionary<StreamUsage, Guid>();
        public List<Guid> ArchivedStreams { get; } = new List<Guid>();
        public IList<MetadataStreamInfo> MetadataStreams { get; } = new List<MetadataStreamInfo>();
        /// <summary>The camera's recording state on each role that owns it (its MasterRole): the camera's own.</summary>
        public IDictionary<Guid, RecordingState> OwnersRecordingStates { get { return Owners.Roles.ToDictionary(role => role, role => RecordingState); } }
        private Guid? m_audioStreamIn, m_audioStreamOut;
        /// <summary>The AudioStreamIn and AudioStreamOut attributes until set.</summary>
        public Guid AudioStreamIn { get { return m_audioStreamIn ?? AttributeGuid("AudioStreamIn"); } set { m_audioStreamIn = value; } }
        public Guid AudioStreamOut { get { return m_audioStreamOut ?? AttributeGuid("AudioStreamOut"); } set { m_audioStreamOut = value; } }

        /// <summary>A camera with a Stream clip (recorded video the media engine stand-in plays) plays back with every capability.</summary>
        public bool IsPlaybackCapabilitiesSupported(CameraPlaybackCapabilties capabilities)
        {
            return Stream != null;
        }

        public void StartRecording()
        {
            StartRecording(TimeSpan.Zero, Lantedor.Archiver.Entities.Entities.RecordingInitiator.Manual, Guid.Empty);
        }

        public void StopRecording()
        {
            StopRecording(Guid.Empty);
        }

        /// <summary>Sends the camera the action, as the door sends its unlock.</summary>
        private void SendAction(Lantedor.Synergis.Routables.Actions.Action action)
        {
            action.Recipient = EntityGuid;
            Server.Send(action);
        }

        /// <summary>The recording requests taken, by the target that asked (none: Guid.Empty), and who asked.</summary>
        public Dictionary<Guid, Lantedor.Archiver.Entities.Entities.RecordingInitiator> RecordingRequests { get; } = new Dictionary<Guid, Lantedor.Archiver.Entities.Entities.RecordingInitiator>();

        /// <summary>Sends the camera the start of recording and keeps the request; the camera's recording state follows it.</summary>
        public bool StartRecording(TimeSpan length, Lantedor.Archiver.Entities.Entities.RecordingInitiator initiator, Guid target)
        {
            SendAction(ActionBuilder.Build(ActionType.StartRecording));
            RecordingRequests[target] = initiator;
            Server.NoteStateChanged(this, ValidFlags.RecordingState);
            return true;
        }

        /// <summary>Sends the camera the stop of recording and drops the target's request.</summary>
        public void StopRecording(Guid target)
        {
            SendAction(ActionBuilder.Build(ActionType.StopRecording));
            RecordingRequests.Remove(target);
            Server.NoteStateChanged(this, ValidFlags.RecordingState);
        }

        /// <summary>The bookmarks added to the camera: message and time.</summary>
        public List<KeyValuePair<DateTime, string>> Bookmarks { get; } = new List<KeyValuePair<DateTime, string>>();

        public void AddBookmark(string message, DateTime time, bool isPlayback)
        {
            Bookmarks.Add(new KeyValuePair<DateTime, string>(time, message));
        }

        /// <summary>No video of the file's cameras is blocked.</summary>
        public IBlockCameraInfo BlockCameraInfo { get { return null; } }

        public void Unblock(DateTime start, DateTime end, int userBlockingLevel)
        {
        }

        public List<IDigitalZoomPreset> DigitalZoomPresets { get; set; } = new List<IDigitalZoomPreset>();
        /// <summary>Kept as set (the file names no lens).</summary>
        public Lantedor.VideoSurveillance.Common.ILens Lens { get; set; }

        public PTZCapabilitiesXml PTZCapabilities { get; set; }
        public int PtzProtocol { get; set; }
        public int PtzAddress { get; set; }
        public Guid PtzSerialPortId { get; set; }
        public bool IsPtzDisabledByUser { get; set; }
        public string PtzSpecificConfig { get; set; }

        private string PtzName(string kind, int id)
        {
            string name;
            return m_ptzNames.TryGetValue(kind + id, out name) ? name : null;
        }

        public string PtzGetPresetName(int preset) { return PtzName("Preset", preset); }
        public string PtzGetPatternName(int pattern) { return PtzName("Pattern", pattern); }
        public string PtzGetPresetTourName(int presetTour) { return PtzName("PresetTour", presetTour); }
        public string PtzGetAuxName(int aux) { return PtzName("Aux", aux); }
        public void PtzSetPresetName(int preset, string name) { m_ptzNames["Preset" + preset] = name; }
        public void PtzSetPatternName(int pattern, string name) { m_ptzNames["Pattern" + pattern] = name; }
        public void PtzSetPresetTourName(int presetTour, string name) { m_ptzNames["PresetTour" + presetTour] = name; }
        public void PtzSetAuxName(int aux, string name) { m_ptzNames["Aux" + aux] = name; }

        public void StartPattern(int pattern)
        {
            var action = ActionBuilder.Build<RunPatternAction>(ActionType.RunPattern);
            action.PatternId = pattern;
            SendAction(action);
        }

        public void StartPresetTour(int presetTour)
        {
            SendPtzCommand(PtzCommandType.DefineRunPresetTour, presetTour);
        }

        public void StopPresetTour()
        {
            SendPtzCommand(PtzCommandType.DefineStopPresetTour, 0);
        }

        private void SendPtzCommand(PtzCommandType command, int parameter)
        {
            var action = (PtzCommandAction)ActionBuilder.Build(ActionType.PtzCommand);
            action.CommandType = command;
            action.Parameter1 = parameter;
            SendAction(action);
        }

        /// <summary>The stand-in's units report no encoder commands of their own.</summary>
        public IEnumerable<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IEncoderCommandInfo> SupportedEncoderCommands
        {
            get { return new Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IEncoderCommandInfo[0]; }
        }

        /// <summary>No unit is behind the stand-in's cameras: the command goes nowhere.</summary>
        public void LaunchEncoderCommand(uint commandIdentifier)
        {
        }
    }

    public partial class BOVideoEncoderDevice
    {
        public VideoEncoderCapabilities Capabilities { get; set; }
        public VideoEncoderImagingCapabilities ImagingCapabilities { get; set; }
        public int InputNumber { get; set; }
        public bool EncryptionEnabled { get; set; }
        public VideoSignalRate VideoSignalRate { get; set; }
        public string XmlConfig { get; set; } = string.Empty;
        public string XmlCapabilities { get; set; } = string.Empty;
        /// <summary>The encoder's streams: its children in the file.</summary>
        public List<Guid> Streams { get { return Children; } }
        public int DefaultBrightness { get; set; }
        public int DefaultContrast { get; set; }
        public int DefaultHue { get; set; }
        public int DefaultSaturation { get; set; }
        public SettingMode ImageStabilizationMode { get; set; }
        public int ImageStabilizationLevel { get; set; }
        public SettingMode SupportedBacklightCompensationModes { get; set; }
        public SettingMode SupportedImageStabilizationModes { get; set; }
        public SettingMode SupportedIrCutFilterModes { get; set; }
        public SettingMode SupportedWhiteBalanceModes { get; set; }
        public SettingMode SupportedWideDynamicRangeModes { get; set; }
        public IDictionary<Guid, IMotionDetection> MotionDetections { get; } = new Dictionary<Guid, IMotionDetection>();

        public void UpdateMotionDetectionSchedule(Guid schedule, IMotionDetection motionDetection)
        {
            MotionDetections[schedule] = motionDetection;
        }

        public void RemoveMotionDetectionSchedule(Guid schedule)
        {
            MotionDetections.Remove(schedule);
        }

        public IDictionary<Guid, Lantedor.Sentinel.Common.XmlBusinessObjects.Video.VideoAttributes> VideoAttributesSchedules { get; } = new Dictionary<Guid, Lantedor.Sentinel.Common.XmlBusinessObjects.Video.VideoAttributes>();

        public void UpdateVideoAttributesSchedule(Guid schedule, Lantedor.Sentinel.Common.XmlBusinessObjects.Video.VideoAttributes attributes)
        {
            VideoAttributesSchedules[schedule] = attributes.Clone();
        }

        public void RemoveVideoAttributesSchedule(Guid schedule)
        {
            VideoAttributesSchedules.Remove(schedule);
        }
    }

    public partial class BOUser
    {
        public string XmlData { get { return Attribute("XmlData"); } set { Attributes["XmlData"] = value; } }
        public Guid LastSelectedCameraForSnapshot { get; set; }

        /// <summary>The access-control module's last manual credential entry (kept in memory).</summary>
        public Guid LastSelectedCredentialFormat { get; set; }
        public IDictionary<string, string> LastSelectedFieldValues { get; } = new Dictionary<string, string>();
        public int LastSelectedTemporaryCardExpiration { get; set; }

        /// <summary>The user's own security level, whatever the camera.</summary>
        public byte GetSecurityLevelForCamera(Guid camera)
        {
            return SecurityLevel;
        }
    }

    public partial class BORole
    {
        /// <summary>The role's agents: its children of the agent type in the file.</summary>
        public List<Guid> Agents { get { return Children.Where(c => Server.Find(c)?.Type == EntityType.Agent).ToList(); } }
        public bool Disabled { get; set; }
        public string XmlStatistics { get { return string.Empty; } }

        public void SendAction(Lantedor.Synergis.Routables.Actions.Action action)
        {
            Server.Send(action);
        }
    }

    public partial class BOSystemConfiguration
    {
        public int? ReservedAlarmMonitoringTaskId { get { int id; return int.TryParse(Attribute("ReservedAlarmMonitoringTask"), out id) ? id : (int?)null; } }
    }
}
