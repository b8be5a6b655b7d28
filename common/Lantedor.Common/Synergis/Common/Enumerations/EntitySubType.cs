// Written from its callers in 039 (the I/O zone page) and 054 (the analog monitor page's microphone and speaker
// browsers list the roles of these subtypes). The names the callers use; the numbers are not the product's.
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The kind of a role or zone entity, told apart inside its entity type.</summary>
    public enum EntitySubType
    {
        None = 0,
        IOZone,
        Microphone,
        Speaker,
    }
}
