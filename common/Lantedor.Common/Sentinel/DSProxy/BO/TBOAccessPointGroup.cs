// Written from its callers in 039 (the drill-downs and the VertX to smart controller swap).
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of an access point group (a door, an elevator or a zone).</summary>
    public abstract class TBOAccessPointGroup : TBOEntity
    {
        /// <summary>The unit that controls the group.</summary>
        public abstract Guid MainUnit { get; set; }

        /// <summary>Grants the cardholder (or cardholder group) access through the group's default rule; false when nothing changed.</summary>
        public abstract bool AddCardholder(Guid cardholder);

        /// <summary>Removes the cardholder from the group's default rule; false when it was not there.</summary>
        public abstract bool RemoveCardholder(Guid cardholder);

        /// <summary>The access rules and cardholders of the group's default rule.</summary>
        public abstract List<Guid> GetAPRulesAndCardholdersFromDefaultRule();
    }
}
