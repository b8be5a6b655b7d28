using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls;
using IWorkspace = Lantedor.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleVideo.Encryption
{
    /// <summary>
    /// Interaction logic for VideoEncryptionDlg.xaml
    /// </summary>
    public partial class VideoEncryptionDlg : WorkspaceWindow
    {
        /// <summary>
        /// Handles a video encryption state
        /// </summary>
        /// <remarks>
        /// Used only be the UI
        /// </remarks>
        public class VideoEncryptionItem : DependencyObject
        {
            /// <summary>
            /// Gets/Sets the encryption status
            /// </summary>
            public VideoEncryptionStatus EncryptionStatus
            {
                // A change of this property runs OnPropertyStatusChanged, which rebuilds
                // StatusText. WPF runs the callback only when the value actually changes. It never
                // runs for the NotStarted default, so StatusText stays empty until the first real
                // status change.
                get { return (VideoEncryptionStatus)GetValue(EncryptionStatusProperty); }
                set { SetValue(EncryptionStatusProperty, value); }
            }

            /// <summary>
            /// Dependency Property: EncryptionStatus
            /// </summary>
            public static readonly DependencyProperty EncryptionStatusProperty = DependencyProperty.Register("EncryptionStatus", typeof(VideoEncryptionStatus), typeof(VideoEncryptionItem), new PropertyMetadata(VideoEncryptionStatus.NotStarted, OnPropertyStatusChanged));

            /// <summary>
            /// Gets/sets the file path
            /// </summary>
            public string FilePath
            {
                get { return (string)GetValue(FilePathProperty); }
                set { SetValue(FilePathProperty, value); }
            }

            /// <summary>
            /// Dependency Property: FilePath
            /// </summary>
            public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(VideoEncryptionItem), new PropertyMetadata(String.Empty));

            /// <summary>
            /// Gets/sets the progress
            /// </summary>
            public double Progress
            {
                get { return (double)GetValue(ProgressProperty); }
                set { SetValue(ProgressProperty, value); }
            }

            /// <summary>
            /// Dependency Property: Progress
            /// </summary>
            public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(VideoEncryptionItem), new PropertyMetadata(0.0));

            /// <summary>
            /// Gets/Sets the status text
            /// </summary>
            public string StatusText
            {
                get { return (string)GetValue(StatusTextProperty); }
                set { SetValue(StatusTextProperty, value); }
            }

            /// <summary>
            /// Dependency Property: StatusText
            /// </summary>
            public static readonly DependencyProperty StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string), typeof(VideoEncryptionItem), new PropertyMetadata(String.Empty));

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="filePath">file path</param>
            public VideoEncryptionItem(string filePath)
            {
                FilePath = filePath;
            }

            /// <summary>
            /// Event raised when the status changed
            /// </summary>
            /// <param name="d"></param>
            /// <param name="e"></param>
            private static void OnPropertyStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var item = d as VideoEncryptionItem;
                if (item != null)
                    item.OnStatusChanged();
            }

            /// <summary>
            /// Updates the status text
            /// </summary>
            private void OnStatusChanged()
            {
                // The text is rebuilt from the status every time, so any text set directly on
                // StatusText is overwritten at the next status change.
                StatusText = VideoService.GetVideoEncryptionStatusString(EncryptionStatus);

                // Only DecryptionKeyNotFound adds text, a pointer to the log, after the base
                // status string.
                if (EncryptionStatus == VideoEncryptionStatus.DecryptionKeyNotFound)
                    StatusText = string.Format("{0}. {1}", StatusText, TLanguage.GetString(StringId.DecryptionKeyNotFoundExamineLogMessage));
            }
        }

        /// <summary>
        /// The elapsed time display is refreshed every 200 ms, which is five times per second.
        /// </summary>
        private const int UpdateTimeElapsedMilli = 200;

        /// <summary>
        /// Dependency Property: CurrentEncryptionItem
        /// </summary>
        public static readonly DependencyProperty CurrentEncryptionItemProperty = DependencyProperty.Register("CurrentEncryptionItem", typeof(VideoEncryptionItem), typeof(VideoEncryptionDlg), new PropertyMetadata(null));

        /// <summary>
        /// Dependency Property: ElapsedTime
        /// </summary>
        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime", typeof(string), typeof(VideoEncryptionDlg), new PropertyMetadata(String.Empty));

        /// <summary>
        /// Accessor for the status when in progress
        /// </summary>
        public bool IsInProgress
        {
            get { return (bool)GetValue(IsInProgressProperty); }
            set { SetValue(IsInProgressProperty, value); }
        }

        /// <summary>
        ///  Dependency Property: IsInProgress
        /// </summary>
        public static readonly DependencyProperty IsInProgressProperty = DependencyProperty.Register("IsInProgress", typeof(bool), typeof(VideoEncryptionDlg), new PropertyMetadata(false));

        /// <summary>
        /// Dependency Property: SelectedEncryptionItem
        /// </summary>
        public static readonly DependencyProperty SelectedEncryptionItemProperty = DependencyProperty.Register("SelectedEncryptionItem", typeof(VideoEncryptionItem), typeof(VideoEncryptionDlg), new PropertyMetadata(null));

        /// <summary>
        /// Dependency Property: Status
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(VideoEncryptionDlg), new PropertyMetadata(String.Empty));

        /// <summary>
        /// ReadOnly accessor for the video encryption items
        /// </summary>
        public ReadOnlyObservableCollection<VideoEncryptionItem> VideoEncryptionItems
        {
            // Each read returns a new read-only wrapper around the same observable collection.
            // Changes to m_videoEncryptionItems therefore still reach the bound ListView.
            get { return new ReadOnlyObservableCollection<VideoEncryptionItem>(m_videoEncryptionItems); }
        }

        /// <summary>
        /// Accessor for the current encryption
        /// </summary>
        public VideoEncryptionItem CurrentEncryptionItem
        {
            get { return (VideoEncryptionItem)GetValue(CurrentEncryptionItemProperty); }
            set { SetValue(CurrentEncryptionItemProperty, value); }
        }

        /// <summary>
        /// Accessor for the elapsed time
        /// </summary>
        public string ElapsedTime
        {
            get { return (string)GetValue(ElapsedTimeProperty); }
            set { SetValue(ElapsedTimeProperty, value); }
        }

        /// <summary>
        /// Accessor for the selected encryption
        /// </summary>
        public VideoEncryptionItem SelectedEncryptionItem
        {
            get { return (VideoEncryptionItem)GetValue(SelectedEncryptionItemProperty); }
            set { SetValue(SelectedEncryptionItemProperty, value); }
        }

        /// <summary>
        /// Accessor for the status text
        /// </summary>
        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// Holds positions in m_videoEncryptionItems, not items, so it is valid only while that
        /// list keeps its order. The same position can be added more than once; the list is only
        /// searched with Contains.
        /// </summary>
        private readonly List<int> m_cancelledEncryptionItems = new List<int>();
        private readonly ObservableCollection<VideoEncryptionItem> m_videoEncryptionItems = new ObservableCollection<VideoEncryptionItem>();
        /// <summary>
        /// The item the service last reported as started. Progress and completion events are
        /// applied to it, so it is null until the first in-range Started event.
        /// </summary>
        private VideoEncryptionItem m_currentEncryptionItem;
        private bool m_isEncryption;
        /// <summary>
        /// Set when the first item of the batch starts. The elapsed time is measured from here.
        /// </summary>
        private DateTime m_startTime;
        /// <summary>
        /// Created only when the first item of the batch starts.
        /// </summary>
        private DispatcherTimer m_timerUpdate;
        private IVideoService m_videoService;

        /// <summary>
        /// Constructor
        /// </summary>
		public VideoEncryptionDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event raised when the window needs to be disposed
        /// </summary>
        /// <param name="disposing">is disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Cancellation runs only while a batch is still in progress. Unsubscribing first means
            // the service's events for the cancelled items no longer reach this window.
            if (disposing)
            {
                if (null != m_videoService && IsInProgress)
                {
                    // Unsubscribe
                    UnsubscribeVideoService();

                    // Failsafe: Make sure that the remaining items are cancelled
                    CancelRemainingItems();
                }

                // Detaches the Closing handler that Initialize attached to the workspace.
                if (null != Workspace)
                {
                    ((IWorkspace)Workspace).Closing -= OnWorkspaceClosing;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raised when the window is closed and should be disposed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // Closing the window disposes it. If a batch is still running, this also cancels its
            // remaining items.
            Dispose();

            base.OnClosed(e);
        }

        /// <summary>
        /// Initialize the form
        /// </summary>
        /// <param name="workspace">workspace</param>
        /// <param name="videoService">video service used for the video analysis</param>
        /// <param name="filePaths">File paths of the files to encrypt</param>
        /// <param name="isEncryption"><c>true</c> if this is an encryption dialog; otherwise, <c>false</c>.</param>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IVideoService videoService, IList<string> filePaths, bool isEncryption)
        {
            // Call the base
            Initialize(workspace);

            // Assigns the video service
            m_videoService = videoService;
            // This flag chooses both the set of service events subscribed and the cancel call
            // used. UnsubscribeVideoService reads the same flag, so the flag must not change
            // between subscribing and unsubscribing.
            m_isEncryption = isEncryption;

            // Clears the collection
            m_videoEncryptionItems.Clear();
            // The cancelled positions refer to the item list, so both are reset together.
            m_cancelledEncryptionItems.Clear();

            // Add all the encryption items to the list
            foreach (var filePath in filePaths)
            {
                // Items keep the order of filePaths. The index in a Started event and the indexes
                // sent to the cancel calls are positions in this list.
                m_videoEncryptionItems.Add(new VideoEncryptionItem(filePath));
            }

            // Sets the dialog's title
            Title = TLanguage.GetString(m_isEncryption ? StringId.EncryptionMenuTitle : StringId.DecryptionMenuTitle);

            // Subscribe to workspace events
            ((IWorkspace)workspace).Closing += OnWorkspaceClosing;

            // Subscribe to video service events
            SubscribeVideoService();
        }

        /// <summary>
        /// Event raised when the close button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonCloseClicked(object sender, RoutedEventArgs e)
        {
            // While a batch runs, closing needs confirmation, and the prompt defaults to No.
            if (IsInProgress)
            {
                // Promp the user that a encryption/decryption is in progress
                if (EmoMessageBox.Show(
                        m_isEncryption ?
                            TLanguage.GetString(StringId.MsgOperationStillInProgressCancelEncryption) :
                            TLanguage.GetString(StringId.MsgOperationStillInProgressCancelDecryption),
                        String.Empty,
                        TLanguage.GetString(StringId.Yes),
                        TLanguage.GetString(StringId.No),
                        EmoMessageBoxImage.Exclamation,
                        EmoMessageBoxInput.No,
                        null
                    )
                    .Input != EmoMessageBoxInput.Yes)
                {
                    // Any answer other than Yes keeps the dialog open and leaves the batch
                    // running.
                    return;
                }

                // Cancel remaining encryptions
                // Failsafe, Dispose will cancel those if needed, but it'll be faster to cancel this earlier
                if (null != m_videoService)
                {
                    CancelRemainingItems();
                    // Close the dlg
                    Close();
                }
            }
            else
            {
                // Close the dlg
                Close();
            }
        }

        /// <summary>
        /// Determine if it's possible to cancel remaining encryption
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCommandCancelRemainingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This item can only cancel remaining encryptions when encryption is on going
            e.CanExecute = IsInProgress;
        }

        /// <summary>
        /// Handler of the executed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCommandCancelRemainingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CancelRemainingItems();
        }

        /// <summary>
        /// Determine if it's possible to cancel selected encryptions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCommandCancelSelectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled as soon as one selected item is still NotStarted, Encrypting
            // or Decrypting.
            var canExecute = false;
            // Determine if one of the selected item can be cancelled
            foreach (VideoEncryptionItem encryptionItem in m_lvItems.SelectedItems)
            {
                if (CanCancel(encryptionItem))
                {
                    canExecute = true;
                    break;
                }
            }
            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Handler of the executed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCommandCancelSelectionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The service cancel calls take list positions, so the selected items are turned into
            // their indexes.
            IList<int> itemsToDelete = new List<int>();

            foreach (VideoEncryptionItem encryptionItem in m_lvItems.SelectedItems)
            {
                if (CanCancel(encryptionItem))
                    itemsToDelete.Add(m_videoEncryptionItems.IndexOf(encryptionItem));
            }

            CancelItems(itemsToDelete);
        }

        /// <summary>
        /// Event raised when a file decryption is completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDecryptionCompleted(object sender, DecryptionCompletedEventArgs e)
        {
            Completed(e.Status);
        }

        /// <summary>
        /// Invoked when the decryption of a file started
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDecryptionStarted(object sender, DecryptionStartedEventArgs e)
        {
            Started(e.Index, e.FilePath);
        }

        /// <summary>
        /// Event raised when statistics are received
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDecryptionStatisticsReceived(object sender, DecryptionStatisticsReceivedEventArgs e)
        {
            StatisticsReceived(e.DecryptionPercentComplete);
        }

        /// <summary>
        /// Event raised when the encryption of a file completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEncryptionCompleted(object sender, EncryptionCompletedEventArgs e)
        {
            Completed(e.Status);
        }

        /// <summary>
        /// Invoked when the encryption of a file started
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEncryptionStarted(object sender, EncryptionStartedEventArgs e)
        {
            Started(e.Index, e.FilePath);
        }

        /// <summary>
        /// Event raised when statistics are received
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEncryptionStatisticsReceived(object sender, EncryptionStatisticsReceivedEventArgs e)
        {
            StatisticsReceived(e.EncryptionPercentComplete);
        }

        /// <summary>
        /// Invoked when the update timer ticks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            UpdateElapsedTime();
        }

        /// <summary>
        /// Invoked when the workspace is closing
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void OnWorkspaceClosing(object sender, EventArgs e)
        {
            // The event is declared with EventArgs. Only a CancelEventArgs lets the close be
            // vetoed, and other arguments pass through untouched.
            var cancelEventArgs = e as CancelEventArgs;
            if (null != cancelEventArgs && IsInProgress)
            {
                // Promp the user that a encryption/decryption is in progress
                var result = EmoMessageBox.Show(
                    m_isEncryption ?
                        TLanguage.GetString(StringId.MsgOperationStillInProgressCancelEncryptionBeforeLeaving) :
                        TLanguage.GetString(StringId.MsgOperationStillInProgressCancelDecryptionBeforeLeaving),
                        String.Empty,
                        TLanguage.GetString(StringId.Yes),
                        TLanguage.GetString(StringId.No),
                        EmoMessageBoxImage.Exclamation,
                        EmoMessageBoxInput.No,
                        null
                        );

                // Cancel leaving until the encryption is finished
                cancelEventArgs.Cancel = result.Input == EmoMessageBoxInput.No;

                // Failsafe: Make sure that the remaining items are cancelled
                if (!cancelEventArgs.Cancel && null != m_videoService)
                {
                    // The operator chose to leave, so the rest of the batch is cancelled.
                    CancelRemainingItems();
                }

            }
        }

        /// <summary>
        /// Gets a duration string from a time span, informations are more precise than TimeSpan.ToString()
        /// </summary>
        /// <param name="timeSpan">time span</param>
        /// <returns>string representing a time span informations are more precise than TimeSpan.ToString()</returns>
        private static string GetDurationString(TimeSpan timeSpan)
        {
            // TimeSpan.ToString gives [-][d.]hh:mm:ss[.fffffff]. The match cuts the string at the
            // first dot that is followed by three digits, which drops the fraction. For example,
            // "00:01:05.1234567" becomes "00:01:05". "1.02:03:04.5000000" becomes "1.02:03:04",
            // because the day dot is followed by only two digits. Whole seconds have no fraction,
            // so the string is returned unchanged.
            var durationString = timeSpan.ToString();

            var regex = new Regex(@"[.]\d\d\d");

            if (regex.IsMatch(durationString))
            {
                var match = regex.Match(durationString);

                durationString = durationString.Remove(match.Index);
            }

            return durationString;
        } // GetDurationString

        /// <summary>
        /// Determines if an encryption item can be cancelled
        /// </summary>
        /// <param name="encryptionItem">encryption item</param>
        /// <returns><c>true</c> if it can be cancelled, <c>false</c> otherwise</returns>
        private bool CanCancel(VideoEncryptionItem encryptionItem)
        {
            var canCancel = false;
            // Only items still waiting or running can be cancelled. Items in any other status are
            // left as they are.
            if (encryptionItem.EncryptionStatus == VideoEncryptionStatus.Decrypting
                || encryptionItem.EncryptionStatus == VideoEncryptionStatus.Encrypting
                || encryptionItem.EncryptionStatus == VideoEncryptionStatus.NotStarted)
            {
                canCancel = true;
            }
            return canCancel;
        }

        /// <summary>
        /// Cancels the given encryptions
        /// </summary>
        /// <param name="itemsToDelete">Files to cancel</param>
        private void CancelItems(IList<int> itemsToDelete)
        {
            // With no video service nothing is sent and no status changes.
            if (null != m_videoService)
            {
                // Send the cancellation command
                if (m_isEncryption)
                    m_videoService.CancelEncryptions(itemsToDelete);
                else
                    m_videoService.CancelDecryptions(itemsToDelete);

                // Completed reads these positions to decide whether the batch has ended. They are
                // recorded before the statuses are changed.
                m_cancelledEncryptionItems.AddRange(itemsToDelete);
                foreach (var i in itemsToDelete)
                {
                    // Setting Cancelled also refreshes the item's StatusText.
                    m_videoEncryptionItems[i].EncryptionStatus = VideoEncryptionStatus.Cancelled;
                }
            }
        }

        /// <summary>
        /// Cancel the remaining encryptions items, already in progress and not started
        /// </summary>
        private void CancelRemainingItems()
        {
            IList<int> itemsToCancel = new List<int>();

            foreach (VideoEncryptionItem encryptionItem in m_videoEncryptionItems)
            {
                if (CanCancel(encryptionItem))
                {
                    // Stores the item's position, because the service identifies files by index.
                    itemsToCancel.Add(m_videoEncryptionItems.IndexOf(encryptionItem));
                }
            }

            CancelItems(itemsToCancel);
        }

        /// <summary>
        /// Completed file encryption
        /// </summary>
        /// <param name="status">encryption result status</param>
        private void Completed(VideoEncryptionStatus status)
        {
            // Update the progress
            m_currentEncryptionItem.Progress = status == VideoEncryptionStatus.Succeeded ? 100 : 0;
            // Progress is 100 on success and 0 for any other result. This expects Started to have
            // set m_currentEncryptionItem.
            m_currentEncryptionItem.EncryptionStatus = status;

            // Detects if the is the last encryption item to be processed
            var isLast = true;
            // Only the items after the current one are checked, and earlier ones are taken as
            // finished. For example, with four items, completing position 1 while positions 2 and
            // 3 are cancelled ends the batch.
            for (int i = m_videoEncryptionItems.IndexOf(m_currentEncryptionItem) + 1; i < m_videoEncryptionItems.Count; ++i)
            {
                // If one the remaining items is not cancelled, this is not the last one
                if (!m_cancelledEncryptionItems.Contains(i))
                {
                    isLast = false;
                    break;
                }
            }

            // At the end of the batch: stop listening, stop the timer, show the final elapsed
            // time, then clear IsInProgress so the cancel commands are disabled.
            if (isLast)
            {
                // Unsubscribe to video service events
                UnsubscribeVideoService();

                // Update the status
                Status = TLanguage.GetString(m_isEncryption ? StringId.EncryptionEndOfProcess : StringId.DecryptionEndOfProcess);
                m_timerUpdate.Stop();
                m_timerUpdate.IsEnabled = false;
                // A final refresh after the timer stops, so the time shown is the actual finishing
                // time.
                UpdateElapsedTime();
                IsInProgress = false;
            }
        }

        /// <summary>
        /// Marks the encryption item at the given index as started
        /// </summary>
        private void Started(int index, string filePath)
        {
            // Find the current encryption item
            if (index < m_videoEncryptionItems.Count)
            {
                // An out-of-range index keeps the previous current item.
                m_currentEncryptionItem = m_videoEncryptionItems[index];
            }

            // The current item is null only when no in-range Started event has been received yet.
            if (null == m_currentEncryptionItem)
                return; // No item to encrypt

            // The batch is taken to begin at the first Started event. This is the only place that sets
            // IsInProgress and creates the timer.
            if (!IsInProgress)
            {
                // First item is encrypting
                IsInProgress = true;
                Status = m_isEncryption ? TLanguage.GetString(StringId.EncryptionInProgress) : TLanguage.GetString(StringId.DecryptionInProgress);

                // Setup and start timer
                m_startTime = DateTime.Now;
                // The timer runs on this window's Dispatcher, so its ticks run on the UI thread,
                // where the dependency properties may be set.
                m_timerUpdate = new DispatcherTimer(
                    new TimeSpan(0, 0, 0, 0, UpdateTimeElapsedMilli),
                    DispatcherPriority.Render,
                    OnTimerTick,
                    Dispatcher);
                m_timerUpdate.IsEnabled = true;

                // Shows "00:00:00" at once instead of an empty text until the first tick.
                UpdateElapsedTime();
            }

            // Progress is reset before the status changes, so the row never shows a running status
            // with an old percentage.
            m_currentEncryptionItem.Progress = 0.0;
            m_currentEncryptionItem.EncryptionStatus = m_isEncryption ? VideoEncryptionStatus.Encrypting : VideoEncryptionStatus.Decrypting;
        }

        /// <summary>
        /// Updates the dialog box according to the current file encryption status
        /// </summary>
        /// <param name="percentage">overall encryption percentage</param>
        private void StatisticsReceived(double percentage)
        {
            // The value is shown on a ProgressBar with range 0 to 100. WPF coerces values outside
            // that range to the nearest bound.
            m_currentEncryptionItem.Progress = percentage;
        }

        /// <summary>
        /// Subscribes to the video service events
        /// </summary>
        private void SubscribeVideoService()
        {
            // Handlers for only one operation are attached, chosen by m_isEncryption.
            if (null != m_videoService)
            {
                if (m_isEncryption)
                {
                    m_videoService.EncryptionCompleted += OnEncryptionCompleted;
                    m_videoService.EncryptionStarted += OnEncryptionStarted;
                    m_videoService.EncryptionStatisticsReceived += OnEncryptionStatisticsReceived;
                }
                else
                {
                    m_videoService.DecryptionCompleted += OnDecryptionCompleted;
                    m_videoService.DecryptionStarted += OnDecryptionStarted;
                    m_videoService.DecryptionStatisticsReceived += OnDecryptionStatisticsReceived;
                }
            }
        }

        /// <summary>
        /// UnSubscribes to the video service events
        /// </summary>
        private void UnsubscribeVideoService()
        {
            // This must mirror SubscribeVideoService and read the same flag, or handlers would
            // stay attached to the service.
            if (null != m_videoService)
            {
                if (m_isEncryption)
                {
                    m_videoService.EncryptionCompleted -= OnEncryptionCompleted;
                    m_videoService.EncryptionStarted -= OnEncryptionStarted;
                    m_videoService.EncryptionStatisticsReceived -= OnEncryptionStatisticsReceived;
                }
                else
                {
                    m_videoService.DecryptionCompleted -= OnDecryptionCompleted;
                    m_videoService.DecryptionStarted -= OnDecryptionStarted;
                    m_videoService.DecryptionStatisticsReceived -= OnDecryptionStatisticsReceived;
                }
            }
        }

        /// <summary>
        /// Update the elapsed time
        /// </summary>
        private void UpdateElapsedTime()
        {
            var timeSpan = DateTime.Now - m_startTime;
            ElapsedTime = GetDurationString(timeSpan);
        } // UpdateElapsedTime
    }
}
