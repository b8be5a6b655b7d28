// Written from its callers (040's visitor manager filter lists the visitors of cardholder groups).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The kinds of members a cardholder group lists.</summary>
    public enum CardholderChildTypes : byte
    {
        Visitor,
    }
}
