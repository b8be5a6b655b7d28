// Stand-in for the Directory server's entities (the platform's Directory is a server that is not
// here): plain objects holding what the XML file gives them. Edits made between BeginEdit and
// EndEdit are noted for the next UpdateDS, which tells every connection what changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.User;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Directory.StandIn
{
    /// <summary>An entity of any type: its name, relations, custom fields, and the XML attributes it was read with.</summary>
    public partial class BOEntity : IBOEntity
    {
        private readonly Dictionary<Guid, object> m_customFields = new Dictionary<Guid, object>();
        private BOEntity m_snapshot;

        public BOEntity(DirectoryServer server, Guid id, EntityType type)
        {
            Server = server;
            EntityGuid = id;
            Type = type;
            Name = string.Empty;
            Description = string.Empty;
            CreationTime = DateTime.UtcNow;
            Children = new List<Guid>();
            Parents = new List<Guid>();
            HierarchicalParents = new List<Guid>();
            HierarchicalChildren = new List<Guid>();
            Partitions = new List<Guid>();
            Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        internal DirectoryServer Server { get; private set; }

        /// <summary>The CustomIcon attribute of the entity's element; empty when it has none.</summary>
        public Guid CustomIcon { get { return AttributeGuid("CustomIcon"); } }

        /// <summary>The NetworkParent attribute of the entity's element; empty when it has none.</summary>
        public Guid NetworkParent { get { return AttributeGuid("NetworkParent"); } }

        /// <summary>The attribute of that name of the entity's element; null when it has none.</summary>
        internal string Attribute(string name)
        {
            string value;
            return Attributes.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>False: the Directory file holds the entities of one system.</summary>
        public bool IsFederated { get { return false; } }

        internal Guid AttributeGuid(string name)
        {
            string value;
            Guid id;
            return Attributes.TryGetValue(name, out value) && Guid.TryParse(value, out id) ? id : Guid.Empty;
        }

        /// <summary>The attributes of the entity's element in the Directory file.</summary>
        public Dictionary<string, string> Attributes { get; private set; }

        /// <summary>The data groups changed since the last UpdateDS.</summary>
        internal ValidFlags ChangedFlags { get; set; }

        public Guid EntityGuid { get; private set; }
        public EntityType Type { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreationTime { get; private set; }
        /// <summary>The role that owns the entity: the MasterRole attribute of the entity's element; none when it has none.</summary>
        public IEntityOwners Owners { get { return new EntityOwners(AttributeGuid("MasterRole"), AttributeGuid("MasterApplication")); } }

        /// <summary>Makes the role (and its application) the entity's master: its MasterRole and MasterApplication attributes.</summary>
        public void UpdateOwner(Guid role, Guid application, bool master)
        {
            if (!master) return;
            Attributes["MasterRole"] = role.ToString();
            Attributes["MasterApplication"] = application.ToString();
            ChangedFlags |= ValidFlags.Entity;
            Server.NoteChanged(this);
        }

        /// <summary>The roles named by the entity's InformationProviders attribute, less those removed.</summary>
        public ICollection<Guid> InformationProviders
        {
            get
            {
                return m_informationProviders ?? (m_informationProviders = (Attribute("InformationProviders") ?? string.Empty)
                    .Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList());
            }
        }

        private List<Guid> m_informationProviders;

        public void RemoveInformationProvider(Guid role)
        {
            InformationProviders.Remove(role);
        }

        public virtual RunningState RunningState { get; protected set; } = RunningState.NotRunning;

        public virtual void SetRunningState(DateTime timestampUtc, RunningState state)
        {
            RunningState = state;
            ChangedFlags |= ValidFlags.RunningState;
        }

        /// <summary>True when the element's UniqueId attribute is a guid.</summary>
        public bool KnowsUniqueId { get { return UniqueId != Guid.Empty; } }

        public Guid UniqueId { get { return AttributeGuid("UniqueId"); } }

        public EntitySnapshot Snapshot { get { return new EntitySnapshot(EntityGuid, UniqueId, RunningState); } }

        private sealed class EntityOwners : IEntityOwners
        {
            public EntityOwners(Guid masterRole, Guid masterApplication)
            {
                MasterRole = masterRole;
                MasterApplication = masterApplication;
            }

            public Guid MasterRole { get; private set; }
            public ExternalSystemType MasterRoleType { get { return ExternalSystemType.None; } }
            public int Count { get { return MasterRole == Guid.Empty ? 0 : 1; } }
            /// <summary>The application that edits the entity (none unless an owner update named one).</summary>
            public Guid MasterApplication { get; private set; }
            /// <summary>The file's entities are the Directory's own: none has an external id.</summary>
            public Guid MasterExternalEntity { get { return Guid.Empty; } }
            public ICollection<Guid> Roles { get { return MasterRole == Guid.Empty ? new List<Guid>() : new List<Guid> { MasterRole }; } }
            /// <summary>The master role is the only owner the file names.</summary>
            public bool HasOwnerOfType(ExternalSystemType type) { return Count > 0 && MasterRoleType == type; }
            /// <summary>The master role, as the one owner.</summary>
            public IEnumerator<Lantedor.Synergis.Common.EntityOwnershipInfo> GetEnumerator()
            {
                if (Count > 0)
                    yield return new Lantedor.Synergis.Common.EntityOwnershipInfo(MasterRole, MasterRoleType, MasterApplication, true);
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
        public bool Shared { get { return false; } }
        public bool Synchronised { get { return false; } }
        public bool Deleted { get; internal set; }
        public ICollection<Guid> Partitions { get; private set; }
        public List<Guid> Children { get; private set; }
        public List<Guid> Parents { get; private set; }
        public List<Guid> HierarchicalParents { get; private set; }
        public ICollection<Guid> HierarchicalChildren { get; private set; }

        public void BeginEdit()
        {
            m_snapshot = (BOEntity)MemberwiseClone();
        }

        /// <summary>Notes the data groups whose values differ from those at BeginEdit, for the next UpdateDS.</summary>
        public void EndEdit()
        {
            if (m_snapshot == null) return;
            ChangedFlags |= ChangedSince(m_snapshot);
            Server.NoteChanged(this);
        }

        /// <summary>Puts back the values the entity had at BeginEdit.</summary>
        internal void Restore()
        {
            if (m_snapshot == null) return;
            for (var type = GetType(); type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (field.Name != nameof(m_snapshot)) field.SetValue(this, field.GetValue(m_snapshot));
            m_snapshot = null;
            ChangedFlags = ValidFlags.None;
        }

        protected virtual ValidFlags ChangedSince(BOEntity before)
        {
            return before.Name != Name || before.Description != Description ? ValidFlags.Entity : ValidFlags.None;
        }

        public void GetAllParents(ref List<Guid> parents)
        {
            var known = parents;
            foreach (var parent in Parents.Where(p => !known.Contains(p)).ToList())
            {
                parents.Add(parent);
                var entity = Server.Find(parent);
                if (entity != null) entity.GetAllParents(ref parents);
            }
        }

        public void GetAllHierarchicalParents(ref List<Guid> parents)
        {
            var known = parents;
            foreach (var parent in HierarchicalParents.Where(p => !known.Contains(p)).ToList())
            {
                parents.Add(parent);
                var entity = Server.Find(parent);
                if (entity != null) entity.GetAllHierarchicalParents(ref parents);
            }
        }

        public bool AddChild(Guid child)
        {
            if (Children.Contains(child)) return false;
            Children.Add(child);
            return true;
        }

        public bool RemoveChild(Guid child)
        {
            return Children.Remove(child);
        }

        public void AddHierarchicalChildren(Guid child)
        {
            if (!HierarchicalChildren.Contains(child)) HierarchicalChildren.Add(child);
        }

        public void RemoveHierarchicalChildren(Guid child)
        {
            HierarchicalChildren.Remove(child);
        }

        public object GetCustomFieldValue(Guid customFieldGuid)
        {
            object value;
            return m_customFields.TryGetValue(customFieldGuid, out value) ? value : null;
        }

        public void SetCustomFieldValue(Guid customFieldGuid, object value)
        {
            m_customFields[customFieldGuid] = value;
        }

        public override string ToString()
        {
            return Type + " " + Name + " " + EntityGuid.ToString("B");
        }

        /// <summary>Adds the entity's children (a group's members, the groups under it) at every depth.</summary>
        public void GetAllChildren(ISet<Guid> children)
        {
            foreach (var child in Children.ToList())
            {
                if (!children.Add(child)) continue;
                var entity = Server.Find(child);
                if (entity != null) entity.GetAllChildren(children);
            }
        }
    }

    public partial class BOCamera : BOEntity, IBOCamera
    {
        public BOCamera(DirectoryServer server, Guid id)
            : base(server, id, EntityType.Camera)
        {
        }

        public PtzLockState LockState { get; set; }
        public Guid LockingUserId { get; set; }
        public Guid LockingUserAppId { get; set; }
        public DateTime PtzLockStateTimeUp { get; set; }
        public long PtzLockDelay { get; set; }
        public long PtzIdleDelay { get; set; }
        public PtzIdleActionType PtzIdleAction { get; set; }
        public int PtzIdleActionNumber { get; set; }
        public Guid VideoEncoderDevice { get; set; }

        /// <summary>True when the camera's element says IsPtz="true".</summary>
        public bool IsPtz { get { string value; return Attributes.TryGetValue("IsPtz", out value) && bool.Parse(value); } }
        public bool IsMotionThresholdExceeded { get { return false; } }
        /// <summary>Started while a recording request the camera handed on is held (by any target), else None: no archiver reports more here.</summary>
        public RecordingState RecordingState { get { return RecordingRequests.Count > 0 ? RecordingState.Started : RecordingState.None; } }

        /// <summary>Running while the camera's unit (its Unit attribute) runs, unless a role set the camera's own state.</summary>
        public override RunningState RunningState
        {
            get { return base.RunningState == RunningState.NotRunning && Server.Find(Unit)?.RunningState == RunningState.Running ? RunningState.Running : base.RunningState; }
        }

        public bool IsFeatureSupported(CameraFeatureCapabilties feature)
        {
            return feature == CameraFeatureCapabilties.PTZ && IsPtz;
        }

        /// <summary>The stand-in drives no camera: a preset is never reached.</summary>
        public bool GotoPreset(int preset)
        {
            return false;
        }

        protected override ValidFlags ChangedSince(BOEntity before)
        {
            var camera = (BOCamera)before;
            var flags = base.ChangedSince(before);
            if (camera.LockState != LockState || camera.LockingUserId != LockingUserId || camera.LockingUserAppId != LockingUserAppId || camera.PtzLockStateTimeUp != PtzLockStateTimeUp)
                flags |= ValidFlags.ValidCameraLock;
            return flags;
        }
    }

    public partial class BOVideoEncoderDevice : BOEntity, IBOVideoEncoderDevice
    {
        public BOVideoEncoderDevice(DirectoryServer server, Guid id)
            : base(server, id, EntityType.VideoEncoderDevice)
        {
        }

        public Guid CameraId { get; set; }
    }

    public class BOApplication : BOEntity, IBOApplication
    {
        public BOApplication(DirectoryServer server, Guid id)
            : base(server, id, EntityType.Application)
        {
        }

        public ApplicationType AppType { get; set; }
        public string ApplicationVersion { get; set; }
        public string MachineName { get; set; }
        public Guid LoggedUser { get; set; }

        /// <summary>The manual actions the application raised: type and payload, in order.</summary>
        public List<KeyValuePair<ActionType, string>> ManualActions { get; } = new List<KeyValuePair<ActionType, string>>();

        public void ThrowManualAction(int transactionId, ActionType actionType, string payload)
        {
            lock (ManualActions) ManualActions.Add(new KeyValuePair<ActionType, string>(actionType, payload));
        }

        public Version Version => System.Version.TryParse(ApplicationVersion, out var version) ? version : new Version(0, 0);
    }

    /// <summary>A user (or user group): password, PTZ priority, privileges granted and group membership.</summary>
    public partial class BOUser : BOEntity, IBOUser
    {
        /// <summary>The DefaultMap attribute of the user's element; empty when it has none.</summary>
        public Guid DefaultMapId { get { return AttributeGuid("DefaultMap"); } }

        /// <summary>The Email attribute of the user's element.</summary>
        public string EmailAddress { get { return Attribute("Email"); } }

        /// <summary>The QueryUsingDeviceTimeZones attribute of the user's element; false when it has none.</summary>
        public bool QueryUsingDeviceTimeZones { get { return Attribute("QueryUsingDeviceTimeZones") == "true"; } }

        public BOUser(DirectoryServer server, Guid id, EntityType type)
            : base(server, id, type)
        {
            Privileges = new HashSet<Guid>();
            PtzPriorities = new List<IPtzPriority>();
        }

        public string Password { get; set; }
        public byte SecurityLevel { get; set; }
        public bool IsAdministrator { get; set; }
        public HashSet<Guid> Privileges { get; private set; }
        public List<IPtzPriority> PtzPriorities { get; private set; }
        public string XmlLayouts { get; set; }
        public Guid LastSelectedPartition { get; set; }

        /// <summary>The user's own PTZ priorities, then those of its groups.</summary>
        public IEnumerable<IPtzPriority> PtzPrioritiesRecursive
        {
            get { return PtzPriorities.Concat(Groups().SelectMany(g => g.PtzPriorities)); }
        }

        public bool IsMemberOfGroup(Guid userGroup, bool recursive)
        {
            return recursive ? Groups().Any(g => g.EntityGuid == userGroup) : Parents.Contains(userGroup);
        }

        public bool IsPartitionAdmin()
        {
            return false;
        }

        /// <summary>An administrator reaches everything; another user the entities of its partitions, or all when it has none.</summary>
        public bool HasAccess(Guid entityGuid)
        {
            var entity = Server.Find(entityGuid);
            return IsAdministrator || entity == null || entity.Partitions.Count == 0 || entity.Partitions.Any(Partitions.Contains);
        }

        /// <summary>Whether the user, or one of its groups, is granted the privilege.</summary>
        public bool IsGranted(Guid privilege)
        {
            return IsAdministrator || Privileges.Contains(privilege) || Groups().Any(g => g.IsAdministrator || g.Privileges.Contains(privilege));
        }

        private IEnumerable<BOUser> Groups()
        {
            var parents = new List<Guid>();
            GetAllParents(ref parents);
            return parents.Select(Server.Find).OfType<BOUser>();
        }

        protected override ValidFlags ChangedSince(BOEntity before)
        {
            var user = (BOUser)before;
            var flags = base.ChangedSince(before);
            if (user.XmlLayouts != XmlLayouts || user.LastSelectedPartition != LastSelectedPartition) flags |= ValidFlags.ValidUserWrite;
            return flags;
        }
    }

    public class PtzPriority : IPtzPriority
    {
        public PtzPriority(Guid task, int priority)
        {
            Task = task;
            Priority = priority;
        }

        public Guid Task { get; private set; }
        public int Priority { get; private set; }
    }

    /// <summary>The system's configuration. Its licence licenses nothing: every item's maximum is 0.</summary>
    public partial class BOSystemConfiguration : BOEntity, IBOSystemConfiguration
    {
        /// <summary>The MapManager attribute of the system's element; empty when it has none.</summary>
        public Guid MapManagerId { get { return AttributeGuid("MapManager"); } }

        private readonly Dictionary<SystemConfigurationType, List<SystemConfigData>> m_elements = new Dictionary<SystemConfigurationType, List<SystemConfigData>>();

        public BOSystemConfiguration(DirectoryServer server, Guid id)
            : base(server, id, EntityType.SystemConfiguration)
        {
            License = new TLicenseInfo();
            AuditedActivities = new HashSet<ActivityType>();
            RootPartitions = new List<Guid>();
            CustomFields = new List<ICustomField>();
        }

        public HashSet<ActivityType> AuditedActivities { get; private set; }
        public TLicenseInfo License { get; private set; }
        public List<Guid> RootPartitions { get; private set; }
        public Guid DefaultNetwork { get; set; }
        public IList<ICustomField> CustomFields { get; private set; }

        public bool IsEnabledAuditLog(ActivityType activity)
        {
            return AuditedActivities.Contains(activity);
        }

        public int GetLicenseItemUsage(TLicenseInfo.LicenseItem item)
        {
            return 0;
        }

        public int GetLicenseItemMaxUsage(TLicenseInfo.LicenseItem item)
        {
            return 0;
        }

        public ICustomEvent GetCustomEvent(int eventType)
        {
            return null;
        }

        /// <summary>The Directory file defines no custom event.</summary>
        public IEnumerable<ICustomEvent> CustomEvents { get { return new List<ICustomEvent>(); } }

        public ICustomField GetCustomField(Guid customFieldGuid)
        {
            return null;
        }

        public List<SystemConfigData> GetSystemConfigElements(SystemConfigurationType type)
        {
            List<SystemConfigData> elements;
            return m_elements.TryGetValue(type, out elements) ? new List<SystemConfigData>(elements) : new List<SystemConfigData>();
        }

        public void AddOrUpdateSystemConfigElement(SystemConfigurationType type, Guid elementId, Guid ownerId, string data, int version)
        {
            List<SystemConfigData> elements;
            if (!m_elements.TryGetValue(type, out elements)) m_elements.Add(type, elements = new List<SystemConfigData>());
            elements.RemoveAll(e => e.Id == elementId);
            elements.Add(new SystemConfigData(elementId, data));
            ChangedFlags |= ValidFlags.System;
            Server.NoteChanged(this);
        }
    }
}
