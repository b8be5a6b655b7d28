// Written from its callers in 054 (the tile's auxiliary recording menu).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.EntityFields
{
    /// <summary>The data groups of an auxiliary recording profile's update, as the bits of the Directory's flags that hold them.</summary>
    public enum AuxiliaryRecordingProfileValid : long
    {
        Name = ValidFlags.Name,
    }
}
