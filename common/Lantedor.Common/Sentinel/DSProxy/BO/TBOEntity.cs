// Written from its callers in 042 (the intrusion kit's entity manager reads and creates entities through it).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of an entity; the proxy makes the concrete ones.</summary>
    public abstract class TBOEntity : IBOEntity
    {
        /// <summary>
        /// Makes the action one the operator sends by hand: its source is a manual-action event of the application and
        /// user, stamped like the action; it applies at all times, and one the server does not handle is the client's.
        /// </summary>
        public static void InitializeManualAction(Lantedor.Synergis.Routables.Actions.Action action, Guid application, Guid user)
        {
            var sourceEvent = Lantedor.Synergis.Routables.Events.EventBuilder.Build(EventType.ManualAction, true);
            sourceEvent.SourceApplication = application;
            sourceEvent.SourceEntity = user;
            sourceEvent.Timestamp = action.Timestamp;
            action.SourceEvent = sourceEvent;
            action.Schedule = Guids.AlwaysSchedule;
            if (!action.HandleByServer)
            {
                action.HandledByClient = true;
            }
        }

        /// <summary>Makes the role (of the given kind, in the given application) an owner of the entity.</summary>
        public abstract void AddOwner(EntityOwnershipInfo owner);

        public abstract Guid EntityGuid { get; }
        public abstract string Name { get; set; }
        public abstract string Description { get; set; }
        public abstract EntityType Type { get; }
        public abstract DateTime CreationTime { get; }
        public abstract bool Deleted { get; }
        public abstract bool Shared { get; }
        public virtual Guid CustomIcon { get { return Guid.Empty; } }
        public virtual bool IsFederated { get { return false; } }
        public abstract bool Synchronised { get; }
        public abstract IEntityOwners Owners { get; }
        public abstract ICollection<Guid> Partitions { get; }
        public abstract List<Guid> Children { get; }
        public abstract List<Guid> Parents { get; }
        public abstract ICollection<Guid> HierarchicalChildren { get; }
        public abstract List<Guid> HierarchicalParents { get; }
        public abstract void BeginEdit();
        public abstract void EndEdit();
        public abstract bool AddChild(Guid child);
        public abstract bool RemoveChild(Guid child);
        public abstract void AddHierarchicalChildren(Guid child);
        public abstract void RemoveHierarchicalChildren(Guid child);
        public abstract void GetAllParents(ref List<Guid> parents);
        public abstract Guid NetworkParent { get; }
        public abstract void GetAllHierarchicalParents(ref List<Guid> parents);
        public abstract ICollection<Guid> InformationProviders { get; }
        public abstract void RemoveInformationProvider(Guid role);
        public abstract RunningState RunningState { get; }
        public abstract void SetRunningState(DateTime timestampUtc, RunningState state);
        // Virtual, not abstract: a credential's business object declares its own (string) UniqueId.
        public virtual bool KnowsUniqueId { get { return false; } }
        public virtual Guid UniqueId { get { return Guid.Empty; } }
        public abstract EntitySnapshot Snapshot { get; }
        public abstract void UpdateOwner(Guid role, Guid application, bool master);
        public abstract object GetCustomFieldValue(Guid customFieldGuid);
        public abstract void SetCustomFieldValue(Guid customFieldGuid, object value);

        // Read by 054 on any entity; the concrete business objects that have them override these.
        public virtual bool Running { get { return RunningState == RunningState.Running; } }
        public virtual int? LogicalID { get { return null; } }
        public virtual int SubType { get { return 0; } }
        public virtual bool IsReadOnly { get { return false; } }
        public abstract bool IsImportedFromExternalSystem { get; }
        public abstract bool IsDeletable { get; }
        /// <summary>The entity's event-to-action of that id: its event type and sub type and its action; false when it has none.</summary>
        public abstract bool GetEvent2Action(Guid uniqueId, out int eventType, out int eventSubType, out Lantedor.Synergis.Routables.Actions.Action action);
        /// <summary>Replaces the event and action of the entity's event-to-action of that id.</summary>
        public abstract void UpdateEvent2Action(Guid uniqueId, Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action);
        /// <summary>Removes the entity's event-to-action of that id.</summary>
        public abstract void RemoveEvent2Action(Guid uniqueId);
        public abstract IEnumerable<Guid> GetPartitions(bool recursive);
        public abstract void GetAllChildren(ISet<Guid> children);
        public abstract void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action);
    }
}
