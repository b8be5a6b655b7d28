/*
 * Models one video export request as a WPF dependency object whose properties drive the export UI
 * and record how the export is going. Three constructors build it: from a camera looked up in the
 * workspace together with its archive sources, as a package that wraps sub-sequences, or from an
 * existing video file being converted. Setting BeginTime or EndTime first coerces the value into
 * the allowed date bounds and then recomputes Length and IsTimeValid, which raises
 * IsTimeValidPropertyChanged for listeners. Changes to VideoConversionState, VideoEncryptionStatus
 * or VideoExportState each refresh Status through a service and may reset Progress or move State,
 * and HasError and IsStarted read all of these states together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Platform.Interfaces.Tile;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Options;
using Lantedor.Synergis.Common.Interfaces.Options.OptionUIDescription;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    /// <summary>
    /// Because it derives from DependencyObject, an instance belongs to the thread that created it,
    /// so its properties must be read and set on that thread (normally the UI thread). Most of its
    /// state is held in dependency properties, which lets bindings see changes and lets coercion
    /// and change callbacks run on every set.
    /// </summary>
    public class VideoExportSequence : DependencyObject, IVideoExportSequence, IVideoContentSequence
    {
        /// <summary>
        /// The default is DateTime.UtcNow read once, when the type is first initialized, so it is
        /// not the time at which an instance is created. On each set the coerce callback runs
        /// first, so the change callback and ValidateTime see the already-clamped value.
        /// </summary>
        public static readonly DependencyProperty BeginTimeProperty = DependencyProperty.Register("BeginTime", typeof(DateTime), typeof(VideoExportSequence), new PropertyMetadata(DateTime.UtcNow, OnBeginTimePropertyChanged, OnPropertyBeginTimeCoerceValue));
        public static readonly DependencyProperty CameraGuidProperty = DependencyProperty.Register("CameraGuid", typeof(Guid), typeof(VideoExportSequence));
        /// <summary>
        /// Mirrors BeginTime: the value is coerced against MaxDate and then passed to ValidateTime.
        /// Assigning a value equal to the current one raises no change callback, so Length and
        /// IsTimeValid are not recomputed in that case.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(VideoExportSequence), new PropertyMetadata(DateTime.UtcNow, OnEndTimePropertyChanged, OnPropertyEndTimeCoerceValue));
        public static readonly DependencyProperty ErrorDescriptionProperty = DependencyProperty.Register("ErrorDescription", typeof(string), typeof(VideoExportSequence));
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(VideoExportSequence), new PropertyMetadata(string.Empty, OnFilePathPropertyChanged));
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(VideoExportSequence));
        /// <summary>
        /// This default collection is a single shared instance, so every constructor assigns each
        /// sequence its own Results.
        /// </summary>
        public static readonly DependencyProperty ResultsProperty = DependencyProperty.Register("Results", typeof(ObservableCollection<ResultItem>), typeof(VideoExportSequence), new PropertyMetadata(new ObservableCollection<ResultItem>()));
        
        /// <summary>
        /// State is the summary shown to the user. Besides direct sets, the three change handlers
        /// below write it, but only for the Waiting and Authentication cases.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(VideoExportState), typeof(VideoExportSequence), new UIPropertyMetadata(VideoExportState.Created));
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(VideoExportSequence), new PropertyMetadata(TLanguage.GetString(2658)));
        /// <summary>
        /// The default is ExportDone, so the handler runs only once a different value is assigned.
        /// It never runs for the default value alone.
        /// </summary>
        public static readonly DependencyProperty VideoConversionStateProperty = DependencyProperty.Register("VideoConversionState", typeof(VideoConversionState), typeof(VideoExportSequence), new PropertyMetadata(VideoConversionState.ExportDone, OnPropertyVideoConversionStateChanged));
        public static readonly DependencyProperty VideoEncryptionStatusProperty = DependencyProperty.Register("VideoEncryptionStatus", typeof(VideoEncryptionStatus), typeof(VideoExportSequence), new PropertyMetadata(VideoEncryptionStatus.NotEncrypted, OnPropertyVideoEncryptionStatusChanged));
        /// <summary>
        /// This holds the raw export state and is separate from State; OnVideoExportStateChanged
        /// maps only some of its values onto State.
        /// </summary>
        public static readonly DependencyProperty VideoExportStateProperty = DependencyProperty.Register("VideoExportState", typeof(VideoExportState), typeof(VideoExportSequence), new PropertyMetadata(VideoExportState.Created, OnPropertyVideoExportStateChanged));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(VideoExportSequence), new PropertyMetadata(null));
        /// <summary>
        /// The change callback forwards to the IsTimeValidPropertyChanged event. Dependency
        /// properties raise change callbacks only when the value really changes, so repeated valid
        /// times do not fire the event again.
        /// </summary>
        public static readonly DependencyProperty IsTimeValidProperty = DependencyProperty.Register("IsTimeValid", typeof(bool), typeof(VideoExportSequence),
            new PropertyMetadata(true, OnIsTimeValidPropertyChanged));
        public static readonly DependencyProperty HasMultipleSourcesProperty = DependencyProperty.Register("HasMultipleSources", typeof(bool), typeof(VideoExportSequence),
            new PropertyMetadata(false));
        public event PropertyChangedCallback IsTimeValidPropertyChanged;

        /// <summary>
        /// Resolved again on every read through GetArchiveSource. It is null when no archive source
        /// map was built, which is the case for the package and video-file constructors and for the
        /// camera constructor when the camera is not found.
        /// </summary>
        public IArchiveSource ArchiveSource
        {
            get { return GetArchiveSource(ArchiveSourceGuid); }
        }

        /// <summary>
        /// Maps each source's ArchiveSourceOwner to the source. It is readonly and is filled only
        /// by the camera constructor, so elsewhere it stays null.
        /// </summary>
        private readonly Dictionary<Guid, IArchiveSource> m_availableArchiveSources;
        public static readonly DependencyProperty ArchiveSourceGuidProperty = DependencyProperty.Register("ArchiveSourceGuid", typeof(Guid), typeof(VideoExportSequence), new PropertyMetadata(Guid.Empty));
        public Guid ArchiveSourceGuid
        {
            get { return (Guid)GetValue(ArchiveSourceGuidProperty); }
            set { SetValue(ArchiveSourceGuidProperty, value); }
        }

        /// <summary>
        /// Set only by the camera constructor, in the same order as the source list, so the entry
        /// built by AnyArchiveSource comes first.
        /// </summary>
        public static readonly DependencyProperty AvailableArchiveSourceGuidsProperty = DependencyProperty.Register("AvailableArchiveSourceGuids",
            typeof(ObservableCollection<Guid>), typeof(VideoExportSequence), new PropertyMetadata(OnAvailableArchiveSourceGuidsPropertyChanged));
        private ObservableCollection<Guid> AvailableArchiveSourceGuids
        {
            set { SetValue(AvailableArchiveSourceGuidsProperty, value); }
        }

        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration",
            typeof(string), typeof(VideoExportSequence), new PropertyMetadata());
        public string Duration
        {
            get { return (string)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public bool IsVideoFileConversion { get; private set; }
        public bool IsG64XVideoFileConversion { get; set; }
        public bool HasMultipleCamera { get; set; }

        /// <summary>
        /// These are the default clamp bounds for BeginTime and EndTime. The video-file constructor
        /// replaces them with the file's own start and end times.
        /// </summary>
        private readonly DateTime m_minDate = new DateTime(2000, 1, 1);
        private readonly DateTime m_maxDate = new DateTime(2100, 1, 1);
        /// <summary>
        /// When false, the coerce methods let any DateTime through. The package constructor clears
        /// it before assigning DateTime.MinValue.
        /// </summary>
        private bool m_restrictMinMaxDateTimeValues = true;

        public DateTime BeginTime
        {
            get { return (DateTime)GetValue(BeginTimeProperty); }
            set { SetValue(BeginTimeProperty, value); }
        }

        public Guid CameraGuid
        {
            get { return (Guid)GetValue(CameraGuidProperty); }
            set { SetValue(CameraGuidProperty, value); }
        }

        public string CameraName { get; private set; }
        public TimeZoneInfo CameraTimeZone { get; private set; }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public string DestinationPath { get; set; }

        public DateTime EndTime
        {
            get { return (DateTime)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public string ErrorDescription
        {
            get { return (string)GetValue(ErrorDescriptionProperty); }
            set { SetValue(ErrorDescriptionProperty, value); }
        }

        public static readonly DependencyProperty ExportFileNameProperty = DependencyProperty.Register("ExportFileName", typeof(string),
            typeof(VideoExportSequence), new PropertyMetadata(string.Empty, OnPropertyExportFileNameChanged, OnPropertyExportFileNameCoerceValue));

        public string ExportFileName
        {
            get { return (string)GetValue(ExportFileNameProperty); }
            set { SetValue(ExportFileNameProperty, value); }
        }

        public Guid ExternalCameraGuid { get; private set; }

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        public static readonly DependencyProperty IsFileRenameAllowedProperty = DependencyProperty.Register("IsFileRenameAllowed", typeof(bool), typeof(VideoExportSequence));

        public bool IsFileRenameAllowed
        {
            get { return (bool)GetValue(IsFileRenameAllowedProperty); }
            set { SetValue(IsFileRenameAllowedProperty, value); }
        }

        /// <summary>
        /// True when any one of the four state sources reports an error. For example, State can
        /// still be Transfering while VideoEncryptionStatus is Failed, and HasError is then true.
        /// </summary>
        public bool HasError
        {
            get
            {
                return IsAnErrorVideoExportState(State) ||
                       VideoConversionState == VideoConversionState.Error || VideoConversionState == VideoConversionState.CameraFullException ||
                       VideoEncryptionStatus == VideoEncryptionStatus.Failed || VideoEncryptionStatus == VideoEncryptionStatus.KeyIdInvalid ||
                       IsAnErrorVideoExportState(VideoExportState);
            }
        }

        public bool HasMultipleSources
        {
            get { return (bool)GetValue(HasMultipleSourcesProperty); }
            set { SetValue(HasMultipleSourcesProperty, value); }
        }

        public Guid Id { get; private set; }

        public bool IsIncident { get; private set; }
        public bool IsSequential { get; set; }

        /// <summary>
        /// True while any stage reports activity: transfer, conversion in progress, encryption
        /// requesting or in progress, or exportinprogress.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return State == VideoExportState.Transfering ||
                       VideoConversionState == VideoConversionState.InProgress ||
                       VideoEncryptionStatus == VideoEncryptionStatus.InProgress || VideoEncryptionStatus == VideoEncryptionStatus.Requesting ||
                       VideoExportState == VideoExportState.exportinprogress;
            }
        }

        public bool IsTimeValid
        {
            get { return (bool)GetValue(IsTimeValidProperty); }
            set { SetValue(IsTimeValidProperty, value); }
        }

        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(TimeSpan), typeof(VideoExportSequence));

        public TimeSpan Length
        {
            get { return (TimeSpan)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        public DateTime MinDate { get { return m_minDate; } }
        public DateTime MaxDate { get { return m_maxDate; } }
        public IVideoExportFormatOptions Options { get; set; }
        public string PackageData { get; set; }

        public static readonly DependencyProperty PreviewSnaphshotThumbnailProperty = DependencyProperty.Register("PreviewSnaphshotThumbnail",
            typeof(System.Windows.Media.Imaging.BitmapSource), typeof(VideoExportSequence), new PropertyMetadata(ImageProvider.GetImageSourceWPF(Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.Thumbnail)));

        public System.Windows.Media.Imaging.BitmapSource PreviewSnaphshotThumbnail
        {
            get { return (System.Windows.Media.Imaging.BitmapSource)GetValue(PreviewSnaphshotThumbnailProperty); }
            set { SetValue(PreviewSnaphshotThumbnailProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<ResultItem> Results
        {
            get { return (ObservableCollection<ResultItem>)GetValue(ResultsProperty); }
            set { SetValue(ResultsProperty, value); }
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public VideoExportState State
        {
            get { return (VideoExportState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public string StreamId { get; private set; }

        public List<IVideoExportSequence> SubSequences { get; set; }
        public int TileId { get; set; }

        public VideoConversionState VideoConversionState
        {
            get { return (VideoConversionState)GetValue(VideoConversionStateProperty); }
            set { SetValue(VideoConversionStateProperty, value); }
        }

        public VideoEncryptionStatus VideoEncryptionStatus
        {
            get { return (VideoEncryptionStatus)GetValue(VideoEncryptionStatusProperty); }
            set { SetValue(VideoEncryptionStatusProperty, value); }
        }

        public VideoExportState VideoExportState
        {
            get
            {
                return (VideoExportState)GetValue(VideoExportStateProperty);
            }
            set
            {
                SetValue(VideoExportStateProperty, value);
            }
        }

        public VideoExportSequence(IWorkspace workspace, Guid cameraGuid, Guid archiveSourceGuid, DateTime dtBeginTime, DateTime dtEndTime)
        {
            // Every sequence gets its own Results collection here, before any early exit, so it
            // never writes into the shared default instance.
            Results = new ObservableCollection<ResultItem>();
            // With no workspace, no proxy or no camera, nothing else is set: Id stays empty, the
            // archive source map stays null, and the times keep their registered defaults.
            if (workspace != null && workspace.Proxy != null)
            {
                var camera = workspace.Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
                if (camera != null)
                {
                    var iLocalArchiverGuid = Guid.Empty;
                    // With no current network options the archiver guid stays Guid.Empty, and that
                    // empty guid is what GetStreams receives.
                    NetworkOption networkOption = OptionsHelper.GetCurrentNetworkOptions(workspace);
                    if (networkOption != null)
                    {
                        iLocalArchiverGuid = networkOption.ClientNetwork;
                    }

                    // This takes the first default video stream used for archiving. FirstOrDefault
                    // leaves StreamId null when the camera has no such stream.
                    var streamId = camera.GetStreams(iLocalArchiverGuid, StreamUsage.Archiving).Get(StreamingType.Video, StreamingMode.Default).FirstOrDefault();

                    // The AnyArchiveSource entry goes first, ahead of the sources returned for
                    // this camera, so the list is never empty. For that reason GetArchiveSource
                    // below always has at least one entry to fall back on.
                    var archiveSourceList = new List<IArchiveSource> { new AnyArchiveSource() };
                    archiveSourceList.AddRange(ArchiveSourceHelper.GetArchiveSources(camera.EntityGuid, workspace.Proxy));

                    Id = Guid.NewGuid();
                    StreamId = streamId;
                    CameraName = camera.Name;
                    CameraGuid = camera.EntityGuid;
                    CameraTimeZone = camera.TimeZone;
                    IsFileRenameAllowed = camera.IsPlaybackCapabilitiesSupported(CameraPlaybackCapabilties.Video | CameraPlaybackCapabilties.ImageQuality | CameraPlaybackCapabilties.Speed);
                    ExternalCameraGuid = camera.Owners.MasterExternalEntity;

                    // ToDictionary throws ArgumentException if two sources share the same
                    // ArchiveSourceOwner, which would stop the constructor.
                    m_availableArchiveSources = archiveSourceList.ToDictionary(o => o.ArchiveSourceOwner);
                    // The AnyArchiveSource entry is counted, so more than two entries means at
                    // least two real sources. For example, Any plus two archivers gives 3, which
                    // is true; Any plus one archiver gives 2, which is false.
                    HasMultipleSources = m_availableArchiveSources.Count > 2;

                    AvailableArchiveSourceGuids = new ObservableCollection<Guid>(archiveSourceList.Select(o => o.ArchiveSourceOwner));
                    // The requested guid is resolved through the fallback chain in
                    // GetArchiveSource and stored as that source's owner guid. If the guid is not
                    // known, the stored value is therefore the fallback's owner, not the guid that
                    // was passed in.
                    ArchiveSourceGuid = GetArchiveSource(archiveSourceGuid).ArchiveSourceOwner;

                    // BeginTime is assigned before EndTime, so ValidateTime first runs against the
                    // default EndTime. The second assignment then settles Length and IsTimeValid.
                    BeginTime = dtBeginTime;
                    EndTime = dtEndTime;
                    FilePath = string.Empty;
                }
            }
        }

        /// <summary>
        /// Builds a package that holds other sequences. The camera guid is a new random guid, not a
        /// real camera, and IsSequential starts out equal to isIncident.
        /// </summary>
        public VideoExportSequence(string packageName, List<IVideoExportSequence> subSequences, bool isIncident)
        {
            Id = Guid.NewGuid();
            CameraName = string.Empty;
            CameraGuid = Guid.NewGuid();
            Results = new ObservableCollection<ResultItem>();
            CameraTimeZone = TimeZoneInfo.Local;
            // This goes through the ExportFileName coercion, so any invalid file-name characters
            // in packageName are removed.
            ExportFileName = packageName;
            SubSequences = subSequences;
            IsIncident = isIncident;
            IsSequential = isIncident;
            IsFileRenameAllowed = false;
            // This must come before the two time assignments. Otherwise BeginTime = MinValue would
            // be clamped to MinDate (2000-01-01) while EndTime stayed at MinValue, which would
            // leave a negative Length. With it cleared, both end at MinValue, so Length is zero
            // and IsTimeValid is false.
            m_restrictMinMaxDateTimeValues = false;
            BeginTime = DateTime.MinValue;
            EndTime = DateTime.MinValue;
        }

        public VideoExportSequence(IWorkspace workspace, IVideoFile videoFile, DateTime startTime, DateTime endTime)
        {
            // If the file's entity id does not resolve to a camera, the guid is converted with
            // TransformEncoderGuid and that result is used instead.
            var camera = workspace.Proxy.EntityManager.GetEntity<IBOCamera>(videoFile.EntityId);
            CameraGuid = camera != null ?
                    videoFile.EntityId :
                    CameraHelper.TransformEncoderGuid(videoFile.EntityId, CameraHelper.VideoEncoderGuidTypes.VideoNetworkSource);

            Results = new ObservableCollection<ResultItem>();
            FilePath = videoFile.FilePath;
            CameraName = videoFile.CameraName;
            CameraTimeZone = videoFile.TimeZone;
            // Counts the unique sources that carry media other than collection events. More than
            // one such source marks the file as multi-camera, which removes the 24-hour limit in
            // ValidateTime.
            var hasVideo = videoFile.UniqueSources.Count(uniqueSource => uniqueSource.MediaType != StreamingType.CollectionEvents);
            // This is set before BeginTime and EndTime, so the validation runs those assignments
            // trigger already applies the multi-camera rule.
            HasMultipleCamera = hasVideo > 1;

            BeginTime = startTime;
            EndTime = endTime;
            // The readonly bounds are replaced only here, after the two time assignments. Any
            // later set of BeginTime or EndTime is clamped to the file's own time range.
            m_minDate = videoFile.StartTime;
            m_maxDate = videoFile.EndTime;
            IsFileRenameAllowed = true;
            IsVideoFileConversion = true;
        }

        private static void OnAvailableArchiveSourceGuidsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as VideoExportSequence;
            if (context != null)
            {
                context.CheckIfSourcesAreDefault(e);
            }
        }

        private static void OnBeginTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as VideoExportSequence;
            if (context != null)
            {
                context.ValidateTime();
            }
        }

        private static void OnEndTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as VideoExportSequence;
            if (context != null)
            {
                context.ValidateTime();
            }
        }

        /// <summary>
        /// The type check guards the unboxing cast. If d is not a sequence or the value is not a
        /// DateTime, the value is stored unchanged.
        /// </summary>
        private static object OnPropertyBeginTimeCoerceValue(DependencyObject d, object baseValue)
        {
            var context = d as VideoExportSequence;
            if (context != null && baseValue is DateTime)
            {
                return context.OnBeginTimeCoerceValue((DateTime)baseValue);
            }

            return baseValue;
        }

        private static object OnPropertyEndTimeCoerceValue(DependencyObject d, object baseValue)
        {
            var context = d as VideoExportSequence;
            if (context != null && baseValue is DateTime)
            {
                return context.OnEndTimeCoerceValue((DateTime)baseValue);
            }

            return baseValue;
        }

        private static void OnFilePathPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The event is raised with the dependency object and the original change arguments, so
        /// handlers can read OldValue and NewValue as booleans.
        /// </summary>
        private static void OnIsTimeValidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as VideoExportSequence;
            if (context != null && context.IsTimeValidPropertyChanged != null)
            {
                context.IsTimeValidPropertyChanged(d, e);
            }
        }

        private static void OnPropertyExportFileNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnPropertyVideoConversionStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as VideoExportSequence;
            if (context != null)
            {
                context.OnVideoConversionStateChanged();
            }
        }

        private static void OnPropertyVideoEncryptionStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as VideoExportSequence;
            if (context != null)
            {
                context.OnVideoEncryptionStatusChanged();
            }
        }

        private static void OnPropertyVideoExportStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as VideoExportSequence;
            if (context != null)
            {
                context.OnVideoExportStateChanged();
            }
        }
        /// <summary>
        /// Status is refreshed on every change. Waiting moves State to Waiting and returns early,
        /// leaving Progress as it was. Every other value resets Progress to 0, and only
        /// AuthenticationFailed also changes State, to Authentication; for all other values State
        /// is left as it was.
        /// </summary>
        private void OnVideoConversionStateChanged()
        {
            Status = VideoConversionService.GetVideoConversionStateString(VideoConversionState);

            if (VideoConversionState == VideoConversionState.Waiting)
            {
                State = VideoExportState.Waiting;
                return;
            }

            Progress = 0;
            if (VideoConversionState == VideoConversionState.AuthenticationFailed)
            {
                State = VideoExportState.Authentication;
            }
        }

        /// <summary>
        /// Works the same way as the conversion handler, except that no encryption status changes
        /// State to Authentication. Only Waiting moves State, and every other value resets Progress
        /// to 0.
        /// </summary>
        private void OnVideoEncryptionStatusChanged()
        {
            Status = VideoService.GetVideoEncryptionStatusString(VideoEncryptionStatus);

            if (VideoEncryptionStatus == VideoEncryptionStatus.Waiting)
            {
                State = VideoExportState.Waiting;
                return;
            }
            Progress = 0;
        }

        /// <summary>
        /// Maps the raw export state onto State in two cases: notstarted becomes Waiting, with
        /// Progress left unchanged, and authenticate becomes Authentication, after Progress is
        /// reset to 0. Other values only update Status and reset Progress.
        /// </summary>
        private void OnVideoExportStateChanged()
        {
            Status = VideoExportService.GetVideoExportStateString(VideoExportState);

            if (VideoExportState == VideoExportState.notstarted)
            {
                State = VideoExportState.Waiting;
                return;
            }

            Progress = 0;
            if (VideoExportState == VideoExportState.authenticate)
            {
                State = VideoExportState.Authentication;
            }
        }

        /// <summary>
        /// This lists the export states that count as errors. The check is applied to both State
        /// and VideoExportState, so adding a case here changes HasError for both.
        /// </summary>
        public static bool IsAnErrorVideoExportState(VideoExportState videoExportState)
        {
            switch (videoExportState)
            {
                case VideoExportState.ConnectionClosed:
                case VideoExportState.Failed:
                case VideoExportState.NoData:
                case VideoExportState.NoDataFound:
                case VideoExportState.NotAllowed:
                case VideoExportState.RequestSizeTooLarge:
                case VideoExportState.UserNoPrivilege:
                case VideoExportState.NotEnoughFreeSpace:
                case VideoExportState.ProductIdUnsupported:
                case VideoExportState.VersionIncompatible:
                case VideoExportState.Aborted:
                    return true;
                default:
                    return false;
            }
        }

        private static object OnPropertyExportFileNameCoerceValue(DependencyObject d, object basevalue)
        {
            var context = d as VideoExportSequence;
            if (context != null)
            {
                return context.OnExportFileNameCoerceValue(basevalue);
            }
            
            return basevalue;
        }

        private void CheckIfSourcesAreDefault(DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Resolves a guid to a source in four steps: a direct match on the owner key; then the
        /// first source whose playback sources include that guid; then any entry keyed by
        /// Guid.Empty; and finally the first value in the dictionary's enumeration order. It
        /// returns null only when the map is null or empty.
        /// </summary>
        private IArchiveSource GetArchiveSource(Guid sourceId)
        {
            IArchiveSource result = null;
            if (m_availableArchiveSources != null && m_availableArchiveSources.Count > 0)
            {
                if (m_availableArchiveSources.TryGetValue(sourceId, out result))
                {
                    return result;
                }

                foreach (var archiveSource in m_availableArchiveSources.Values)
                {
                    foreach (var playbackSourceSelection in archiveSource.PlaybackSources)
                    {
                        if (playbackSourceSelection.SourceGuid == sourceId)
                        {
                            return archiveSource;
                        }
                    }
                }
                if (m_availableArchiveSources.TryGetValue(Guid.Empty, out result))
                {
                    return result;
                }
                // The loop returns on its first iteration, so this simply picks the first value
                // that Values yields.
                foreach (var defaultArchiveSource in m_availableArchiveSources.Values)
                {
                    return defaultArchiveSource;
                }
            }
            return result;
        }

        /// <summary>
        /// Forces the new value for an export name to be coherent with the possible valid values.
        /// </summary>
        /// <param name="basevalue">New value to be checked.</param>
        /// <returns>Return a new string that is valid.</returns>
        private object OnExportFileNameCoerceValue(object basevalue)
        {
            // For example, "cam:1/2" becomes "cam12", because both ':' and '/' are invalid
            // file-name characters. Null, empty and non-string values are returned unchanged.
            string value = basevalue as string;
            if (!string.IsNullOrEmpty(value))
            {
                char[] invalidFileChar = Path.GetInvalidFileNameChars();
                foreach (char c in invalidFileChar)
                {
                    value = value.Replace(c.ToString(), string.Empty);
                }
                return value;
            }

            return basevalue;
        }

        /// <summary>
        /// Only the lower bound is applied to the begin time. A begin time later than MaxDate
        /// passes through, and ValidateTime then reports a non-positive Length.
        /// </summary>
        protected virtual DateTime OnBeginTimeCoerceValue(DateTime value)
        {
            if (m_restrictMinMaxDateTimeValues && value < MinDate)
            {
                return MinDate;
            }

            return value;
        }

        /// <summary>
        /// Only the upper bound is applied to the end time. Both coerce methods are virtual, so a
        /// derived class can replace the clamping.
        /// </summary>
        protected virtual DateTime OnEndTimeCoerceValue(DateTime value)
        {
            if (m_restrictMinMaxDateTimeValues && value > MaxDate)
            {
                return MaxDate;
            }

            return value;
        }

        /// <summary>
        /// Length is end minus begin, worked out from the coerced values. For example, a begin of
        /// 10:00 and an end of 11:00 the next day gives 25 hours. That is valid when
        /// HasMultipleCamera is set, but otherwise invalid because it is over 24 hours. A zero or
        /// negative Length is always invalid.
        /// </summary>
        private void ValidateTime()
        {
            Length = EndTime - BeginTime;
            if (HasMultipleCamera)
            {
                if (Length.Ticks > 0)
                {
                    IsTimeValid = true;
                    return;
                }
            }

            IsTimeValid = Length.Ticks > 0 && (Length.TotalHours <= 24);
        }

        /// <summary>
        /// Holds one outcome per camera. The camera guid and the time range are fixed at
        /// construction, while State, Status and ErrorDescription stay settable so bindings can
        /// update them.
        /// </summary>
        public class ResultItem : DependencyObject
        {
            public static readonly DependencyProperty CameraGuidProperty = DependencyProperty.Register("CameraGuid", typeof(Guid), typeof(ResultItem));
            public Guid CameraGuid
            {
                get { return (Guid)GetValue(CameraGuidProperty); }
                private set { SetValue(CameraGuidProperty, value); }
            }

            public static readonly DependencyProperty ErrorDescriptionProperty = DependencyProperty.Register("ErrorDescription", typeof(string), typeof(ResultItem));
            public string ErrorDescription
            {
                get { return (string)GetValue(ErrorDescriptionProperty); }
                set { SetValue(ErrorDescriptionProperty, value); }
            }

            /// <summary>
            /// Defaults to Created, like the outer State, but the constructor always overwrites it
            /// with the state passed in.
            /// </summary>
            public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(VideoExportState), typeof(ResultItem), new UIPropertyMetadata(VideoExportState.Created));
            public VideoExportState State
            {
                get { return (VideoExportState)GetValue(StateProperty); }
                set { SetValue(StateProperty, value); }
            }

            public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(ResultItem));
            public string Status
            {
                get { return (string)GetValue(StatusProperty); }
                set { SetValue(StatusProperty, value); }
            }

            public DateTime StartTime { get; private set; }
            public DateTime EndTime { get; private set; }

            public ResultItem(Guid cameraGuid, VideoExportState state, string status, string errorDescription, DateTime startTime, DateTime endTime)
            {
                CameraGuid = cameraGuid;
                State = state;
                Status = status;
                ErrorDescription = errorDescription;
                StartTime = startTime;
                EndTime = endTime;
            }
        }
    }
}
