// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>Asks a role to enrol a unit (the add-unit of a client), answered by progress actions of RequestId.</summary>
    public class EnrollUnitAction : Action
    {
        public EnrollUnitAction()
        {
            ActionType = ActionType.DiscoverUnits;
        }

        public object UnitInfo { get; set; }
        public Guid RequestId { get; set; }
        /// <summary>The partition the enrolled unit goes into.</summary>
        public Guid Partition { get; set; }
        /// <summary>The area the enrolled unit goes into (039's enroller); empty for none.</summary>
        public Guid Area { get; set; }
    }
}
