// Written from its callers (043's and 054's enrollers read a role's result of an enrolment, for the unit and for
// each of its children).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>One entity's result of an enrolment: the entity created (when it was), its kind and name.</summary>
    public class EntityAddResult
    {
        public Guid Guid { get; set; }
        public EntityType Type { get; set; }
        public AddUnitResultsAction.AddResult Result { get; set; }
        public string Name { get; set; }

        /// <summary>True when the unit already belongs to another role.</summary>
        public bool DifferentOwner { get; set; }
    }
}
