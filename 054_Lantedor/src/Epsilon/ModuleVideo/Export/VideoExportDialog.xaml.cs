namespace Lantedor.Epsilon.ModuleVideo.Export
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Dialogs;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.Export;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Windows.Controls;
    using Lantedor.Epsilon.ModuleVideo.Helpers;

    /// <summary>
    /// Interaction logic for VideoExportDialog.xaml
    /// </summary>
    public partial class VideoExportDialog : WorkspaceWindow
    {
        #region Constants

        private const int UpdateTimeElapsedMilli = 200;

        #endregion

        #region Fields

        private DateTime m_dtStartExportTime;
        private DispatcherTimer m_timerUpdate;
        private IWorkspace m_workspace;
        private IVideoService m_videoService;

        #endregion

        #region Dependency properties

        /// <summary>
        /// <see cref="CanShowDetails"/>
        /// </summary>
        public static readonly DependencyProperty CanShowDetailsProperty = DependencyProperty.Register(
            "CanShowDetails",
            typeof(bool),
            typeof(VideoExportDialog),
            new PropertyMetadata(false));

        /// <summary>
        /// <see cref="IsExportRunning"/>
        /// </summary>
        public static readonly DependencyProperty IsExportRunningProperty = DependencyProperty.Register(
            "IsExportRunning",
            typeof(bool),
            typeof(VideoExportDialog),
            new PropertyMetadata(false));

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the <see cref="VideoExportDialogPresenter"/> instance.
        /// </summary>
        public VideoExportDialogPresenter DataProvider { get; private set; }

        /// <summary>
        /// Gets or sets the property indicating whether the subsequences is visible
        /// </summary>
        public bool CanShowDetails
        {
            get
            {
                return (bool)GetValue(CanShowDetailsProperty);
            }
            set
            {
                SetValue(CanShowDetailsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an export process is executing or not
        /// </summary>
        public bool IsExportRunning
        {
            get
            {
                return (bool)GetValue(IsExportRunningProperty);
            }
            set
            {
                SetValue(IsExportRunningProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoExportDialog"/> class.
        /// </summary>
        public VideoExportDialog()
        {
            this.InitializeComponent();

            this.DataProvider = new VideoExportDialogPresenter();
        }

        #region Overridden methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Presenter events are detached before the presenter is disposed, so no late event
            // reaches a disposed window.
            base.Dispose(disposing);

            if (disposing)
            {
                if (this.DataProvider != null)
                {
                    this.UnsubscribeDataProvider();
                    this.DataProvider.Dispose();
                }
                if (this.m_workspace != null)
                {
                    this.m_workspace.Closing -= this.OnWorkspaceClosing;
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, closes the <see cref="T:System.Windows.Window" />.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            // Closing the window always disposes it. Hiding through OK does not.
            this.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Handles the <see cref="VideoExportDialog" /> the activation of an application is complete.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains event data.</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // The running state is read from the service again on each activation. While the
            // window is hidden, only the presenter events keep it current.
            this.IsExportRunning = this.DataProvider.VideoExportService.IsExportInProgress;
            this.m_tbStatus.Content = this.IsExportRunning ? TLanguage.GetString(2651) : TLanguage.GetString(2652);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Event handler for <see cref="Button.Click" /> event of ButtonOk.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            // The OK button only hides the window, so the presenter subscriptions, the timer and
            // the workspace Closing handler stay active until the window is closed.
            base.Hide();
        }

        #region CancelRemaining

        /// <summary>
        /// Checks that user can cancel the remaining exports.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandCancelRemainingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsExportRunning;
        }

        /// <summary>
        /// Cancels the remaining exports.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandCancelRemainingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.CancelRemainingExports();
        }

        #endregion

        #region CancelSelection

        /// <summary>
        /// Checks that user can cancel selected items
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandCancelSelectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var isItemToCancel = false;
            // Cancel is enabled if at least one selected item can be cancelled. The others are
            // filtered out later in CancelExports.
            foreach (IVideoExportSequence item in this.m_ListViewVideoSequences.SelectedItems)
            {
                if (this.CanCancel(item))
                {
                    isItemToCancel = true;
                    break;
                }
            }

            e.CanExecute = isItemToCancel;
        }

        /// <summary>
        /// Cancel selected exports
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandCancelSelectionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cannot cast SelectedItems into a list, because it throws a ReadOnly exception
            var selectedItems = new System.Collections.Generic.List<IVideoExportSequence>();
            foreach (IVideoExportSequence item in this.m_ListViewVideoSequences.SelectedItems)
            {
                selectedItems.Add(item);
            }
            
            this.CancelExports(selectedItems);
        }

        #endregion

        #region ClearSelection

        /// <summary>
        /// Checks that user can remove selected video sequences from list.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandClearSelectedCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no selection the command is disabled. Any selected item that is not in error,
            // cancelled or completed, and is either started or still Created, disables Clear for
            // the whole selection.
            e.CanExecute = this.m_ListViewVideoSequences.SelectedItems.Count > 0;
            foreach (IVideoExportSequence item in this.m_ListViewVideoSequences.SelectedItems)
            {
                if (
                    !item.HasError 
                    && item.VideoConversionState != VideoConversionState.InError
                    && item.State != VideoExportState.Cancelled
                    && item.State != VideoExportState.Completed
                    && (item.IsStarted
                        || item.State == VideoExportState.Created
                    )
                )
                {
                    e.CanExecute = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Called when the user clicks on the button to clear the selected items
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandClearSelectedExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cannot cast SelectedItems into a list, because it throws a ReadOnly exception
            var selectedItems = new System.Collections.Generic.List<IVideoExportSequence>();
            foreach (IVideoExportSequence item in this.m_ListViewVideoSequences.SelectedItems)
            {
                selectedItems.Add(item);
            }
            
            this.DataProvider.ClearExports(selectedItems);
        } 
        #endregion

        #region ClearAll

        /// <summary>
        /// Checks that user can clear the list of items.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandClearAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This predicate must stay the same as the one in OnCommandClearAllExecuted. Otherwise
            // the button would be enabled with nothing to clear, or it would clear pending items.
            e.CanExecute = this.DataProvider != null &&
                            this.DataProvider.Sequences != null &&
                            this.DataProvider.Sequences.Any(
                            sequence => 
                            // export status able
                                (sequence.State != VideoExportState.Created && sequence.State != VideoExportState.Cancelling)
                            // or conversion able
                                || ((sequence.VideoConversionState != VideoConversionState.NotSet) && (sequence.VideoConversionState != VideoConversionState.Canceling))
                            );
        }

        /// <summary>
        /// Called when clears all export items
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandClearAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedItems = new System.Collections.Generic.List<IVideoExportSequence>();
            foreach (var item in this.DataProvider.Sequences)
            {
                // Items that are Created or Cancelling with no conversion activity are kept. Every
                // other item is cleared.
                if ((item.State != VideoExportState.Created && item.State != VideoExportState.Cancelling)
                    || (item.VideoConversionState != VideoConversionState.NotSet && item.VideoConversionState != VideoConversionState.Canceling))
                    selectedItems.Add(item);
            }
            this.DataProvider.ClearExports(selectedItems);
        } 
        #endregion

        #region ShowFolder

        #region ShowSubsequencesResults

        /// <summary>
        /// Checks if the selected video sequence has multiple sub sequence
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandShowSubsequencesResultsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Details requires exactly one selected item with sub-sequences, in a state other than
            // Created, Cancelled, Completed or Cancelling. In any other case CanExecute keeps its
            // default of false.
            if (this.m_ListViewVideoSequences.SelectedItems.Count == 1)
            {
                var selectedVideoExportSequence = this.m_ListViewVideoSequences.SelectedItems[0] as IVideoExportSequence;
                if (selectedVideoExportSequence != null
                    && selectedVideoExportSequence.SubSequences != null
                    && selectedVideoExportSequence.SubSequences.Count > 0)
                {
                    switch (selectedVideoExportSequence.State)
                    {
                        case VideoExportState.Created:
                        case VideoExportState.Cancelled:
                        case VideoExportState.Completed:
                        case VideoExportState.Cancelling:
                            e.CanExecute = false;
                            return;
                        default:
                            e.CanExecute = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the subsequence dialog
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnCommandShowSubsequencesResultsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.m_ListViewVideoSequences.SelectedItems.Count == 1)
            {
                var videoExportDetailsDialog = new VideoExportDetailsDialog();
                videoExportDetailsDialog.Initialize(this.Workspace, this.m_ListViewVideoSequences.SelectedItems[0] as VideoExportSequence);
                videoExportDetailsDialog.ShowDialog();
            }
        }

        #endregion

        #region DataProvider
        /// <summary>
        /// Event handler for <see cref="VideoExportDialogPresenter.ExportProcessCompleted"/> event.
        /// </summary>
        /// <param name="sender">DataProvider sending the event</param>
        /// <param name="e">Event args</param>
        private void OnDataProviderExportProcessCompleted(object sender, EventArgs e)
        {
            // Presenter events can arrive on another thread. Each handler runs directly on the UI
            // thread or is queued to it, because the handlers touch controls and the timer.
            if (this.Dispatcher.CheckAccess())
                ExportProcessCompleted(sender, e);
            else
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler(this.ExportProcessCompleted), sender, e);
        }

        /// <summary>
        /// Event handler for <see cref="VideoExportDialogPresenter.ExportStarted"/> event.
        /// </summary>
        /// <param name="sender">DataProvider sending the event</param>
        /// <param name="e">Event args</param>
        private void OnDataProviderExportStarted(object sender, VideoExportStartedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
                ExportStarted(sender, e);
            else
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ExportStartedEventHandler(this.ExportStarted), sender, e);
        }

        /// <summary>
        /// Event handler for <see cref="VideoExportDialogPresenter.PortableAPCopyStarted"/> event.
        /// </summary>
        /// <param name="sender">DataProvider sending the event</param>
        /// <param name="e">Event args</param>
        private void OnPortableAPCopyStarted(object sender, DirectoryCopyStartedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
                PortableAPCopyStarted(sender, e);
            else
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DirectoryCopyStartedEventHandler(this.PortableAPCopyStarted), sender, e);
        }

        /// <summary>
        /// Event handler for <see cref="VideoExportDialogPresenter.PortableAPCopyCompleted"/> event.
        /// </summary>
        /// <param name="sender">DataProvider sending the event</param>
        /// <param name="e">Event args</param>
        private void OnPortableAPCopyCompleted(object sender, DirectoryCopyCompletedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
                PortableAPCopyCompleted(sender, e);
            else
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DirectoryCopyCompletedEventHandler(this.PortableAPCopyCompleted), sender, e);
        }

        /// <summary>
        /// Event handler for <see cref="VideoExportDialogPresenter.PortableAPCopyStatisticsReceived"/> event.
        /// </summary>
        /// <param name="sender">DataProvider sending the event</param>
        /// <param name="e">Event args</param>
        private void OnPortableAPCopyStatisticsReceived(object sender, DirectoryCopyStatisticsReceivedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
                PortableAPCopyStatisticsReceived(sender, e);
            else
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DirectoryCopyStatisticsReceivedEventHandler(this.PortableAPCopyStatisticsReceived), sender,e);
        }
        #endregion

        #region ListViewVideoSequences

        /// <summary>
        /// Handler for <see cref="ListViewItem.MouseDoubleClick"/> event added to the style of
        /// video export sequences list view items.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnListViewItemVideoSequencesMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.m_ListViewVideoSequences.SelectedItem == null)
                return;

            var videoExportSequence = this.m_ListViewVideoSequences.SelectedItem as IVideoExportSequence;
            if (videoExportSequence == null)
                return;

            var path = videoExportSequence.FilePath;
            // Explorer is only opened for a file that exists. The "/select," argument opens the
            // folder with the file highlighted.
            if (!File.Exists(path))
                return;

            Process.Start("explorer.exe", "/select, " + path);
        }

        /// <summary>
        /// Event handler for <see cref="Selector.SelectionChanged" /> event fired by <see cref="ListView"/>
        /// displaying video export sequences.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shows the stored Duration of the selected item, or nothing when no sequence is
            // selected. While an export runs, the timer overwrites this for a started, unfinished
            // item.
            m_tbElapsedTime.Content = (this.m_ListViewVideoSequences.SelectedItem as IVideoExportSequence)?.Duration ?? "";
        }

        #endregion

        /// <summary>
        /// Event handler for <see cref="IWorkspace.Closing" /> event.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnWorkspaceClosing(object sender, EventArgs e)
        {
            // This handler expects the workspace to raise Closing with CancelEventArgs, so that
            // setting Cancel can stop the close.
            var ce = (CancelEventArgs)e;
            if ( this.IsExportRunning && ce != null)
            {
                EmoMessageBoxResult dialogResult = EmoMessageBox.Show(
                            TLanguage.GetString(7013),
                            string.Empty,
                            TLanguage.GetString(1739),
                            TLanguage.GetString(1740),
                            EmoMessageBoxImage.Warning,
                            EmoMessageBoxInput.RejectInput);

                // Reject keeps the workspace open. Otherwise the remaining exports are cancelled,
                // and if that prompt is rejected the close is still cancelled.
                ce.Cancel = dialogResult.Input == EmoMessageBoxInput.RejectInput;

                if (!ce.Cancel)
                {
                    ce.Cancel = !this.CancelRemainingExports();
                }
            }
        }

        #endregion RemoveAll

        #region RenameVideo
        /// <summary>
        /// Event handler when the rename file item is clicked.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnRenameFileClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedSequence = this.m_ListViewVideoSequences.SelectedItem as IVideoExportSequence;
                if (selectedSequence == null)
                {
                    return;
                }

                var filePath = selectedSequence.FilePath;

                // Worked example: "C:\Exports\cam1.mp4" gives lastSlashIndex 11 and a dot at 15,
                // so directoryName is "C:\Exports\", oldFileName is "cam1" and extension is
                // ".mp4". A path with no dot gives a negative length, and the resulting exception
                // is shown by the general catch below.
                var lastSlashIndex = filePath.LastIndexOf('\\') + 1;
                var lastIndexOfDot = filePath.LastIndexOf('.');
                var directoryName = filePath.Substring(0, lastSlashIndex);
                var oldFileName = filePath.Substring(lastSlashIndex, lastIndexOfDot - lastSlashIndex);
                var extension = filePath.Substring(lastIndexOfDot);


                // Only .asf and .mp4 exports ask for confirmation first. Rejecting that prompt
                // leaves the file untouched.
                if (extension.EqualsIgnoreCase(".asf") || 
                    extension.EqualsIgnoreCase(".mp4"))
                {
                    if (EmoMessageBox.Show(TLanguage.GetString(12788), string.Empty, TLanguage.GetString(1739), TLanguage.GetString(1740), EmoMessageBoxImage.Information).Input == EmoMessageBoxInput.RejectInput)
                    {
                        return;
                    }
                }

                using (var addStringToClipboardDialog = new AddStringDlg
                {
                    Title = TLanguage.GetString(187),
                    Owner = this.Workspace.ActiveMonitor.Window,
                    ShowInTaskbar = false,
                    TextBoxFontSize = 12,
                    TextBoxWidth = 400,
                    LabelText = TLanguage.GetString(1523),
                    ValueText = oldFileName,
                    EditActionText = TLanguage.GetString(187),
                    Mode = DialogMode.Editable,
                })
                {
                    if (addStringToClipboardDialog.ShowDialog() != true)
                    {
                        return;
                    }

                    var newFileName = addStringToClipboardDialog.ValueText.Trim();

                    // The comparison is ordinal and case-sensitive, so a rename that only changes
                    // letter case still goes ahead.
                    if (oldFileName.Equals(newFileName))
                    {
                        return;
                    }

                    var destinationPath = directoryName + newFileName + extension;

                    var fileSource = new FileInfo(filePath);
                    // If the file exists, the move goes through FileHelper. If it does not exist,
                    // MoveTo throws FileNotFoundException, which the first catch shows to the
                    // user.
                    if (fileSource.Exists)
                    {
                        string finalFileName;
                        if (FileHelper.TryToMoveFile(this.Workspace, directoryName, filePath, destinationPath, false,
                            out finalFileName))
                        {
                            return;
                        }
                        // When TryToMoveFile returns false, a non-null finalFileName becomes the
                        // path and name recorded on the sequence. A null value leaves the sequence
                        // unchanged.
                        if (finalFileName == null)
                        {
                            return;
                        }
                        destinationPath = finalFileName;
                        newFileName = Path.GetFileNameWithoutExtension(finalFileName);
                    }
                    else
                    {
                        fileSource.MoveTo(destinationPath);
                    }

                    // The sequence is updated only after the file has moved, so the list never
                    // shows a name that is not on disk.
                    selectedSequence.ExportFileName = newFileName;
                    selectedSequence.FilePath = destinationPath;
                }
            }
            catch (FileNotFoundException)
            {
                EmoMessageBox.Show(TLanguage.GetString(10868), TLanguage.GetString(10160), TLanguage.GetString(2322), EmoMessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                EmoMessageBox.Show(TLanguage.GetString(10868), ex.Message, TLanguage.GetString(2322), EmoMessageBoxImage.Information);
            }
        }
        #endregion RenameVideo


        /// <summary>
        /// Checks if the <see cref="m_timerUpdate"/> has timed-out and updates the elapsed time displayed.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            this.UpdateElapsedTime();
        }

        /// <summary>
        /// Event handler for <see cref="Button.Click" /> event of OpenVault.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void OnButtonOpenVaultClicked(object sender, RoutedEventArgs e)
        {
            // Displays the vault window with no file on it.
            if (this.m_videoService == null)
            {
                // The video service is fetched once, on the first click, and reused afterward.
                this.m_videoService = this.Workspace.Services.Get<IVideoService>();
            }
            this.m_videoService.ShowVault(null);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the data in this window.
        /// </summary>
        /// <param name="workspace">the workspace in which this window is displayed</param>
        /// <param name="videoExportService">the export service</param>
        public void Initialize(IWorkspace workspace, IVideoExportService videoExportService)
        {
            this.Initialize(workspace);
            this.m_workspace = workspace;

            if (this.m_workspace != null)
            {
                // Unsubscribed in Dispose. Without that, the workspace would keep this closed
                // window alive and keep prompting on close.
                this.m_workspace.Closing += this.OnWorkspaceClosing;
            }
            this.DataProvider.Intitialize(videoExportService);
            InitializeConverters();
            // The converters are initialized before ItemsSource is set, so the first bound rows
            // already have the workspace and time zone service.
            this.m_ListViewVideoSequences.ItemsSource = this.DataProvider.Sequences;

            // The timer ticks every 200 ms at Render priority on this window's dispatcher. It is
            // only enabled while an export runs.
            this.m_timerUpdate = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, UpdateTimeElapsedMilli), DispatcherPriority.Render, this.OnTimerTick, this.Dispatcher);
            this.IsExportRunning = videoExportService.IsExportInProgress;
            if (this.IsExportRunning)
            {
                m_dtStartExportTime = DateTime.Now;
                this.m_timerUpdate.IsEnabled = true;
                this.m_timerUpdate.Start();
            }

            // Subscription happens last, after the timer exists, because the start and completion
            // handlers use m_timerUpdate.
            this.SubscribeDataProvider();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Strips the fraction of seconds from TimeSpan.ToString. For example, "00:01:05.1234567"
        /// matches ".123" at index 8, and the result is "00:01:05". A whole-second span has no
        /// fraction and is returned as is.
        /// </summary>
        private static string GetDurationString(TimeSpan timeSpan)
        {
            var duration = timeSpan.ToString();

            var milliseconds = new System.Text.RegularExpressions.Regex("[.]\\d\\d\\d");
            if (milliseconds.IsMatch(duration))
            {
                System.Text.RegularExpressions.Match match = milliseconds.Match(duration);
                duration = duration.Remove(match.Index);
            }
            return duration;
        }

        private bool CanCancel(IVideoExportSequence sequence)
        {
            // A sequence can be cancelled when it is created or cancelling with conversion and
            // encryption not yet begun or already cancelling, or when it is post-processing with a
            // conversion or encryption cancel under way.
            return ((sequence.VideoExportState == VideoExportState.Created || sequence.VideoExportState == VideoExportState.Cancelling) &&
                    (sequence.VideoConversionState == VideoConversionState.NotSet || sequence.VideoConversionState == VideoConversionState.Canceling) &&
                    (sequence.VideoEncryptionStatus == VideoEncryptionStatus.ReadyToProcessing || sequence.VideoEncryptionStatus == VideoEncryptionStatus.Canceling))
                    || (sequence.VideoExportState == VideoExportState.PostProcessing && 
                        (sequence.VideoConversionState == VideoConversionState.Canceling || sequence.VideoEncryptionStatus == VideoEncryptionStatus.Canceling));
        }

        /// <summary>
        /// Cancels a list of exports.
        /// </summary>
        /// <param name="videoExportSequenceStatuses">List of export to cancel.</param>
        private bool CancelExports(System.Collections.Generic.IEnumerable<IVideoExportSequence> videoExportSequenceStatuses)
        {
            System.Collections.Generic.IList<int> itemsToCancel = new System.Collections.Generic.List<int>();

            foreach (var item in videoExportSequenceStatuses)
            {
                if (this.CanCancel(item))
                {
                    // Items are sent by position, not by reference. The position is taken from the
                    // list view so that it matches DataProvider.Sequences, the ItemsSource.
                    int index = this.m_ListViewVideoSequences.Items.IndexOf(item);
                    itemsToCancel.Add(index);
                }
            }

            if (itemsToCancel.Count > 0)
            {
                var hasConfirmed = true;
                // hasConfirmed reaches the presenter as passed. The prompt is only shown while an
                // export is running and the workspace proxy is logged on. If no proxy is logged
                // on, the value is false and no prompt is shown.
                if (IsExportRunning)
                {
                    if (this.Workspace != null && 
                        this.Workspace.Proxy != null && 
                        this.Workspace.Proxy.IsLoggedOn)
                    {
                        var messageBoxResult = EmoMessageBox.Show(
                            TLanguage.GetString(6916),
                            string.Empty,
                            TLanguage.GetString(1739),
                            TLanguage.GetString(1967),
                            TLanguage.GetString(1740),
                            EmoMessageBoxImage.Warning);

                        // The third button continues with hasConfirmed false. Reject stops the
                        // whole cancel and returns false, which makes workspace closing stay
                        // cancelled.
                        if (messageBoxResult.Input == EmoMessageBoxInput.Third)
                        {
                            hasConfirmed = false;
                        }
                        else if (messageBoxResult.Input == EmoMessageBoxInput.RejectInput)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        hasConfirmed = false;
                    }
                }

                // does not cancel item which is conversion in progress
                System.Collections.Generic.IList<int> itemsConfirmedToCancel = new System.Collections.Generic.List<int>(itemsToCancel);
                foreach (var itemToCancel in itemsToCancel)
                {
                    // The state is checked again after the confirmation box because an item can
                    // move on while the box is open; items that can no longer be cancelled are
                    // dropped from the list sent to the presenter. The index taken from the list
                    // view is used on DataProvider.Sequences, which lines up only because
                    // Initialize binds ItemsSource directly to that collection.
                    if (this.CanCancel(DataProvider.Sequences[itemToCancel]))
                    {
                        DataProvider.Sequences[itemToCancel].Status = TLanguage.GetString(2659);
                    }
                    else
                    {
                        itemsConfirmedToCancel.Remove(itemToCancel);
                    }
                }

                this.DataProvider.CancelExports(itemsConfirmedToCancel, hasConfirmed);
            }
            // Returns true whenever the user did not reject, including when nothing could be
            // cancelled.
            return true;
        }

        /// <summary>
        /// Update all exports that have not ended.
        /// </summary>
        private void UpdateElapsedTime()
        {
            if (IsExportRunning)
            {
                var item = (this.m_ListViewVideoSequences.SelectedItem as IVideoExportSequence);

                if (item != null && item.IsStarted && item.State != VideoExportState.Completed)
                {
                    // The elapsed time counts from the most recent ExportStarted event, not from
                    // when the selected item started. m_dtStartExportTime is reset on every start.
                    var timeSpan = DateTime.Now - m_dtStartExportTime;
                    
                    m_tbElapsedTime.Content = GetDurationString(timeSpan); 
                }
            }
  
        }

        /// <summary>
        /// Cancel all the remaining videos that have not completed their export
        /// </summary>
        private bool CancelRemainingExports()
        {
            var videoExportSequences = new System.Collections.Generic.List<IVideoExportSequence>();
            // A copy of all list items is passed, so CancelExports works on a fixed set even if
            // the collection changes.
            foreach (IVideoExportSequence item in this.m_ListViewVideoSequences.Items)
            {
                videoExportSequences.Add(item);
            }

            return this.CancelExports(videoExportSequences);
        }

        /// <summary>
        /// Event handle raised to indicate that the export process is no longer running
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void ExportProcessCompleted(object sender, EventArgs e)
        {
            this.m_tbStatus.Content = TLanguage.GetString(2652);
            this.m_timerUpdate.Stop();
            this.m_timerUpdate.IsEnabled = false;
            this.IsExportRunning = false;
        }

        /// <summary>
        /// Event handle raised to indicate that the export process is running
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="videoExportStartedEventArgs">Event args</param>
        private void ExportStarted(object sender, VideoExportStartedEventArgs videoExportStartedEventArgs )
        {
            // The timer is only started on the first start of a run. ExportProcessCompleted stops
            // it.
            if (!IsExportRunning)
            {
                IsExportRunning = true;
                this.m_timerUpdate.IsEnabled = true;
                this.m_timerUpdate.Start();
            }
            // The start time is reset on every start event, even when the timer is already
            // running.
            this.m_dtStartExportTime = DateTime.Now;
            this.m_tbStatus.Content = TLanguage.GetString(2651);
        }

        /// <summary>
        /// Event handle raised to indicate that a portable AP is being copied.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void PortableAPCopyStatisticsReceived(object sender, DirectoryCopyStatisticsReceivedEventArgs e)
        {
            this.m_progressStatus.Value = e.CopyPercentComplete;
            // The cast truncates, so 99.9 percent is shown as "99%" while the bar shows the exact
            // value.
            this.m_tbProgressPercentage.Content = string.Format("{0}%", (int)e.CopyPercentComplete);
            this.m_tbStatus.Content = TLanguage.GetString(9284);
        }

        /// <summary>
        /// Event handle to show that the portable AP copy has started.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void PortableAPCopyStarted(object sender, DirectoryCopyStartedEventArgs e)
        {
            // The progress controls start collapsed in the markup and are shown only between the
            // copy-start and copy-completed events.
            this.m_btnCancelAPCopy.Visibility = Visibility.Visible;
            this.m_progressStatus.Visibility = Visibility.Visible;
            this.m_tbProgressPercentage.Visibility = Visibility.Visible;
            this.m_tbStatus.Content = TLanguage.GetString(9285);
        }

        /// <summary>
        /// Event hanle to show the portable AP has finihsed its copy.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void PortableAPCopyCompleted(object sender, DirectoryCopyCompletedEventArgs e)
        {
            this.m_tbStatus.Content = TLanguage.GetString(9286);
            this.m_btnCancelAPCopy.Visibility = Visibility.Collapsed;
            this.m_progressStatus.Visibility = Visibility.Collapsed;
            this.m_tbProgressPercentage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Initializes the converters.
        /// </summary>
        private void InitializeConverters()
        {
            var entityToIconConverter = this.Resources["EntityToIconConverter"] as EntityToIconConverter;
            if (entityToIconConverter != null)
            {
                entityToIconConverter.Initialize(this.Workspace);
            }
            var entityToNameConverter = this.Resources["EntityToNameConverter"] as EntityToNameConverter;
            if (entityToNameConverter != null)
            {
                entityToNameConverter.Initialize(this.Workspace);
            }
            var videoTimeToStringConverter = this.Resources["VideoTimeToStringConverter"] as VideoTimeToStringConverter;
            if (videoTimeToStringConverter != null)
            {
                videoTimeToStringConverter.TimeZoneService = this.Workspace.Services.Get<ITimeZoneService>();
            }
            var archiveSourceToIconConverter = this.Resources["ArchiveSourceToIconConverter"] as EntityToIconConverter;
            if (archiveSourceToIconConverter != null)
            {
                archiveSourceToIconConverter.Initialize(this.Workspace);
            }
            var archiveSourceToNameConverter = this.Resources["ArchiveSourceToNameConverter"] as EntityToNameConverter;
            if (archiveSourceToNameConverter != null)
            {
                archiveSourceToNameConverter.Initialize(this.Workspace);
            }
        }

        /// <summary>
        /// Subscribes to the events of the viewmodel.
        /// </summary>
        private void SubscribeDataProvider()
        {
            this.DataProvider.ExportProcessCompleted += this.OnDataProviderExportProcessCompleted;
            this.DataProvider.ExportStarted += this.OnDataProviderExportStarted;
            this.DataProvider.PortableAPCopyStarted += this.OnPortableAPCopyStarted;
            this.DataProvider.PortableAPCopyCompleted += this.OnPortableAPCopyCompleted;
            this.DataProvider.PortableAPCopyStatisticsReceived += this.OnPortableAPCopyStatisticsReceived;
        }

        /// <summary>
        /// Unsubscribes to the data provider.
        /// </summary>
        private void UnsubscribeDataProvider()
        {
            this.DataProvider.ExportProcessCompleted -= this.OnDataProviderExportProcessCompleted;
            this.DataProvider.ExportStarted -= this.OnDataProviderExportStarted;
            this.DataProvider.PortableAPCopyStarted -= this.OnPortableAPCopyStarted;
            this.DataProvider.PortableAPCopyCompleted -= this.OnPortableAPCopyCompleted;
            this.DataProvider.PortableAPCopyStatisticsReceived -= this.OnPortableAPCopyStatisticsReceived;
        }

        #endregion
    }
}
