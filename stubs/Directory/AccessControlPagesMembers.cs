// The Directory stand-in's side of the members the access-control client module's (039) pages, drill-downs and
// contents call: an entity is imported when an external system is its master owner, and deletable when it is not;
// a door keeps its cameras and the cardholders of its default rule (its element's attributes,
// ids separated by spaces).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Directory.StandIn
{
    public partial class BOEntity
    {
        public bool IsImportedFromExternalSystem => Owners.MasterRoleType != ExternalSystemType.None;

        public bool IsDeletable => !IsImportedFromExternalSystem;

        /// <summary>The ids the attribute of that name lists; empty when it has none.</summary>
        internal List<Guid> AttributeGuids(string name)
        {
            return (Attribute(name) ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();
        }
    }

    public partial class BODoor
    {
        public List<Guid> Cameras
        {
            get { return AttributeGuids("Cameras"); }
            set { Attributes["Cameras"] = string.Join(" ", value ?? new List<Guid>()); }
        }

        /// <summary>The door's children of that type (its access points); with recursive, their children of that type too.</summary>
        public IEnumerable<Guid> GetChildren(EntityType type, bool recursive)
        {
            var found = new List<Guid>();
            var pending = new Queue<Guid>(Children);
            while (pending.Count > 0)
            {
                var child = Server.Find(pending.Dequeue());
                if (child == null || found.Contains(child.EntityGuid))
                    continue;
                if (child.Type == type)
                    found.Add(child.EntityGuid);
                if (recursive)
                    foreach (var grandChild in child.Children)
                        pending.Enqueue(grandChild);
            }
            return found;
        }

        public bool AddCardholder(Guid cardholder)
        {
            var cardholders = AttributeGuids("Cardholders");
            if (cardholders.Contains(cardholder))
                return false;
            cardholders.Add(cardholder);
            Attributes["Cardholders"] = string.Join(" ", cardholders);
            return true;
        }

        public bool RemoveCardholder(Guid cardholder)
        {
            var cardholders = AttributeGuids("Cardholders");
            if (!cardholders.Remove(cardholder))
                return false;
            Attributes["Cardholders"] = string.Join(" ", cardholders);
            return true;
        }
    }

    public partial class BOEntity
    {
        /// <summary>The entity's event-to-actions (kept in memory): the event and the action run when the entity raises it.</summary>
        public List<KeyValuePair<Lantedor.Synergis.Common.Config.EventTypeData, Lantedor.Synergis.Routables.Actions.Action>> Event2Actions { get; }
            = new List<KeyValuePair<Lantedor.Synergis.Common.Config.EventTypeData, Lantedor.Synergis.Routables.Actions.Action>>();

        public void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action)
        {
            Event2Actions.Add(new KeyValuePair<Lantedor.Synergis.Common.Config.EventTypeData, Lantedor.Synergis.Routables.Actions.Action>(eventType, action));
        }

        /// <summary>The entity's partitions; with recursive, the partitions that hold them too (their own partitions, up the tree).</summary>
        public IEnumerable<Guid> GetPartitions(bool recursive)
        {
            var partitions = new List<Guid>(Partitions);
            for (int i = 0; recursive && i < partitions.Count; i++)
            {
                var partition = Server.Find(partitions[i]);
                if (partition != null)
                    partitions.AddRange(partition.Partitions.Where(p => !partitions.Contains(p)));
            }
            return partitions;
        }
    }
}

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryProxy
    {
        public bool SafeUpdateDS(out Lantedor.Synergis.Common.SystemError error)
        {
            error = null;
            return SafeUpdateDS();
        }
    }
}
