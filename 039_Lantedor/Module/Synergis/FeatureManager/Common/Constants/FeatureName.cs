// Written from its callers in 039 (the add credential wizard's summary): the ids of the licensed features, by name, as
// the feature availability manager takes them. The partition feature's id is the one the same wizard, 040's reports
// and 049's search filters and add-entity wizard ask for in full. It stands in this part, its only user: declared in
// the common library, the namespace would hide the FeatureManager alias that 040's files in Lantedor.Synergis use.
namespace Lantedor.Synergis.FeatureManager.Common.Constants
{
    public static class FeatureName
    {
        public const string Partition = "9260e773-4d06-4778-99e6-a638b2e4e6e1";
    }
}
