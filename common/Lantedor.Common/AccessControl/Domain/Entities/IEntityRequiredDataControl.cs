// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>Lets the role's parts ask for more data of some entity types; true when that changed what is loaded.</summary>
    public interface IEntityRequiredDataControl
    {
        bool AddFlagsOfInterest(IEnumerable<Tuple<EntityType, ValidFlags>> flagsOfInterest);
    }
}
