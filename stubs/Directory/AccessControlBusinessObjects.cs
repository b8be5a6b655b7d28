// Part of the Directory server stand-in: the directory proxy's business objects (the TBO classes) of a credential, a
// door and an access point, which the access-control client module (039) creates, casts its entities to and reads. Each
// is the entity itself under that class: every member is the stand-in entity's own.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.StandIn
{
    public partial class BOCredential
    {
        /// <summary>
        /// Each of the three entity classes creates its business object the first time
        /// BusinessObject is read, keeps it in m_businessObject and returns that same object on
        /// later reads; the object's members read and write the wrapped entity, so a change made
        /// through either one shows in both. GetDefaultRule splits the access point's
        /// AccessPointRule list by whether the server finds a rule entity for each id, and puts the
        /// other ids into a new rule object with a fresh Guid on every call.
        /// </summary>
        private TBOEntity m_businessObject;

        internal override TBOEntity BusinessObject => m_businessObject ?? (m_businessObject = new CredentialBusinessObject(this));

        /// <summary>The credential as the proxy's TBOCredential; no expiration (MinValue) is null there.</summary>
        private sealed class CredentialBusinessObject : TBOCredential, IBOCredential
        {
            private readonly BOCredential m_entity;

            public CredentialBusinessObject(BOCredential credential)
            {
                m_entity = credential;
            }

            public override DateTime ActivationDate { get { return m_entity.ActivationDate; } set { m_entity.ActivationDate = value; } }
            public override DateTime? ExpirationDate
            {
                get { return m_entity.ExpirationDate == DateTime.MinValue ? (DateTime?)null : m_entity.ExpirationDate; }
                set { m_entity.ExpirationDate = value ?? DateTime.MinValue; }
            }
            public override AccessStatus AccessStatus { get { return m_entity.AccessStatus; } set { m_entity.AccessStatus = value; } }
            public override Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType { get { return m_entity.CredentialType; } set { m_entity.CredentialType = value; } }
            public override Guid Cardholder { get { return m_entity.Cardholder; } set { m_entity.Cardholder = value; } }
            public override string UniqueId { get { return m_entity.UniqueID; } set { m_entity.UniqueID = value; } }
            public override string Format { get { return m_entity.XmlData; } set { m_entity.XmlData = value; } }

            DateTime IBOCredential.ExpirationDate { get { return m_entity.ExpirationDate; } set { m_entity.ExpirationDate = value; } }
            bool IBOEntity.KnowsUniqueId => m_entity.KnowsUniqueId;
            Guid IBOEntity.UniqueId => m_entity.UniqueId;
            public Lantedor.AccessControl.Credentials.ICredential Credential => m_entity.Credential;
            public ExpirationMode ExpirationMode { get { return m_entity.ExpirationMode; } set { m_entity.ExpirationMode = value; } }
            public bool CanActivate => m_entity.CanActivate;
            public bool CanDeactivate => m_entity.CanDeactivate;
            public Guid LastSelectedBadgeTemplate { get { return m_entity.LastSelectedBadgeTemplate; } set { m_entity.LastSelectedBadgeTemplate = value; } }
            public int ExpirationDuration { get { return m_entity.ExpirationDuration; } set { m_entity.ExpirationDuration = value; } }
            public bool IsActiveDirectoryEntity => m_entity.IsActiveDirectoryEntity;
            public bool ActiveDirectoryOverride { get { return m_entity.ActiveDirectoryOverride; } set { m_entity.ActiveDirectoryOverride = value; } }
            public void RequestCredential(Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest request) => m_entity.RequestCredential(request);
            public Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest GetCredentialRequest() => m_entity.GetCredentialRequest();
            public void CancelCredentialRequest() => m_entity.CancelCredentialRequest();
            public void CompleteCredentialRequest(Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest request = null) => m_entity.CompleteCredentialRequest(request);

            public override void AddOwner(EntityOwnershipInfo owner) => m_entity.UpdateOwner(owner.RoleGuid, owner.ApplicationGuid, true);
            public override Guid EntityGuid => m_entity.EntityGuid;
            public override string Name { get { return m_entity.Name; } set { m_entity.Name = value; } }
            public override string Description { get { return m_entity.Description; } set { m_entity.Description = value; } }
            public override EntityType Type => m_entity.Type;
            public override DateTime CreationTime => m_entity.CreationTime;
            public override bool Deleted => m_entity.Deleted;
            public override bool Shared => m_entity.Shared;
            public override bool Synchronised => m_entity.Synchronised;
            public override Guid CustomIcon => m_entity.CustomIcon;
            public override IEntityOwners Owners => m_entity.Owners;
            public override ICollection<Guid> Partitions => m_entity.Partitions;
            public override List<Guid> Children => m_entity.Children;
            public override List<Guid> Parents => m_entity.Parents;
            public override ICollection<Guid> HierarchicalChildren => m_entity.HierarchicalChildren;
            public override List<Guid> HierarchicalParents => m_entity.HierarchicalParents;
            public override void BeginEdit() => m_entity.BeginEdit();
            public override void EndEdit() => m_entity.EndEdit();
            public override bool AddChild(Guid child) => m_entity.AddChild(child);
            public override bool RemoveChild(Guid child) => m_entity.RemoveChild(child);
            public override void AddHierarchicalChildren(Guid child) => m_entity.AddHierarchicalChildren(child);
            public override void RemoveHierarchicalChildren(Guid child) => m_entity.RemoveHierarchicalChildren(child);
            public override void GetAllParents(ref List<Guid> parents) => m_entity.GetAllParents(ref parents);
            public override Guid NetworkParent => m_entity.NetworkParent;
            public override void GetAllHierarchicalParents(ref List<Guid> parents) => m_entity.GetAllHierarchicalParents(ref parents);
            public override ICollection<Guid> InformationProviders => m_entity.InformationProviders;
            public override void RemoveInformationProvider(Guid role) => m_entity.RemoveInformationProvider(role);
            public override RunningState RunningState => m_entity.RunningState;
            public override void SetRunningState(DateTime timestampUtc, RunningState state) => m_entity.SetRunningState(timestampUtc, state);
            public override EntitySnapshot Snapshot => m_entity.Snapshot;
            public override void UpdateOwner(Guid role, Guid application, bool master) => m_entity.UpdateOwner(role, application, master);
            public override object GetCustomFieldValue(Guid customFieldGuid) => m_entity.GetCustomFieldValue(customFieldGuid);
            public override void SetCustomFieldValue(Guid customFieldGuid, object value) => m_entity.SetCustomFieldValue(customFieldGuid, value);
            public override bool Running => m_entity.Running;
            public override int? LogicalID => m_entity.LogicalID;
            public override int SubType => m_entity.SubType;
            public override bool IsImportedFromExternalSystem => m_entity.IsImportedFromExternalSystem;
            public override bool IsDeletable => m_entity.IsDeletable;
            public override IEnumerable<Guid> GetPartitions(bool recursive) => m_entity.GetPartitions(recursive);
            public override void GetAllChildren(ISet<Guid> children) => m_entity.GetAllChildren(children);
            public override void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => m_entity.InsertEvent2Action(eventType, action);

            // The stand-in keeps an entity's event-to-actions without their ids.
            public override bool GetEvent2Action(Guid uniqueId, out int eventType, out int eventSubType, out Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void UpdateEvent2Action(Guid uniqueId, Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void RemoveEvent2Action(Guid uniqueId) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
        }
    }

    public partial class BODoor
    {
        private TBOEntity m_businessObject;

        internal override TBOEntity BusinessObject => m_businessObject ?? (m_businessObject = new DoorBusinessObject(this));

        /// <summary>The DoorHeldOpenMaxValue attribute of the door's element (seconds); 0, no limit, when it has none.</summary>
        public uint DoorHeldOpenMaxValue => UIntAttribute("DoorHeldOpenMaxValue");

        /// <summary>The door as the proxy's TBODoor.</summary>
        private sealed class DoorBusinessObject : TBODoor, IBODoor
        {
            private readonly BODoor m_entity;

            public DoorBusinessObject(BODoor door)
            {
                m_entity = door;
            }

            public override uint DoorHeldOpenMaxValue => m_entity.DoorHeldOpenMaxValue;
            public override Guid MainUnit { get { return m_entity.MainUnit; } set { m_entity.MainUnit = value; } }
            public override bool AddCardholder(Guid cardholder) => m_entity.AddCardholder(cardholder);
            public override bool RemoveCardholder(Guid cardholder) => m_entity.RemoveCardholder(cardholder);
            /// <summary>The door's default rule: the cardholders it grants (its Cardholders attribute).</summary>
            public override List<Guid> GetAPRulesAndCardholdersFromDefaultRule() => m_entity.AttributeGuids("Cardholders");

            public void FetchDoorSides(out IBOAccessPoint entrance, out IBOAccessPoint exit) => m_entity.FetchDoorSides(out entrance, out exit);
            public IDoorAutoUnlockOverride AutoUnlockOverride { get { return m_entity.AutoUnlockOverride; } set { m_entity.AutoUnlockOverride = value; } }
            public IBOAccessPoint DoorLock => m_entity.DoorLock;
            public bool IsLocked => m_entity.IsLocked;
            public bool DoorOpened => m_entity.DoorOpened;
            public DoorBehavior GetBehavior(BehaviorType type) => m_entity.GetBehavior(type);
            public bool SupportsOfflineOpenDoor => m_entity.SupportsOfflineOpenDoor;
            public void ForceOpenDoor(int transaction) => m_entity.ForceOpenDoor(transaction);
            public void UpdateBehavior(DoorBehavior behavior) => m_entity.UpdateBehavior(behavior);
            public void UpdateBehavior(IBehavior behavior) => m_entity.UpdateBehavior(behavior);
            public DoorForcedBehavior DoorForcedBehavior { get { return m_entity.DoorForcedBehavior; } set { m_entity.DoorForcedBehavior = value; } }
            public DoorHeldBehavior DoorHeldBehavior { get { return m_entity.DoorHeldBehavior; } set { m_entity.DoorHeldBehavior = value; } }
            public uint NormalGrantTime { get { return m_entity.NormalGrantTime; } set { m_entity.NormalGrantTime = value; } }
            public uint ExtendedGrantTime { get { return m_entity.ExtendedGrantTime; } set { m_entity.ExtendedGrantTime = value; } }
            public uint EntrySensorStandardGrantTime { get { return m_entity.EntrySensorStandardGrantTime; } set { m_entity.EntrySensorStandardGrantTime = value; } }
            public uint EntrySensorExtendedGrantTime { get { return m_entity.EntrySensorExtendedGrantTime; } set { m_entity.EntrySensorExtendedGrantTime = value; } }
            public uint RexHoldOffAfterClosedDelay { get { return m_entity.RexHoldOffAfterClosedDelay; } set { m_entity.RexHoldOffAfterClosedDelay = value; } }
            public uint RexHoldOffAfterGrantDelay { get { return m_entity.RexHoldOffAfterGrantDelay; } set { m_entity.RexHoldOffAfterGrantDelay = value; } }
            public uint MaximumDelayBetweenSwipes { get { return m_entity.MaximumDelayBetweenSwipes; } set { m_entity.MaximumDelayBetweenSwipes = value; } }
            public uint DoorRelockDelay { get { return m_entity.DoorRelockDelay; } set { m_entity.DoorRelockDelay = value; } }
            public bool RexHoldoffWhileOpened { get { return m_entity.RexHoldoffWhileOpened; } set { m_entity.RexHoldoffWhileOpened = value; } }
            public bool DoorRelockOnClose { get { return m_entity.DoorRelockOnClose; } set { m_entity.DoorRelockOnClose = value; } }
            public bool MaskAccessWhenUnlockedBySchedule { get { return m_entity.MaskAccessWhenUnlockedBySchedule; } set { m_entity.MaskAccessWhenUnlockedBySchedule = value; } }
            public bool MaskDoorOpenTooLongWhenUnlockedBySchedule { get { return m_entity.MaskDoorOpenTooLongWhenUnlockedBySchedule; } set { m_entity.MaskDoorOpenTooLongWhenUnlockedBySchedule = value; } }
            public List<Guid> UnlockingCoverages { get { return m_entity.UnlockingCoverages; } set { m_entity.UnlockingCoverages = value; } }
            public List<Guid> UnlockingExceptionsCoverages { get { return m_entity.UnlockingExceptionsCoverages; } set { m_entity.UnlockingExceptionsCoverages = value; } }
            public IEnumerable<IBODevice> Readers => m_entity.Readers;
            public Guid InterfaceModule { get { return m_entity.InterfaceModule; } set { m_entity.InterfaceModule = value; } }
            public List<Guid> Units => m_entity.Units;
            public bool GetChildren(List<Guid> children) => m_entity.GetChildren(children);
            public IEnumerable<Guid> GetChildren(EntityType type, bool recursive) => m_entity.GetChildren(type, recursive);
            public List<Guid> Cameras { get { return m_entity.Cameras; } set { m_entity.Cameras = value; } }

            public override bool KnowsUniqueId => m_entity.KnowsUniqueId;
            public override Guid UniqueId => m_entity.UniqueId;
            public override void AddOwner(EntityOwnershipInfo owner) => m_entity.UpdateOwner(owner.RoleGuid, owner.ApplicationGuid, true);
            public override Guid EntityGuid => m_entity.EntityGuid;
            public override string Name { get { return m_entity.Name; } set { m_entity.Name = value; } }
            public override string Description { get { return m_entity.Description; } set { m_entity.Description = value; } }
            public override EntityType Type => m_entity.Type;
            public override DateTime CreationTime => m_entity.CreationTime;
            public override bool Deleted => m_entity.Deleted;
            public override bool Shared => m_entity.Shared;
            public override bool Synchronised => m_entity.Synchronised;
            public override Guid CustomIcon => m_entity.CustomIcon;
            public override IEntityOwners Owners => m_entity.Owners;
            public override ICollection<Guid> Partitions => m_entity.Partitions;
            public override List<Guid> Children => m_entity.Children;
            public override List<Guid> Parents => m_entity.Parents;
            public override ICollection<Guid> HierarchicalChildren => m_entity.HierarchicalChildren;
            public override List<Guid> HierarchicalParents => m_entity.HierarchicalParents;
            public override void BeginEdit() => m_entity.BeginEdit();
            public override void EndEdit() => m_entity.EndEdit();
            public override bool AddChild(Guid child) => m_entity.AddChild(child);
            public override bool RemoveChild(Guid child) => m_entity.RemoveChild(child);
            public override void AddHierarchicalChildren(Guid child) => m_entity.AddHierarchicalChildren(child);
            public override void RemoveHierarchicalChildren(Guid child) => m_entity.RemoveHierarchicalChildren(child);
            public override void GetAllParents(ref List<Guid> parents) => m_entity.GetAllParents(ref parents);
            public override Guid NetworkParent => m_entity.NetworkParent;
            public override void GetAllHierarchicalParents(ref List<Guid> parents) => m_entity.GetAllHierarchicalParents(ref parents);
            public override ICollection<Guid> InformationProviders => m_entity.InformationProviders;
            public override void RemoveInformationProvider(Guid role) => m_entity.RemoveInformationProvider(role);
            public override RunningState RunningState => m_entity.RunningState;
            public override void SetRunningState(DateTime timestampUtc, RunningState state) => m_entity.SetRunningState(timestampUtc, state);
            public override EntitySnapshot Snapshot => m_entity.Snapshot;
            public override void UpdateOwner(Guid role, Guid application, bool master) => m_entity.UpdateOwner(role, application, master);
            public override object GetCustomFieldValue(Guid customFieldGuid) => m_entity.GetCustomFieldValue(customFieldGuid);
            public override void SetCustomFieldValue(Guid customFieldGuid, object value) => m_entity.SetCustomFieldValue(customFieldGuid, value);
            public override bool Running => m_entity.Running;
            public override int? LogicalID => m_entity.LogicalID;
            public override int SubType => m_entity.SubType;
            public override bool IsImportedFromExternalSystem => m_entity.IsImportedFromExternalSystem;
            public override bool IsDeletable => m_entity.IsDeletable;
            public override IEnumerable<Guid> GetPartitions(bool recursive) => m_entity.GetPartitions(recursive);
            public override void GetAllChildren(ISet<Guid> children) => m_entity.GetAllChildren(children);
            public override void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => m_entity.InsertEvent2Action(eventType, action);

            // The stand-in keeps an entity's event-to-actions without their ids.
            public override bool GetEvent2Action(Guid uniqueId, out int eventType, out int eventSubType, out Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void UpdateEvent2Action(Guid uniqueId, Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void RemoveEvent2Action(Guid uniqueId) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
        }
    }

    public partial class BOAccessPoint
    {
        private TBOEntity m_businessObject;

        internal override TBOEntity BusinessObject => m_businessObject ?? (m_businessObject = new AccessPointBusinessObject(this));

        /// <summary>The access point as the proxy's TBOAccessPoint: its default rule holds the cardholders granted on it, its normal rules the access rules.</summary>
        private sealed class AccessPointBusinessObject : TBOAccessPoint, IBOAccessPoint
        {
            private readonly BOAccessPoint m_entity;

            public AccessPointBusinessObject(BOAccessPoint accessPoint)
            {
                m_entity = accessPoint;
            }

            /// <summary>A rule (not kept in the Directory) naming the cardholders and groups granted on the access point itself; null when none is.</summary>
            public override IBOAccessPointRule GetDefaultRule()
            {
                var cardholders = m_entity.AccessPointRule.Where(id => !(m_entity.Server.Find(id) is BOAccessPointRule)).ToList();
                if (cardholders.Count == 0) return null;
                var rule = new BOAccessPointRule(m_entity.Server, Guid.NewGuid(), EntityType.AccessPointRule);
                rule.Cardholders.AddRange(cardholders);
                return rule;
            }

            public override List<Guid> GetNormalRules() => m_entity.AccessPointRule.Where(id => m_entity.Server.Find(id) is BOAccessPointRule).ToList();

            public Guid Device { get { return m_entity.Device; } set { m_entity.Device = value; } }
            public Guid GetParentAPG() => m_entity.GetParentAPG();
            public void AddCamera(Guid camera) => m_entity.AddCamera(camera);
            public void RemoveCamera(Guid camera) => m_entity.RemoveCamera(camera);
            public AccessPointType AccessPointType { get { return m_entity.AccessPointType; } set { m_entity.AccessPointType = value; } }
            public AccessPointSide AccessPointSide { get { return m_entity.AccessPointSide; } set { m_entity.AccessPointSide = value; } }
            public Guid Area => m_entity.Area;
            public int LogicalOrder { get { return m_entity.LogicalOrder; } set { m_entity.LogicalOrder = value; } }
            public EntityType ParentAccessPointType => m_entity.ParentAccessPointType;
            public DeviceState DeviceState { get { return m_entity.DeviceState; } set { m_entity.DeviceState = value; } }
            public Guid Door => m_entity.Door;
            public Guid Elevator => m_entity.Elevator;
            public Guid Zone => m_entity.Zone;
            public string XmlData { get { return m_entity.XmlData; } set { m_entity.XmlData = value; } }
            public bool TwoManRuleEnabled { get { return m_entity.TwoManRuleEnabled; } set { m_entity.TwoManRuleEnabled = value; } }
            public void SetDeviceState(bool disabled) => m_entity.SetDeviceState(disabled);
            public List<Guid> Cameras => m_entity.Cameras;
            public bool AddRule(Guid rule) => m_entity.AddRule(rule);
            public bool RemoveRule(Guid rule) => m_entity.RemoveRule(rule);
            public bool AddCardholder(Guid cardholder) => m_entity.AddCardholder(cardholder);
            public bool RemoveCardholder(Guid cardholder) => m_entity.RemoveCardholder(cardholder);
            public List<ICameraPtzCommand> AttachedCameras { get { return m_entity.AttachedCameras; } set { m_entity.AttachedCameras = value; } }
            public List<Guid> UnlockingCoverages { get { return m_entity.UnlockingCoverages; } set { m_entity.UnlockingCoverages = value; } }
            public List<Guid> UnlockingExceptionsCoverages { get { return m_entity.UnlockingExceptionsCoverages; } set { m_entity.UnlockingExceptionsCoverages = value; } }
            public List<Guid> AccessPointRule => m_entity.AccessPointRule;
            public Guid InputAccessPoint { get { return m_entity.InputAccessPoint; } set { m_entity.InputAccessPoint = value; } }
            public Guid OutputAccessPoint { get { return m_entity.OutputAccessPoint; } set { m_entity.OutputAccessPoint = value; } }
            public TimeZoneInfo TimeZone => m_entity.TimeZone;

            public override bool KnowsUniqueId => m_entity.KnowsUniqueId;
            public override Guid UniqueId => m_entity.UniqueId;
            public override void AddOwner(EntityOwnershipInfo owner) => m_entity.UpdateOwner(owner.RoleGuid, owner.ApplicationGuid, true);
            public override Guid EntityGuid => m_entity.EntityGuid;
            public override string Name { get { return m_entity.Name; } set { m_entity.Name = value; } }
            public override string Description { get { return m_entity.Description; } set { m_entity.Description = value; } }
            public override EntityType Type => m_entity.Type;
            public override DateTime CreationTime => m_entity.CreationTime;
            public override bool Deleted => m_entity.Deleted;
            public override bool Shared => m_entity.Shared;
            public override bool Synchronised => m_entity.Synchronised;
            public override Guid CustomIcon => m_entity.CustomIcon;
            public override IEntityOwners Owners => m_entity.Owners;
            public override ICollection<Guid> Partitions => m_entity.Partitions;
            public override List<Guid> Children => m_entity.Children;
            public override List<Guid> Parents => m_entity.Parents;
            public override ICollection<Guid> HierarchicalChildren => m_entity.HierarchicalChildren;
            public override List<Guid> HierarchicalParents => m_entity.HierarchicalParents;
            public override void BeginEdit() => m_entity.BeginEdit();
            public override void EndEdit() => m_entity.EndEdit();
            public override bool AddChild(Guid child) => m_entity.AddChild(child);
            public override bool RemoveChild(Guid child) => m_entity.RemoveChild(child);
            public override void AddHierarchicalChildren(Guid child) => m_entity.AddHierarchicalChildren(child);
            public override void RemoveHierarchicalChildren(Guid child) => m_entity.RemoveHierarchicalChildren(child);
            public override void GetAllParents(ref List<Guid> parents) => m_entity.GetAllParents(ref parents);
            public override Guid NetworkParent => m_entity.NetworkParent;
            public override void GetAllHierarchicalParents(ref List<Guid> parents) => m_entity.GetAllHierarchicalParents(ref parents);
            public override ICollection<Guid> InformationProviders => m_entity.InformationProviders;
            public override void RemoveInformationProvider(Guid role) => m_entity.RemoveInformationProvider(role);
            public override RunningState RunningState => m_entity.RunningState;
            public override void SetRunningState(DateTime timestampUtc, RunningState state) => m_entity.SetRunningState(timestampUtc, state);
            public override EntitySnapshot Snapshot => m_entity.Snapshot;
            public override void UpdateOwner(Guid role, Guid application, bool master) => m_entity.UpdateOwner(role, application, master);
            public override object GetCustomFieldValue(Guid customFieldGuid) => m_entity.GetCustomFieldValue(customFieldGuid);
            public override void SetCustomFieldValue(Guid customFieldGuid, object value) => m_entity.SetCustomFieldValue(customFieldGuid, value);
            public override bool Running => m_entity.Running;
            public override int? LogicalID => m_entity.LogicalID;
            public override int SubType => m_entity.SubType;
            public override bool IsImportedFromExternalSystem => m_entity.IsImportedFromExternalSystem;
            public override bool IsDeletable => m_entity.IsDeletable;
            public override IEnumerable<Guid> GetPartitions(bool recursive) => m_entity.GetPartitions(recursive);
            public override void GetAllChildren(ISet<Guid> children) => m_entity.GetAllChildren(children);
            public override void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => m_entity.InsertEvent2Action(eventType, action);

            // The stand-in keeps an entity's event-to-actions without their ids.
            public override bool GetEvent2Action(Guid uniqueId, out int eventType, out int eventSubType, out Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void UpdateEvent2Action(Guid uniqueId, Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void RemoveEvent2Action(Guid uniqueId) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
        }
    }
}
