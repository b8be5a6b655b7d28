// Written from its caller in 039 (the hardware zone's arming tab shows for a zone of the normal kind only, comparing the
// entity's sub type number with it). The kinds' numbers are not in the checkout: the normal zone is the one of no
// particular kind (EntitySubType.None), distinct from the I/O zone's EntitySubType.IOZone.
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The sub types of a zone entity, as the entity's SubType number gives them.</summary>
    public static class ZoneSubType
    {
        public const int Normal = (int)EntitySubType.None;
    }
}
