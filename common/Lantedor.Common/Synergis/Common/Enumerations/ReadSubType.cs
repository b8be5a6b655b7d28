// Written from its callers in 045/046 (the subtype of a parking event made from a plate read).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>What a plate read was to a parking zone.</summary>
    public enum ReadSubType
    {
        NONE = 0,
        ENTRY,
        EXIT,
        EXIT_PAID,
    }
}
