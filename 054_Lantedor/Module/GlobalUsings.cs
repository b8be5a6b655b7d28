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
// Types that stand in one namespace and that 054's method bodies use from files that do not import it.
global using AddVideoUnitInfo = Lantedor.VideoSurveillance.UnitDiscovery.AddVideoUnitInfo;
global using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;
global using AutoHideMode = Lantedor.Platform.Windows.Controls.Timeline.AutoHideMode;
global using DigitalPtzCoordinates = Lantedor.Media.Video.Decoding.DigitalPtzCoordinates;
global using G64xAuditMetadata = Lantedor.Synergis.Common.Interfaces.Reporting.Video.G64xAuditMetadata;
global using IAlarmContent = Lantedor.Synergis.Common.Interfaces.Contents.IAlarmContent;
global using IAlarmPage = Lantedor.Epsilon.Common.Interfaces.Pages.IAlarmPage;
global using IBOArchivedStream = Lantedor.VideoSurveillance.BusinessObjects.IBOArchivedStream;
global using IBackgroundProcessNotificationService = Lantedor.Workspace.Interfaces.IBackgroundProcessNotificationService;
global using ICctvKeyboardService = Lantedor.VideoSurveillance.Interfaces.Cctv.ICctvKeyboardService;
global using IMonitorContext = Lantedor.Synergis.Common.Interfaces.Monitors.IMonitorContext;
global using ISequentialPlaybackContent = Lantedor.Synergis.Windows.Data.IncidentPlugins.ISequentialPlaybackContent;
global using IUnitEnroller = Lantedor.Platform.Interfaces.UnitDiscovery.IUnitEnroller;
global using IVideoSnapshotContent = Lantedor.Epsilon.Common.Interfaces.Contents.IVideoSnapshotContent;
global using IVideoUnitExtension = Lantedor.Epsilon.ModuleVideo.Views.IVideoUnitExtension;
global using IWorkspaceExtension = Lantedor.Workspace.IWorkspaceExtension;
global using MatrixCommandAction = Lantedor.Epsilon.Common.Interfaces.Routables.MatrixCommandAction;
global using PlaybackSourceSelection = Lantedor.Media.PlaybackSourceSelection;
global using ReportQueryBase = Lantedor.Sentinel.Common.DataSet.ReportQuery.ReportQueryBase;
global using SnapshotFormat = Lantedor.VideoSurveillance.Interfaces.Export.SnapshotFormat;
global using StreamCollection = Lantedor.VideoSurveillance.Common.CameraStreams;
global using VideoContentSerializationData = Lantedor.Epsilon.Common.Interfaces.Serialization.VideoContentSerializationData;
global using VideoContentSerializationDragDropData = Lantedor.Epsilon.Common.Interfaces.Serialization.VideoContentSerializationDragDropData;
// The engine's overlay display mode, which the tile content and its controls name from files that do not import it.
global using OverlayDisplayMode = Lantedor.Media.Core.OverlayDisplayMode;
// The engine's helper on recorded files' addresses, which 054 names from files that do not import its namespace.
global using MediaFileHelper = Lantedor.Media.MediaFileHelper;
// IPTZCapabilities is what the cameras' PTZ capabilities are read as: the one type that holds them is the XML business object.
global using IPTZCapabilities = Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.PTZCapabilitiesXml;
// A sequence entry's auxiliary command, which the tile viewer names from a file that does not import its namespace.
global using AuxiliaryCommand = Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.AuxiliaryCommand;
// The platform's workspace message box, which the vault names from a file that does not import its namespace.
global using WorkspaceMessageBox = Lantedor.Platform.Windows.Controls.WorkspaceMessageBox;
global using PlaybackSourceType = Lantedor.Media.PlaybackSourceType;
// Who asks a camera to record, which the tile content names from a file that does not import the archiver's namespace.
global using RecordingInitiator = Lantedor.Archiver.Entities.Entities.RecordingInitiator;
// The workstation's network options, which the video viewer names from a file that does not import their namespace.
global using NetworkOption = Lantedor.Platform.Interfaces.Options.NetworkOption;
// The description of a logged activity, which the video content builder names from a file that imports 039's helper
// namespace and not the one that declares it.
global using DescriptionHelper = Lantedor.Directory.Proxy.Helpers.DescriptionHelper;
// The entity manager's lookups by logical id, which the bookmark command calls from a file that names the entity types
// in full and does not import their namespace.
global using static Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.EntityManagerExtensions;
