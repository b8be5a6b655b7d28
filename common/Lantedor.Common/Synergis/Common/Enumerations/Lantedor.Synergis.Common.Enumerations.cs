using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Kinds of Directory entities.</summary>
    public enum EntityType
    {
        None = 0,
        System,
        User,
        UserGroup,
        /// <summary>The same kind as <see cref="UserGroup"/>, under the name the intrusion driver kit uses.</summary>
        Usergroup = UserGroup,
        Camera,
        VideoEncoderDevice,
        Application,
        Role,
        Server,
        AccessMonitorReport,
        AccessPoint,
        AccessZone,
        ActionReport,
        ActiveVisitorsReport,
        ActivityReport,
        AggregationReport,
        AlarmReport,
        ArchiverRole,
        Area,
        CardTemplate,
        Cardholder,
        CardholderGroup,
        CreateReportTask,
        Credential,
        CustomEntity,
        CustomReport,
        DefaultZone,
        Device,
        Directory,
        Dispatcher,
        Door,
        DoorGroup,
        DynamicAction,
        Elevator,
        ElevatorGroup,
        Entity,
        Entrance,
        Floor,
        HardwareAuditReport,
        Hotlist,
        IO,
        Image,
        Intercom,
        Intrusion,
        IntrusionPanel,
        IntrusionPanelArea,
        IntrusionPanelZone,
        IntrusionZone,
        /// <summary>An intrusion unit (panel): the names the client modules use for <see cref="IntrusionPanel"/>.</summary>
        IntrusionUnit = IntrusionPanel,
        IntrusionDetectionUnit = IntrusionPanel,
        IntrusionUnitEntity = IntrusionPanel,
        /// <summary>An intrusion area: the names the client modules use for <see cref="IntrusionPanelArea"/>.</summary>
        IntrusionArea = IntrusionPanelArea,
        IntrusionAreaEntity = IntrusionPanelArea,
        /// <summary>An intrusion unit's input or output device: the names the client modules use for <see cref="IntrusionPanelZone"/>.</summary>
        IntrusionDevice = IntrusionPanelZone,
        IntrusionUnitInput = IntrusionPanelZone,
        Input = IntrusionPanelZone,
        /// <summary>An input's function (sensor, ...), its sub type telling which.</summary>
        InputFunction,
        Iso,
        LocationReport,
        LprUnit,
        Macro,
        Network,
        Null,
        ParkingZone,
        Partition,
        Peer,
        Plan,
        PresenceReport,
        Program,
        Remote,
        Schedule,
        ScheduleGroup,
        ScheduleTemplate,
        Site,
        Stopstack,
        SystemConfiguration,
        Task,
        Threshold,
        ThresholdRule,
        Trace,
        Video,
        VisitReport,
        VisitationReportTask,
        Web,
        Zone,
        /// <summary>A parking zone of the LPR role (045), and its rules (parking rules and permits).</summary>
        Lpr,
        LprHotlistRule,
        /// <summary>The system's Media Router (stream locator) configuration.</summary>
        MediaRouter,
        // Named by 054 (the video module).
        VideoUnit,
        AnalogMonitor,
        Sequence,
        Stream,
        CashRegisterDoor,
        CameraUnit,
        AreaViewLayout,
        // Named by 047 (the map library).
        Alarm,
        AppData,
        AreaLogicalGroup,
        BaseAccessControlUnit,
        EntranceArea,
        Field,
        Map,
        /// <summary>The map entity kinds a map update names: a map, a federated map, a public map.</summary>
        IBOMap = Map,
        IBOFederatedMap,
        IBOPublicMap,
        /// <summary>An intrusion area, under the name the map library uses.</summary>
        IntrusionDetectionArea = IntrusionPanelArea,
        // Numbered apart: after the alias above, counting on would give these the values of members before it.
        LPRCamera = 200,
        MapNavigationLinkItem,
        TilePlugin,
        Unit,
        Unknown,
        Void,
        // Named by 038 (an access-control unit's interface boards).
        InterfaceModule,
        // Named by 040 (the access-control reports); OrgEntry, HIDUnit, Holder and HoldersGrp are the names some of
        // its files give to areas, access-control units, cardholders and cardholder groups.
        AccessControlUnit,
        AccessPointGroup,
        AccessRule,
        Asset,
        Turnstile,
        Visitor,
        OrgEntry = Area,
        HIDUnit = AccessControlUnit,
        Holder = Cardholder,
        HoldersGrp = CardholderGroup,
        ConfigurationCardholder = Cardholder,
        // Named by 037 (the entities the Access Manager handles); numbered apart, after the aliases above.
        AccessControlCamera = 1001,
        AccessControlSchedule = 1002,
        AccessControlZone = 1003,
        AlarmDefinition = 1004,
        CardFormat = 1005,
        CredentialDefinition = 1006,
        CustomHardware = 1007,
        DoorReader = 1008,
        GeneralPurposeInput = 1009,
        GeneralPurposeOutput = 1010,
        LockDevice = 1011,
        LockDeviceGroup = 1012,
        Reader = 1013,
        TemporaryCardholder = 1014,
        ThreatLevel = 1015,
        // Named by 040 (the report tasks).
        AccessPointRule,
        GuestCardholder,
        PhysicalAccessControl,
        PrimaryCard,
        VisitorInfo,
        // Named by 039 (the access-control module): badge designs and the access-control zones; BadgeDesign,
        // EntityTypeIOZone, AccessUnit, AccessControlUnitEntity, EntityTypeAccessControlUnit, EntityTypeArea,
        // EntityTypeAccessPoint, EntityTypeDevice and CredentialHolderGroup are the names some of its
        // files give to badges, I/O zones, units, areas, access points, devices and cardholder groups.
        Badge,
        HardwareZone,
        IOZone,
        BadgeDesign = Badge,
        EntityTypeIOZone = IOZone,
        AccessUnit = AccessControlUnit,
        AccessControlUnitEntity = AccessControlUnit,
        EntityTypeAccessControlUnit = AccessControlUnit,
        EntityTypeArea = Area,
        EntityTypeAccessPoint = AccessPoint,
        EntityTypeDevice = Device,
        CredentialHolderGroup = CardholderGroup,
        // Named by 054; numbered from 1100, past the 037, 040 and 039 members above (from 1000 they took the same values).
        Agent = 1100,
        AlarmInstance,
        All,
        ArchivedStream,
        Archiver,
        ArchiverExtension,
        AreaView,
        AuxiliaryArchiverRole,
        AuxiliaryRecordingProfile,
        CameraConfigurationObject,
        CameraGroup,
        Direct,
        DirectoryReference,
        ExternalCamera,
        ExternalDevice,
        Folder,
        HybridCamera,
        MessageBoard,
        // Microphone, SerialPort and Speaker are also sub types of a Directory's devices (054's hardware page names them
        // as bytes): they take free values under 256, and the members after each keep their numbers.
        Microphone = 215,
        Monitor = 1119,
        PageConfigurationObject,
        RootFolder,
        SafetyArea,
        SerialPort = 216,
        Speaker = 217,
        TransferGroup = 1125,
        VideoCamSequenceObject,
        VideoStream,
        VirtualCamera,
        VirtualGroup,
        // Named by 037: the output behavior an output is triggered with (IBOOutputBehavior).
        OutputBehavior,
        // Named by 039's area and zone pages (the folders and kinds their entity combos browse) and its cardholder
        // search: types of their own.
        SecurityDesk,
        Function,
        UnitFolder,
        AccessManagerFolder,
        VisitorGroup,
        // Named by 039's drill-downs, wizards and unit swappers: names only (their numbers are not in the checkout),
        // numbered apart from the blocks above.
        DoorInput = 2000,
        Holiday,
        Output,
        Action,
        VisitorCardholder,
        CardholderReader,
        MacroRule,
        Tenant,
        // Named by 039's entity browser items, I/O zone, area and search pages: other names of the types above.
        CardholderType = Cardholder,
        CardholderGroupType = CardholderGroup,
        CredentialType = Credential,
        DoorType = Door,
        Rule = AccessRule,
        EntityTypeIOUnit = AccessControlUnit,
        EntityTypeIORole = Role,
        Empty = None,
        // Named by 039's drill-downs: Roles is the name one file gives to roles.
        Roles = Role,
        // Named by 039's door and elevator tabs, pointed at the types above: the units, devices, access points and
        // roles they list or prefetch.
        NetworkUnit = Unit,
        DeviceList = Device,
        AccessPointConfiguration = AccessPoint,
        AccessControlRole = Role,
        // Named by 039: the devices an interface module combo lists (its own key) and the entity of a kind not known
        // yet that a query reads the type of: names only, numbered on from the block above.
        InterfaceModuleOnUnit = Tenant + 1,
        UserBase,
        // Named by 039's badge selector (the badge designs it lists) and access rights tab (the area views an area is
        // seen in, both kinds of area view): pointed at the types above.
        BadgeTemplate = Badge,
        GlobalAreaView = AreaView,
        LocalAreaView = AreaView,
        // Named by 039's troubleshooter pages and card format editor: other names of the types above (a floor of an
        // elevator, a visitor, a cardholder group, a visitor's credential, the system configuration).
        ElevatorFloor = Floor,
        VisitorProfile = Visitor,
        Group = CardholderGroup,
        VisitorCredential = Credential,
        SystemConfig = SystemConfiguration,
        // Named by 039's cardholder copy provider as a type apart from Cardholder (both are cases of one switch): a name
        // only, numbered on from the block of 039's names above.
        CardholderEntity = UserBase + 1,
    }

    /// <summary>
    /// Groups of an entity's data that the Directory loads and reports as changed; a query asks
    /// for the groups it needs, an invalidation names the groups that changed.
    /// </summary>
    [Flags]
    public enum ValidFlags : long
    {
        None = 0,
        ValidMandatory = 1 << 0,
        ValidUser = 1 << 1,
        ValidUserWrite = 1 << 2,
        ValidCamera = 1 << 3,
        ValidPtz = 1 << 4,
        ValidCameraLock = 1 << 5,
        ValidCameraPtzIdle = 1 << 6,
        ValidVideoEncoderGUID = 1 << 7,
        ValidOutOfBounds = 1 << 8,
        NetworkValidScheduledLinks = 1 << 9,
        HardwareValidScheduledLinks = 1 << 10,
        /// <summary>Name, type and parent: what a search result or a summary shows.</summary>
        Entity = 1 << 11,
        ParentGuid = 1 << 12,
        RunningState = 1 << 13,
        ValidCustomFields = 1 << 14,
        ValidExternalSystem = 1 << 15,
        ValidOwners = 1 << 16,
        ValidPartitions = 1 << 17,
        /// <summary>The data every entity has (type, name, creation time).</summary>
        System = 1 << 18,
        /// <summary>The system's licence (on the system configuration).</summary>
        License = 1L << 19,
        /// <summary>The entity's attributes (name, description, flags), as a browser item shows them.</summary>
        Attributes = 1L << 20,
        /// <summary>The data the entity's own configuration page reads.</summary>
        MyValid = 1L << 21,
        /// <summary>The entity's scope: its partitions and the entities it holds.</summary>
        MyScope = 1L << 22,
        /// <summary>The data the workspace keeps on every entity it shows.</summary>
        WorkspaceValid = 1L << 23,
        /// <summary>A partition's description and rights: what the access-right views check admin status with.</summary>
        EE_RB_DescRib = 1L << 24,
        /// <summary>The entity's dates (creation, activation, expiration).</summary>
        DateTime = 1L << 25,
        /// <summary>The entity's text fields (first and last names, ...).</summary>
        String = 1L << 26,
        /// <summary>Who may see and change the entity.</summary>
        SecurityDescriptor = 1L << 27,
        /// <summary>The roles and external systems that own the entity.</summary>
        ExternalOwnershipInfo = 1L << 28,
        /// <summary>What the entity looks like in a tile or a browser (its icon and colours).</summary>
        VisualUpdated = 1L << 29,
        /// <summary>The running states of an application or role.</summary>
        RunningStates = RunningState,
        /// <summary>The entity's parents.</summary>
        Parents = ParentGuid,
        /// <summary>A role's operation data (its servers, running state).</summary>
        Operation = 1L << 25,
        /// <summary>A role's configuration (its specific XML).</summary>
        Config = 1L << 26,
        /// <summary>A server's addresses and ports.</summary>
        NetworkProperties = 1L << 27,
        /// <summary>A camera's video events (bookmarks).</summary>
        ImVC = 1L << 28,
        /// <summary>The entity's minimal data (its name and type).</summary>
        Minimal = 1L << 29,
        /// <summary>The entity's private data (a role's private XML and values).</summary>
        Private = 1L << 30,
        /// <summary>The data the entity shares with other roles (a server's addresses).</summary>
        Shared = 1L << 31,
        /// <summary>Every property group of an entity.</summary>
        AllProperties = FullValid,
        /// <summary>Every data group.</summary>
        FullValid = ~0L,
        // Named by 047 (the map library).
        AccessRight = 1L << 32,
        Base = 1L << 33,
        BaseProperties = 1L << 34,
        Configuration = 1L << 35,
        Configured = 1L << 36,
        Core = 1L << 37,
        CustomProperties = 1L << 38,
        CustomizedIcon = 1L << 39,
        DoorStates = 1L << 40,
        EntityVisuals = 1L << 41,
        ExtendedForXPDevice = 1L << 42,
        Feedbacks = 1L << 43,
        IsSynchronizingFlag = 1L << 44,
        Name = 1L << 45,
        NameFlag = 1L << 46,
        NotificationScheduled = 1L << 47,
        RecordingStates = 1L << 48,
        ReferenceCount = 1L << 49,
        ReferenceCountValue = 1L << 50,
        Status = 1L << 51,
        StatusFeature = 1L << 52,
        // Named by 040 (the report tasks): the entity states the reports filter on, then the data groups they
        // load, pointed at the group above that holds that data.
        Real = 1L << 53,
        IsValid = 1L << 54,
        DisplayInEntityPicker = 1L << 55,
        DisplayInVisitorTrace = 1L << 56,
        CheckCredentialValidity = 1L << 57,
        IDCardReport = 1L << 58,
        IncludeClearanceInheritedFromCardholder = 1L << 59,
        RevalidateOnCardholderDateChange = 1L << 60,
        ShowActivityReport = 1L << 61,
        ValidFlagIsCurrent = 1L << 62,
        ValidFlagIsManualValid = 1L << 63,
        ValidFlagShowInCardholderViews = DisplayInEntityPicker,
        Minimum = Minimal,
        Basic = Minimal,
        Standard = Base,
        Guid = Entity,
        Type = Entity,
        LocalName = Name,
        Description = Attributes,
        Parent = ParentGuid,
        ParentIds = ParentGuid,
        Partition = ValidPartitions,
        CustomFields = ValidCustomFields,
        Picture = VisualUpdated,
        State = RunningState,
        AgentStatus = Status,
        AgentConfiguration = Config,
        Role = ValidOwners,
        Manager = ValidOwners,
        Settings = Configuration,
        ConfigLoaded = Configuration,
        TimeProfileLoaded = Configuration,
        DetailedDataLoaded = MyValid,
        CredentialInformation = MyValid,
        CredentialLoaded = MyValid,
        Children = MyScope,
        Members = MyScope,
        Groups = MyScope,
        RelationshipInformation = MyScope,
        // Named by 037 (the data the Access Manager asks of each entity type), pointed at the groups above.
        Security = SecurityDescriptor,
        AccessRights = AccessRight,
        ModificationTime = DateTime,
        Relationships = ParentGuid,
        Schedules = NetworkValidScheduledLinks,
        Actions = Operation,
        Devices = MyScope,
        Events = ImVC,
        FetchedNumbers = MyValid,
        Formats = Configuration,
        IPData = NetworkProperties,
        MigrationInformation = MyValid,
        ModificationData = MyValid,
        OfflinePolicyData = Configuration,
        OnlyActive = Real,
        Peripherals = MyScope,
        /// <summary>An application's subscriptions (what it observes).</summary>
        Observation = Status,
        // Named by 054.
        AccessManager = long.MinValue,
        Acf,
        Agents,
        AlarmsDisable,
        AllEntityProperties,
        Analytics,
        ArchivedStreamConfiguration,
        BackchannelPortTotalCount,
        BasicInformation,
        BlockingInfo,
        Cameras,
        Capabilities,
        Commands,
        ConfigurationData,
        CoreData,
        CreateUpdate,
        CurrentRecordingSourceDevice,
        DefaultCameraValidFlags,
        DefaultSequenceValidFlags,
        Deletion,
        Device,
        Dirty,
        Enabled,
        EntityPrivileges,
        EntityView,
        Full,
        GeoLocation,
        GetAgentIds,
        GetOwnersFlag,
        GetSpecificXml,
        HardwareIdOverride,
        HasAtLeastOneFlag,
        History,
        Image,
        InvalidatedByEdit,
        InvalidatedByNone,
        LocalizedName,
        Location,
        Locking,
        Locks,
        Logical,
        Misc,
        Model,
        ModelType,
        NodeLink,
        OperationMode,
        Others,
        Owner,
        PTZCapabilities,
        PartitionValidAndOwnershipValid,
        Partitions,
        Physical,
        Priority,
        Privileges,
        Properties,
        Property,
        RecordingConfiguration,
        RecordingState,
        Restrictions,
        Roles,
        RunTimeState,
        Running,
        Runtime,
        SentinelServerLink,
        Session,
        Shares,
        Streams,
        SupportedEncoderCommands,
        Timestamp,
        Update,
        WindowsConfigurationTask,
        ZOrder,
        // Named by 043 (the intrusion module), each the group that holds that data.
        FlagsOverride = Attributes,
        InMemoryAttributes = Attributes,
        LogicalId = Attributes,
        Icon = CustomizedIcon,
        CurrentMaintenance = Status,
        InputState = Status,
        Local = MyValid,
        Relations = MyScope,
        Valid = Base,
        All = FullValid,
        RolesAndExternalSystems = ExternalOwnershipInfo,
        SdkData = Private,
        Rule = Configuration,
        RuleCollection = Configuration,
        SiteDefaults = Configuration,
        ReportTroubleInputToZoning = Configuration,
        // Named by 039 (the access-control pages), each the group that holds that data.
        NetworkParent = ParentGuid,
        PhysicalParent = ParentGuid,
        AttachedCameras = MyScope,
        AccessPointType = Configuration,
        AccessPointSide = Configuration,
        AccessRules = AccessRight,
        AccessRule = AccessRight,
        AccessPointRules = AccessRight,
        InterfaceModules = MyScope,
        Links = MyScope,
        Badge = Configuration,
        CustomCardFormats = Configuration,
        // Named by 039's method bodies. Where a name reads as data of a group above, it is pointed at that group;
        FlagState = RunningState,
        FlagRunningState = RunningState,
        ActiveState = RunningState,
        Operational = RunningState,
        Offline = RunningState,
        UnitStatus = RunningState,
        CanShowIsRunning = RunningState,
        DoorState = DoorStates,
        DoorLockedStateChanged = DoorStates,
        FlagName = Entity,
        NameOnly = Entity,
        NameUpdated = Entity,
        DisplayName = Entity,
        EntityInfo = Entity,
        Id = Entity,
        EntityType = Entity,
        Types = Entity,
        FlagChildren = MyScope,
        ChildrenEntitiesUpdated = MyScope,
        ChildrenUpdated = MyScope,
        Child = MyScope,
        ChildEntity = MyScope,
        ChildFlag = MyScope,
        AddChild = MyScope,
        RemoveChild = MyScope,
        NetworkChildren = MyScope,
        DependentChildLinks = MyScope,
        ChildInterfaceModule = MyScope,
        AssociatedEntitiesMask = MyScope,
        Associations = MyScope,
        Related = MyScope,
        LinksFlag = MyScope,
        MapSubEntities = MyScope,
        AccessPointsFlag = MyScope,
        DevicesFlag = MyScope,
        Units = MyScope,
        Visitors = MyScope,
        ParentIdUpdated = ParentGuid,
        PhysicalParentAndOrder = ParentGuid,
        Activation = DateTime,
        Validity = DateTime,
        Credentials = CredentialInformation,
        CanShowAreCredentialsAssigned = CredentialInformation,
        CanShowAreCredentialsSuspended = CredentialInformation,
        CanShowHasValidCredential = CredentialInformation,
        CanShowIsCredentialExpired = CredentialInformation,
        Normal = Base,
        Common = Base,
        GeneralProperties = Base,
        PrimaryProperties = Base,
        BasicProperties = Basic,
        StandardProperties = Standard,
        StandardPrefetch = Standard,
        MinimumFields = Minimum,
        AllFlags = FullValid,
        SerialNumber = NetworkProperties,
        NetworkAddress = NetworkProperties,
        NetworkID = NetworkProperties,
        OnAddress = NetworkProperties,
        UpdateAddressing = NetworkProperties,
        ConfigValues = Configuration,
        ConfigurationFlag = Configuration,
        Specific = Configuration,
        AccessControlSettings = Configuration,
        AdvancedProperties = Configuration,
        Behaviors = Configuration,
        FloorSettings = Configuration,
        AppearanceAndIcon = CustomizedIcon,
        ModificationInfo = ModificationData,
        Fields = CustomFields,
        AccessControlMembership = AccessRight,
        DoorsAndSubjectsFlag = AccessRight,
        StatesAndParentFlag = RunningState | ParentGuid,
        // the rest are names only: their values are not in the checkout, the compiler's follow (no group is meant by them).
        AccessControlFeatures = long.MinValue + 0x1000,
        AccessControlHardwareTamperEvent,
        AccessControlUnitIsInTroubleFlag,
        AccessControlUnitIsNoLongerInTroubleFlag,
        AccessControlUnitType,
        AccessPoint,
        AlarmsAssociationWhenOpen,
        AntipassbackCountChanged,
        AreaProperties,
        Arming,
        Asked,
        BasicExtended,
        Cached,
        Checksum,
        Control,
        CurrentServer,
        Custom6,
        DeleteSelf,
        Deleted,
        DiscoveredFlag,
        DisplayData,
        DivisionMember,
        DynamicProperties,
        Elevator,
        EntityValid,
        Exception,
        Fetch,
        FilterOnObjectTypes,
        FilteredLegacySettings,
        FlagIsEnabled,
        HasCanonicalName,
        Instance,
        Invalid,
        InvalidOrUnknown,
        LastCommand,
        LastKnown,
        LocalChanged,
        LogicalOrder,
        MutableProperties,
        Node,
        Obsolete,
        Ok,
        OtherProperties,
        Overrides,
        PopulateMode,
        RecursiveValid,
        RenameSource,
        SharedOverride,
        Signaler,
        Supplemental,
        SynchronizationStatus,
        UIChanged,
        Uncached,
        UndefinedEntity,
        UnderDeletion,
        UnitBrowser,
        ValidFlag,
        Version,
        VisibleFlag,
        XmlList,
        // Named by 039's asset viewer (an invalidation that asks the asset to be read again): a name only, numbered on.
        Invalidated,
    }

    /// <summary>Kinds of client or server applications connected to the Directory.</summary>
    public enum ApplicationType
    {
        Undefined = 0,
        SecurityCenter,
        Visitor,
        /// <summary>The Sentinel workspace (Config Tool), which hosts the configuration pages.</summary>
        SentinelWorkspace,
        /// <summary>The Config Tool, which is the Sentinel workspace.</summary>
        ConfigTool = SentinelWorkspace,
        /// <summary>The Security Desk, the monitoring application.</summary>
        SecurityDesk,
        /// <summary>The server admin application, which looks the system's SMA up online.</summary>
        ServerAdmin,
        // Named by 054 (the video module).
        Epsilon,
        GroupsManager,
        SynergisOrchid,
        Editor,
        Client,
        Workspace,
        VideoProSingle,
        Security,
        Export,
        /// <summary>The names the client modules use for the configuration and monitoring applications.</summary>
        Config = SentinelWorkspace,
        Monitoring = SecurityDesk,
        // Named by 040 (the applications a report task is offered in).
        LantedorSynergis,
        ClientSDK,
        Administrator = SentinelWorkspace,
        Sentinel = SentinelWorkspace,
        MonitorConsole = SecurityDesk,
        // Named by 039 (the applications its tasks and commands are offered in).
        Desktop,
        SecurityCenterSynergis,
        Server,
        // Named by 054.
        ClientSecurityDesk = 1000,
        LogicalMonitor,
        VideoServiceExtension,
        WebClientConfiguration,
        // Named by 039.
        AccessControlManager,
        AccessControlUnit,
        AlarmManager,
        HID_ASURE_ID,
        OmnicastExtensionHID,
        PlanManager,
        RemoteArea,
    }

    /// <summary>User activities that the audit trail can record, each switched on or off in the system configuration.</summary>
    public enum ActivityType
    {
        None = 0,
        PtzCommand,
        /// <summary>An operator asked for a parking zone's inventory reset (045).</summary>
        ResetRequested,
        /// <summary>An operator asked for the in-lot violations of a parking zone to be enforced (045).</summary>
        EnforceRequested,
        // Named by 040 (the credential request history).
        CardIssuance,
        CardLost,
        CardReturn,
        // Named by 040 (the report tasks).
        CLPRequestApproved,
        CLPRequestDenied,
        CLPRequestExpired,
        CLPRequestPending,
        // Named by 054.
        DisplayOnMonitor = 1000,
        FilePrinted,
        FileSaved,
        PeripheralIdentification,
        Playback,
        Printed,
        PrintingStation,
        RemoveFromMonitor,
        Snapshot,
        // Named by 043 (an area armed from the client).
        IntrusionAreaArmMaster,
        IntrusionAreaArmPerimeter,
        // Named by 054 (tailing turned on or off in the tiles).
        TailingOn,
        TailingOff,
        // Named by 039 (an operator asked for a unit's offline synchronization).
        AccessSynchronizationRequest,
        // Named by 039's access-control tab (custom card formats); distinct values only.
        CustomCardFormatCreated,
        CustomCardFormatUpdated,
        CustomCardFormatDeleted,
    }

    /// <summary>Event types of the platform; NoEvent marks a trail entry that no event produced.</summary>
    public enum EventType
    {
        NoEvent = 0,
        None = NoEvent,
        CustomEvent,
        ManualAction,
        IntrusionInputAlarm,
        IntrusionInputNormal,
        IntrusionInputProblem,
        IntrusionInputRestored,
        IntrusionInputTrouble,
        IntrusionInputViolated,
        ItemStatusBypassed,
        ThreatLevelSet,
        ThreatLevelCleared,
        /// <summary>An event type this client does not know; never offered in event filters.</summary>
        UnknownEvent,
        // The video unit, archiving and archiver database events the archiver's queries convert.
        VideoUnitMotion,
        VideoUnitMotionStateOn,
        VideoUnitMotionStateOff,
        LiveUserBookmark,
        PlaybackUserBookmark,
        ArchivingStartedManual,
        ArchivingStopedManual,
        ArchivingStartedMotion,
        ArchivingStopedMotion,
        ArchivingStartedExternal,
        ArchivingStopedExternal,
        ArchivingStartedAlarm,
        ArchivingStopedAlarm,
        ArchivingStartedAutomatic,
        ArchivingStopedAutomatic,
        ArchivingDelete,
        VideoUnitSignalLost,
        VideoUnitSignalRecovered,
        VideoUnitPTZActive,
        VideoUnitPTZStopped,
        VideoUnitPTZZoomActive,
        VideoUnitPTZZoomStopped,
        VideoUnitPTZLocked,
        VideoUnitTransmissionLoss,
        VideoUnitRtpPacketLoss,
        ArchiverBackupStarted,
        ArchiverBackupFailed,
        ArchiverBackupSucceeded,
        ArchiverProtectionThresholdExceeded,
        ArchivingQueueFull,
        VideoUnitNotArchiving,
        ArchiverLostConnection,
        ArchiverConnected,
        ArchiverCanWrite,
        ArchiverDatabaseLost,
        ArchiverDatabaseRecovered,
        ArchiverDiskChanged,
        ArchiverDiskFull,
        ArchiverDiskLoad,
        ArchiverInvalidCustomEncryption,
        ArchiverCantWrite,
        ArchiverCantWriteToSpecifiedDisk,
        ArchivingStopped,
        ArchiverDiskTooLongAbsolutePath,
        VideoUnitLicensePlateInSight,
        VideoUnitLicensePlateOutOfSight,
        VideoUnitLicensePlateReading,
        VideoUnitObjectConditionChange,
        VideoUnitObjectCrossedLine,
        VideoUnitObjectEntered,
        VideoUnitObjectExited,
        VideoUnitObjectFall,
        VideoUnitObjectFollowingRoute,
        VideoUnitObjectInField,
        VideoUnitObjectLeft,
        VideoUnitObjectLoitering,
        VideoUnitObjectMerged,
        VideoUnitObjectRemoved,
        VideoUnitObjectRun,
        VideoUnitObjectSlide,
        VideoUnitObjectSplit,
        VideoUnitObjectStopped,
        VideoUnitTailgating,
        VideoUnitTampering,
        VideoUnitTamperingDisabled,
        VideoUnitUndefined,
        VideoUnitAudioAlarm,
        VideoUnitFaceDetected,
        VideoUnitStartBlock,
        VideoUnitStopBlock,
        VideoUnitDirectionAlarm,
        VideoUnitAdaptiveMotion,
        VideoUnitObjectCountReached,
        VideoUnitCrowdDetected,
        VideoUnitFaceRecognized,
        VideoUnitObjectDetected,
        VideoUnitHeatMapChanged,
        VideoUnitObjectCountChanged,
        VideoUnitObjectVelocityChanged,
        VideoUnitObjectDirectionChanged,
        PriorityAdjustment,
        /// <summary>Parking zone events (045): a vehicle parked in or left a zone.</summary>
        ParkingAreaParked = 9720,
        ParkingAreaExit,
        ParkingZoneInventoryReset,
        ParkingZoneCapacityThresholdReached,
        /// <summary>Parking session events (045), one a state of the session; 046 stores them under the
        /// short names below.</summary>
        ParkingSessionStart = 9731,
        ParkingSessionConvenienceTime,
        ParkingSessionGracePeriod,
        ParkingSessionValidatingPaidTime,
        ParkingSessionPaidTime,
        ParkingSessionInViolation,
        ParkingSessionEnforcement,
        ParkingSessionCompletion,
        ParkingStart = ParkingSessionStart,
        ParkingConvenience = ParkingSessionConvenienceTime,
        ParkingGrace = ParkingSessionGracePeriod,
        /// <summary>Paid time is being validated: the phase before it goes on.</summary>
        ParkingEnd = ParkingSessionValidatingPaidTime,
        ParkingPaid = ParkingSessionPaidTime,
        PaidTime = ParkingSessionPaidTime,
        ParkingViolation = ParkingSessionInViolation,
        ParkingEnforced = ParkingSessionEnforcement,
        ParkingUnpaid = ParkingSessionCompletion,
        BookmarkActive,
        BookmarkDeleted,
        BookmarkStarted,
        BookmarkStopped,
        // Named by 040 (the report tasks).
        AccessDeniedBecauseExpiredTime,
        AccessDeniedBecauseNotActiveYet,
        AccessDeniedOfflineMode,
        AccessGrantedToMulticredentialInOfflineMode,
        CardholderChange,
        CommandStatusChanged,
        CredentialDetected,
        DownloadAccessPoint,
        DownloadArea,
        DownloadDoor,
        Hello,
        HoldDownStateChanged,
        IdleEvent,
        IncompleteRequest,
        // Named by 054.
        Other = 1000,
        RequestCameraList,
        Reserved36,
        StreamStarted,
        StreamStopped,
        VideoFeedEnded,
        // Named by 039.
        AccessDenied,
        AccessGranted,
        CustomDoorUnlockedForMaintenanceInitiatedByUser,
        ExplicitDoorUnlocked,
        ForcedUnlock,
        IOZoneActiveOnDisarmedTrouble,
        IOZoneActiveWithOnInput,
        ManuallySetToNormal,
        ManuallySetToSecured,
        SoftwareEvent,
        // Named by 039 (the access-control module's contents and services).
        DoorUnlocked,
        DoorLocked,
        DoorOverride,
        CredentialRequestEntryNew,
        CredentialRequestEntryCanceled,
        CredentialRequestEntryDone,
        AccessPointGroupAntipassBackForgiven,
        DoorUnlockedOverrideScheduleRecursive,
        DoorCycledOverrideScheduleRecursive,
        AssetAlarm,
        AssetCheckedOut,
        AssetMissingFromSnibAlarm,
        AssetTamperAlarm,
        // Named by 039's door content builder (a name only).
        AccessEvent = 39001,
    }

    /// <summary>Lock held on a PTZ camera. Unlocked is the default: a camera nobody holds.</summary>
    public enum PtzLockState
    {
        /// <summary>Nobody holds the camera.</summary>
        Unlocked = 0,
        /// <summary>Explicit lock set by a user: only the holder, or a user taking the lock with higher priority, moves it.</summary>
        Locked,
        /// <summary>Implicit hold of the last user who moved the camera, kept while commands keep coming.</summary>
        Keepalive,
        /// <summary>Implicit hold running out on its timer.</summary>
        Timer,
        /// <summary>No lock information loaded yet.</summary>
        Inactive,
    }

    /// <summary>What a PTZ camera does after its idle delay without commands. NoAction is the default.</summary>
    public enum PtzIdleActionType
    {
        NoAction = 0,
        FollowSafetyPosition,
        GuardTour,
        Pattern,
    }

    /// <summary>Answer of the PTZ arbitration to one command.</summary>
    public enum PtzManagementCommandStatus
    {
        /// <summary>The command is allowed and is to be executed.</summary>
        Ok = 0,
        LockedByOtherUser,
        LowerPriorityThanOtherUser,
        Unauthorized,
        CameraNotFound,
        UserNotFound,
        /// <summary>The Directory is offline and the camera or user is not loaded yet.</summary>
        DataPending,
        InternalError,
    }

    /// <summary>Marks the PTZ commands that move the camera, the ones that start a PTZ activity.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PtzActivityAttribute : Attribute
    {
    }

    /// <summary>PTZ commands a user sends to a camera.</summary>
    public enum PtzCommandType
    {
        InvalidCommand = 0,
        Stop,
        [PtzActivity] ZoomIn,
        [PtzActivity] ZoomOut,
        [PtzActivity] ZoomPosition,
        [PtzActivity] Zoom1To1,
        [PtzActivity] GotoPreset,
        [PtzActivity] Home,
        RunPattern,
        GuardTourStop,
        Back,
        Login,
        SendUserMessage,
        WakeAuxAction,
        AskPosition,
        GetAllPtzDeviceConfig,
        SetExplicitLock,
        ClearExplicitLock,
        ContinuousMoveCommand,
        StopPanTiltCommand,
        ContinuousZoomCommand,
        StopZoomCommand,
        AbsoluteMoveCommand,
        RelativeMoveCommand,
        // The web interface's names of the commands above.
        HomePositionCommand = Home,
        PresetCommand = GotoPreset,
        PatternCommand = RunPattern,
        PanTilt = ContinuousMoveCommand,
        StopPanTilt = StopPanTiltCommand,
        Zoom = ContinuousZoomCommand,
        StopZoom = StopZoomCommand,
        AbsolutePosition = AbsoluteMoveCommand,
        RelativePosition = RelativeMoveCommand,
        GoHome = Home,
        GoToPreset = GotoPreset,
        // Named by 054.
        AbsoluteCoordinates = 1000,
        AbsolutePanTilt,
        AbsoluteZoom,
        ClearAux,
        ClearPattern,
        ClearPreset,
        DefineClearAux,
        DefineClearPattern,
        DefineClearPreset,
        DefineRecordPattern,
        DefineRunPattern,
        DefineRunPresetTour,
        DefineSetAux,
        DefineSetPreset,
        DefineStopPresetTour,
        DownMenu,
        Flip,
        Focus,
        ImageRelativePositioning,
        Iris,
        LeftMenu,
        MenuOpenClose,
        MoveAbsolutePtz,
        MoveRelativePtz,
        OffMenu,
        OkMenu,
        OnMenu,
        Pan,
        PanLeft,
        PanRelative,
        PanTiltRelative,
        PhysicalLocation,
        RightMenu,
        START_TILT_UP,
        SelectAux,
        SelectPreset,
        SetAux,
        SetPattern,
        SetPreset,
        SetZeroPanTilt,
        Specific,
        StartMovingUp,
        StartPattern,
        StartPatternRecording,
        StopMovingUp,
        StopPattern,
        StopPatternRecording,
        UpMenu,
        ptzFocusToPosition,
        ptzMove,
        ptzPresetMove,
        ptzZoomToPosition,
        // Named by 054 (the CCTV keyboard's frame steps).
        PreviousFrame,
        NextFrame,
    }

    /// <summary>
    /// A privilege of the security model, known by its Guid. It converts to that Guid, which is
    /// how privileges are asked of the Directory.
    /// </summary>
    public partial struct Privilege : IEquatable<Privilege>
    {
        /// <summary>Viewing the bookmarks of cameras (the bookmark report).</summary>
        public static readonly Privilege VideoBookmarkReport = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2a11"));
        /// <summary>Moving a PTZ camera.</summary>
        public static readonly Privilege PtzControl = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2a01"));
        /// <summary>Setting or clearing an explicit PTZ lock.</summary>
        public static readonly Privilege PtzLock = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2a02"));
        /// <summary>Using the PTZ auxiliaries, menus and user messages.</summary>
        public static readonly Privilege PtzAuxiliaries = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2a03"));

        public Privilege(Guid id) : this()
        {
            Id = id;
        }

        public Guid Id { get; private set; }

        public static implicit operator Guid(Privilege privilege)
        {
            return privilege.Id;
        }

        /// <summary>The privilege of the id (047's callers pass privileges as ids).</summary>
        public static implicit operator Privilege(Guid id)
        {
            return new Privilege(id);
        }

        public bool Equals(Privilege other) { return Id == other.Id; }
        public override bool Equals(object obj) { return obj is Privilege && Equals((Privilege)obj); }
        public override int GetHashCode() { return Id.GetHashCode(); }
        public override string ToString() { return Id.ToString(); }
    }

    public static class PtzCommandTypeExtensions
    {
        /// <summary>
        /// The privilege a user needs on the camera to send the command; null for commands that
        /// only read (position, configuration) or do nothing.
        /// </summary>
        public static Privilege? GetAssociatedPrivilege(this PtzCommandType command)
        {
            switch (command)
            {
                case PtzCommandType.InvalidCommand:
                case PtzCommandType.AskPosition:
                case PtzCommandType.GetAllPtzDeviceConfig:
                    return null;
                case PtzCommandType.SetExplicitLock:
                case PtzCommandType.ClearExplicitLock:
                    return Privilege.PtzLock;
                case PtzCommandType.Login:
                case PtzCommandType.SendUserMessage:
                case PtzCommandType.WakeAuxAction:
                case PtzCommandType.Back:
                    return Privilege.PtzAuxiliaries;
                default:
                    return Privilege.PtzControl;
            }
        }
    }
}
