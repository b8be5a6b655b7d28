// The first commit's PTZ widgets and recording settings page name the feature availability manager as
// FeatureManager.FeatureAvailabilityManager, the namespace's last segment, which no using directive of those files
// brings in scope; this alias gives the name for the whole part (as 039's and 049's do for their own).
global using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;
