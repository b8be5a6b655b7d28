/*
 * Collects a set of certificates and a choice of video, then builds one permission-granting
 * parameter set per camera and stores the list in GrantParameters before closing with a true
 * dialog result. There are two modes. Sequence mode applies when Initialize receives a non-null
 * list of sequences: each sequence supplies its own camera and time range, and the user can
 * reorder the list and edit each range in a shared popup. Camera mode applies otherwise: entities
 * checked in the browser are expanded into cameras on a background task and given one common
 * range. IsValid is recomputed whenever the certificates, the absolute times or a sequence range
 * change. The Initialize overrides must run before the dialog is shown, because they fetch the
 * services and create the popup that the handlers use.
 */
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Platform.Windows.Data.Certificates;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Options;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common;
using Lantedor.Epsilon.Common.Converters;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.ViewModels;
using Lantedor.Epsilon.Device.Camera;
using Lantedor.Epsilon.ModuleVideo.Export;
using Lantedor.Epsilon.ModuleVideo.Export.Popups;
using Lantedor.Media.Sharing.PermissionGranting;
using Lantedor.Platform.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.VideoSurveillance.Interfaces;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lantedor.VideoSurveillance.Module.Granting
{
    /// <summary>
    /// Interaction logic for GrantVideoPermissionDlg.xaml
    /// </summary>
    public partial class GrantVideoPermissionDlg : WorkspaceWindow
    {
        /// <summary>
        /// The default end time is read from DateTime.UtcNow once, when the type is first
        /// initialised, so every instance starts with that same moment. The coerce callback keeps
        /// the end time from falling before the start time, and the change callback recomputes
        /// IsValid.
        /// </summary>
        public static readonly DependencyProperty AbsoluteEndTimeProperty = DependencyProperty.Register("AbsoluteEndTime", typeof(DateTime), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg), new PropertyMetadata(DateTime.UtcNow, OnPropertyAbsoluteEndTimeChanged, OnPropertyAbsoluteEndTimeCoerceValue));
        /// <summary>
        /// Starts at DateTime.MinValue so that the default range reaches back as far as possible.
        /// The coerce callback keeps the start time from passing the end time.
        /// </summary>
        public static readonly DependencyProperty AbsoluteStartTimeProperty = DependencyProperty.Register("AbsoluteStartTime", typeof(DateTime), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg), new PropertyMetadata(DateTime.MinValue, OnPropertyAbsoluteStartTimeChanged, OnPropertyAbsoluteStartTimeCoerceValue));
        /// <summary>
        /// When true, camera mode grants from DateTime.MinValue up to the current time and ignores
        /// AbsoluteStartTime and AbsoluteEndTime.
        /// </summary>
        public static readonly DependencyProperty IsAllArchivesProperty = DependencyProperty.Register("IsAllArchives", typeof(bool), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg), new PropertyMetadata(true));
        /// <summary>
        /// Set only by the Initialize overload that takes sequences. It decides which validity rule
        /// UpdateIsValid applies and which path the start button takes.
        /// </summary>
        public static readonly DependencyProperty IsSequenceModeProperty = DependencyProperty.Register("IsSequenceMode", typeof(bool), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg), new PropertyMetadata(false));
        /// <summary>
        /// Has no callback of its own. It changes only through UpdateIsValid.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg), new PropertyMetadata(false));
        /// <summary>
        /// Set to true while camera-mode granting runs in the background. It is cleared again only
        /// if that work throws.
        /// </summary>
        public static readonly DependencyProperty IsWaitingProperty = DependencyProperty.Register("IsWaiting", typeof(bool), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty TimeZoneServiceProperty = DependencyProperty.Register("TimeZoneService", typeof(ITimeZoneService), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg), new PropertyMetadata(null));
        /// <summary>
        /// Registered without metadata, so it is null until CreatePopups assigns it.
        /// </summary>
        public static readonly DependencyProperty VideoTimerangeSelectorPopupProperty = DependencyProperty.Register("VideoTimerangeSelectorPopup", typeof(BubblePopup), typeof(Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg));

        /// <summary>
        /// Shows the details of the selected certificate. OnViewCertificateCanExecute enables it
        /// only when exactly one certificate is selected.
        /// </summary>
        public static RoutedCommand ViewCertificateCommand = new RoutedCommand("ViewCertificate", typeof(GrantVideoPermissionDlg));

        /// <summary>
        /// Every thumbprint in this list goes into every parameter set built. The list must not be
        /// empty for IsValid to become true.
        /// </summary>
        private readonly ObservableCollection<CertificateItem> m_certificates = new ObservableCollection<CertificateItem>();

        /// <summary>
        /// Sequence-mode items in grant order. The move up and move down commands reorder them in
        /// place.
        /// </summary>
        private readonly ObservableCollection<GrantingSequenceItem> m_sequences = new ObservableCollection<GrantingSequenceItem>();

        /// <summary>
        /// Set to null in Dispose once it has been stopped and its handler removed.
        /// </summary>
        private DispatcherTimer m_endTimeTimer;

        /// <summary>
        /// Passed to every stream URI builder. It keeps its default value when no current network
        /// options are found.
        /// </summary>
        private Guid m_networkGuid;

        /// <summary>
        /// Null until Initialize runs. RefreshThumbnails and the retrieval callback both check for
        /// null before using it.
        /// </summary>
        private IThumbnailService m_thumbnailService;

        /// <summary>
        /// One selector instance shared by all sequences. OnShowTimerangePopup re-initialises it
        /// with whichever sequence was clicked.
        /// </summary>
        private VideoTimerangeSelectorPopupContent m_timerangeSelector;

        public DateTime AbsoluteEndTime
        {
            get => (DateTime)GetValue(AbsoluteEndTimeProperty);
            set => SetValue(AbsoluteEndTimeProperty, value);
        }

        public DateTime AbsoluteStartTime
        {
            get => (DateTime)GetValue(AbsoluteStartTimeProperty);
            set => SetValue(AbsoluteStartTimeProperty, value);
        }

        /// <summary>
        /// Each read creates a new read-only wrapper. The wrapper still reflects later changes to
        /// m_certificates.
        /// </summary>
        public ReadOnlyObservableCollection<CertificateItem> Certificates => new ReadOnlyObservableCollection<CertificateItem>(m_certificates);

        /// <summary>
        /// Filled by the start button just before DialogResult is set to true. A caller reads it
        /// after the dialog closes.
        /// </summary>
        public IList<IPermissionGrantingParameters> GrantParameters { get; set; }

        public bool IsAllArchives
        {
            get => (bool)GetValue(IsAllArchivesProperty);
            set => SetValue(IsAllArchivesProperty, value);
        }

        public bool IsSequenceMode
        {
            get => (bool)GetValue(IsSequenceModeProperty);
            set => SetValue(IsSequenceModeProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public bool IsWaiting
        {
            get => (bool)GetValue(IsWaitingProperty);
            set => SetValue(IsWaitingProperty, value);
        }

        /// <summary>
        /// Like Certificates, each read creates a new wrapper. Initialize binds the list box to one
        /// such wrapper.
        /// </summary>
        public ReadOnlyObservableCollection<GrantingSequenceItem> Sequences => new ReadOnlyObservableCollection<GrantingSequenceItem>(m_sequences);

        public ITimeZoneService TimeZoneService
        {
            get => (ITimeZoneService)GetValue(TimeZoneServiceProperty);
            set => SetValue(TimeZoneServiceProperty, value);
        }

        public BubblePopup VideoTimerangeSelectorPopup
        {
            get => (BubblePopup)GetValue(VideoTimerangeSelectorPopupProperty);
            set => SetValue(VideoTimerangeSelectorPopupProperty, value);
        }

        /// <summary>
        /// Both date pickers are capped at the current time, so no future time can be picked. The
        /// 30-minute timer moves that cap forward while the dialog stays open.
        /// </summary>
        public GrantVideoPermissionDlg()
        {
            InitializeComponent();

            m_dtpStartTime.MinDate = DateTime.MinValue;
            m_dtpStartTime.MaxDate = DateTime.UtcNow;
            m_dtpEndTime.MinDate = DateTime.MinValue;
            m_dtpEndTime.MaxDate = DateTime.UtcNow;

            m_endTimeTimer = new DispatcherTimer();
            m_endTimeTimer.Interval = TimeSpan.FromMinutes(30);
            m_endTimeTimer.Tick += OnEndTimeTimerTick;
            m_endTimeTimer.Start();
        }

        /// <summary>
        /// The timer is stopped and unhooked directly. The popup and the selector are
        /// dependency-object state, so their cleanup runs on the dispatcher thread. When Dispose is
        /// called from another thread, that cleanup is queued and can run after base.Dispose has
        /// returned.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_endTimeTimer != null)
            {
                m_endTimeTimer.Stop();
                m_endTimeTimer.Tick -= OnEndTimeTimerTick;
                m_endTimeTimer = null;
            }

            Action action = () =>
            {
                if (VideoTimerangeSelectorPopup != null)
                {
                    VideoTimerangeSelectorPopup.Closed -= OnVideoTimerangeSelectorPopupClosed;
                    VideoTimerangeSelectorPopup = null;
                }

                if (m_timerangeSelector != null)
                {
                    m_timerangeSelector.Dispose();
                    m_timerangeSelector = null;
                }
            };
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.BeginInvoke(action);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Any accepted change to the end time can change whether the range is valid, so validity
        /// is recomputed here.
        /// </summary>
        private static void OnPropertyAbsoluteEndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg instance = d as Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg;
            if (instance != null)
            {
                instance.UpdateIsValid();
            }
        }

        private static void OnPropertyAbsoluteStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg instance = d as Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg;
            if (instance != null)
            {
                instance.UpdateIsValid();
            }
        }

        private void OnAddCertificateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The dialog is passed the current certificates as well as the workspace. Only non-null
        /// selections are added, and only when the user confirms the dialog.
        /// </summary>
        private void OnAddCertificateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            using (SelectCertificateDlg dlg = new SelectCertificateDlg())
            {
                dlg.Initialize(base.Workspace, m_certificates);
                dlg.Owner = this;
                bool? dialogResult = dlg.ShowDialog();
                if (dialogResult == true)
                {
                    foreach (CertificateItem certificate in dlg.SelectedCertificates)
                    {
                        if (certificate != null)
                        {
                            m_certificates.Add(certificate);
                        }
                    }
                    UpdateIsValid();
                }
            }
        }

        /// <summary>
        /// Sequence mode builds its parameters synchronously on the UI thread. Camera mode disables
        /// the window while the background work runs. If that work throws, the exception is
        /// swallowed and the window is re-enabled and stays open; otherwise execution falls
        /// through, sets the dialog result and closes the window.
        /// </summary>
        private async void OnButtonStartGrantingClicked(object sender, RoutedEventArgs e)
        {
            if (IsSequenceMode)
            {
                GrantSequences();
            }
            else
            {
                IsWaiting = true;
                IsEnabled = false;
                try
                {
                    await GrantCameras();
                }
                catch (Exception)
                {
                    IsWaiting = false;
                    IsEnabled = true;
                    return;
                }
            }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns false when nothing is selected or when any selected item is already last, so
        /// that every selected item can move down by exactly one place.
        /// </summary>
        private void OnCommandMoveDownCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = m_lbSequences.SelectedItems.Count > 0;
            int lastItemIndex = m_sequences.Count - 1;
            foreach (GrantingSequenceItem sequence in m_lbSequences.SelectedItems)
            {
                if (m_sequences.IndexOf(sequence) == lastItemIndex)
                {
                    canExecute = false;
                }
            }
            e.CanExecute = canExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Selected indices are processed from highest to lowest so that moving one item never
        /// shifts another selected item that has not moved yet. For example, with A B C D and B and
        /// C selected: C (index 2) moves to 3 giving A B D C, then B (index 1) moves to 2 giving A
        /// D B C. Processing in ascending order would instead leave B at the end.
        /// </summary>
        private void OnCommandMoveDownExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<int> indexList = new List<int>();
            foreach (GrantingSequenceItem sequence in m_lbSequences.SelectedItems)
            {
                indexList.Add(m_sequences.IndexOf(sequence));
            }
            List<int> indexes = indexList.OrderByDescending((i) => { return i; }).ToList();
            foreach (int index in indexes)
            {
                GrantingSequenceItem sequence = m_sequences[index];
                m_sequences.RemoveAt(index);
                m_sequences.Insert(index + 1, sequence);
            }
            // The selection is rebuilt from the original indices plus one, which is where each
            // moved item now sits.
            m_lbSequences.SelectedItems.Clear();
            foreach (int index in indexList)
            {
                m_lbSequences.SelectedItems.Add(m_sequences[index + 1]);
            }

            // Scrolls to the new position of the lowest moved item. With indices 1 and 2 of four
            // items, the scroll index is 3. The value is clamped to the last index.
            int scrollIndex = indexes.FirstOrDefault() + 1;
            if (scrollIndex >= m_sequences.Count)
            {
                scrollIndex = m_sequences.Count - 1;
            }
            m_lbSequences.ScrollIntoView(m_sequences[scrollIndex]);
        }

        /// <summary>
        /// Returns false when nothing is selected or when any selected item is already first.
        /// </summary>
        private void OnCommandMoveUpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = m_lbSequences.SelectedItems.Count > 0;
            foreach (GrantingSequenceItem sequence in m_lbSequences.SelectedItems)
            {
                if (m_sequences.IndexOf(sequence) == 0)
                {
                    canExecute = false;
                }
            }
            e.CanExecute = canExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Processed in ascending order, the mirror of move down. With A B C D and B and C
        /// selected: B moves to 0 giving B A C D, then C moves to 1 giving B C A D.
        /// </summary>
        private void OnCommandMoveUpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<int> indexList = new List<int>();
            foreach (GrantingSequenceItem sequence in m_lbSequences.SelectedItems)
            {
                indexList.Add(m_sequences.IndexOf(sequence));
            }
            List<int> indexes = indexList.OrderBy((i) => { return i; }).ToList();
            foreach (int index in indexes)
            {
                GrantingSequenceItem sequence = m_sequences[index];
                m_sequences.RemoveAt(index);
                m_sequences.Insert(index - 1, sequence);
            }
            m_lbSequences.SelectedItems.Clear();
            foreach (int index in indexList)
            {
                m_lbSequences.SelectedItems.Add(m_sequences[index - 1]);
            }

            // Scrolls to the new position of the topmost moved item, clamped at zero.
            int scrollIndex = indexes.FirstOrDefault() - 1;
            if (scrollIndex < 0)
            {
                scrollIndex = 0;
            }
            m_lbSequences.ScrollIntoView(m_sequences[scrollIndex]);
        }

        /// <summary>
        /// The list view field can still be null if a command query arrives before the named
        /// element is assigned, and the command is then disabled.
        /// </summary>
        private void OnDeleteCertificateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (m_lvCertificates == null)
            {
                return;
            }
            e.CanExecute = m_lvCertificates.SelectedItems.Count > 0;
        }

        private void OnDeleteCertificateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_lvCertificates.SelectedItems.Count == 0)
            {
                return;
            }
            // The selection is copied to a list first, because removing certificates can change
            // SelectedItems while it is being enumerated.
            foreach (CertificateItem item in m_lvCertificates.SelectedItems.Cast<CertificateItem>().ToList())
            {
                m_certificates.Remove(item);
            }
            UpdateIsValid();
        }

        /// <summary>
        /// Moves the upper limit of both pickers forward to the current time.
        /// </summary>
        private void OnEndTimeTimerTick(object sender, EventArgs e)
        {
            m_dtpStartTime.MaxDate = DateTime.UtcNow;
            m_dtpEndTime.MaxDate = DateTime.UtcNow;
        }

        /// <summary>
        /// The clicked text block's data context supplies the sequence. The shared selector is
        /// re-initialised with that sequence and the popup is anchored to the text block.
        /// CreatePopups must already have run.
        /// </summary>
        private void OnShowTimerangePopup(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                var contentViewModel = textBlock.DataContext as IVideoContentSequence;
                if (contentViewModel != null)
                {
                    m_timerangeSelector.Initialize(contentViewModel, null, base.Workspace);
                    VideoTimerangeSelectorPopup.PlacementTarget = textBlock;
                    VideoTimerangeSelectorPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// The thumbnail service can call back off the UI thread, so all of the work, including
        /// EndRetrieve, is queued to the dispatcher. The async state is the sequence Id given in
        /// RefreshThumbnails. A result whose sequence is no longer in the list is dropped.
        /// </summary>
        private void OnThumbnailServiceRetrieveEnded(IAsyncResult ar)
        {
            Action action = () =>
            {
                if (m_thumbnailService == null || m_sequences == null)
                {
                    return;
                }
                ImageSource image = (m_thumbnailService.EndRetrieve(ar));
                if (image != null)
                {
                    Guid videoSequenceId = (Guid)ar.AsyncState;
                    GrantingSequenceItem sequence = m_sequences.FirstOrDefault((GrantingSequenceItem s) => s.Id == videoSequenceId);
                    if (sequence != null)
                    {
                        // The value is null if the service returned an ImageSource that is not a
                        // BitmapSource.
                        sequence.PreviewSnaphshotThumbnail = image as BitmapSource;
                    }
                }
            };
            base.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Closing the popup is the point where a sequence range may have been edited. Thumbnails
        /// are fetched again because they are keyed by begin time, and validity is recomputed
        /// because the sequences' time-valid flags may have changed.
        /// </summary>
        private void OnVideoTimerangeSelectorPopupClosed(object sender, EventArgs e)
        {
            RefreshThumbnails();
            UpdateIsValid();
        }

        /// <summary>
        /// Certificate details can be shown for one item only, so any other selection count
        /// disables the command.
        /// </summary>
        private void OnViewCertificateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (m_lvCertificates == null)
            {
                return;
            }
            e.CanExecute = m_lvCertificates.SelectedItems.Count == 1;
        }

        private void OnViewCertificateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CertificateItem certItem = m_lvCertificates.SelectedItem as CertificateItem;
            if (certItem != null)
            {
                CertificateContainer.ShowCertificateDetails(certItem, this);
            }
        }

        /// <summary>
        /// base.Initialize has to run first because every later step reads base.Workspace. The
        /// popups are created last, after the services they depend on are available.
        /// </summary>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            TimeZoneService = base.Workspace.Services.Get<ITimeZoneService>();
            m_thumbnailService = base.Workspace.Services.Get<IThumbnailService>();

            NetworkOption currentNetworkOptions = OptionsHelper.GetCurrentNetworkOptions(base.Workspace);
            if (currentNetworkOptions != null)
            {
                m_networkGuid = currentNetworkOptions.ClientNetwork;
            }

            InitializeBrowser();
            InitializeConverters();
            CreatePopups();
        }

        /// <summary>
        /// Passing null leaves the dialog in camera mode. Each sequence is cast to
        /// GrantingSequenceItem before it is stored. IsValid is not recomputed here, so it stays
        /// false until one of the triggers of UpdateIsValid runs.
        /// </summary>
        public void Initialize(IWorkspace workspace, IEnumerable<IVideoContentSequence> sequences)
        {
            Initialize(workspace);
            if (sequences != null)
            {
                foreach (IVideoContentSequence seq in sequences)
                {
                    m_sequences.Add(seq as GrantingSequenceItem);
                }
                IsSequenceMode = true;
                m_lbSequences.ItemsSource = Sequences;
            }
        }

        /// <summary>
        /// Routes coercion to the instance so that the check can compare against the current start
        /// time.
        /// </summary>
        private static object OnPropertyAbsoluteEndTimeCoerceValue(DependencyObject d, object basevalue)
        {
            Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg instance = d as Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg;
            if (instance != null)
            {
                return instance.OnAbsoluteEndTimeCoerceValue((DateTime)basevalue);
            }
            return basevalue;
        }

        /// <summary>
        /// Routes coercion to the instance so that the check can compare against the current end
        /// time.
        /// </summary>
        private static object OnPropertyAbsoluteStartTimeCoerceValue(DependencyObject d, object basevalue)
        {
            Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg instance = d as Lantedor.VideoSurveillance.Module.Granting.GrantVideoPermissionDlg;
            if (instance != null)
            {
                return instance.OnAbsoluteStartTimeCoerceValue((DateTime)basevalue);
            }
            return basevalue;
        }

        /// <summary>
        /// The thumbprint list is built once and the same list object is handed to every parameter
        /// set. A sequence whose camera the entity manager cannot resolve is skipped and keeps
        /// whatever parameters it had before. Each parameter set that is built is also stored back
        /// on its sequence.
        /// </summary>
        private IList<IPermissionGrantingParameters> BuildGrantingParameters(IEnumerable<GrantingSequenceItem> sequences)
        {
            List<string> certificateThumbprints = new List<string>();
            foreach (CertificateItem certificateItem in this.Certificates)
            {
                certificateThumbprints.Add(certificateItem.Thumbprint);
            }

            var parameters = new List<IPermissionGrantingParameters>();
            foreach (GrantingSequenceItem sequence in sequences)
            {
                var camera = base.Proxy.EntityManager.GetEntity<IBOCamera>(sequence.CameraGuid);
                if (camera != null)
                {
                    StreamCollection streamCollection = new StreamCollection(sequence.CameraGuid, new Lantedor.Directory.Proxy.Helpers.StreamUriFromProxyBuilder(base.Proxy, sequence.CameraGuid, m_networkGuid));
                    // Each collection asks for the camera's encryption-key stream in archive mode
                    // for export use.
                    streamCollection.Add(sequence.CameraGuid, StreamingType.EncryptionKey, StreamingMode.Archive, StreamUsage.Export);
                    var permissionParameters = new PermissionGrantingParameters(base.Proxy, sequence.CameraGuid, streamCollection, new Lantedor.Epsilon.Common.DateTimeRange(sequence.BeginTime, sequence.EndTime), certificateThumbprints);
                    sequence.PermissionGrantingParameters = permissionParameters;
                    parameters.Add(permissionParameters);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Every camera receives the same range and the same thumbprint list. In camera mode this
        /// runs on a background task started by GrantCameras.
        /// </summary>
        private IList<IPermissionGrantingParameters> BuildGrantingParameters(IEnumerable<IBOCamera> cameras, DateTimeRange range)
        {
            List<string> certificateThumbprints = new List<string>();
            foreach (CertificateItem certificateItem in this.Certificates)
            {
                certificateThumbprints.Add(certificateItem.Thumbprint);
            }

            var parameters = new List<IPermissionGrantingParameters>();

            foreach (IBOCamera camera in cameras)
            {
                StreamCollection streamCollection = new StreamCollection(camera.EntityGuid, new Lantedor.Directory.Proxy.Helpers.StreamUriFromProxyBuilder(base.Proxy, camera.EntityGuid, m_networkGuid));
                streamCollection.Add(camera.EntityGuid, StreamingType.EncryptionKey, StreamingMode.Archive, StreamUsage.Export);
                parameters.Add(new PermissionGrantingParameters(base.Proxy, camera.EntityGuid, streamCollection, range, certificateThumbprints));
            }

            return parameters;
        }

        /// <summary>
        /// The closed handler is hooked here and unhooked in Dispose, so a dialog that was never
        /// initialised has no handler to remove.
        /// </summary>
        private void CreatePopups()
        {
            m_timerangeSelector = new VideoTimerangeSelectorPopupContent();
            VideoTimerangeSelectorPopup = new BubblePopup
            {
                BubbleContent = m_timerangeSelector,
                DesiredPosition = BubblePosition.East,
                Highlight = new SolidColorBrush(Color.FromArgb(212, 68, 68, 68)),
                IsOpen = false,
                AllowsTransparency = true
            };
            VideoTimerangeSelectorPopup.Closed += OnVideoTimerangeSelectorPopupClosed;
        }

        /// <summary>
        /// Runs on a background task. Checked entities are prefetched and then sorted into three
        /// groups. Areas and video units are expanded through the hierarchy. Roles are expanded
        /// through their network children, whose cameras are collected. Any other entity type is
        /// treated as a camera directly.
        /// </summary>
        private IList<IBOCamera> GetCameras()
        {
            Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(base.Workspace.Proxy, m_browserCamera.CheckedItems);
            List<IBOCamera> selectedCameras = new List<IBOCamera>();
            List<Guid> unitGuids = new List<Guid>();
            List<Guid> roleGuids = new List<Guid>();
            foreach (Guid cameraGuid in m_browserCamera.CheckedItems)
            {
                IBOEntity entity = base.Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(cameraGuid);
                if (entity != null)
                {
                    if (entity.Type == EntityType.Area || entity.Type == EntityType.VideoUnit)
                    {
                        unitGuids.Add(cameraGuid);
                    }
                    else if (entity.Type == EntityType.Role)
                    {
                        roleGuids.Add(cameraGuid);
                    }
                    else
                    {
                        selectedCameras.Add(entity as IBOCamera);
                    }
                }
            }

            if (roleGuids.Count > 0)
            {
                // Children are prefetched so that each role's NetworkChildren is filled before it
                // is read.
                Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(base.Workspace.Proxy, roleGuids, ValidFlags.Children);
                List<Guid> unitguids_of_roles = new List<Guid>();
                foreach (Guid roleGuid in roleGuids)
                {
                    IBORole role = base.Proxy.EntityManager.GetEntity<IBORole>(roleGuid);
                    if (role != null)
                    {
                        unitguids_of_roles.AddRange(role.NetworkChildren);
                    }
                }

                // The role children are read as video units. A child that does not resolve as a
                // unit returns null and is skipped.
                Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(base.Workspace.Proxy, unitguids_of_roles, ValidFlags.Children);
                foreach (Guid unitGuid_of_role in unitguids_of_roles)
                {
                    IBOVideoUnit unit = base.Proxy.EntityManager.GetEntity<IBOVideoUnit>(unitGuid_of_role);
                    if (unit != null)
                    {
                        foreach (Guid cameraGuid in unit.Cameras)
                        {
                            IBOCamera camera = base.Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
                            if (camera != null)
                            {
                                selectedCameras.Add(camera);
                            }
                        }
                    }
                }
            }
            if (unitGuids.Count > 0)
            {
                EntityTypeCollection cameraTypes = new EntityTypeCollection();
                cameraTypes.Add(EntityType.Camera, new byte[0]);
                // The expansion is limited to camera entity types, so only cameras under the
                // selected areas and units come back.
                IList<Guid> cameraGuids = base.Workspace.Proxy.EntityManager.ExpandHierarchy(unitGuids, new List<Guid>(), cameraTypes);
                foreach (Guid cameraGuid in cameraGuids)
                {
                    IBOCamera camera = base.Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
                    if (camera != null)
                    {
                        selectedCameras.Add(camera);
                    }
                }
            }

            // Camera settings are prefetched before parameter building reads them.
            Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(base.Workspace.Proxy, selectedCameras.Select<IBOCamera, Guid>((IBOCamera x) => { return x.EntityGuid; }), ValidFlags.Settings);
            return selectedCameras;
        }

        /// <summary>
        /// The camera lookup runs off the UI thread. After the first await, execution resumes on
        /// the UI thread, which is why the dependency properties used for the range are read
        /// between the two awaits. Exceptions from either task reach the start button's catch
        /// block.
        /// </summary>
        private async Task GrantCameras()
        {
            IList<IBOCamera> cameras = await Task.Factory.StartNew<IList<IBOCamera>>(GetCameras, TaskCreationOptions.LongRunning);
            DateTimeRange range;
            if (IsAllArchives)
            {
                // With all archives selected, the range runs from DateTime.MinValue to the moment
                // the button was clicked.
                range = new DateTimeRange(DateTime.MinValue, DateTime.UtcNow);
            }
            else
            {
                range = new DateTimeRange(AbsoluteStartTime, AbsoluteEndTime);
            }

            GrantParameters = await Task.Factory.StartNew<IList<IPermissionGrantingParameters>>(() => BuildGrantingParameters(cameras, range), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Runs synchronously. Sequences whose camera cannot be resolved are left out of the
        /// result.
        /// </summary>
        private void GrantSequences()
        {
            this.GrantParameters = this.BuildGrantingParameters(this.m_sequences);
        }

        /// <summary>
        /// Areas, cameras, roles and video units are all shown, but roles are not selectable. Only
        /// roles of the archiver type are included.
        /// </summary>
        private void InitializeBrowser()
        {
            m_browserCamera.Initialize(base.Workspace);
            m_browserCamera.EntityTypes.Clear();
            m_browserCamera.EntityTypes.Add(EntityType.Area, new byte[0]);
            m_browserCamera.EntityTypes.Add(EntityType.Camera, new byte[0]);
            m_browserCamera.EntityTypes.Add(EntityType.Role, new byte[0]);
            m_browserCamera.EntityTypes.Add(EntityType.VideoUnit, new byte[0]);
            m_browserCamera.SelectableEntityTypes.Clear();
            m_browserCamera.SelectableEntityTypes.Add(EntityType.Area);
            m_browserCamera.SelectableEntityTypes.Add(EntityType.Camera);
            m_browserCamera.SelectableEntityTypes.Add(EntityType.VideoUnit);
            m_browserCamera.DefaultEntityType = EntityType.VideoUnit;
            m_browserCamera.RoleTypes.Clear();
            m_browserCamera.RoleTypes.Add(RoleGuids.Archiver);
        }

        /// <summary>
        /// The converter is taken from the window's resources and given the workspace. If the key
        /// is missing or holds another type, this step is skipped.
        /// </summary>
        private void InitializeConverters()
        {
            EntityToNameConverter converter = base.Resources["EntityToNameConverter"] as EntityToNameConverter;
            if (converter != null)
            {
                converter.Initialize(base.Workspace);
            }
        }

        /// <summary>
        /// A rejected value keeps the current end time. For example, with start 10:00 and end
        /// 12:00, setting the end to 09:00 leaves it at 12:00.
        /// </summary>
        private object OnAbsoluteEndTimeCoerceValue(DateTime newEndTime)
        {
            if (newEndTime >= AbsoluteStartTime)
            {
                return newEndTime;
            }
            return AbsoluteEndTime;
        }

        /// <summary>
        /// A start time later than the current end time is rejected, and the current start time is
        /// kept.
        /// </summary>
        private object OnAbsoluteStartTimeCoerceValue(DateTime newStartTime)
        {
            if (newStartTime <= AbsoluteEndTime)
            {
                return newStartTime;
            }
            return AbsoluteStartTime;
        }

        /// <summary>
        /// One asynchronous request is made per sequence, keyed by camera and begin time. The
        /// sequence Id is passed as state so the callback can find its sequence.
        /// </summary>
        private void RefreshThumbnails()
        {
            if (m_thumbnailService == null)
            {
                return;
            }

            foreach (GrantingSequenceItem sequence in m_sequences)
            {
                m_thumbnailService.BeginRetrieve(new ThumbnailKey(sequence.CameraGuid, sequence.BeginTime), OnThumbnailServiceRetrieveEnded, sequence.Id);
            }

        }

        /// <summary>
        /// In sequence mode every item must report a valid time, and an empty list counts as valid.
        /// In camera mode the end must be strictly before now and the start strictly before the
        /// end, whatever IsAllArchives says. With the defaults the start is DateTime.MinValue and
        /// the end is the moment the type was initialised, which is already past, so adding one
        /// certificate makes the dialog valid.
        /// </summary>
        private void UpdateIsValid()
        {
            bool areTimesValid = false;
            if (IsSequenceMode)
            {
                areTimesValid = m_sequences.All((x) => x.IsTimeValid);
            }
            else
            {
                areTimesValid = (AbsoluteEndTime < DateTime.UtcNow && AbsoluteStartTime < AbsoluteEndTime);
            }

            // At least one certificate is needed in both modes.
            IsValid = areTimesValid && m_certificates.Count > 0;
        }
    }
}
