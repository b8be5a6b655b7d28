// Written from its callers: 040's visitor report filter and 039's cardholder creator (visitor search).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Where a visitor stands in the visit: not set, checked in, checked out, or archived.</summary>
    public enum VisitorState
    {
        NotSet = 0,
        Checkin,
        Checkout,
        Archived,
    }
}
