// Written from its callers in 054 (the video viewer reconnects when a camera's relationships change).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>The Directory's flags an entity update carries, by what changed.</summary>
    public static class UpdateFlags
    {
        public const ValidFlags Relationship = ValidFlags.Relationships;
    }
}
