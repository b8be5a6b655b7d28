// Written from its callers in 046 (report filters and the state of a stored parking session).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The state of a parking session as reports show it.</summary>
    public enum SessionState
    {
        Paid = 0,
        Violation,
        Enforced,
        Complete,
    }
}
