// The first commit's door commands and handlers name the feature availability manager as
// FeatureManager.FeatureAvailabilityManager, the namespace's last segment, which no using directive of those files
// brings in scope; this alias gives the name for the whole part (as 049's does for its own).
global using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;
