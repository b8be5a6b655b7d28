// The first commit names 056's PTZ coordinate type at the top of Lantedor.StreamManagement, where 056 declares
// it nested in PtzCoordinates: the name points 054's callers at that one type.
global using PtzCoordinatesType = Lantedor.StreamManagement.PtzCoordinates.PtzCoordinatesType;
// Types that stand in one namespace and that 054's files use from others they import: each name points its
// callers at the one type.
global using FeatureAvailabilityGuids = Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityGuids;
global using GetPageDelegate = Lantedor.Windows.Controls.Wizards.GetPageDelegate;
global using IMonitorPage = Lantedor.Epsilon.Common.Interfaces.Pages.IMonitorPage;
global using IMonitor = Lantedor.Epsilon.Common.Interfaces.Workspace.IMonitor;
global using PageLayoutBaseSerializationData = Lantedor.Synergis.Windows.Data.Layouts.PageLayoutBaseSerializationData;
global using IBOEntity = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity;
global using IMultiTileContent = Lantedor.Synergis.Common.Interfaces.Contents.IMultiTileContent;
global using AddUnitConfig = Lantedor.Synergis.Common.Interfaces.Unit.AddUnitConfig;
global using ImageSource = System.Windows.Media.ImageSource;
// StreamUsage stands under two names (Lantedor.Media, the engine's, and Lantedor.Synergis.Common.Enumerations,
// which 054 names in full): 054's callers are pointed at the fullest.
global using StreamUsage = Lantedor.Synergis.Common.Enumerations.StreamUsage;
global using ApplicationType = Lantedor.Synergis.Common.Enumerations.ApplicationType;
