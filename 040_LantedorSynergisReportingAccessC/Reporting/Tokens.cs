// Written from its callers: the credential request history report's filters, which name their titles' resource
// numbers by these tokens; each token's number is the one its name carries (T142MemCredentials: 142).
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>Resource numbers of the credential request history report's filter titles.</summary>
    internal static class Tokens
    {
        public const int T142MemCredentials = 142;
        public const int T146MemCardholders = 146;
        public const int T914Aggregate = 914;
        public const int T7162MemActivities = 7162;
        public const int T8646Memrequestingusers = 8646;
        public const int T8647Memprintingusers = 8647;
        public const int T8648Ccf = 8648;
        public const int T8649Ccf = 8649;
    }
}
