// Written from its callers (040's credential filter): the report strings known by name (TLanguage.GetString(string)).
namespace Lantedor.Synergis.Reporting.AccessControl.Resources
{
    internal static class Tkey
    {
        public const string Report_FilterCommon_All = "Report_FilterCommon_All";
    }
}
