/*
 * Provides entity-browser views for choosing archive-transfer sources and destinations. It also
 * provides two WPF dependency-object property bags that hold a transfer group's criteria and
 * schedule settings. Each view narrows what its base browser would insert: it limits role types to
 * Archiver, hides federated entities mastered by a Lantedor system, and hides cameras that fail
 * IsFeatureSupported for a mask that a subclass constructor stores in m_requiredFeature. Some
 * views also hide archiver roles whose current server's major version is below a FeatureVersions
 * threshold. Every CanInsertEntity override asks its base first and can only turn a true into
 * false, never the reverse.
 */
namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    using System;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.VideoSurveillance.Common;
    using Lantedor.VideoSurveillance.Common.Enumerations;

    /// <summary>
    /// Source picker built on EntityBrowserVirtualView. It applies the same federation and
    /// camera-feature filter as TransferGroupSourceEntityBrowserView. Its subclasses choose the
    /// required feature only by assigning m_requiredFeature in their constructors.
    /// </summary>
    class TransferGroupAllSourceEntityBrowserView : EntityBrowserVirtualView
    {
        public TransferGroupAllSourceEntityBrowserView()
        {
            // Clearing before adding makes Archiver the only role type, whatever the base
            // constructor placed in RoleTypes. Without the Clear, the base's entries would remain
            // alongside Archiver.
            RoleTypes.Clear();
            RoleTypes.Add(RoleGuids.Archiver);
        }

        public override bool CanInsertEntity(IBOEntity entity)
        {
            // The base decision comes first and the checks below can only reject. Anything the
            // base refuses stays refused. The entity is dereferenced only after the base has
            // accepted it.
            bool canInsert = base.CanInsertEntity(entity);
            if (canInsert)
            {
                // Drops federated entities whose master role type is Lantedor, so only local
                // entities can be picked as sources.
                if (entity.IsFederated && entity.Owners.MasterRoleType == ExternalSystemType.Lantedor)
                {
                    return false;
                }

                // With the backup subclass, m_requiredFeature is Archiving, so a camera whose
                // IsFeatureSupported(Archiving) returns false is hidden. An entity typed Camera
                // that does not implement IBOCamera fails the cast, skips the check and is still
                // accepted.
                if (entity.Type == EntityType.Camera)
                {
                    var camera = entity as IBOCamera;
                    if (camera != null && !camera.IsFeatureSupported(m_requiredFeature))
                    {
                        return false;
                    }
                }
            }
            return canInsert;
        }

        /// <summary>
        /// This is the feature mask passed to IsFeatureSupported for each camera. Only subclass
        /// constructors assign it, so a direct instance of this class keeps the enum's default
        /// value.
        /// </summary>
        protected CameraFeatureCapabilties m_requiredFeature;
    }
    
    /// <summary>
    /// All-source variant for archiver trickling. Cameras are tested against
    /// CameraFeatureCapabilties.None, so whether any camera is hidden depends on what
    /// IsFeatureSupported reports for None.
    /// </summary>
    class TransferGroupArchiverTricklingAllSourceEntityBrowserView : TransferGroupAllSourceEntityBrowserView
    {
        public TransferGroupArchiverTricklingAllSourceEntityBrowserView()
            : base()
        {
            // This runs after the base constructor has set RoleTypes. The field is read only
            // later, when CanInsertEntity is called.
            m_requiredFeature = CameraFeatureCapabilties.None;
        }
    }

    /// <summary>
    /// Flat list of archiver roles for consolidation. Unlike the transfer role views, it gates
    /// roles on FeatureVersions.ArchiveConsolidation rather than ArchiveTransfer.
    /// </summary>
    class TransferGroupArchiverConsolidationEntityBrowserView : EntityBrowserFlatView
    {
        public TransferGroupArchiverConsolidationEntityBrowserView()
        {
            // As in the other role views, the list is reduced to the single Archiver role type
            // before anything is inserted.
            RoleTypes.Clear();
            RoleTypes.Add(RoleGuids.Archiver);
        }

        public override bool CanInsertEntity(IBOEntity entity)
        {
            bool proposedItemIsValid = base.CanInsertEntity(entity);

            // Only Role entities get the version check. Every other type passes through with the
            // base result unchanged.
            if (proposedItemIsValid && entity.Type == EntityType.Role)
            {
                var role = entity as IBORole;
                if (role != null)
                {
                    // Looks up the server the role currently runs on. If that lookup yields null,
                    // the role is kept, because there is no version to compare.
                    var server = Proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);
                    // The comparison is strict. A server whose MajorVersion is one below
                    // ArchiveConsolidation is hidden, while one exactly equal to it is shown.
                    if (server != null && server.MajorVersion < FeatureVersions.ArchiveConsolidation)
                    {
                        return false;
                    }
                }
            }

            return proposedItemIsValid;
        }

        public override IEntityTypeCollection DefaultEntityTypes
        {
            // A new collection is built on every read, so a caller that modifies the returned
            // collection does not change what the next read returns. Role is the only listed type,
            // paired with an empty byte array.
            get { return new EntityTypeCollection { { EntityType.Role, new byte[0] } }; }
        }
    }

    /// <summary>
    /// Logical-view source picker for archiver trickling. It tests cameras against
    /// CameraFeatureCapabilties.None and is the only subclass that allows synchronized entities
    /// again.
    /// </summary>
    class TransferGroupArchiverTricklingSourceEntityBrowserView : TransferGroupSourceEntityBrowserView
    {
        public TransferGroupArchiverTricklingSourceEntityBrowserView()
            : base()
        {
            m_requiredFeature = CameraFeatureCapabilties.None;
        }

        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter)
        {
            // The base Initialize sets AllowSynchronizedEntities to false. The assignment to true
            // must therefore come after this call, or the base would overwrite it.
            base.Initialize(workspace, presenter);
            AllowSynchronizedEntities = true;
        }
    }

    /// <summary>
    /// Backup all-source view. Cameras must support Archiving, and roles must also pass the
    /// ArchiveTransfer version gate added below.
    /// </summary>
    class TransferGroupBackupAllSourceEntityBrowserView : TransferGroupAllSourceEntityBrowserView
    {
        public TransferGroupBackupAllSourceEntityBrowserView()
            : base()
        {
            // Archiving makes the inherited camera check reject cameras that report no archiving
            // support.
            m_requiredFeature = CameraFeatureCapabilties.Archiving;
        }

        public override bool CanInsertEntity(IBOEntity entity)
        {
            // Here base.CanInsertEntity is the federation-and-camera filter of
            // TransferGroupAllSourceEntityBrowserView. The version gate runs only on entities that
            // have already passed it.
            bool canInsert = base.CanInsertEntity(entity);
            if (canInsert && entity.Type == EntityType.Role)
            {
                var role = entity as IBORole;
                if (role != null)
                {
                    var server = Proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);
                    // This is the same strict gate as the consolidation view, but against
                    // ArchiveTransfer. A server with an equal MajorVersion is kept, and a missing
                    // server keeps the role.
                    if (server != null && server.MajorVersion < FeatureVersions.ArchiveTransfer)
                    {
                        return false;
                    }
                }
            }
            return canInsert;
        }
    }

    /// <summary>
    /// Logical-view source picker for backup. It differs from its base only in requiring Archiving,
    /// so synchronized entities stay disallowed.
    /// </summary>
    class TransferGroupBackupSourceEntityBrowserView : TransferGroupSourceEntityBrowserView
    {
        public TransferGroupBackupSourceEntityBrowserView()
            : base()
        {
            m_requiredFeature = CameraFeatureCapabilties.Archiving;
        }
    }

    /// <summary>
    /// Dependency property bag for Criteria tab
    /// </summary>
    class TransferGroupCriteria
        : System.Windows.DependencyObject
    {
        /// <summary>
        /// The `Add` button in the Time ranges.
        /// </summary>
        public bool AreAdditionalTimeRangesEnabled
        {
            get
            {
                // The cast unboxes the stored object, so it must name exactly the registered type.
                // SetValue rejects values of any other type, so the stored value always matches
                // the registration.
                return (bool)GetValue(AreAdditionalTimeRangesEnabledProperty);
            }
            set
            {
                SetValue(AreAdditionalTimeRangesEnabledProperty, value);
            }
        }
        /// <summary>
        /// Every property in this bag follows one pattern: the CLR wrapper only forwards to
        /// GetValue and SetValue, and the static field registers the name, type and default. WPF
        /// bindings call SetValue directly, so logic added to a wrapper setter would be skipped.
        /// The registered name string must also stay equal to the wrapper name.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AreAdditionalTimeRangesEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreAdditionalTimeRangesEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));
        
        public bool AreAlarmsEnabled
        {
            get
            {
                return (bool)GetValue(AreAlarmsEnabledProperty);
            }
            set
            {
                SetValue(AreAlarmsEnabledProperty, value);
            }
        }
        /// <summary>
        /// Like every Are* flag here, this defaults to false, so a fresh bag has no event category
        /// selected.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AreAlarmsEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreAlarmsEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        public bool AreBookmarksEnabled
        {
            get
            {
                return (bool)GetValue(AreBookmarksEnabledProperty);
            }
            set
            {
                SetValue(AreBookmarksEnabledProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty AreBookmarksEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreBookmarksEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        public bool AreInputTriggersEnabled
        {
            get
            {
                return (bool)GetValue(AreInputTriggersEnabledProperty);
            }
            set
            {
                SetValue(AreInputTriggersEnabledProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty AreInputTriggersEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreInputTriggersEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        public bool AreMotionEventsEnabled
        {
            get
            {
                return (bool)GetValue(AreMotionEventsEnabledProperty);
            }
            set
            {
                SetValue(AreMotionEventsEnabledProperty, value);
            }
        }
        /// <summary>
        /// Motion, analytics, input-trigger and alarm flags are independent booleans. Nothing in
        /// this class keeps them consistent with IsEverything, so whoever sets one must update the
        /// other.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AreMotionEventsEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreMotionEventsEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        public bool AreOfflineArchivesEnabled
        {
            get
            {
                return (bool)GetValue(AreOfflineArchivesEnabledProperty);
            }
            set
            {
                SetValue(AreOfflineArchivesEnabledProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty AreOfflineArchivesEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreOfflineArchivesEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        public bool AreProtectedVideosEnabled
        {
            get
            {
                return (bool)GetValue(AreProtectedVideosEnabledProperty);
            }
            set
            {
                SetValue(AreProtectedVideosEnabledProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty AreProtectedVideosEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreProtectedVideosEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        public bool AreVideoAnalyticsEventsEnabled
        {
            get
            {
                return (bool)GetValue(AreVideoAnalyticsEventsEnabledProperty);
            }
            set
            {
                SetValue(AreVideoAnalyticsEventsEnabledProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty AreVideoAnalyticsEventsEnabledProperty = System.Windows.DependencyProperty.Register(
            "AreVideoAnalyticsEventsEnabled", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        /// <summary>
        /// True when the user has checked 'Everything' and the sources do not have events or event time ranges.
        /// </summary>
        public bool IsEverything
        {
            get
            {
                return (bool)GetValue(IsEverythingProperty);
            }
            set
            {
                SetValue(IsEverythingProperty, value);
            }
        }
        /// <summary>
        /// IsEverything is the only boolean in this bag that defaults to true. A fresh bag
        /// therefore starts with Everything on and every Are* flag off.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsEverythingProperty = System.Windows.DependencyProperty.Register(
            "IsEverything", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(true/*default*/));

        public int RecordAfterEventTime
        {
            get
            {
                return (int)GetValue(RecordAfterEventTimeProperty);
            }
            set
            {
                SetValue(RecordAfterEventTimeProperty, value);
            }
        }
        /// <summary>
        /// The defaults give 5 before and 10 after an event. The bag performs no range checks, so
        /// zero or negative ints are stored as given, and validation has to happen where these
        /// values are edited.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RecordAfterEventTimeProperty = System.Windows.DependencyProperty.Register(
            "RecordAfterEventTime", typeof(int), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(10/*default*/));

        public int RecordBeforeEventTime 
        {
            get
            {
                return (int)GetValue(RecordBeforeEventTimeProperty);
            }
            set
            {
                SetValue(RecordBeforeEventTimeProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty RecordBeforeEventTimeProperty = System.Windows.DependencyProperty.Register(
            "RecordBeforeEventTime", typeof(int), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(5/*default*/));

        public Lantedor.Platform.Windows.Controls.TimeRangePicker.RangeMode TimeRangeMode
        {
            get
            {
                return (Lantedor.Platform.Windows.Controls.TimeRangePicker.RangeMode)GetValue(TimeRangeModeProperty);
            }
            set
            {
                SetValue(TimeRangeModeProperty, value);
            }
        }
        /// <summary>
        /// The default mode is Marker, paired with an Hour period unit and a period value of 0
        /// until the user sets one.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TimeRangeModeProperty = System.Windows.DependencyProperty.Register(
            "TimeRangeMode", typeof(Lantedor.Platform.Windows.Controls.TimeRangePicker.RangeMode), typeof(TransferGroupCriteria),
            new System.Windows.PropertyMetadata(Lantedor.Platform.Windows.Controls.TimeRangePicker.RangeMode.Marker/*default*/));

        public Lantedor.Platform.Windows.Controls.TimeRangePicker.TimeUnit TimeRangePeriodUnit
        {
            get
            {
                return (Lantedor.Platform.Windows.Controls.TimeRangePicker.TimeUnit)GetValue(TimeRangePeriodUnitProperty);
            }
            set
            {
                SetValue(TimeRangePeriodUnitProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty TimeRangePeriodUnitProperty = System.Windows.DependencyProperty.Register(
            "TimeRangePeriodUnit", typeof(Lantedor.Platform.Windows.Controls.TimeRangePicker.TimeUnit), typeof(TransferGroupCriteria),
            new System.Windows.PropertyMetadata(Lantedor.Platform.Windows.Controls.TimeRangePicker.TimeUnit.Hour/*default*/));


        public int TimeRangePeriodValue
        {
            get
            {
                return (int)GetValue(TimeRangePeriodValueProperty);
            }
            set
            {
                SetValue(TimeRangePeriodValueProperty, value);
            }
        }
        /// <summary>
        /// This period count is an int with no lower bound enforced here. It stays 0 until
        /// assigned.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TimeRangePeriodValueProperty = System.Windows.DependencyProperty.Register(
            "TimeRangePeriodValue", typeof(int), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(0/*default*/));

        public System.DateTime TimeRangeStart
        {
            get
            {
                return (System.DateTime)GetValue(TimeRangeStartProperty);
            }
            set
            {
                SetValue(TimeRangeStartProperty, value);
            }
        }
        /// <summary>
        /// Start and stop both default to DateTime.MinValue, so a new bag holds equal start and
        /// stop values. A reader cannot tell an unassigned value from an explicit MinValue.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TimeRangeStartProperty = System.Windows.DependencyProperty.Register(
            "TimeRangeStart", typeof(System.DateTime), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(DateTime.MinValue/*default*/));

        public System.DateTime TimeRangeStop
        {
            get
            {
                return (System.DateTime)GetValue(TimeRangeStopProperty);
            }
            set
            {
                SetValue(TimeRangeStopProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty TimeRangeStopProperty = System.Windows.DependencyProperty.Register(
            "TimeRangeStop", typeof(System.DateTime), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(DateTime.MinValue/*default*/));

        /// <summary>
        /// Indicates the validity of the ConnectionWaitTime
        /// </summary>
        internal bool IsEditingConnectionWaitTime
        {
            get
            {
                return (bool)GetValue(IsEditingConnectionWaitTimeProperty);
            }
            set
            {
                SetValue(IsEditingConnectionWaitTimeProperty, value);
            }
        }
        /// <summary>
        /// Like the two IsEditing flags that follow, this defaults to false. The bag never derives
        /// it from the values it describes, so the code editing those values must set and clear it.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsEditingConnectionWaitTimeProperty = System.Windows.DependencyProperty.Register(
            "IsEditingConnectionWaitTime", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        /// <summary>
        /// Indicates the validity of the Record before and Record after
        /// </summary>
        internal bool IsEditingEventTimes
        {
            get
            {
                return (bool)GetValue(IsEditingEventTimesProperty);
            }
            set
            {
                SetValue(IsEditingEventTimesProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty IsEditingEventTimesProperty = System.Windows.DependencyProperty.Register(
            "IsEditingEventTimes", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));

        internal bool IsEditingSimultaneousDownload
        {
            get
            {
                return (bool)GetValue(IsEditingSimultaneousDownloadProperty);
            }
            set
            {
                SetValue(IsEditingSimultaneousDownloadProperty, value);
            }
        }
        /// <summary>
        /// The wrapper is internal, but the registration is public and static like the others. That
        /// keeps all three IsEditing flags bindable in the same way.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsEditingSimultaneousDownloadProperty = System.Windows.DependencyProperty.Register(
            "IsEditingSimultaneousDownload", typeof(bool), typeof(TransferGroupCriteria), new System.Windows.PropertyMetadata(false/*default*/));
    }

    /// <summary>
    /// Edge trickling source view. Cameras must pass IsFeatureSupported for the combined
    /// LocalRecording | RemotePlayback mask. Whether both flags or either is needed is decided
    /// inside IsFeatureSupported.
    /// </summary>
    class TransferGroupEdgeTricklingSourceEntityBrowserView : TransferGroupSourceEntityBrowserView
    {
        public TransferGroupEdgeTricklingSourceEntityBrowserView()
            : base()
        {
            m_requiredFeature = CameraFeatureCapabilties.LocalRecording | CameraFeatureCapabilties.RemotePlayback;
        }
    }

    /// <summary>
    /// Flat archiver-role picker with no CanInsertEntity override. Unlike the destination and
    /// backup role views, it lists roles on servers of any version.
    /// </summary>
    internal class TransferGroupRoleSourceEntityBrowserView : EntityBrowserFlatView
    {
        public TransferGroupRoleSourceEntityBrowserView()
        {
            RoleTypes.Clear();
            RoleTypes.Add(RoleGuids.Archiver);
        }

        public override IEntityTypeCollection DefaultEntityTypes
        {
            // A new single-entry collection is built on each read, so callers never share one
            // instance.
            get { return new EntityTypeCollection { { EntityType.Role, new byte[0] } }; }
        }
    }

    /// <summary>
    /// Destination picker for archiver roles. It hides roles on servers older than
    /// FeatureVersions.ArchiveTransfer.
    /// </summary>
    class TransferGroupRoleDestinationEntityBrowserView : EntityBrowserFlatView
    {
        public TransferGroupRoleDestinationEntityBrowserView()
        {
            RoleTypes.Clear();
            RoleTypes.Add(RoleGuids.Archiver);
        }

        public override IEntityTypeCollection DefaultEntityTypes
        {
            get { return new EntityTypeCollection { { EntityType.Role, new byte[0] } }; }
        }

        public override bool CanInsertEntity(IBOEntity entity)
        {
            // Non-role entities keep the base result, and roles that fail the IBORole cast are
            // kept too. Only a found server with a lower MajorVersion causes rejection.
            bool canInsert = base.CanInsertEntity(entity);
            if (canInsert && entity.Type == EntityType.Role)
            {
                var role = entity as IBORole;
                if (role != null)
                {
                    var server = Proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);
                    if (server != null && server.MajorVersion < FeatureVersions.ArchiveTransfer)
                    {
                        return false;
                    }
                }
            }
            return canInsert;
        }
    }

    /// <summary>
    /// Backup role source picker. Its filtering matches the destination view: Archiver role type
    /// only, with the ArchiveTransfer gate on the current server.
    /// </summary>
    class TransferGroupBackupRoleSourceEntityBrowserView : EntityBrowserFlatView
    {
        public TransferGroupBackupRoleSourceEntityBrowserView()
        {
            RoleTypes.Clear();
            RoleTypes.Add(RoleGuids.Archiver);
        }

        public override IEntityTypeCollection DefaultEntityTypes
        {
            get { return new EntityTypeCollection { { EntityType.Role, new byte[0] } };}
        }
        
        public override bool CanInsertEntity(IBOEntity entity)
        {
            bool canInsert = base.CanInsertEntity(entity);
            if (canInsert && entity.Type == EntityType.Role)
            {
                var role = entity as IBORole;
                if (role != null)
                {
                    // If the role's current server cannot be resolved, the lookup gives null and
                    // the role stays visible.
                    var server = Proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);
                    // For example, a server whose MajorVersion is exactly ArchiveTransfer passes,
                    // and one that is one lower is hidden.
                    if (server != null && server.MajorVersion < FeatureVersions.ArchiveTransfer)
                    {
                        return false;
                    }
                }
            }
            return canInsert;
        }
    }
    /// <summary>
    /// Dependency property bag for Schedule tab
    /// </summary>
    class TransferGroupSchedule
        : System.Windows.DependencyObject
    {
        public System.DateTime EndTime
        {
            get
            {
                return (System.DateTime)GetValue(EndTimeProperty);
            }
            set
            {
                SetValue(EndTimeProperty, value);
            }
        }
        /// <summary>
        /// Same wrapper pattern as the criteria bag. EndTime and StartTime both start at
        /// DateTime.MinValue until assigned.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EndTimeProperty = System.Windows.DependencyProperty.Register(
            "EndTime", typeof(System.DateTime), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(DateTime.MinValue/*default*/));

        public int Frequency
        {
            get
            {
                return (int)GetValue(FrequencyProperty);
            }
            set
            {
                SetValue(FrequencyProperty, value);
            }
        }
        /// <summary>
        /// Frequency defaults to 1, not 0. Any int can still be stored here, so range limits belong
        /// to the editor.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FrequencyProperty = System.Windows.DependencyProperty.Register(
            "Frequency", typeof(int), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(1/*default*/));

        public bool Friday
        {
            get
            {
                return (bool)GetValue(FridayProperty);
            }
            set
            {
                SetValue(FridayProperty, value);
            }
        }
        /// <summary>
        /// All seven weekday flags default to false, so a new schedule selects no day until one is
        /// checked.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FridayProperty = System.Windows.DependencyProperty.Register(
            "Friday", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public bool IsDurationEnabled
        {
            get
            {
                return (bool)GetValue(IsDurationEnabledProperty);
            }
            set
            {
                SetValue(IsDurationEnabledProperty, value);
            }
        }
        /// <summary>
        /// The duration and on-connection switches both default to false. They are independent of
        /// the RecurrenceType value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsDurationEnabledProperty = System.Windows.DependencyProperty.Register(
            "IsDurationEnabled", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public bool IsOnConnectionEnabled
        {
            get
            {
                return (bool)GetValue(IsOnConnectionEnabledProperty);
            }
            set
            {
                SetValue(IsOnConnectionEnabledProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty IsOnConnectionEnabledProperty = System.Windows.DependencyProperty.Register(
            "IsOnConnectionEnabled", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));
        
        /// <summary>
        /// Indicates if the source archive mode is 'Always backup' or 'Always trickling' which is valid for schedule config.
        /// </summary>
        public bool IsScheduleEnabled
        {
            get
            {
                return (bool)GetValue(IsScheduleEnabledProperty);
            }
            set
            {
                SetValue(IsScheduleEnabledProperty, value);
            }
        }
        /// <summary>
        /// Defaults to false, so schedule settings start disabled until the code loading the
        /// source's archive mode sets this flag.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsScheduleEnabledProperty = System.Windows.DependencyProperty.Register(
            "IsScheduleEnabled", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public bool Monday
        {
            get
            {
                return (bool)GetValue(MondayProperty);
            }
            set
            {
                SetValue(MondayProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty MondayProperty = System.Windows.DependencyProperty.Register(
            "Monday", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public int OnConnectionWaitTime
        {
            get
            {
                return (int)GetValue(OnConnectionWaitTimeProperty);
            }
            set
            {
                SetValue(OnConnectionWaitTimeProperty, value);
            }
        }
        /// <summary>
        /// The default wait is 10. Its validity is tracked separately by
        /// TransferGroupCriteria.IsEditingConnectionWaitTime, not by this bag.
        /// </summary>
        public static readonly System.Windows.DependencyProperty OnConnectionWaitTimeProperty = System.Windows.DependencyProperty.Register(
            "OnConnectionWaitTime", typeof(int), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(10/*default*/));

        public TransferGroupPropertiesDlg.RecurrenceType RecurrenceType
        {
            get
            {
                return (TransferGroupPropertiesDlg.RecurrenceType)GetValue(RecurrenceTypeProperty);
            }
            set
            {
                SetValue(RecurrenceTypeProperty, value);
            }
        }
        /// <summary>
        /// The type is the enum nested in TransferGroupPropertiesDlg and the default is its Manual
        /// member. The registered default therefore has the right type for the getter's unboxing
        /// cast.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RecurrenceTypeProperty = System.Windows.DependencyProperty.Register(
            "RecurrenceType", typeof(TransferGroupPropertiesDlg.RecurrenceType), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(TransferGroupPropertiesDlg.RecurrenceType.Manual/*default*/));

        public bool Saturday
        {
            get
            {
                return (bool)GetValue(SaturdayProperty);
            }
            set
            {
                SetValue(SaturdayProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty SaturdayProperty = System.Windows.DependencyProperty.Register(
            "Saturday", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public System.DateTime StartTime
        {
            get
            {
                return (System.DateTime)GetValue(StartTimeProperty);
            }
            set
            {
                SetValue(StartTimeProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty StartTimeProperty = System.Windows.DependencyProperty.Register(
            "StartTime", typeof(System.DateTime), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(DateTime.MinValue/*default*/));

        public bool Sunday
        {
            get
            {
                return (bool)GetValue(SundayProperty);
            }
            set
            {
                SetValue(SundayProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty SundayProperty = System.Windows.DependencyProperty.Register(
            "Sunday", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public bool Thursday
        {
            get
            {
                return (bool)GetValue(ThursdayProperty);
            }
            set
            {
                SetValue(ThursdayProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty ThursdayProperty = System.Windows.DependencyProperty.Register(
            "Thursday", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public bool Tuesday
        {
            get
            {
                return (bool)GetValue(TuesdayProperty);
            }
            set
            {
                SetValue(TuesdayProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty TuesdayProperty = System.Windows.DependencyProperty.Register(
            "Tuesday", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

        public bool Wednesday
        {
            get
            {
                return (bool)GetValue(WednesdayProperty);
            }
            set
            {
                SetValue(WednesdayProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty WednesdayProperty = System.Windows.DependencyProperty.Register(
            "Wednesday", typeof(bool), typeof(TransferGroupSchedule), new System.Windows.PropertyMetadata(false/*default*/));

    }

    /// <summary>
    /// Base class for the logical-view source pickers, which are the trickling, backup and edge
    /// trickling subclasses. Each subclass differs from it mainly in the m_requiredFeature value
    /// its constructor assigns.
    /// </summary>
    class TransferGroupSourceEntityBrowserView : EntityBrowserLogicalView
    {
        public override bool CanInsertEntity(IBOEntity entity)
        {
            // The base decision comes first. The filters below can only reject an entity that the
            // base has already accepted.
            bool canInsert = base.CanInsertEntity(entity);
            if (canInsert)
            {
                // Federated entities whose master role type is Lantedor are refused here, just as
                // in the all-source view.
                if (entity.IsFederated && entity.Owners.MasterRoleType == ExternalSystemType.Lantedor)
                {
                    return false;
                }

                if (entity.Type == EntityType.Camera)
                {
                    // A Camera-typed entity that is not an IBOCamera skips the feature test and
                    // keeps the base result.
                    var camera = entity as IBOCamera;
                    if (camera != null && !camera.IsFeatureSupported(m_requiredFeature))
                    {
                        return false;
                    }
                }
            }
            return canInsert;
        }

        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter)
        {
            base.Initialize(workspace, presenter);
            // Synchronized entities are excluded after base.Initialize has run. A subclass that
            // wants them must set the flag after calling this method.
            AllowSynchronizedEntities = false;
        }

        public override IEntityTypeCollection DefaultEntityTypes
        {
            // Only the Camera type is feature-checked in CanInsertEntity. Areas and camera groups
            // listed here pass with the base result alone.
            get { return new EntityTypeCollection { { EntityType.Camera, new byte[0] }, { EntityType.Area, new byte[0] }, { EntityType.CameraGroup, new byte[0] } }; }
        }

        /// <summary>
        /// The value is set by subclass constructors before any CanInsertEntity call. On a direct
        /// instance of this class it keeps the enum's default value.
        /// </summary>
        protected CameraFeatureCapabilties m_requiredFeature;
    }
}
