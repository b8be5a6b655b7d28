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
        public List<Guid> Cameras => AttributeGuids("Cameras");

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
}
