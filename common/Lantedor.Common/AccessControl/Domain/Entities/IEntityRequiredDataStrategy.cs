// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>What the role loads from the Directory: which entity types, with which data.</summary>
    public interface IEntityRequiredDataStrategy
    {
        bool FetchNewEntitiesOfType(EntityType entityType);

        ValidFlags GetFlagsOfInterestBasedOnType(EntityType entityType, bool assumeManaged);
    }
}
