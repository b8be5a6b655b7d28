/*
 * In-memory implementations of the entity, proxy and workspace interfaces that the client
 * libraries read, so tests can build a small Directory and steer its answers. FakeProxy keeps
 * entities in a dictionary keyed by guid, registers its own user at construction and serves the
 * system configuration whose licence tests replace. Its entity manager and security manager
 * properties return the proxy itself. FakeWorkspace wraps the proxy and answers privilege
 * questions from a set of denied privilege ids, while its connection state follows the proxy's
 * logged-on flag. Members the tests never reach answer constants or empty collections, or throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig;
using Lantedor.Workspace;
using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;

namespace Tests.ClientLibraries
{
    // Test-side stand-ins of the client host: a workspace and a Directory proxy holding a few entities in memory.

    class FakeEntity : IBOEntity
    {
        /// <summary>
        /// A null id draws a fresh Guid, so two entities made without an id never collide; passing
        /// an id lets a partition take a fixed guid such as the system partition's.
        /// </summary>
        public FakeEntity(EntityType type, Guid? id = null) { Type = type; EntityGuid = id ?? Guid.NewGuid(); }
        public Guid EntityGuid { get; }
        public string Name { get; set; }
        public EntityType Type { get; }
        public bool Shared { get; set; }
        public Guid CustomIcon => Guid.Empty;
        bool IBOEntity.IsFederated => false;
        public bool Synchronised { get; set; }
        /// <summary>
        /// A public field read by GetAllHierarchicalParents; tests add a guid here to make this
        /// entity sit beneath that one, which is how a cycle is set up.
        /// </summary>
        public List<Guid> Ancestors = new List<Guid>();
        /// <summary>
        /// GetPartitions returns this collection as it is, whatever the recursive flag, so adding a
        /// partition here is all it takes to place the entity in it.
        /// </summary>
        public ICollection<Guid> Partitions { get; } = new List<Guid>();
        public ICollection<Guid> HierarchicalChildren { get; } = new List<Guid>();
        /// <summary>
        /// Backs AddChild, RemoveChild, GetAllChildren and FakeArea.GetCameras, so a partition's
        /// members and an area's cameras both land here.
        /// </summary>
        public List<Guid> Children { get; } = new List<Guid>();
        public List<Guid> Parents { get; } = new List<Guid>();
        public List<Guid> HierarchicalParents { get; } = new List<Guid>();
        public string Description { get; set; }
        public DateTime CreationTime => DateTime.MinValue;
        public bool Deleted => false;
        public virtual IEntityOwners Owners => null;
        /// <summary>
        /// Appends to the caller's list without clearing it, so a list passed in with entries comes
        /// back holding those entries followed by Parents.
        /// </summary>
        public void GetAllParents(ref List<Guid> parents) { parents.AddRange(Parents); }
        public Guid NetworkParent => Guid.Empty;
        public object GetCustomFieldValue(Guid customFieldGuid) => null;
        public void SetCustomFieldValue(Guid customFieldGuid, object value) { }
        public void BeginEdit() { }
        public void EndEdit() { }
        /// <summary>
        /// Appends Ancestors in the same way; the cycle test relies on this to show an entity
        /// beneath one of its own descendants.
        /// </summary>
        public void GetAllHierarchicalParents(ref List<Guid> parents) { parents.AddRange(Ancestors); }
        /// <summary>
        /// Refuses a duplicate: adding the same guid twice returns true, then false, and the list
        /// holds it once. RemoveChild returns false when the guid is absent.
        /// </summary>
        public bool AddChild(Guid child) { if (Children.Contains(child)) return false; Children.Add(child); return true; }
        public bool RemoveChild(Guid child) { return Children.Remove(child); }
        /// <summary>
        /// Unlike AddChild, there is no duplicate check: two calls store the guid twice, and
        /// RemoveHierarchicalChildren then removes only one copy.
        /// </summary>
        public void AddHierarchicalChildren(Guid child) { HierarchicalChildren.Add(child); }
        public void RemoveHierarchicalChildren(Guid child) { HierarchicalChildren.Remove(child); }
        public ICollection<Guid> InformationProviders { get; } = new List<Guid>();
        public void RemoveInformationProvider(Guid role) { InformationProviders.Remove(role); }
        public RunningState RunningState { get; private set; }
        /// <summary>
        /// The timestamp is ignored, and only the latest state is kept.
        /// </summary>
        public void SetRunningState(DateTime timestampUtc, RunningState state) { RunningState = state; }
        public bool KnowsUniqueId => false;
        public Guid UniqueId => Guid.Empty;
        /// <summary>
        /// A new snapshot is built on every read from the id, the empty UniqueId and the current
        /// running state.
        /// </summary>
        public EntitySnapshot Snapshot => new EntitySnapshot(EntityGuid, UniqueId, RunningState);
        public void UpdateOwner(Guid role, Guid application, bool master) { }
        public void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) { }
        public bool Running => true;
        public int? LogicalID => null;
        public int SubType => 0;
        public bool IsReadOnly => false;
        public bool IsImportedFromExternalSystem => false;
        public bool IsDeletable => true;
        public IEnumerable<Guid> GetPartitions(bool recursive) => Partitions;
        /// <summary>
        /// Adds into the caller's set, so a child already there, or repeated in Children, appears
        /// once.
        /// </summary>
        public void GetAllChildren(ISet<Guid> children) { foreach (var child in Children) children.Add(child); }
    }

    class FakeArea : FakeEntity, IBOArea
    {
        public void OverrideDoorSchedule(Lantedor.Synergis.Common.Interfaces.AccessManager.IDoorAutoUnlockOverride schedule) { }
        public Guid Map => Guid.Empty;

        public FakeArea() : base(EntityType.Area) { }
        public bool IsFederatedDirectory => false;
        public IEnumerable<PeopleCountRecord> PeopleCount { get; } = new List<PeopleCountRecord>();
        public void ArmIntrusionAreas<TArming>(TArming arming) { }
        public void DisarmIntrusionAreas() { }
        public void TriggerIntrusionAlarm() { }
        /// <summary>
        /// Returns every child whatever its entity type, and ignores recursive.
        /// </summary>
        public IEnumerable<Guid> GetCameras(bool recursive) => Children;
        public void TriggerRecordingCameras(bool recursive, TimeSpan duration) { }
        public void AddBookmark(string message, DateTime time) { }
        public bool AccessControlSupport => false;
        public bool PeopleCountEnabled => false;
        public bool IsImportedFromExternalSystem => false;
        public IBehavior GetBehavior(BehaviorType type) => null;
        public void UpdateBehavior(IBehavior behavior) { }
        public AntipassbackMode AntipassbackMode { get; set; }
        public bool AntipassbackStrict { get; set; }
        public int AntipassbackTimeout { get; set; }
        public Guid AntipassbackSchedule { get; set; }
        public TimeSpan FirstInRuleUnlockScheduleOffset { get; set; }
        public bool FirstInRuleForAccessRulesEnabled { get; set; }
        public bool FirstInRuleForUnlockSchedulesEnabled { get; set; }
        public Guid FirstInRuleForAccessRulesApplySchedule { get; set; }
        public List<Guid> FirstInRuleBypassList { get; set; }
        public List<Guid> FirstInRuleSupervisors { get; set; }
        public bool EnforceVisitorEscortRules { get; set; }
        public bool InheritEnforceVisitorEscortRules { get; set; }
        public bool? GetEnforceVisitorEscortInherited() => null;
    }

    class FakePartition : FakeEntity, IBOPartition
    {
        /// <summary>
        /// Passes the optional id through, as the system partition tests need.
        /// </summary>
        public FakePartition(Guid? id = null) : base(EntityType.Partition, id) { }
        public List<Guid> ChildPartitions { get; } = new List<Guid>();
        public bool HiddenFromUI => false;
        public bool IsPartitionAdministrator(Guid privilegedEntity, bool includeInherited, bool includeUserGroups) => false;
        /// <summary>
        /// Never reports an administrator; the out flag is set to false and the ref list is left as
        /// passed.
        /// </summary>
        public bool IsPartitionAdministrator(Guid privilegedEntity, bool includeInherited, bool includeUserGroups, ref List<Guid> accessAncestors, out bool selfInAncestors) { selfInAncestors = false; return false; }
        public PartitionAccessInfo GetPartitionInfoForUser(Guid privilegedEntity) => null;
        public void AddUserAccess(Guid privilegedEntity, bool isAdministrator) { }
        public void RemoveUserAccess(Guid privilegedEntity) { }
        /// <summary>
        /// Every privileged entity can reach every partition, so partition access never blocks a
        /// test.
        /// </summary>
        public bool IsAccessibleFrom(Guid privilegedEntity) => true;
        /// <summary>
        /// Returns the default PrivilegeInfo for any user and privilege.
        /// </summary>
        public Lantedor.Sentinel.Common.Interfaces.Privileges.PrivilegeInfo UserHasEntityPrivilege(Guid user, Guid privilege) => default(Lantedor.Sentinel.Common.Interfaces.Privileges.PrivilegeInfo);
    }
    /// <summary>
    /// A camera whose queries answer fixed values; only its id, its type and the collections it
    /// inherits carry state.
    /// </summary>
    class FakeCamera : FakeEntity, IBOCamera
    {
        public bool IsGhostCamera => false;
        public bool IsFederated => false;
        public Lantedor.Synergis.Common.Enumerations.StreamUsage FederationStreamUsage => Lantedor.Synergis.Common.Enumerations.StreamUsage.Live;
        public Guid FederationUserId => Guid.Empty;
        /// <summary>
        /// Each call returns a new, empty CameraStreams, whatever network or usage is asked for.
        /// </summary>
        public Lantedor.VideoSurveillance.Common.CameraStreams GetStreams(Guid networkId, Lantedor.Synergis.Common.Enumerations.StreamUsage usage) => new Lantedor.VideoSurveillance.Common.CameraStreams();
        public FakeCamera() : base(EntityType.Camera) { }
        public bool IsPtz => false;
        public bool IsMotionThresholdExceeded => false;
        public RecordingState RecordingState => RecordingState.NotRecording;
        public bool IsFeatureSupported(Lantedor.VideoSurveillance.Common.Enumerations.CameraFeatureCapabilties feature) => false;
        public bool GotoPreset(int preset) => false;
        public PtzLockState LockState { get; set; }
        public Guid LockingUserId { get; set; }
        public Guid LockingUserAppId { get; set; }
        public DateTime PtzLockStateTimeUp { get; set; }
        public long PtzLockDelay { get; set; }
        public long PtzIdleDelay { get; set; }
        public PtzIdleActionType PtzIdleAction { get; set; }
        public int PtzIdleActionNumber { get; set; }
        public Guid VideoEncoderDevice => Guid.Empty;
        public Guid Unit => Guid.Empty;
        public CameraType CameraSubType { get; set; }
        public bool IsSequence => false;
        public bool IsWearableCamera => false;
        public bool IsNative => true;
        public bool IsPluginCamera => false;
        public ExternalSystemType OriginalExternalSystemType => ExternalSystemType.None;
        public Guid OmnicastCameraGuid => Guid.Empty;
        public TimeZoneInfo TimeZone => null;
        public double Latitude => 0;
        public double Longitude => 0;
        public TimeSpan FederationUserViewingLimitation => TimeSpan.Zero;
        public SignalState SignalState => SignalState.SignalPresent;
        /// <summary>
        /// These per-instance collections start empty, and the class itself never fills them.
        /// </summary>
        public IDictionary<StreamUsage, Guid> StreamUsages { get; } = new Dictionary<StreamUsage, Guid>();
        public List<Guid> ArchivedStreams { get; } = new List<Guid>();
        public IList<MetadataStreamInfo> MetadataStreams { get; } = new List<MetadataStreamInfo>();
        public IDictionary<Guid, RecordingState> OwnersRecordingStates { get; } = new Dictionary<Guid, RecordingState>();
        public Guid AudioStreamIn { get; set; }
        public Guid AudioStreamOut { get; set; }
        public bool IsPlaybackCapabilitiesSupported(Lantedor.VideoSurveillance.Common.Enumerations.CameraPlaybackCapabilties capabilities) => false;
        public void StartRecording() { }
        public void StopRecording() { }
        /// <summary>
        /// Recording requests are refused with false, and the stop overloads do nothing.
        /// </summary>
        public bool StartRecording(TimeSpan length, Lantedor.Archiver.Entities.Entities.RecordingInitiator initiator, Guid target) => false;
        public void StopRecording(Guid target) { }
        public void AddBookmark(string message, DateTime time, bool isPlayback) { }
        public IBlockCameraInfo BlockCameraInfo => null;
        public void Unblock(DateTime start, DateTime end, int userBlockingLevel) { }
        public List<IDigitalZoomPreset> DigitalZoomPresets { get; set; }
        public Lantedor.VideoSurveillance.Common.ILens Lens { get; set; }
        public Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.PTZCapabilitiesXml PTZCapabilities { get; set; }
        public int PtzProtocol { get; set; }
        public int PtzAddress { get; set; }
        public Guid PtzSerialPortId { get; set; }
        public bool IsPtzDisabledByUser { get; set; }
        public string PtzSpecificConfig { get; set; }
        public string PtzGetPresetName(int preset) => null;
        public string PtzGetPatternName(int pattern) => null;
        public string PtzGetPresetTourName(int presetTour) => null;
        public string PtzGetAuxName(int aux) => null;
        public void PtzSetPresetName(int preset, string name) { }
        public void PtzSetPatternName(int pattern, string name) { }
        public void PtzSetPresetTourName(int presetTour, string name) { }
        public void PtzSetAuxName(int aux, string name) { }
        public void StartPattern(int pattern) { }
        public void StartPresetTour(int presetTour) { }
        public void StopPresetTour() { }
        /// <summary>
        /// A new empty array on each read.
        /// </summary>
        public IEnumerable<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IEncoderCommandInfo> SupportedEncoderCommands => new Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IEncoderCommandInfo[0];
        public void LaunchEncoderCommand(uint commandIdentifier) { }
    }

    /// <summary>
    /// An access point kept per door side; its Cameras list is what the door relation changes when
    /// a camera joins or leaves a door.
    /// </summary>
    class FakeAccessPoint : FakeEntity, IBOAccessPoint
    {
        public Guid Device { get; set; }

        public FakeAccessPoint() : base(EntityType.AccessPoint) { }
        public List<Guid> Cameras { get; } = new List<Guid>();
        /// <summary>
        /// AddCamera has no duplicate check; RemoveCamera takes out one occurrence and does nothing
        /// when the camera is absent.
        /// </summary>
        public void AddCamera(Guid camera) { Cameras.Add(camera); }
        public void RemoveCamera(Guid camera) { Cameras.Remove(camera); }
        public Guid GetParentAPG() => Guid.Empty;
        /// <summary>
        /// Starts with an Unknown type and no side; the tests leave both untouched.
        /// </summary>
        public AccessPointType AccessPointType { get; set; } = AccessPointType.Unknown;
        public AccessPointSide AccessPointSide { get; set; } = AccessPointSide.None;
        public bool AddRule(Guid rule) => false;
        public bool RemoveRule(Guid rule) => false;
        public bool AddCardholder(Guid cardholder) => false;
        public bool RemoveCardholder(Guid cardholder) => false;
        public List<ICameraPtzCommand> AttachedCameras { get; set; }
        public Guid Area => Guid.Empty;
        /// <summary>
        /// Always reports a door as the parent type, while the Door, Elevator and Zone ids all stay
        /// empty.
        /// </summary>
        public EntityType ParentAccessPointType => EntityType.Door;
        public int LogicalOrder { get; set; }
        public DeviceState DeviceState { get; set; } = DeviceState.Normal;
        public Guid Door => Guid.Empty;
        public Guid Elevator => Guid.Empty;
        public Guid Zone => Guid.Empty;
        public string XmlData { get; set; }
        public bool TwoManRuleEnabled { get; set; }
        public List<Guid> UnlockingCoverages { get; set; } = new List<Guid>();
        public List<Guid> UnlockingExceptionsCoverages { get; set; } = new List<Guid>();
        public List<Guid> AccessPointRule { get; } = new List<Guid>();
        public Guid InputAccessPoint { get; set; }
        public Guid OutputAccessPoint { get; set; }
        public TimeZoneInfo TimeZone => null;
        public void SetDeviceState(bool disabled) { }
    }

    class FakeDoor : FakeEntity, IBODoor
    {
        public FakeDoor() : base(EntityType.Door) { }
        /// <summary>
        /// Each door creates its own entrance and exit once, and these fields keep them so tests
        /// can inspect the cameras placed on each side.
        /// </summary>
        public FakeAccessPoint Entrance = new FakeAccessPoint(), Exit = new FakeAccessPoint();
        /// <summary>
        /// Hands out the same two instances on every call, so changes made through them show on
        /// Entrance and Exit afterwards.
        /// </summary>
        public void FetchDoorSides(out IBOAccessPoint entrance, out IBOAccessPoint exit) { entrance = Entrance; exit = Exit; }
        public Lantedor.Synergis.Common.Interfaces.AccessManager.IDoorAutoUnlockOverride AutoUnlockOverride { get; set; }
        public IBOAccessPoint DoorLock => null;
        public bool IsLocked => false;
        public bool DoorOpened => false;
        public DoorBehavior GetBehavior(BehaviorType type) => null;
        public Guid MainUnit { get; set; }
        public bool SupportsOfflineOpenDoor => false;
        public void ForceOpenDoor(int transaction) { }
        public void UpdateBehavior(DoorBehavior behavior) { }
        public void UpdateBehavior(IBehavior behavior) { }
        public DoorForcedBehavior DoorForcedBehavior { get; set; }
        public DoorHeldBehavior DoorHeldBehavior { get; set; }
        public uint NormalGrantTime { get; set; }
        public uint ExtendedGrantTime { get; set; }
        public uint EntrySensorStandardGrantTime { get; set; }
        public uint EntrySensorExtendedGrantTime { get; set; }
        public uint RexHoldOffAfterClosedDelay { get; set; }
        public uint RexHoldOffAfterGrantDelay { get; set; }
        public uint MaximumDelayBetweenSwipes { get; set; }
        public uint DoorRelockDelay { get; set; }
        public bool RexHoldoffWhileOpened { get; set; }
        public bool DoorRelockOnClose { get; set; }
        public bool MaskAccessWhenUnlockedBySchedule { get; set; }
        public bool MaskDoorOpenTooLongWhenUnlockedBySchedule { get; set; }
        public Guid InterfaceModule { get; set; }
        /// <summary>
        /// A list separate from the access points' Cameras; the camera test reads Entrance.Cameras,
        /// which this list does not mirror.
        /// </summary>
        public List<Guid> Cameras { get; set; } = new List<Guid>();
        /// <summary>
        /// The child queries report nothing, and the list overload returns true while leaving the
        /// list as passed.
        /// </summary>
        public IEnumerable<Guid> GetChildren(EntityType type, bool recursive) => new Guid[0];
        public bool AddCardholder(Guid cardholder) => false;
        public bool RemoveCardholder(Guid cardholder) => false;
        public List<Guid> Units => new List<Guid>();
        public bool GetChildren(List<Guid> children) => true;
        public List<Guid> UnlockingCoverages { get; set; } = new List<Guid>();
        public List<Guid> UnlockingExceptionsCoverages { get; set; } = new List<Guid>();
        public IEnumerable<IBODevice> Readers => new IBODevice[0];
    }

    class FakeUser : FakeEntity, IBOUser
    {
        public Guid DefaultMapId => Guid.Empty;

        public TimeSpan ArchiveViewingLimitation => TimeSpan.Zero;
        public FakeUser() : base(EntityType.User) { }
        public byte SecurityLevel => 0;
        /// <summary>
        /// False, which FakeProxy.IsAdministrator passes on.
        /// </summary>
        public bool IsAdministrator => false;
        public IEnumerable<Lantedor.Synergis.Common.Interfaces.User.IPtzPriority> PtzPrioritiesRecursive => new Lantedor.Synergis.Common.Interfaces.User.IPtzPriority[0];
        /// <summary>
        /// Starts null; the user task helper writes the serialized layouts here, and tests
        /// deserialize them to see what was saved.
        /// </summary>
        public string XmlLayouts { get; set; }
        public Guid LastSelectedPartition { get; set; }
        public bool IsMemberOfGroup(Guid userGroup, bool recursive) => false;
        public bool IsPartitionAdmin() => false;
        /// <summary>
        /// Grants access to every entity; refusals come from FakeProxy.NoAccess instead.
        /// </summary>
        public bool HasAccess(Guid entityGuid) => true;
        public string EmailAddress => null;
        public bool QueryUsingDeviceTimeZones => false;
        public string XmlData { get; set; }
        public Guid LastSelectedCameraForSnapshot { get; set; }
        public Guid LastSelectedCredentialFormat { get; set; }
        public IDictionary<string, string> LastSelectedFieldValues { get; } = new Dictionary<string, string>();
        public int LastSelectedTemporaryCardExpiration { get; set; }
        public byte GetSecurityLevelForCamera(Guid camera) => 0;
    }

    class FakeSystemConfiguration : FakeEntity, IBOSystemConfiguration
    {
        public Guid MapManagerId => Guid.Empty;

        public Guid LocatorId => Guid.Empty;
        public int? ReservedAlarmMonitoringTaskId => null;
        public FakeSystemConfiguration() : base(EntityType.SystemConfiguration) { }
        /// <summary>
        /// Null until a test assigns a licence; the feature tests replace it after each Start.
        /// </summary>
        public TLicenseInfo License { get; set; }
        public bool IsEnabledAuditLog(ActivityType activity) => false;
        public List<SystemConfigData> GetSystemConfigElements(SystemConfigurationType type) => new List<SystemConfigData>();
        public void AddOrUpdateSystemConfigElement(SystemConfigurationType type, Guid elementId, Guid ownerId, string data, int version) { }
        public ICustomField GetCustomField(Guid customFieldGuid) => null;
        public bool ForceIncidentToOverrideDoor { get; set; }
        public List<Guid> RootPartitions { get; } = new List<Guid>();
        public Guid DefaultNetwork => Guid.Empty;
        public IList<ICustomField> CustomFields { get; } = new List<ICustomField>();
        public ICustomEvent GetCustomEvent(int eventType) => null;
        public IEnumerable<ICustomEvent> CustomEvents => new List<ICustomEvent>();
        /// <summary>
        /// Both report -1 for every licence item.
        /// </summary>
        public int GetLicenseItemUsage(TLicenseInfo.LicenseItem item) => -1;
        public int GetLicenseItemMaxUsage(TLicenseInfo.LicenseItem item) => -1;
        public int MaxImageFileSizeInKB => 0;
    }

    /// <summary>
    /// Implements the entity and security manager interfaces itself; EntityManager and
    /// SecurityManager return this, so every call lands on one object and one dictionary.
    /// </summary>
    class FakeProxy : IDatastoreProxy, IEntityManager, ISecurityManager
    {
        public IAlarmManager AlarmManager => null;
        public Lantedor.Synergis.Common.Interfaces.Incident.IIncidentManager IncidentManager => null;

        // Members the Media Gateway calls, which the client libraries' tests do not reach.
        public event EventHandler<RoutableReceivedEventArgs> RoutableReceived { add { } remove { } }
        public IReportManager ReportManager => null;
        public IRequestManager RequestManager => null;
        public ILicenseManager LicenseManager => null;
        public void LogOff() { }
        public void Dispose() { }
        /// <summary>
        /// ExecuteEntityQuery throws NotSupportedException before a task exists, so this method
        /// throws at the call instead of returning a faulted task.
        /// </summary>
        public System.Threading.Tasks.Task<WFEntityQueryResult> EntityQueryAsync(EntityQuery query) => System.Threading.Tasks.Task.FromResult(ExecuteEntityQuery(query));
        public AppFilter GetFilter() => new AppFilter();
        public void SetFilter(AppFilter filter) { }
        public void AddFilter(AppFilter filter) { }
        public void AddFilter(TEventFilter filter) { }
        /// <summary>
        /// This two-guid overload answers false, while the three-guid and Privilege overloads below
        /// answer true.
        /// </summary>
        public bool IsPrivilegeGranted(Guid privilege, Guid userId) => false;
        /// <summary>
        /// Keyed by entity guid; Add writes it, and GetEntity, EntityExist and RemoveEntity read
        /// it.
        /// </summary>
        public readonly Dictionary<Guid, IBOEntity> Entities = new Dictionary<Guid, IBOEntity>();
        /// <summary>
        /// Created with the proxy and registered in Entities by the constructor; CurrentUser and
        /// CurrentUserGuid return it.
        /// </summary>
        public readonly FakeUser User = new FakeUser();
        /// <summary>
        /// Not added to Entities, so it is reached only through SystemConfiguration and never by a
        /// guid lookup.
        /// </summary>
        public readonly FakeSystemConfiguration Configuration = new FakeSystemConfiguration();
        /// <summary>
        /// Read by IsLoggedOn, and through it by FakeWorkspace.IsConnected; setting it false makes
        /// the proxy report itself logged off.
        /// </summary>
        public bool LoggedOnValue = true;
        /// <summary>
        /// Guids the logged-on user may not access at any level; only
        /// AreAccessLevelsOnLoggedOnUserSufficient(level, guid) reads it.
        /// </summary>
        public HashSet<Guid> NoAccess = new HashSet<Guid>();

        /// <summary>
        /// Registering the user lets GetEntity find it under CurrentUserGuid.
        /// </summary>
        public FakeProxy() { Add(User); }
        /// <summary>
        /// The indexer replaces an entity with the same guid instead of throwing, and the argument
        /// comes back with its own type, as in var door = proxy.Add(new FakeDoor()).
        /// </summary>
        public T Add<T>(T entity) where T : IBOEntity { Entities[entity.EntityGuid] = entity; return entity; }

        public event EventHandler<LoggedOnEventArgs> LoggedOn { add { } remove { } }
        public event EventHandler<LoggedOffEventArgs> LoggedOff { add { } remove { } }
        public event EventHandler<LoggingOffEventArgs> LoggingOff { add { } remove { } }
        public event EventHandler<LoggedOnEventArgs> BeforeLoggedOn { add { } remove { } }
        public bool IsLoggedOn => LoggedOnValue;
        public IEntityManager EntityManager => this;
        public IEventManager EventManager => null;
        public ISecurityManager SecurityManager => this;
        public Guid CurrentUserGuid => User.EntityGuid;
        public ApplicationType ApplicationType => ApplicationType.Undefined;
        public bool ObfuscateEntityNames => false;
        public ILogin Login => null;

        public event EventHandler<EntityRemovedEventArgs> EntityRemoved { add { } remove { } }
        public event EventHandler<EntityInvalidatedEventArgs> EntityInvalidated { add { } remove { } }
        public IBOSystemConfiguration SystemConfiguration => Configuration;
        public IBOServer MainServer => null;
        public IBOUser CurrentUser => User;
        /// <summary>
        /// Returns null when the guid is unknown or the stored entity is not a T, since as yields
        /// null; a FakeCamera asked for as IBODoor gives null.
        /// </summary>
        public T GetEntity<T>(Guid entityId) where T : class, IBOEntity => Entities.TryGetValue(entityId, out var e) ? e as T : null;
        /// <summary>
        /// userId, type and flags are ignored, so both overloads answer exactly as
        /// GetEntity&lt;T&gt;(entityId).
        /// </summary>
        public T GetSecureEntity<T>(Guid entityId, Guid userId) where T : class, IBOEntity => GetEntity<T>(entityId);
        public T GetEntity<T>(Guid entityId, EntityType type, ValidFlags flags) where T : class, IBOEntity => GetEntity<T>(entityId);
        /// <summary>
        /// Always returns an empty list, even when Entities holds entities of that type.
        /// </summary>
        public List<Guid> GetEntityList(EntityType type) => new List<Guid>();
        public WFEntityQueryResult ExecuteEntityQuery(EntityQuery query) => throw new NotSupportedException();
        public IAsyncResult BeginEntityQuery(EntityQuery query, AsyncCallback callback, object state) => throw new NotSupportedException();
        public WFEntityQueryResult EndEntityQuery(IAsyncResult asyncResult) => throw new NotSupportedException();
        public event EventHandler<EntityQueryCompletedEventArgs> EntityQueryCompleted { add { } remove { } }
        public int BeginEntityQuery(EntityQuery query) => throw new NotSupportedException();
        public void EntityQuery(EntityQuery query) => throw new NotSupportedException();
        public bool EntityQuery(EntityQuery query, ref List<Guid> results, ref Lantedor.Synergis.Common.SystemError error, ref int count) => throw new NotSupportedException();
        /// <summary>
        /// Counts every SafeUpdateDS call; all the UpdateDS and SafeUpdateDS overloads go through
        /// it and report success with no error.
        /// </summary>
        public int Updates;
        public bool SafeUpdateDS() { Updates++; return true; }
        public bool UpdateDS() => SafeUpdateDS();
        public bool UpdateDS(out Lantedor.Synergis.Common.SystemError error) { error = null; return SafeUpdateDS(); }
        public bool HasChanges => false;
        public void Rollback() { }
        public bool IsAdministrator => User.IsAdministrator;
        public Lantedor.Directory.Proxy.IVisitorManager VisitorManager => null;
        public IIOConfigurationManager IOConfigurationManager => null;
        public bool IsEntityTypeDisplayed(EntityType entityType) => true;
        public bool IsActionDisplayed(ActionType actionType) => true;
        public bool AreAccessLevelsOnLoggedOnUserSufficient(ActionType actionType) => true;
        public bool AreAccessLevelsOnLoggedOnUserSufficient(Guid recipient, ActionType actionType) => true;
        public bool EntityExist(Guid entityGuid) => Entities.ContainsKey(entityGuid);
        public bool EntityExist(Guid entityGuid, bool queryIfMissing) => Entities.ContainsKey(entityGuid);
        public bool RemoveEntity(Guid entityGuid) => Entities.Remove(entityGuid);
        public T CreateEntity<T>(EntityType type) where T : class, IBOEntity => null;
        /// <summary>
        /// Work items run at once on the calling thread, so their effects are in place when the
        /// call returns.
        /// </summary>
        public void QueueUpdateWorkItem(Action workItem) => workItem();
        public void QueueAndWaitUpdateWorkItem(Action workItem) => workItem();

        public bool IsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId) => true;
        public bool IsPrivilegeGranted(Privilege privilege) => true;
        // Claims-based access (added to the directory interfaces for 056): not used by the client libraries.
        public INetworkManager NetworkManager => null;
        public System.Threading.Tasks.Task<Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.EntityAccessTokenQueryResult> GetAccessTokenAsync(Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.IAccessTokenDescriptor descriptor, List<Guid> entities) => throw new NotSupportedException();
        public System.Threading.Tasks.Task<Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.SecurityCenterAccessTokenResponse> ObtainTokensAsync(Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.SecurityCenterAccessTokenRequest request) => throw new NotSupportedException();
        /// <summary>
        /// Any access level is sufficient unless the guid is in NoAccess.
        /// </summary>
        public bool AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel level, Guid entityGuid) => !NoAccess.Contains(entityGuid);
        /// <summary>
        /// No partition ever holds a privilege or access level here.
        /// </summary>
        public ICollection<Guid> GetAllPartitions(EntityAccessLevel level, EntityType entityType) => new List<Guid>();
        public ICollection<Guid> GetAllPartitions(Guid privilege) => new List<Guid>();
        /// <summary>
        /// Returns a copy of the given partitions whatever the privilege, so every partition is
        /// accepted; a null sequence makes the List constructor throw.
        /// </summary>
        public ICollection<Guid> GetAcceptedPartitions(IEnumerable<Guid> partitions, Privilege privilege) => new List<Guid>(partitions);
        public WFEntityQueryResult ExecuteEntityQuery(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IEntityQuery query) => throw new NotSupportedException();
        // The intrusion kit's entity manager (042): not used by the client libraries.
        public event EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LogonFailedEventArgs> LogonFailed { add { } remove { } }
        public Guid ApplicationGuid => Guid.Empty;
        public Guid DirectoryGuid => Guid.Empty;
        public string ApplicationName => string.Empty;
        public IFileCacheManager FileCacheManager => null;
        public event EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs> EntityAdded { add { } remove { } }
        /// <summary>
        /// The proxy locks on itself and reports every thread as the proxy thread.
        /// </summary>
        public object SyncRoot => this;
        public bool IsProxyThread() => true;
        public IAsyncResult BeginUpdateDS(AsyncCallback callback, object state) => throw new NotSupportedException();
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EntityUpdateResult EndUpdateDS(IAsyncResult asyncResult) => throw new NotSupportedException();
        public System.Threading.Tasks.Task<Lantedor.Synergis.Common.SystemError> DoUpdateAsync(Action updateAction) => throw new NotSupportedException();
        public System.Threading.Tasks.Task DoWorkItemAsync(Action workItem) => throw new NotSupportedException();
        public System.Threading.Tasks.Task PrefetchAsync(IEnumerable<Guid> entities, ValidFlags flags) => throw new NotSupportedException();
        public System.Threading.Tasks.Task<WFEntityQueryResult> QueryAsync(EntityQuery query) => throw new NotSupportedException();
        public void ClearFilter(TEventFilter filter) { }
        /// <summary>
        /// Routes through the counting overload as well, so Updates rises by one.
        /// </summary>
        public bool SafeUpdateDS(out Lantedor.Synergis.Common.SystemError error) { error = null; return SafeUpdateDS(); }
    }

    /// <summary>
    /// A workspace over a FakeProxy that is also its own service registry and privilege source;
    /// Services and Privileges return this.
    /// </summary>
    class FakeWorkspace : Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace, IPrivileges, IServiceRegistry
    {
        public FakeWorkspace(FakeProxy proxy) { Proxy = proxy; }
        public IDatastoreProxy Proxy { get; }
        public bool IsInitialized => true;
        /// <summary>
        /// Follows the proxy's logged-on flag on each read.
        /// </summary>
        public bool IsConnected => Proxy.IsLoggedOn;
        public IServiceRegistry Services => this;
        public ApplicationType ApplicationType => ApplicationType.Undefined;
        public IPrivileges Privileges => this;
        public IMonitor ActiveMonitor { get; set; }
        public IEnumerable<IMonitor> Monitors => new IMonitor[0];
        public bool IsMultipleMonitor => false;
        public event EventHandler IsMultipleMonitorPropertyChanged { add { } remove { } }
        public event EventHandler<LoggedOnEventArgs> Connected { add { } remove { } }
        /// <summary>
        /// True only when none of the given privileges is denied, and an empty argument list gives
        /// true; with ExecuteMacros denied, HasPrivileges(ExecuteMacros, other) is false.
        /// </summary>
        public bool HasPrivileges(params Privilege[] privileges) => System.Linq.Enumerable.All(privileges, p => !Denied.Contains(p.Id));
        /// <summary>
        /// The only event here with a real backing field; handlers added to it are called by
        /// Disconnect.
        /// </summary>
        public event EventHandler<LoggedOffEventArgs> Disconnected;
        /// <summary>
        /// Raises Disconnected synchronously with fresh arguments and does nothing without
        /// handlers; the proxy's logged-on flag is left unchanged.
        /// </summary>
        public void Disconnect() => Disconnected?.Invoke(this, new LoggedOffEventArgs());
        public event EventHandler Closing { add { } remove { } }
        /// <summary>
        /// Privilege ids the workspace refuses; every privilege not listed is granted.
        /// </summary>
        public HashSet<Guid> Denied = new HashSet<Guid>();
        public bool HasPrivilege(Guid privilege) => !Denied.Contains(privilege);
        /// <summary>
        /// No service is registered, so every lookup gives null, and Register below discards what
        /// it is given.
        /// </summary>
        public T Get<T>() where T : class => null;
        /// <summary>
        /// The entity guid is ignored; only the privilege's id is checked against Denied.
        /// </summary>
        public bool HasPrivilege(Guid entityGuid, Privilege privilege) => !Denied.Contains(privilege.Id);
        /// <summary>
        /// Access levels and action types are always granted, whatever the entity.
        /// </summary>
        public bool HasPrivilege(Guid entityGuid, EntityAccessLevel accessLevel) => true;
        public bool HasPrivilege(ActionType actionType) => true;
        public bool HasPrivilege(Guid entityGuid, ActionType actionType) => true;
        /// <summary>
        /// Reports no privilege for any access level on any entity type, with Guid.Empty as the out
        /// value.
        /// </summary>
        public bool GetAccessLevelOnEntityType(EntityAccessLevel accessLevel, EntityType entityType, out Guid privilege) { privilege = Guid.Empty; return false; }
        /// <summary>
        /// Always hands back a new empty list, never null.
        /// </summary>
        public void GetPartitionsWithPrivilege(Guid privilege, out ICollection<Guid> partitions) { partitions = new List<Guid>(); }
        public bool IsEntityCreationEnabled(EntityType entityType) => true;
        public Lantedor.Workspace.Commands.ICommandManager CommandManager => null;
        public Lantedor.Workspace.Options.IWorkspaceOptions Options => null;
        public Lantedor.Workspace.Components.IComponentManager Components => null;
        public Lantedor.Workspace.Modules.IModuleManager Modules => null;
        public void Register(object service) { }
        public event EventHandler<InitializedEventArgs> Initialized { add { } remove { } }
    }
}
