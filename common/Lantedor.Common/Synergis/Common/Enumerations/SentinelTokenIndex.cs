// Written from its callers in 043 (the action editors' "all" choice of a wildcard recipient).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Strings of the platform known by name (TLanguage.GetString turns a name into its text).</summary>
    public static class SentinelTokenIndex
    {
        public const string All = "All";
    }
}
