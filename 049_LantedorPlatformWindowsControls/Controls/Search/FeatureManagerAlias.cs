// The first commit's search presenter names the feature availability manager as
// FeatureManager.FeatureAvailabilityManager, the namespace's last segment, which no using directive of
// that file brings in scope; this alias gives the name for the whole part.
global using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;
