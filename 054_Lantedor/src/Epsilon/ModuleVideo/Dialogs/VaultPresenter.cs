using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media;
using Lantedor.Media.Encryption;
using Lantedor.Media.Readers;
using Lantedor.Platform.Common.Core.Actions;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Platform.Windows.Controls.Images.Editor;
using Lantedor.Platform.Windows.Controls.Rename;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Incident;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;
using Lantedor.TimeZone;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Video;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Windows.Data.VirtualizingCollection;
using Lantedor.Windows.Data.Input;
using Interop = Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Lantedor.Threading.Tasks;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    // System.IO's Directory, not the namespace Lantedor.Directory that the enclosing namespace finds first.
    using Directory = System.IO.Directory;

    /// <summary>
    /// <see cref="VaultPresenter"/> manages the library of snapshots that users have taken during the monitoring session.
    /// It is based on the .Net class <see cref="DependencyObject"/> to be bindable and to use dependency property in a
    /// XAML class.
    /// </summary>
    public sealed class VaultPresenter
        : DependencyObject, IDisposable, IItemsProvider<SnapshotItem>, INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// Default width and height of image thumbs.
        /// </summary>
        private const double DefaultThumbSize = 90.0;

        /// <summary>
        /// Polaroid ratio: ImageWidth = ImageHeight * 0.63 / 0.65 = ImageHeight * 0.97
        /// </summary>
        private const double PolaroidRatio = 0.97;

        /// <summary>
        /// Number of items required to refresh UI
        /// </summary>
        private const int UpdateThreshold = 400;
        #endregion Constants

        #region Dependency properties
        /// <summary>Indicates whether the current user has the privilege to save and print snapshots.</summary>
        public static readonly DependencyProperty DoesUserHavePriviledgeProperty
            = DependencyProperty.Register("DoesUserHavePriviledge", typeof(bool), typeof(VaultPresenter));

        /// <summary>Indicates if the current folder is empty.</summary>
        public static readonly DependencyProperty IsCurrentFolderEmptyProperty
            = DependencyProperty.Register("IsCurrentFolderEmpty", typeof(bool), typeof(VaultPresenter));

        /// <summary>Indicates whether we're in search mode.</summary>
        public static readonly DependencyProperty IsInSearchModeProperty
            = DependencyProperty.Register(
                "IsInSearchMode", typeof(bool), typeof(VaultPresenter),
                new PropertyMetadata(false, OnPropertyIsInSearchModeChanged));

        /// <summary>Indicates whether we are doing a search.</summary>
        public static readonly DependencyProperty IsSearchCurrentlyRunningProperty
            = DependencyProperty.Register(
                "IsSearchCurrentlyRunning", typeof(bool), typeof(VaultPresenter), new PropertyMetadata(false));

        /// <summary>Indicates the number of items in the vault.</summary>
        public static readonly DependencyProperty ItemCountProperty
            = DependencyProperty.Register("ItemCount", typeof(int), typeof(VaultPresenter));

        /// <summary>Indicates a filesystem change is being applied to the current folder.</summary>
        public static readonly DependencyProperty IsUpdatingFilesProperty
            = DependencyProperty.Register("IsUpdatingFiles", typeof(bool), typeof(VaultPresenter), new PropertyMetadata(false));

        /// <summary>Indicates the number of snapshot and how many snapshots have been selected.</summary>
        public static readonly DependencyProperty ItemDetailsProperty
            = DependencyProperty.Register("ItemDetails", typeof(string), typeof(VaultPresenter));

        /// <summary>Sets the message to be displayed when no items are found</summary>
        public static readonly DependencyProperty NoElementsFoundMessageProperty
            = DependencyProperty.Register(
                "NoElementsFoundMessage",
                typeof(string),
                typeof(VaultPresenter),
                new PropertyMetadata(TLanguage.GetString(10152)));

        /// <summary>Whether we have at least one item selected</summary>
        public static readonly DependencyProperty NonEmptySelectionProperty
            = DependencyProperty.Register("NonEmptySelection", typeof(bool), typeof(VaultPresenter));

        /// <summary>Used to adjust the size of the tiles displays</summary>
        public static readonly DependencyProperty ScaleProperty
            = DependencyProperty.Register(
                "Scale", typeof(double), typeof(VaultPresenter), new PropertyMetadata(0d, OnPropertyScaleChanged));

        /// <summary>Used to filter data by search results</summary>
        public static readonly DependencyProperty SearchTextProperty
            = DependencyProperty.Register("SearchText", typeof(string), typeof(VaultPresenter));

        /// <summary>Indicates the number of vault images that have been selected.</summary>
        public static readonly DependencyProperty SelectedItemCountProperty
            = DependencyProperty.Register(
                "SelectedItemCount", typeof(int), typeof(VaultPresenter));

        /// <summary>Indicates which vault items have been selected.</summary>
        public static readonly DependencyProperty SelectedVaultItemsProperty
            = DependencyProperty.Register(
                "SelectedVaultItems",
                typeof(List<VaultItem>), typeof(VaultPresenter), new PropertyMetadata(new List<VaultItem>()));

        /// <summary>Indicates whether the current selection contains folders</summary>
        public static readonly DependencyProperty SelectionContainsFoldersProperty
            = DependencyProperty.Register(
                "SelectionContainsFolders",
                typeof(bool),
                typeof(VaultPresenter), 
                new PropertyMetadata(false));

        /// <summary>Indicates whether the current selection has a single element.</summary>
        public static readonly DependencyProperty SingleSelectionProperty
            = DependencyProperty.Register("SingleSelection", typeof(bool), typeof(VaultPresenter));

        /// <summary>The vault's snapshots.</summary>
        public static readonly DependencyProperty SnapshotsProperty
            = DependencyProperty.Register(
                "Snapshots",
                typeof(ObservableCollection<SnapshotItem>),
                typeof(VaultPresenter),
                new PropertyMetadata(OnPropertySnapshotsChanged));

        /// <summary>The sorting parameter.</summary>
        public static readonly DependencyProperty SortParameterProperty
            = DependencyProperty.Register(
                "SortParameter", typeof(SortParameter), typeof(VaultPresenter), new PropertyMetadata(SortParameter.Date, OnPropertySortParameterChanged));

        /// <summary>Indicates the height of the tile that is drawn in the vault UI.</summary>
        public static readonly DependencyProperty ThumbHeightProperty
            = DependencyProperty.Register(
                "ThumbHeight", typeof(double), typeof(VaultPresenter), new PropertyMetadata(DefaultThumbSize * PolaroidRatio));

        /// <summary>Indicates the width of the tile that is drawn in the vault UI.</summary>
        public static readonly DependencyProperty ThumbWidthProperty
            = DependencyProperty.Register(
                "ThumbWidth", typeof(double), typeof(VaultPresenter), new PropertyMetadata(DefaultThumbSize));

        /// <summary>Indicates if we have a valid email client</summary>
        public static readonly DependencyProperty ValidEmailClientProperty
            = DependencyProperty.Register("ValidEmailClient", typeof(bool), typeof(VaultPresenter));

        /// <summary>The items of the vault's current folder.</summary>
        public static readonly DependencyProperty VaultItemsProperty
            = DependencyProperty.Register(
                "VaultItems",
                typeof(ObservableCollection<VaultItem>),
                typeof(VaultPresenter),
                new PropertyMetadata(OnPropertyVaultItemsChanged));

        /// <summary>The current view type.</summary>
        public static readonly DependencyProperty CurrentViewTypeProperty =
            DependencyProperty.Register("CurrentViewType", typeof(ViewType), typeof(VaultPresenter), new PropertyMetadata(ViewType.Details));

        /// <summary>Only showed if there is one item selected</summary>
        public static readonly DependencyProperty CanShowMetadataProperty =
            DependencyProperty.Register(
                "CanShowMetadata", typeof(bool), typeof(VaultPresenter), new PropertyMetadata(false));
        #endregion Dependency properties
        #region Routed commands
        /// <summary>Command to call convertVideo</summary>
        public static RoutedCommand ConvertVideoCommand = new RoutedCommand();

        /// <summary>Command to call decryptFiles</summary>
        public static RoutedCommand DecryptFileCommand = new RoutedCommand();

        /// <summary>Routed command to call <see cref="VaultPresenter.Edit"/>.</summary>
        public static RoutedCommand EditCommand = new RoutedCommand();

        /// <summary>Routed command to call <see cref="VaultPresenter.Email"/>.</summary>
        public static RoutedCommand EmailCommand = new RoutedCommand();

        /// <summary>Command to call encryptFiles</summary>
        public static RoutedCommand EncryptFileCommand = new RoutedCommand();

        /// <summary>Command to open a vault file</summary>
        public static RoutedCommand OpenFileCommand = new RoutedCommand();

        /// <summary>Command to call package</summary>
        public static RoutedCommand PackageCommand = new RoutedCommand();

        /// <summary>Routed command to call <see cref="VaultPresenter.Print"/>.</summary>
        public static RoutedCommand PrintCommand = new RoutedCommand();

        /// <summary>Command to override keyboard shortcuts (F2) and apply our rename function.</summary>
        public static RoutedUICommand RenameCommand = new RoutedUICommand();

        /// <summary>Command to call validate file</summary>
        public static RoutedCommand VerifyWatermarkCommand = new RoutedCommand();

        #endregion Routed commands
        #region Events
        /// <summary>
        /// Something in the vault changed
        /// Could be a new selection or setting a new folder
        /// Used to refresh the Up folder state icon
        /// </summary>
        public event EventHandler VaultItemsRefreshCompleted;

        /// <summary>
        /// Raised after filesystem changes were applied, to update the breadcrumbs
        /// </summary>
        public event RoutedEventHandler UpdateBreadCrumbs;
        #endregion Events
        #region Attributes
        /// <summary>
        /// Keeps track of all the snapshot items we filled automatically, useful for searching
        /// </summary>
        private readonly List<SnapshotItem> m_allSnapshots = new List<SnapshotItem>();
        /// <summary>
        /// Static, so all presenters share this one lock over the pending-event queues.
        /// </summary>
        private static readonly object s_listLock = new object();
        private List<VaultItem> m_cutAndPasteBuffer = new List<VaultItem>();
        /// <summary>
        /// Maps a name without extension to the items built for it in the first pass. It is filled
        /// on the dispatcher, read by the metadata pass, and cleared on each Search and on each
        /// unfiltered population.
        /// </summary>
        private Dictionary<string, List<VaultItem>> m_dictItemsToUpdate = new Dictionary<string, List<VaultItem>>();
        /// <summary>
        /// Paths captured by FetchCount; FetchRange pages through them.
        /// </summary>
        private readonly List<string> m_filePaths = new List<string>();

        /// <summary>Paths of the files currently being converted</summary>
        private List<string> m_itemBeingConverted = new List<string>();

        /// <summary>Name of the snapshot currently being exported (can be null)</summary>
        private string m_itemBeingExported;

        /// <summary>Flag to kill the current spinning ball thread</summary>
        private volatile bool m_cancelThread;

        /// <summary>Flag if the spinning ball thread is currently running</summary>
        private volatile bool m_threadRunning;

        /// <summary>Flag to terminate the portal thread altogether instead of restarting it.</summary>
        private volatile bool m_killThread;

        /// <summary>Folder being displayed by the VaultPresenter</summary>
        private string m_currentFolder;

        /// <summary>
        /// A list of added directory element. Items are added to this list
        /// through the <see cref="FileSystemWatcher.Created"/> event.
        /// </summary>
        private List<string> m_directoryElemsCreated;

        /// <summary>
        /// A list of deleted directory element. Items are added to this list
        /// through the <see cref="FileSystemWatcher.Deleted"/> event.
        /// </summary>
        private List<string> m_directoryElemsDeleted;

        /// <summary>
        /// A dictionary of directory element that where renamed. The <see cref="RenamedEventArgs.OldFullPath"/>
        /// is the key and the new <see cref="FileSystemEventArgs.FullPath"/> is the value,
        /// both added by the <see cref="FileSystemWatcher.Renamed"/> event.
        /// </summary>
        private Dictionary<string, string> m_directoryElemsRenamed;

        /// <summary>
        /// Target paths of renames done by Rename. A watcher rename whose file name matches one of
        /// them is dropped once.
        /// </summary>
        private IList<string> m_filesRenamedToIgnore;

        /// <summary>
        /// Debounce timer for filesystem events; access it through FilesUpdateTimer.
        /// </summary>
        private DispatcherTimer m_filesUpdateTimer;
        private FileSystemWatcher m_fileSystemWatcher;

        /// <summary>
        /// Reader used for the watermark validation in progress. It is replaced for each new
        /// validation.
        /// </summary>
        private MediaReader m_g64Reader;

        /// <summary>
        /// Folder names reject a leading dot, or any of / \ : * ? " &lt; &gt; | and tab. File names
        /// use the same character set without the leading-dot rule.
        /// </summary>
        private const string m_invalidFolderChars = @"(^([\.]))|([\/\\\:\*\?""\<\>\|" + "\t" + "])";

        private const string m_invalidFilenameChars = @"[\/\\\:\*\?""\<\>\|" + "\t" + "]";

        /// <summary>
        /// True while OnDecryptionCompleted is attached to the video service.
        /// </summary>
        private bool m_isDecrypting;

        /// <summary>
        /// True while OnEncryptionCompleted is attached to the video service.
        /// </summary>
        private bool m_isEncrypting;

        /// <summary>
        /// Tells StartFilesUpdateTimer whether to restart the timer or start it.
        /// </summary>
        private bool m_isFilesUpdateTimerActive;

        private bool m_isListDisplayVisible = true;

        /// <summary>Indicates some logic has been applied to keep the original files when copying the content of a directory.</summary>
        private bool m_keepOriginalFilesOnPaste;

        /// <summary>Contains all text wich result were calculated</summary>
        private string m_currentSearchFilter = string.Empty;

        /// <summary>Used to delay rapid modif on search bar</summary>
        private DispatcherTimer m_searchStartDelayTimer;

        /// <summary>Store the 'root' vault directory path</summary>
        private string m_vaultRootDirectoryPath;

        /// <summary>The file for which the watermark validation is being run.</summary>
        private VideoItem m_videoItemBeingValidated;

        /// <summary>Lets us encrypt and decrypt files</summary>
        private IVideoService m_videoService;

        /// <summary>Gives us access to the various events raised by the video conversion service.</summary>
        private IVideoConversionService m_videoConversionService;

        /// <summary>Gives us access to the various events raised by the video export service.</summary>
        private IVideoExportService m_videoExportService;

        /// <summary>
        /// Extensions listed as videos. asf and asx are shown but, unlike the extensions in
        /// m_supportedUpdateVideoExtension, get no metadata pass.
        /// </summary>
        private readonly List<string> m_supportedVideoExtension = new List<string>
        {
            "g64",
            "gek",
            "asf",
            "g64x",
			"asx",
            "mp4"
        };
        // Valid extensions we will update after any changes
        private readonly List<string> m_supportedUpdateVideoExtension = new List<string>
        {
            "g64",
            "gek",
            "g64x",
            "mp4"
        };

        /// <summary>
        /// Used by the background passes. FetchCount, CreateVaultItemFromFile and
        /// RenameSnapshotFromFile use the SupportedImageExtensions names instead.
        /// </summary>
        private readonly List<string> m_supportedImageExtension = new List<string>
        {
            "png",
            "jpg",
            "bmp",
            "gif"
        };

        /// <summary>
        /// Number of PopulateVaultItems passes started and not yet finalized.
        /// </summary>
        private int m_threadInstances;
        private VaultImageManager m_imagesManager = new VaultImageManager();
        #endregion Attributes
        #region PublicProperties

        /// <summary>
        /// Whether we know how to display a particular item's metadata (hint: no BMP support)
        /// </summary>
        public bool CanShowMetadata
        {
            get => (bool)GetValue(CanShowMetadataProperty);
            set => SetValue(CanShowMetadataProperty, value);
        }

        /// <summary>
        /// Returns which folder route is currently displayed
        /// Used to add/remove folders, also to update the breadcrumbs indicating folder status
        /// </summary>
        public string CurrentFolderPath
        {
            get => m_currentFolder;
            // The field is assigned before the check, so after the exception CurrentFolderPath
            // still holds the missing path.
            set
            {
                m_currentFolder = value;
                if (!Directory.Exists(m_currentFolder))
                {
                    throw new DirectoryNotFoundException();
                }
            }
        }

        /// <summary>
        /// The current view type of the vault
        /// </summary>
        public ViewType CurrentViewType
        {
            get => (ViewType)GetValue(CurrentViewTypeProperty);
            set => SetValue(CurrentViewTypeProperty, value);
        }

        /// <summary>
        /// This buffer holds a paths to files for copying or cutting
        /// </summary>
        public List<VaultItem> CutAndPasteBuffer
        {
            get => m_cutAndPasteBuffer;
            set => m_cutAndPasteBuffer = value;
        }

        /// <summary>Indicates whether the current user has the privilege to save and print snapshots.</summary>
        public bool DoesUserHavePriviledge
        {
            get => (bool)GetValue(DoesUserHavePriviledgeProperty);
            set => SetValue(DoesUserHavePriviledgeProperty, value);
        }

        /// <summary>Indicates if the current folder is Empty</summary>
        public bool IsCurrentFolderEmpty
        {
            get => (bool)GetValue(IsCurrentFolderEmptyProperty);
            set => SetValue(IsCurrentFolderEmptyProperty, value);
        }

        /// <summary>Indicates whether we're in search mode.</summary>
        public bool IsInSearchMode
        {
            get => (bool)GetValue(IsInSearchModeProperty);
            set => SetValue(IsInSearchModeProperty, value);
        }

        /// <summary>If the snapshot vault is displayed as list or not</summary>
        public bool IsListDisplayVisible
        {
            get => m_isListDisplayVisible;
            set
            {
                m_isListDisplayVisible = value;
                // Both names are raised because the two properties are complements of one field.
                PropertyChanged(this, new PropertyChangedEventArgs("IsTilesDisplayVisible"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsListDisplayVisible"));
            }
        }

        /// <summary>Indicates whether we are doing a search.</summary>
        public bool IsSearchCurrentlyRunning
        {
            get => (bool)GetValue(IsSearchCurrentlyRunningProperty);
            set => SetValue(IsSearchCurrentlyRunningProperty, value);
        }

        /// <summary>If the snapshot vault is displayed as tiles or not</summary>
        public bool IsTilesDisplayVisible
        {
            get => !m_isListDisplayVisible;
            set
            {
                m_isListDisplayVisible = !value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsTilesDisplayVisible"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsListDisplayVisible"));
            }
        }

        /// <summary>Indicates a filesystem change is being applied to the current folder.</summary>
        public bool IsUpdatingFiles
        {
            get => (bool)GetValue(IsUpdatingFilesProperty);
            set => SetValue(IsUpdatingFilesProperty, value);
        }

        /// <summary>Indicates the number of item in the vault.</summary>
        public int ItemCount
        {
            get => (int)GetValue(ItemCountProperty);
            set => SetValue(ItemCountProperty, value);
        }

        /// <summary>Indicates the number of snapshot and how many snapshots have been selected.</summary>
        public string ItemDetails
        {
            get => (string)GetValue(ItemDetailsProperty);
            set => SetValue(ItemDetailsProperty, value);
        }

        /// <summary>
        /// Set by Initialize. Dialogs and services are reached through it.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        /// <summary>Sets the message to be displayed when no items are found</summary>
        public string NoElementsFoundMessage
        {
            get => (string)GetValue(NoElementsFoundMessageProperty);
            set => SetValue(NoElementsFoundMessageProperty, value);
        }

        /// <summary>Whether we have at least one item selected</summary>
        public bool NonEmptySelection
        {
            get => (bool)GetValue(NonEmptySelectionProperty);
            set => SetValue(NonEmptySelectionProperty, value);
        }

        /// <summary>Used to scale the thumbs size</summary>
        public double Scale
        {
            get => (double) GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        /// <summary>The text to search for</summary>
        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public int SelectedItemCount
        {
            get => (int)GetValue(SelectedItemCountProperty);
            set => SetValue(SelectedItemCountProperty, value);
        }

        public List<SnapshotItem> SelectedSnapshots { get; set; }

        /// <summary>Indicates which vault items have been selected.</summary>
        public List<VaultItem> SelectedVaultItems
        {
            get => (List<VaultItem>)GetValue(SelectedVaultItemsProperty);
            set => SetValue(SelectedVaultItemsProperty, value);
        }

        /// <summary>Indicates whether the current selection contains folders</summary>
        public bool SelectionContainsFolders
        {
            get => (bool)GetValue(SelectionContainsFoldersProperty);
            set => SetValue(SelectionContainsFoldersProperty, value);
        }

        /// <summary>Indicates whether the current selection has a single element.</summary>
        public bool SingleSelection
        {
            get => (bool)GetValue(SingleSelectionProperty);
            set => SetValue(SingleSelectionProperty, value);
        }

        /// <summary>The vault's snapshots.</summary>
        public ObservableCollection<SnapshotItem> Snapshots
        {
            get => (ObservableCollection<SnapshotItem>) GetValue(SnapshotsProperty);
            set => SetValue(SnapshotsProperty, value);
        }

        /// <summary>The sorting parameter.</summary>
        public SortParameter SortParameter
        {
            get => (SortParameter)GetValue(SortParameterProperty);
            set => SetValue(SortParameterProperty, value);
        }

        /// <summary>Indicates the height of the tile that is drawn in the vault UI.</summary>
        public double ThumbHeight
        {
            get => (double)GetValue(ThumbHeightProperty);
            set => SetValue(ThumbHeightProperty, value);
        }

        /// <summary>Indicates the width of the tile that is drawn in the vault UI.</summary>
        public double ThumbWidth
        {
            get => (double)GetValue(ThumbWidthProperty);
            set => SetValue(ThumbWidthProperty, value);
        }

        /// <summary>Indicates if we have a valid email client</summary>
        public bool ValidEmailClient
        {
            get => (bool)GetValue(ValidEmailClientProperty);
            set => SetValue(ValidEmailClientProperty, value);
        }

        /// <summary>The items of the vault's current folder.</summary>
        public ObservableCollection<VaultItem> VaultItems
        {
            get => (ObservableCollection<VaultItem>) GetValue(VaultItemsProperty);
            set => SetValue(VaultItemsProperty, value);
        }

        /// <summary>To access the underlying image manager</summary>
        public VaultImageManager VaultManager => m_imagesManager;

        /// <summary>
        /// Created on first use on the presenter's dispatcher, so ticks run on the UI thread
        /// alongside the event handlers.
        /// </summary>
        private DispatcherTimer FilesUpdateTimer
        {
            get
            {
                if (m_filesUpdateTimer == null)
                {
                    // Create the timer's dispatcher.
                    m_filesUpdateTimer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher);

                    // Each new watcher event restarts this interval (see StartFilesUpdateTimer),
                    // so a burst of events is applied 800 ms after its last event.
                    const double tickInterval = 800;
                    m_filesUpdateTimer.Interval = TimeSpan.FromMilliseconds(tickInterval);
                    m_filesUpdateTimer.Tick += OnFilesUpdateTimerElapsed;
                }
                return m_filesUpdateTimer;
            }
        }
        #endregion Public properties

        #region Implementation of IDisposable
        /// <summary>
        /// These flags are set first so a running population stops at its next check and
        /// FinalizeResults does not restart it.
        /// </summary>
        public void Dispose()
        {
            m_cancelThread = true;
            m_killThread = true;

            if (m_imagesManager != null)
            {
                m_imagesManager.Dispose();
                m_imagesManager = null;
            }

            if (m_fileSystemWatcher != null)
            {
                m_fileSystemWatcher.Created -= OnFileSystemWatcherCreated;
                m_fileSystemWatcher.Deleted -= OnFileSystemWatcherDeleted;
                m_fileSystemWatcher.Renamed -= OnFileSystemWatcherRenamed;
                m_fileSystemWatcher.EnableRaisingEvents = false;
                m_fileSystemWatcher = null;
            }

            if (m_filesUpdateTimer != null)
            {
                m_filesUpdateTimer.Tick -= OnFilesUpdateTimerElapsed;
                m_filesUpdateTimer.Stop();
                m_filesUpdateTimer = null;
            }

            if (m_g64Reader != null)
            {
                // Aborts only while a validation is pending. The field is cleared when a
                // validation completes.
                if (m_videoItemBeingValidated != null)
                {
                    m_g64Reader.AbortWatermarkValidation();
                }
                m_g64Reader.WatermarkValidationProgressUpdated -= OnWatermarkValidationProgressUpdated;
                m_g64Reader.Dispose();
                m_g64Reader = null;
            }

            if (m_videoService != null)
            {
                // The encryption handlers are attached per request and remove themselves on
                // completion, so they are detached here only while a request is pending.
                if (m_isDecrypting)
                {
                    m_videoService.DecryptionCompleted -= OnDecryptionCompleted;
                    m_isDecrypting = false;
                }
                if (m_isEncrypting)
                {
                    m_videoService.EncryptionCompleted -= OnEncryptionCompleted;
                    m_isEncrypting = false;
                }
            }

            if (m_videoExportService != null)
            {
                m_videoExportService.ExportStarted -= OnExportStarted;
                m_videoExportService.ExportCompleted -= OnExportCompleted;
            }

            if (m_videoConversionService != null)
            {
                m_videoConversionService.ConversionStarted -= OnConversionStarted;
                m_videoConversionService.ConversionCompleted -= OnConversionCompleted;
            }

            m_allSnapshots.Clear();
            VaultItems?.Clear();
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region private static event handlers
        /// <summary>
        /// Called when the <see cref="IsInSearchModeProperty"/> dependency property changes.
        /// </summary>
        private static void OnPropertyIsInSearchModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as VaultPresenter;
            instance?.OnPropertyIsInSearchModeChanged(e);
        }

        /// <summary>
        /// Called when the <see cref="ScaleProperty"/> dependency property changes.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The dependency property change arguments.</param>
        private static void OnPropertyScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as VaultPresenter;
            instance?.OnScaleChanged(e);
        }

        /// <summary>
        /// Called when the <see cref="SnapshotsProperty"/> dependency property changes.
        /// </summary>
        private static void OnPropertySnapshotsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as VaultPresenter;
            instance?.OnSnapshotsChanged(e);
        }

        /// <summary>
        /// Called when the <see cref="SortParameterProperty"/> dependency property changes.
        /// </summary>
        private static void OnPropertySortParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as VaultPresenter;
            instance?.OnSortParameterChanged();
        }

        /// <summary>
        /// Called when the Vault Items Property changes
        /// </summary>
        private static void OnPropertyVaultItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as VaultPresenter;
            instance?.OnVaultItemsChanged(e);
        }
        #endregion

        /// <summary>
        /// Entries that are not VaultItem are ignored, so SelectedItemCount ends as the count of
        /// VaultItems, not of the raw selection.
        /// </summary>
        public void OnVaultItemSelectionChanged(IList selectedItems)
        {
            SelectedItemCount = selectedItems.Count;
            var isFolderInSelection = false;
            var selectedVaultItems = new List<VaultItem>();
            foreach (var item in selectedItems)
            {
                if (item is VaultItem)
                {
                    var snapshotItem = item as VaultItem;
                    selectedVaultItems.Add(snapshotItem);
                    if (snapshotItem.ItemType == VaultItem.VaultItemType.Folder)
                    {
                        isFolderInSelection = true;
                    }
                }
            }
            SelectionContainsFolders = isFolderInSelection;
            SelectedVaultItems = selectedVaultItems;
            SelectedItemCount = SelectedVaultItems.Count;
            NonEmptySelection = SelectedVaultItems.Count != 0;
            SingleSelection = SelectedVaultItems.Count == 1;
            // Metadata is hidden for a single item whose extension is exactly ".bmp". The
            // comparison is case-sensitive.
            CanShowMetadata = 
                SelectedVaultItems.Count == 1 
                && !Path.GetExtension(SelectedVaultItems.First().FilePath).Equals(".bmp");
            UpdateItemCount();
        }

        #region OnEncrypt/decrypt completed
        /// <summary>
        /// Decrypt attaches this handler for each request, so the handler detaches itself. The
        /// folder is reloaded only on success.
        /// </summary>
        private void OnDecryptionCompleted(object sender, DecryptionCompletedEventArgs e)
        {
            m_isDecrypting = false;
            if (m_videoService != null)
            {
                m_videoService.DecryptionCompleted -= OnDecryptionCompleted;
            }

            if (e.Status == VideoEncryptionStatus.Succeeded)
            {
                LoadFolderContent(CurrentFolderPath);
            }
        }

        private void OnEncryptionCompleted(object sender, EncryptionCompletedEventArgs e)
        {
            m_isEncrypting = false;
            if (m_videoService != null)
            {
                m_videoService.EncryptionCompleted -= OnEncryptionCompleted;
            }

            if (e.Status == VideoEncryptionStatus.Succeeded)
            {
                LoadFolderContent(CurrentFolderPath);
            }
        }
        #endregion
        #region FileHandlers
        /// <summary>
        /// Handler for the filesystem create event.
        /// </summary>
        /// <param name="e"></param>
        private void OnFileCreated(FileSystemEventArgs e)
        {
            // FileInfo.Exists is false for directories and for paths already gone, so the
            // DirectoryInfo full name is used in those cases. Both produce the same normalized
            // path, which keeps repeated events for one path out of the queue.
            var f = new FileInfo(e.FullPath);
            var d = new DirectoryInfo(e.FullPath);
            var name = f.Exists ? f.FullName : d.FullName;
            if (!m_directoryElemsCreated.Contains(name))
            {
                m_directoryElemsCreated.Add(name);
                StartFilesUpdateTimer();
            }
        }

        /// <summary>
        /// Handler for the filesystem delete event.
        /// </summary>
        /// <param name="e"></param>
        private void OnFileDeleted(FileSystemEventArgs e)
        {
            var f = new FileInfo(e.FullPath);
            var d = new DirectoryInfo(e.FullPath);
            var name = f.Exists ? f.FullName : d.FullName;
            if (!m_directoryElemsDeleted.Contains(name))
            {
                m_directoryElemsDeleted.Add(name);

                // During an export a deletion is queued without starting the timer. It is applied
                // by the next ProcessDirectoryElementsUpdates, for example the one run on export
                // completion.
                if (m_videoExportService == null || !m_videoExportService.IsExportInProgress)
                {
                    StartFilesUpdateTimer();
                }
            }
        }

        /// <summary>
        /// Handler for the filesystem rename event.
        /// </summary>
        /// <param name="e">The arguments with the file info for the changed file.</param>
        private void OnFileRenamed(RenamedEventArgs e)
        {
            // Check if it's not a previous created file, rename its reference
            if (m_directoryElemsRenamed.ContainsKey(e.OldFullPath) || m_directoryElemsRenamed.ContainsValue(e.OldFullPath))
            {
                // This file was previously renamed and recorded here

                if (m_directoryElemsRenamed.ContainsValue(e.OldFullPath))
                {
                    // Key is found by accessing the value
                    string oldKey = null;
                    // The path was already the target of a queued rename. The entry is redirected,
                    // so A to B followed by B to C is applied as A to C.
                    foreach (KeyValuePair<string, string> item in m_directoryElemsRenamed)
                    {
                        if (item.Value == e.OldFullPath)
                        {
                            oldKey = item.Key;
                            break;
                        }
                    }

                    // Assign it to the old key
                    if (oldKey != null)
                    {
                        m_directoryElemsRenamed[oldKey] = e.FullPath;
                        StartFilesUpdateTimer();
                    }
                }
            }
            else
            {
                // Renames made by Rename register their target first. The matching watcher event
                // is dropped once and its entry removed. Matching is on file name only, not on the
                // folder.
                var ignoreFile = false;
                string ignoreFileName = "";
                foreach (var filePath in m_filesRenamedToIgnore)
                {
                    var fileInfo = new FileInfo(filePath);
                    if (fileInfo.Name == new FileInfo(e.FullPath).Name)
                    {
                        ignoreFile = true;
                        ignoreFileName = filePath;
                        break;
                    }
                }

                if (!ignoreFile)
                {
                    m_directoryElemsRenamed.Add(e.OldFullPath, e.FullPath);
                    StartFilesUpdateTimer();
                    return;
                }
                
                m_filesRenamedToIgnore.Remove(ignoreFileName);
            }
        }

        private void OnFilesUpdateTimerElapsed(object sender, EventArgs e)
        {
            ProcessDirectoryElementsUpdates();

            // Kind of a debounce - We potentially receive many FSwatcher events when many
            // files all at once (for instance folder rename); we use the timer to only refresh once
            // all updates are completed. Exit the timer when no changes are pending.

            // Lock to ensure our event queue lists (m_directoryElemsCreated, etc.) are updated
            // atomically.

            lock (s_listLock)
            {
                // The timer stops only when all three queues are empty. Entries held for an
                // export, a conversion or an encryption keep it ticking every 800 ms until they
                // are released.
                if (m_directoryElemsCreated.Count == 0
                    && m_directoryElemsDeleted.Count == 0
                    && m_directoryElemsRenamed.Count == 0)
                {
                    StopFilesUpdateTimer();
                }
                else
                {
                    FilesUpdateTimer.Stop();
                    FilesUpdateTimer.Start();
                }
            }
        }

        /// <summary>
        /// Handler for the filesystem create event
        /// </summary>
        private void OnFileSystemWatcherCreated(object sender, FileSystemEventArgs e)
        {
            Dispatcher.SafeInvoke(() => OnFileCreated(e));
        }

        /// <summary>
        /// Handler for the filesystem deleted event.
        /// </summary>
        private void OnFileSystemWatcherDeleted(object sender, System.IO.FileSystemEventArgs e)
        {
            Dispatcher.SafeInvoke(() => OnFileDeleted(e));
        }

        /// <summary>
        /// Handler for the filesystem rename event.
        /// </summary>
        private void OnFileSystemWatcherRenamed(object sender, RenamedEventArgs e)
        {
            Dispatcher.SafeInvoke(() => OnFileRenamed(e));
        }

        #endregion OnFileChangedEventhandlers
        #region routed events handling
        /// <summary>
        /// Called when the <see cref="IsInSearchModeProperty"/> dependency property changes.
        /// </summary>
        /// <param name="e">The dependency property change arguments.</param>
        private void OnPropertyIsInSearchModeChanged(DependencyPropertyChangedEventArgs e)
        {
            // Leaving search mode clears the search text.
            if (!((bool)e.NewValue))
            {
                SearchText = string.Empty;
            }
        }

        /// <summary>
        /// Called when the <see cref="ScaleProperty"/> dependency property changes.
        /// </summary>
        /// <param name="e">The dependency property change arguments.</param>
        private void OnScaleChanged(DependencyPropertyChangedEventArgs e)
        {
            // Example: Scale 1.5 gives tiles of 135 by 101.25. Until Scale first changes, the
            // height keeps its default of 90 × 0.97 = 87.3.
            ThumbWidth = Scale * DefaultThumbSize;
            ThumbHeight = ThumbWidth*3.0/4.0;
        }

        /// <summary>
        /// Called when the <see cref="SnapshotsProperty"/> dependency property changes.
        /// </summary>
        private void OnSnapshotsChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateItemCount();
        }

        /// <summary>
        /// Called when the <see cref="SortParameterProperty"/> dependency property changes.
        /// </summary>
        private void OnSortParameterChanged()
        {
        }

        /// <summary>
        /// Called when the Vault Items Property changes
        /// </summary>
        private void OnVaultItemsChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateItemCount();
        }

        /// <summary>
        /// Called when the watermark validation completes.
        /// </summary>
        private void OnWatermarkValidationCompleted(IAsyncResult result)
        {
            // All UI changes go through UpdateWatermark or BeginInvoke. The field is cleared in
            // every case so another validation can start.
            if (m_g64Reader != null && m_videoItemBeingValidated != null)
            {
                try
                {
                    IVideoFile video = m_videoItemBeingValidated.VideoData;
                    WatermarkValidationResults validationResults = m_g64Reader.EndWatermarkValidation(result);
                    if (validationResults.ValidationSuccess)
                    {
                        UpdateWatermark(TLanguage.GetString(6896));
                    }
                    else
                    {
                        // A failed validation reports the time up to which the video is valid,
                        // shown in the video's own time zone with that zone's abbreviation.
                        DateTime dateTime = validationResults.ValidUpTo.ToLocalTime(video.TimeZone);
                        string timezoneAbbrev = TLanguage.GetTimeZoneAbbreviation(video.TimeZone, dateTime);
                        UpdateWatermark(TLanguage.GetString(6897) + dateTime + " " + timezoneAbbrev);
                    }
                }
                catch (System.Exception ex)
                {
                    UpdateWatermark(TLanguage.GetString(1307));
                    Dispatcher.BeginInvoke(new Action(() => EmoMessageBox.ShowException(ex)));
                }
            }
            m_videoItemBeingValidated = null;
        }

        /// <summary>
        /// Progress text is the percentage placed between two resource strings.
        /// </summary>
        private void OnWatermarkValidationProgressUpdated(object sender, ProgressUpdateEventArgs e)
        {
            UpdateWatermark(TLanguage.GetString(6900) + e.ProgressPercentage + TLanguage.GetString(4718));
        }
        #endregion

        #region Public functions
        /// <summary>
        /// False for null, missing, hidden or system folders.
        /// </summary>
        public static bool CanDisplayDirectory(DirectoryInfo directory)
        {
            return directory != null
                && directory.Exists
                && ((directory.Attributes & FileAttributes.Hidden) == 0)
                && ((directory.Attributes & FileAttributes.System) == 0);
        }

        /// <summary>
        /// This function works this way:
        /// - Copy all files from sourceDir into destination Dir, if a file with the same name exist in destination, ask what to do
        /// - Do the same with all the sub-folders,use recursion
        /// </summary>
        public void CombineDirectories(DirectoryInfo destDir, DirectoryInfo sourceDir, bool keepOriginalDirItems)
        {
            // Copy elements back to the old directory
            FileInfo[] files = sourceDir.GetFiles();
            // Files move first. A subfolder present on both sides is merged only after the user
            // confirms, and the source folder is removed only if it ends up empty.
            DirectoryInfo[] sourceDirDirs = sourceDir.GetDirectories();

            foreach (FileInfo sourceFile in files)
            {
                // Try to move the file, cancel if user wants.
                if (FileHelper.TryToMoveFile(Workspace, destDir.FullName, sourceFile.FullName, keepOriginalDirItems))
                {
                    return;
                }
            }

            DirectoryInfo[] destDirs = destDir.GetDirectories();
            foreach (var sourceChildDirectory in sourceDirDirs)
            {
                DirectoryInfo destChildDirectory = null;
                destChildDirectory = destDirs.ToList().Find(di => di.Name == sourceChildDirectory.Name);
                if (destChildDirectory != null
                    && AskForDirectoryReplacementConfirmation(destChildDirectory))
                {
                    CombineDirectories(destChildDirectory, sourceChildDirectory, keepOriginalDirItems);
                }
                else if (destChildDirectory == null)
                {
                    var newDestDir = new DirectoryInfo(Path.Combine(destDir.FullName, sourceChildDirectory.Name));
                    if (keepOriginalDirItems)
                    {
                        CopyDirectory(newDestDir, sourceChildDirectory);
                    }
                    else
                    {
                        sourceChildDirectory.MoveTo(newDestDir.FullName);
                    }
                }
            }

            // Delete() without recursion, attempted only once nothing is left in the source.
            if (sourceDir.GetFiles().Length == 0 && sourceDir.GetDirectories().Length == 0)
            {
                sourceDir.Delete();
            }
        }

        /// <summary>
        /// Add Selected snapshot from the vault into cutAndPaste buffer
        /// </summary>
        public void CopySelectedItemsToBuffer(bool keepOriginalFiles)
        {
            // true means copy and false means cut. The choice stays in effect until the next copy
            // or cut.
            CutAndPasteBuffer.Clear();
            m_keepOriginalFilesOnPaste = keepOriginalFiles;
            foreach (VaultItem vaultItem in SelectedVaultItems)
            {
                CutAndPasteBuffer.Add(vaultItem);
            }
        }

        /// <summary>
        /// Creates a new folder under the current active folder
        /// Create it only if it doesn't already exist
        /// </summary>
        public void CreateNewFolder()
        {
            // Existing folder names are read before the dialog opens, and the duplicate test
            // compares exact names against that list.
            var rootDir = new DirectoryInfo(CurrentFolderPath);

            if (!rootDir.Exists)
            {
                EmoMessageBox.Show(TLanguage.GetString(11847), string.Empty, TLanguage.GetString(2322),
                    EmoMessageBoxImage.Error);
                return;
            }

            // Generate the name of new directory

            var existingDirectories = new List<DirectoryInfo>(rootDir.GetDirectories());
            var adaptedName = FileHelper.GenerateIndexedFolderName(TLanguage.GetString(10142), rootDir.FullName, new List<string>());

            var renameWindow = new RenameWindow()
            {
                NameText = adaptedName,
                LabelText = TLanguage.GetString(7895),
                InvalidRegex = new Regex(m_invalidFolderChars),
                CheckBoxLabelText = TLanguage.GetString(10666),
                IsCheckboxShown = SelectedVaultItems.Count > 0 && !SelectionContainsFolders
            };

            renameWindow.Initialize(Workspace);
            renameWindow.ShowDialog();
            if (renameWindow.DialogResult != null && renameWindow.DialogResult.Value)
            {
                var folderName = renameWindow.NameText;

                // Check if there is any other folder with same name
                // Disable the possibility of having duplicates
                var folderIsDuplicate = false;
                foreach (var dir in existingDirectories)
                {
                    if (dir.Name == folderName)
                    {
                        folderIsDuplicate = true;
                        break;
                    }
                }

                if (!folderIsDuplicate)
                {
                    try
                    {
                        rootDir.CreateSubdirectory(folderName);

                        // Moves the selected files, never folders, into the new folder. A file
                        // that fails shows a message and the others still move.
                        if (renameWindow.IsCheckboxChecked)
                        {
                            foreach (var item in SelectedVaultItems)
                            {
                                if (item.ItemType != VaultItem.VaultItemType.Folder)
                                {
                                    try
                                    {
                                        var file = item.GetInfo() as FileInfo;
                                        var newDirectoryPath = file.DirectoryName + "\\" + folderName + "\\" + file.Name;
                                        file.MoveTo(newDirectoryPath);
                                    }
                                    catch (IOException)
                                    {
                                        Lantedor.Windows.Controls.EmoMessageBox.Show(
                                        TLanguage.GetString(10641), string.Empty,
                                        TLanguage.GetString(2322), EmoMessageBoxImage.Information);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        EmoMessageBox.Show(ex.Message, string.Empty, TLanguage.GetString(2322),
                            EmoMessageBoxImage.Error);
                    }
                }
                else
                {
                    EmoMessageBox.Show(TLanguage.GetString(10804), string.Empty, TLanguage.GetString(2322),
                        EmoMessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Called when the user selects Delete command.
        /// </summary>
        public void DeleteVaultItems()
        {
            // Warn the user
            if (EmoMessageBox.Show(
                TLanguage.GetString(10801), string.Empty, TLanguage.GetString(1007),
                TLanguage.GetString(1967), EmoMessageBoxImage.Warning, EmoMessageBoxInput.Yes).Input != EmoMessageBoxInput.Yes)
            {
                return;
            }

            // Make a copy to avoid issues when removing selected items.
            if (SelectedVaultItems != null)
            {
                foreach (VaultItem selectedItem in new List<VaultItem>(SelectedVaultItems))
                {
                    try
                    {
                        var deleted = false;
                        if (selectedItem.ItemType == VaultItem.VaultItemType.Folder)
                        {
                            var selectedDirectory = new DirectoryInfo(selectedItem.FilePath);
                            if (selectedDirectory.Exists)
                            {
                                // Read-only flags are cleared on the folder and its direct files
                                // before Delete(true).
                                selectedDirectory.Attributes &= ~FileAttributes.ReadOnly;
                                foreach (var file in selectedDirectory.GetFiles())
                                {
                                    var attributes = File.GetAttributes(file.FullName);
                                    attributes &= ~FileAttributes.ReadOnly;
                                    File.SetAttributes(file.FullName, attributes);
                                }
                                selectedDirectory.Delete(true);
                                deleted = true;
                            }
                            selectedDirectory.Refresh();
                        }
                        else
                        {
                            var fi = new FileInfo(selectedItem.FilePath);
                            if (fi.Exists)
                            {
                                var attributes = File.GetAttributes(fi.FullName);
                                attributes &= ~FileAttributes.ReadOnly;
                                File.SetAttributes(fi.FullName, attributes);
                                fi.Delete();
                                deleted = true;
                            }
                            fi.Refresh();
                        }

                        // Only items actually deleted are removed from the list. An item whose
                        // file was already gone stays listed.
                        if (deleted)
                            VaultItems.Remove(selectedItem);
                    }
                    catch (IOException)
                    {
                        Lantedor.Windows.Controls.EmoMessageBox.Show(
                            TLanguage.GetString(10808), string.Empty,
                            TLanguage.GetString(2322), EmoMessageBoxImage.Information);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        EmoMessageBox.Show(
                            string.Format(TLanguage.GetString(867), selectedItem.Name),
                            string.Empty, TLanguage.GetString(2322),
                            EmoMessageBoxImage.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Opens image editor on vault image file
        /// </summary>
        public void Edit()
        {
            var toEdit = SelectedVaultItems.FirstOrDefault();
            if (toEdit != null)
            {
                try
                {
                    // OnLoad reads the whole file while the decoder is created, so the same path
                    // can be overwritten below with FileMode.Create. IgnoreImageCache keeps a
                    // cached copy of an earlier edit from being returned.
                    var filePath = toEdit.FilePath;

                    // Load the image and its metadata
                    var decoder = BitmapDecoder.Create(new Uri(toEdit.FilePath), BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
                    // An image without codec info is not opened in the editor.
                    if (decoder.CodecInfo != null)
                    {
                        var baseImage = decoder.Frames[0];
                        using (var imageEditor = new ImageEditorDlg(Workspace.Proxy, baseImage, null))
                        {
                            imageEditor.Owner = Workspace.ActiveMonitor.Window;
                            imageEditor.FilePath = filePath;
                            var dialogResult = imageEditor.ShowDialog();
                            if (dialogResult == true)
                            {
                                // Saving
                                filePath = imageEditor.FilePath;
                                var resultImage = imageEditor.Source;

                                // The edited image is re-encoded in the original container format
                                // and written back to the path the editor returns.
                                var encoder = BitmapEncoder.Create(decoder.CodecInfo.ContainerFormat);
                                encoder.Frames.Add(BitmapFrame.Create(resultImage));
                                using (var fileStream = File.Open(filePath, FileMode.Create, FileAccess.Write))
                                {
                                    encoder.Save(fileStream);
                                    // The item's size is taken from the stream just written.
                                    toEdit.Size = fileStream.Length;
                                }
                            }

                            // The folder is reloaded whether or not the edit was saved.
                            LoadFolderContent(CurrentFolderPath);
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    WorkspaceMessageBox.Show(TLanguage.GetString(222),
                        TLanguage.GetString(5245), TLanguage.GetString(25), EmoMessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    ApplicationDiagnostic.Trace("Error occued while editing the vault image", ex);
                }
            }
        }

        /// <summary>
        /// Called when the user selects the currents item(s) and then clicks on email button.
        /// </summary>
        public void Email()
        {
            // Only snapshot items are attached. The mail is shown for the user to send, not sent
            // from here.
            Interop.Application oOutlookApp = GetOutlookApplication();

            if (oOutlookApp != null)
            {
                try
                {
                    // Create new Email
                    Interop.MailItem email = (Interop.MailItem)oOutlookApp.CreateItem(Interop.OlItemType.olMailItem);
                    email.Subject = TLanguage.GetString(2594);

                    // Add selected items to attachment
                    foreach (VaultItem vaultItem in SelectedVaultItems)
                    {
                        // Make sure that it is a Snapshot and not something else
                        if (vaultItem.ItemType == VaultItem.VaultItemType.Snapshot)
                        {
                            // Verify that the file exists
                            if (!File.Exists(vaultItem.FilePath))
                            {
                                EmoMessageBox.Show(TLanguage.GetString(9548),
                                    TLanguage.GetString(9546),
                                    TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                                // A missing file stops before the mail is shown. The mail item
                                // already created is never displayed.
                                return;
                            }
                            email.Attachments.Add(vaultItem.FilePath, Interop.OlAttachmentType.olByValue, Type.Missing,
                                vaultItem.Name);
                        }
                    }

                    // Display the mail
                    email.GetInspector.Activate();
                }
                catch (Exception ex)
                {
                    EmoMessageBox.Show(TLanguage.GetString(10837), ex.Message, TLanguage.GetString(25), EmoMessageBoxImage.Error);
                }
            }
            else
            {
                EmoMessageBox.Show(TLanguage.GetString(10837), TLanguage.GetString(10838), TLanguage.GetString(25), EmoMessageBoxImage.Error);
            }
        }
        #endregion
        #region IItemProvider implementation

        /// <summary>
        /// Fetch all the files present in the Vault.
        /// </summary>
        /// <returns>All Vault files.</returns>
        public int FetchCount()
        {
            // Remove all files in the 'provided Data Source
            m_filePaths.Clear();

            // Enumeration is deferred and can throw inside AddRange. An extension whose listing
            // fails is skipped and adds nothing to the count.
            foreach (string extension in Enum.GetNames(typeof(SupportedImageExtensions)))
            {
                // use try since the enumerate function returns a deferred execution value
                // and can throw at random access time
                try
                {
                    var files = Directory.EnumerateFiles(CurrentFolderPath, "*." + extension);
                    m_filePaths.AddRange(files);
                }
                catch { }
            }

            return m_filePaths.Count;
        }

        /// <summary>
        /// Fetch a range of files from the Vault Directory.
        /// </summary>
        /// <param name="startIndex">The start index of the fetched range.</param>
        /// <param name="count">The number of items to fetch.</param>
        /// <returns>The specified file list.</returns>
        public IList<SnapshotItem> FetchRange(int startIndex, int count)
        {
            var result = new List<SnapshotItem>();

            // Works on the paths captured by the last FetchCount. Zero-byte files are skipped, so
            // fewer than count items can be returned. A startIndex past the end gives an empty
            // list.
            foreach (var filePath in m_filePaths.Skip(startIndex).Take(count))
            {
                var fileName = Path.GetFileNameWithoutExtension(filePath);

                var info = new FileInfo(filePath);
                // Filter out 0 bytes files, cannot be loaded as images
                if (info.Length > 0)
                {
                    var snapshotItem = new SnapshotItem(fileName, info.LastWriteTimeUtc, info.Length, filePath);
                    result.Add(snapshotItem);
                }
            }
            return result;
        }
        #endregion IItemProvider implementation
        #region Public methods

        /// <summary>
        /// Initializes the presenter with the workspace and the vault root folder.
        /// </summary>
        public void Initialize(IWorkspace workspace, string initialFolderPath)
        {
            Workspace = workspace;
            m_vaultRootDirectoryPath = initialFolderPath;
            LoadFolderContent(m_vaultRootDirectoryPath);
            if (m_videoService == null && Workspace != null)
            {
                m_videoService = Workspace.Services.Get<IVideoService>();
            }

            if (m_videoExportService == null && Workspace != null)
            {
                m_videoExportService = Workspace.Services.Get<IVideoExportService>();
            }

            if (m_videoConversionService == null && Workspace != null)
            {
                m_videoConversionService = Workspace.Services.Get<IVideoConversionService>();
            }

            if (m_videoExportService != null)
            {
                m_videoExportService.ExportStarted += OnExportStarted;
                m_videoExportService.ExportCompleted += OnExportCompleted;

                // An export already running when the presenter starts is held back from the
                // beginning.
                if (m_videoExportService.Sequences.Count > 0)
                {
                    m_itemBeingExported = m_videoExportService.Sequences[0].ExportFileName;
                }
            }

            if (m_videoConversionService != null)
            {
                m_videoConversionService.ConversionStarted += OnConversionStarted;
                m_videoConversionService.ConversionCompleted += OnConversionCompleted;
            }

            // Background pool thread to update vault items
            m_killThread = false;

            // The delay between the last keystroke and the start of a search; see Search.
            m_searchStartDelayTimer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher);
            m_searchStartDelayTimer.Interval = TimeSpan.FromMilliseconds(600);
            m_searchStartDelayTimer.Tick += StartSearch;

            ValidateEmailClient();

            // Gates editing and printing through EditCanExecute and PrintCanExecute.
            DoesUserHavePriviledge =
                workspace.Privileges.HasPrivilege(Privilege.SaveAndPrintSnapshots);
            m_currentSearchFilter = string.Empty;
            CutAndPasteBuffer = new List<VaultItem>();

            //
            // Setup commands that are not part of the command-ui plug-in (which is
            // designed to work with a toolbar button).
            //

            // Setup rename command.
            RenameCommand.InputGestures.Add(new SingleKeyGesture(Key.F2));
        }
        /// <summary>
        /// For a .g64 source, the derived .g64x path is held back as well. Both stay out of
        /// created-item processing until the conversion completes. The extension test is
        /// case-sensitive.
        /// </summary>
        private void OnConversionStarted(object sender, ConversionStartedEventArgs e)
        {
            m_itemBeingConverted.Add(e.FilePath);
            if (Path.GetExtension(e.FilePath) == ".g64")
            {
                string g64xDestinationFullPath = Path.ChangeExtension(e.FilePath, "g64x");
                m_itemBeingConverted.Add(g64xDestinationFullPath);
            }
        }

        private void OnConversionCompleted(object sender, ConversionCompletedEventArgs e)
        {
            // All held paths are released at once, then the pending filesystem events are applied.
            m_itemBeingConverted.Clear();

            ProcessDirectoryElementsUpdates();
        }

        private void OnExportCompleted(object sender, VideoExportCompletedEventArgs e)
        {
            // An empty string releases the export hold, so a queued creation for that file is
            // processed now.
            m_itemBeingExported = string.Empty;

            ProcessDirectoryElementsUpdates();
        }

        private void OnExportStarted(object sender, VideoExportStartedEventArgs e)
        {
            m_itemBeingExported = e.FilePath;
        }

        /// <summary>
        /// Loads a new folder
        /// </summary>
        /// <param name="folderPath">Path to the folder to be shown</param>
        public void LoadFolderContent(string folderPath)
        {
            // The timer is stopped before the event queues are replaced, so changes still queued
            // for the previous folder are dropped.
            FilesUpdateTimer.Stop();
            SelectedSnapshots = new List<SnapshotItem>();
            SelectedVaultItems = new List<VaultItem>();
            VaultItems = new ObservableCollection<VaultItem>();

            m_directoryElemsCreated = new List<string>();
            m_directoryElemsDeleted = new List<string>();
            m_directoryElemsRenamed = new Dictionary<string, string>();
            m_filesRenamedToIgnore = new List<string>();
            // Throws DirectoryNotFoundException for a missing folder. The collections above are
            // already reset by then, and no watcher or population is started.
            CurrentFolderPath = folderPath;

            if (Directory.Exists(CurrentFolderPath))
            {
                // The old watcher is detached before a new one is created, so events from the
                // previous folder stop reaching the handlers.
                if (m_fileSystemWatcher != null)
                {
                    m_fileSystemWatcher.Created -= OnFileSystemWatcherCreated;
                    m_fileSystemWatcher.Deleted -= OnFileSystemWatcherDeleted;
                    m_fileSystemWatcher.Renamed -= OnFileSystemWatcherRenamed;
                    m_fileSystemWatcher.EnableRaisingEvents = false;
                    m_fileSystemWatcher = null;
                }

                m_fileSystemWatcher = new FileSystemWatcher(CurrentFolderPath);
                // Directory change only check the current folder we are viewing.
                m_fileSystemWatcher.IncludeSubdirectories = false;
                m_fileSystemWatcher.Created += OnFileSystemWatcherCreated;
                m_fileSystemWatcher.Deleted += OnFileSystemWatcherDeleted;
                m_fileSystemWatcher.Renamed += OnFileSystemWatcherRenamed;
                m_fileSystemWatcher.EnableRaisingEvents = true;
            }

            // Not all the thumb will be cached as the process is too long for a vault with an high number of snapshot
            TaskEx.FireAndForget(PopulateVaultItems(string.Empty, CurrentFolderPath));
        }

        /// <summary>
        /// The whole file is read into memory, so no file handle stays open after the call. Freeze
        /// makes the image read-only and usable from any thread.
        /// </summary>
        public BitmapImage LoadImageToMemory(string path)
        {
            var bitmapImage = new BitmapImage();
            var fileBuffer = File.ReadAllBytes(path);
            var memoryStream = new MemoryStream(fileBuffer);
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }

        /// <summary>
        /// Handle opening the explorer to show the location of the item
        /// </summary>
        /// <param name="explorerSelection"></param>
        public void OpenExplorer(string explorerSelection)
        {
            if (File.Exists(explorerSelection))
            {
                var filePath = explorerSelection;
                // A file is shown selected in its folder; a folder is opened directly.
                Process.Start("explorer.exe", string.Format("/select,\"{0}\"", filePath));
            }
            else if (Directory.Exists(explorerSelection))
            {
                Process.Start(explorerSelection);
            }
        }

        /// <summary>
        /// Paste files in buffer to the current folder.
        /// </summary>
        public void PasteItemsFromBuffer()
        {
            // The copy or cut mode is read once for the whole paste.
            bool keepOriginalFiles = m_keepOriginalFilesOnPaste;
            foreach (VaultItem item in CutAndPasteBuffer)
            {
                if (item.ItemType != VaultItem.VaultItemType.Folder)
                {
                    var fileInfo = new FileInfo(item.FilePath);
                    // A true result ends the paste, and the rest of the buffer is not processed.
                    if (FileHelper.TryToMoveFile(Workspace, CurrentFolderPath, item.FilePath, fileInfo.FullName, keepOriginalFiles))
                    {
                        break;
                    }                    
                }
                else
                {
                    // Handle Folder moving properly
                    var sourceDir = new DirectoryInfo(item.FilePath);
                    string destPath = Path.Combine(CurrentFolderPath, sourceDir.Name);

                    var destDir = new DirectoryInfo(destPath);
                    // Folder cases: with no target, a cut moves the folder and a copy copies it.
                    // An existing target is merged into.
                    if (sourceDir.Exists && !destDir.Exists && !keepOriginalFiles)
                    {
                        sourceDir.MoveTo(destPath);
                    }
                    else if (sourceDir.Exists && !destDir.Exists && keepOriginalFiles)
                    {
                        // Destination directory doesnt already exist and we need to keep the old files.
                        CopyDirectory(destDir, sourceDir);
                    }
                    else if (sourceDir.Exists && destDir.Exists)
                    {
                        // The source and destination both exist already            
                        CombineDirectories(destDir, sourceDir, keepOriginalFiles);
                    }
                }
            }

            // After a cut the buffer is emptied so the items cannot be moved twice. After a copy
            // it stays and can be pasted again.
            if (!keepOriginalFiles)
            {
                CutAndPasteBuffer.Clear();
            }

            // Dont Restore keepOriginalFiles variable to original value, the user's copy/cut preference
        }

        /// <summary>
        /// Print the currently selected vault item
        /// </summary>
        public void Print()
        {
            try
            {
                // Each selected snapshot is printed as its own job, scaled to fit the printable
                // area. Folders and videos are skipped. An audit entry is sent only when
                // printing-station auditing is enabled.
                var dialog = new PrintDialog();
                var dialogAccepted = dialog.ShowDialog();

                if (dialogAccepted.GetValueOrDefault(false))
                {
                    var printImageableArea = Rect.Empty;
                    // ImageableArea can be null in a very specific case: printing very large page (bigger than our giant plotter) with PRN printer
                    var printCapabilities = dialog.PrintQueue.GetPrintCapabilities(dialog.PrintTicket);
                    if (printCapabilities.PageImageableArea != null)
                    {
                        printImageableArea = new Rect(
                            printCapabilities.PageImageableArea.OriginWidth,
                            printCapabilities.PageImageableArea.OriginHeight,
                            printCapabilities.PageImageableArea.ExtentWidth,
                            printCapabilities.PageImageableArea.ExtentHeight);
                    }

                    foreach (VaultItem item in SelectedVaultItems)
                    {
                        if (item.ItemType == VaultItem.VaultItemType.Snapshot)
                        {
                            VaultItem snapshotItem = item;
                            var visual = new DrawingVisual();
                            DrawingContext dc = visual.RenderOpen();

                            // Verify that the file exists
                            if (!File.Exists(snapshotItem.FilePath))
                            {
                                EmoMessageBox.Show(TLanguage.GetString(9548),
                                    TLanguage.GetString(9546),
                                    TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                                // A missing file stops the whole print. Later items and the audit
                                // entry are skipped.
                                return;
                            }

                            var image = LoadImageToMemory(snapshotItem.FilePath);
                            Rect finalImageRect = GetPrintRect(printImageableArea, new System.Windows.Size(image.PixelWidth, image.PixelHeight));
                            dc.DrawImage(image, finalImageRect);

                            dc.Close();
                            // One print job per snapshot.
                            dialog.PrintVisual(visual, "Snapshot");
                        }
                    }

                    var systemConfig = Workspace.Proxy.EntityManager.SystemConfiguration;
                    if (systemConfig != null && systemConfig.IsEnabledAuditLog(ActivityType.PrintingStation))
                    {
                        // create and fill the data for the audit trail
                        var date = DateTime.Now;
                        // The print time is sent in UTC along with the local time zone id.
                        string timeZoneId = System.TimeZoneInfo.Local.Id;
                        var description = Workspace.Proxy.EventManager.BuildDescriptionHelper(
                            new List<Parameter>
                            {
                                        new Parameter(date.ToUniversalTime(), false, timeZoneId),
                                        new Parameter(dialog.PrintQueue.Location, true),
                                        new Parameter(dialog.PrintQueue.Name, true)
                            }, 7299);
                        if (description != null)
                        {
                            var activityInfo = ActionsHelper.BuildActivityTrailInfo(Workspace.Proxy,
                                ActivityType.PrintingStation, Guid.Empty, description);
                            if (activityInfo != null)
                            {
                                var action = ActionsHelper.CreateActionInsertActivityTrails(Workspace.Proxy, activityInfo);
                                Workspace.Proxy.EventManager.SendAction(action);
                            }
                        }
                    }
                }
            }
            catch (SystemException ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// Called when the user selects Rename command.
        /// </summary>
        public void Rename()
        {
            if (SelectedVaultItems.Count != 1)
            {
                return;
            }

            string labelText;
            string regexString;
            if (SelectedVaultItems[0].ItemType == VaultItem.VaultItemType.Folder)
            {
                labelText = TLanguage.GetString(886);
                regexString = m_invalidFolderChars;
            }
            else
            {
                labelText = TLanguage.GetString(1523);
                regexString = m_invalidFilenameChars;
            }

            VaultItem selectedItem = SelectedVaultItems[0];
            var renameSucceded = false;

            var isFolder = selectedItem.ItemType == VaultItem.VaultItemType.Folder;

            DirectoryInfo directory = null;
            FileInfo selectedFile = null;
            FileSystemInfo fileSystemInfo;

            string selectedItemPath = selectedItem.FilePath;
            if (isFolder)
            {
                directory = new DirectoryInfo(selectedItemPath);
                fileSystemInfo = directory;
            }
            else
            {
                selectedFile = new FileInfo(selectedItemPath);
                fileSystemInfo = selectedFile;
                // ASF and MP4 renames ask for confirmation first. Answering No cancels the rename.
                if (selectedFile.Extension.EqualsIgnoreCase(".asf")
                    || selectedFile.Extension.EqualsIgnoreCase(".mp4"))
                {
                    var messageResult = EmoMessageBox.Show(TLanguage.GetString(12788), string.Empty,
                          TLanguage.GetString(1739), TLanguage.GetString(1740),
                          EmoMessageBoxImage.Warning, EmoMessageBoxInput.Yes);

                    if (messageResult.Input == EmoMessageBoxInput.No)
                        return;
                }
            }

            using (var renameWindow = new RenameWindow())
            {
                renameWindow.Initialize(Workspace);
                // Worked example: a folder path of 14 characters and ".g64" give 258 - 14 - 4 =
                // 240 characters for the name. Folders and missing files get no limit here.
                string directoryName = Path.GetDirectoryName(selectedItemPath);
                //Subtract uneven bytes
                if (directoryName != null && !isFolder && fileSystemInfo.Exists)
                    renameWindow.MaxLength = 258 - directoryName.Length - fileSystemInfo.Extension.Length;
                renameWindow.NameText = selectedItem.Name;
                renameWindow.LabelText = labelText;
                renameWindow.ActionText = TLanguage.GetString(187);
                renameWindow.InvalidRegex = new System.Text.RegularExpressions.Regex(regexString);
                renameWindow.ShowDialog();

                if (renameWindow.DialogResult != null && renameWindow.DialogResult.Value)
                {
                    // Unchanged name: there is nothing to move.
                    if (selectedItem.Name.Equals(renameWindow.NameText))
                    {
                        return;
                    }

                    if (fileSystemInfo.Exists)
                    {
                        string parentPath = Path.GetDirectoryName(fileSystemInfo.FullName);
                        string originalExtension = fileSystemInfo.Extension;
                        string newDirFullName = Path.Combine(parentPath, renameWindow.NameText);

                        // A combined parent and new name of 260 characters or more shows the
                        // path-too-long message and renames nothing.
                        if (parentPath != null
                            && newDirFullName.Length < 260)
                        {
                            DirectoryInfo newDirectory = null;
                            FileInfo newFile = null;
                            if (selectedItemPath != newDirFullName)
                            {
                                FileSystemInfo newFileSystemInfo;
                                if (isFolder)
                                {
                                    newDirectory = new DirectoryInfo(newDirFullName);
                                    newFileSystemInfo = newDirectory;
                                }
                                else
                                {
                                    newFile = new FileInfo(newDirFullName + originalExtension);
                                    newFileSystemInfo = newFile;
                                }

                                if (!newFileSystemInfo.Exists)
                                {
                                    try
                                    {
                                        // Registered before the move so the watcher's rename event
                                        // for this target is found and dropped. It is removed
                                        // again if the move fails.
                                        m_filesRenamedToIgnore.Add(newFileSystemInfo.FullName);

                                        if (isFolder)
                                        {
                                            directory.MoveTo(newFileSystemInfo.FullName);
                                        }
                                        else
                                        {
                                            selectedFile.MoveTo(newFileSystemInfo.FullName);
                                        }

                                        selectedItem.Name = renameWindow.NameText;
                                        selectedItem.FilePath = newFileSystemInfo.FullName;
                                    }
                                    catch (FileNotFoundException)
                                    {
                                        m_filesRenamedToIgnore.Remove(newFileSystemInfo.FullName);
                                        EmoMessageBox.Show(TLanguage.GetString(10868), TLanguage.GetString(10160),
                                            TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                                    }
                                    catch (IOException)
                                    {
                                        m_filesRenamedToIgnore.Remove(newFileSystemInfo.FullName);
                                        EmoMessageBox.Show(TLanguage.GetString(10868), 
                                            TLanguage.GetString(10867),
                                            TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    renameSucceded = true;
                                }
                            }
                            else
                            {
                                // The new name maps the current one so / already done
                                renameSucceded = true;
                            }
                            if (renameSucceded)
                            {
                                // The target already exists: merge into it
                                if (isFolder)
                                {
                                    if (AskForDirectoryReplacementConfirmation(newDirectory))  // Weird, but ... ask if we want to move content
                                    {
                                        CombineDirectories(newDirectory, directory, false);
                                        return;
                                    }
                                }
                                else
                                {
                                    // The existing target file is handed to FileHelper, and the
                                    // rename ends here whatever it returns.
                                    FileHelper.TryToMoveFile(Workspace, parentPath, selectedFile.FullName, newFile.FullName, false);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            EmoMessageBox.Show(TLanguage.GetString(9098), TLanguage.GetString(9101),
                                TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty text leaves search mode and reloads the folder at once. Any other text restarts a
        /// 600 ms delay, so StartSearch runs once typing pauses.
        /// </summary>
        public void Search(string text)
        {
            m_dictItemsToUpdate.Clear();
            // Called from dependency property, might be null
            m_currentSearchFilter = text?.ToLower();
            if (string.IsNullOrEmpty(m_currentSearchFilter))
            {
                m_searchStartDelayTimer.Stop();
                IsInSearchMode = false;
                LoadFolderContent(CurrentFolderPath);
                NoElementsFoundMessage = TLanguage.GetString(10152);
            }
            else
            {
                m_searchStartDelayTimer.Stop();
                m_searchStartDelayTimer.Start();
            }
        }

        /// <summary>
        /// Select an item to view metadata
        /// </summary>
        public void SelectItem(VaultItem item)
        {
            // Selects every item with that name, so a snapshot and a video sharing a base name are
            // both selected.
            SelectedVaultItems = new List<VaultItem>();
            foreach (VaultItem vaultItemBack in VaultItems)
            {
                if (vaultItemBack.Name == item.Name)
                {
                    vaultItemBack.IsSelected = true;
                    SelectedVaultItems.Add(vaultItemBack);
                }
            }
        }

        public void SelectItems(List<VaultItem> selectedItems)
        {
            SelectedVaultItems = new List<VaultItem>(selectedItems);
        }

        /// <summary>
        /// Any missing snapshot triggers one full repopulation of the current folder.
        /// </summary>
        public void ValidateSnapshotsExist()
        {
            var needsRefresh = false;
            foreach (SnapshotItem snapshotItem in m_allSnapshots)
            {
                if (!File.Exists(snapshotItem.FilePath))
                {
                    needsRefresh = true;
                }
            }

            if (needsRefresh)
            {
                m_currentFolder = CurrentFolderPath;
                //Refresh all
                TaskEx.FireAndForget(PopulateVaultItems(string.Empty, CurrentFolderPath));
            }
        }

        /// <summary>
        /// Names exclude the extension. With "a.png" and "a.g64" in the folder, whichever is listed
        /// first is returned.
        /// </summary>
        public VaultItem VaultItemFromName(string selection)
        {
            foreach (VaultItem vaultItem in VaultItems)
            {
                if (vaultItem.Name.Equals(selection))
                {
                    return vaultItem;
                }
            }

            return null;
        }
        #endregion
        #region Command implementations

        /// <summary>
        /// Invokes the "Convert video" command on a list of files
        /// </summary>
        internal void ConvertVideo()
        {
            var filesToConvert = new List<IVideoFile>();
            if (m_videoConversionService != null)
            {
                if (SelectedVaultItems == null || SelectedVaultItems.Count == 0)
                {
                    return;
                }

                foreach (VaultItem item in SelectedVaultItems)
                {
                    if (Lantedor.VideoSurveillance.Interfaces.Video.VideoFile.IsValidMediaFile(item.FilePath) || VideoSurveillance.Interfaces.Video.VideoFile.IsValidVideoFile(item.FilePath))
                    {
                        filesToConvert.Add(new Lantedor.VideoSurveillance.Interfaces.Video.VideoFile(item.FilePath, false));
                    }
                }

                // Only valid media or video files are passed on. Nothing is shown when none of the
                // selection qualifies.
                if (filesToConvert.Count == 0)
                {
                    return;
                }

                m_videoConversionService.ShowConversionSettingsDialog(filesToConvert);
            }
        }

        /// <summary>
        /// Every selected item must be a VideoItem. Any item that fails to open or has no video
        /// stream disables the command, and so does any encrypted, ASF or MP4 item.
        /// </summary>
        internal bool ConvertVideoCanExecute()
        {
            var filesToConvert = new List<IVideoFile>();
            List<VideoItem> videoItems = SelectedVaultItems.OfType<VideoItem>().ToList();
            if (videoItems.Count > 0 && videoItems.Count == SelectedVaultItems.Count)
            {
                // Check if all selected items are valid videos
                foreach (var item in videoItems)
                {
                    if (VideoSurveillance.Interfaces.Video.VideoFile.IsValidMediaFile(item.FilePath) || VideoSurveillance.Interfaces.Video.VideoFile.IsValidVideoFile(item.FilePath))
                    {
                        try
                        {
                            Lantedor.VideoSurveillance.Interfaces.Video.VideoFile videoFile = new VideoSurveillance.Interfaces.Video.VideoFile(item.FilePath, true);
                            // throws exception if a file is suspect
                            filesToConvert.Add(videoFile);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }

                if (filesToConvert.Count == 0)
                {
                    return false;
                }

                // Check if all files have video streams
                if (filesToConvert.Any(item => item.UniqueSources.Count(x => StreamingType.IsVideo(x.MediaType))  == 0))
                {
                    return false;
                }

                var fileConversions = GetFileConversions(videoItems);
                return fileConversions.Count > 0 && fileConversions.Count == SelectedVaultItems.Count;
            }

            return false;
        }

        /// <summary>
        /// Invokes the "Decrypt files" command on a list of files
        /// </summary>
        internal void DecryptFiles()
        {
            // Selected items that are not videos are ignored.
            IList<string> filesToEncrypt = SelectedVaultItems.OfType<VideoItem>().Select(videoItem => videoItem.FilePath).ToList();
            Decrypt(filesToEncrypt);
        }

        /// <summary>
        /// Enabled only while the service is idle and every selected item is an encrypted
        /// VideoItem.
        /// </summary>
        internal bool DecryptFilesCanExecute()
        {
            var result = false;
            if (m_videoService != null && !m_videoService.IsDecrypting && !m_videoService.IsEncrypting)
            {
                List<VideoItem> videoItems = SelectedVaultItems.OfType<VideoItem>().ToList();
                if (videoItems.Count == SelectedVaultItems.Count)
                {
                    result = videoItems.Count > 0;
                    if (videoItems.Any(videoItem => !videoItem.IsEncrypted))
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Requires exactly one snapshot that exists and is not read-only, plus the save-and-print
        /// privilege.
        /// </summary>
        internal bool EditCanExecute()
        {
            bool result = false;
            if (NonEmptySelection
                && DoesUserHavePriviledge
                && !SelectionContainsFolders
                && SelectedVaultItems.Count == 1)
            {
                VaultItem snapshot = SelectedVaultItems[0];
                if (snapshot.ItemType == VaultItem.VaultItemType.Snapshot)
                {
                    FileInfo selectedFile = new FileInfo(snapshot.FilePath);
                    if (selectedFile.Exists && !selectedFile.Attributes.HasFlag(FileAttributes.ReadOnly))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        internal bool EmailCanExecute()
        {
            // Ensure we're not emailing videos
            // Don't allow folders emailing - could send tons of stuff.
            if (NonEmptySelection
                && ValidEmailClient
                && !SelectionContainsFolders)
            {
                return SelectedVaultItems.All(vaultItem => vaultItem.ItemType != VaultItem.VaultItemType.Video);
            }

            return false;
        }

        /// <summary>
        /// Invokes the "Encrypt files" command on a list of files
        /// </summary>
        internal void EncryptFiles()
        {
            IList<string> filesToEncrypt = SelectedVaultItems.OfType<VideoItem>().Select(videoItem => videoItem.FilePath).ToList();
            Encrypt(filesToEncrypt);
        }

        /// <summary>
        /// Enabled only while the service is idle and every selected item is a VideoItem that is
        /// not encrypted, ASF or MP4.
        /// </summary>
        internal bool EncryptFilesCanExecute()
        {
            var result = false;
            if (m_videoService != null && !m_videoService.IsDecrypting && !m_videoService.IsEncrypting)
            {
                List<VideoItem> videoItems = SelectedVaultItems.OfType<VideoItem>().ToList();
                if (videoItems.Count == SelectedVaultItems.Count)
                {
                    result = videoItems.Count > 0;
                    if (videoItems.Any(videoItem => (videoItem.IsEncrypted || videoItem.IsAsf || videoItem.IsMp4)))
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Needs a single selection. If that item is a video, it must not be encrypted.
        /// </summary>
        internal bool OpenCanExecute()
        {
            // Make sure that we can only execute Open if the file is not encrypted
            var result = SingleSelection;
            if (SelectedVaultItems != null && SelectedVaultItems.Count > 0)
            {
                VideoItem item = SelectedVaultItems[0] as VideoItem;
                if (item != null)
                {
                    result &= !item.IsEncrypted;
                }
            }

            return result;
        }

        /// <summary>
        /// Every selected item must be a VideoItem other than ASF or MP4. Encrypted videos are
        /// allowed.
        /// </summary>
        internal bool PackageCanExecute()
        {
            var result = false;
            List<VideoItem> videoItems = SelectedVaultItems.OfType<VideoItem>().ToList();
            if (videoItems.Count == SelectedVaultItems.Count)
            {
                result = videoItems.Count > 0;
                if (videoItems.Any(videoItem => (videoItem.IsAsf || videoItem.IsMp4)))
                {
                    result = false;
                }
            }

            return result;
        }

        internal bool PrintCanExecute()
        {
            // Don't allow folders printing.
            if (NonEmptySelection
                && DoesUserHavePriviledge
                && !SelectionContainsFolders)
            {
                return SelectedVaultItems.All(vaultItem => vaultItem.ItemType != VaultItem.VaultItemType.Video);
            }

            return false;
        }

        internal void ValidateFile()
        {
            // Only one validation runs at a time. A request made while m_videoItemBeingValidated
            // is set is ignored.
            if (SelectedVaultItems.Count > 0 && m_videoItemBeingValidated == null)
            {
                VideoItem videoItem = SelectedVaultItems[0] as VideoItem;
                if (videoItem == null)
                {
                    return;
                }

                IVideoFile video = videoItem.VideoData;
                if (video.Watermarked || video.UsesThirdPartyWatermarkingValidation)
                {
                    // Clear reader
                    if (m_g64Reader != null)
                    {
                        m_g64Reader.WatermarkValidationProgressUpdated -= OnWatermarkValidationProgressUpdated;
                        m_g64Reader.Dispose();
                        m_g64Reader = null;
                    }

                    m_videoItemBeingValidated = videoItem;
                    try
                    {
                        var filterG64 = new G64FileFilter(video, null);
                        m_g64Reader = new MediaReader(filterG64);
                        m_g64Reader.WatermarkValidationProgressUpdated += OnWatermarkValidationProgressUpdated;
                        // No timeout. Progress arrives through
                        // OnWatermarkValidationProgressUpdated and the result through
                        // OnWatermarkValidationCompleted.
                        m_g64Reader.BeginWatermarkValidation(OnWatermarkValidationCompleted, null, Timeout.Infinite);
                    }
                    catch (System.Exception ex)
                    {
                        UpdateWatermark(TLanguage.GetString(1307));
                        m_videoItemBeingValidated = null;
                        EmoMessageBox.ShowException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// VideoData is filled by the metadata pass, so for a given video this stays false until
        /// that pass has reached it.
        /// </summary>
        internal bool ValidateFileCanExecute()
        {
            if (SelectedVaultItems.Count == 1)
            {
                VideoItem videoItem = SelectedVaultItems[0] as VideoItem;
                if (videoItem != null)
                {
                    IVideoFile video = videoItem.VideoData;
                    if (video != null)
                    {
                        if (video.Watermarked || video.UsesThirdPartyWatermarkingValidation)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion Command implementations
        #region Private methods

        /// <summary>
        /// Check which video items can be converted according to their extensions.
        /// </summary>
        /// <param name="videoItems">Enumerable collection of videos.</param>
        /// <returns>Collection of items that can be converted.</returns>
        private static IList<string> GetFileConversions(IEnumerable<VideoItem> videoItems)
        {
            // An item can be converted only when it is not encrypted, not ASF and not MP4.
            var result = new List<string>();
            foreach (VideoItem item in videoItems)
            {
                if (!item.IsEncrypted && !item.IsAsf && !item.IsMp4)
                {
                    result.Add(item.FilePath);
                }
            }

            return result;
        }

        /// <summary>
        /// This function ask users whether to merge into the existing directory or not, also allows them to Cancel.
        /// </summary>
        private bool AskForDirectoryReplacementConfirmation(DirectoryInfo directory)
        {
            // The default answer is No. Anything but Yes, including Cancel, returns false.
            if (EmoMessageBox.Show(directory.Name + directory.Extension, TLanguage.GetString(10667),
               TLanguage.GetString(7223), TLanguage.GetString(9514),
               TLanguage.GetString(18), EmoMessageBoxImage.Question, EmoMessageBoxInput.No).Input == EmoMessageBoxInput.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function display a dialog asking for what the user wants to do with files with same Name in source and destination directories
        /// </summary>
        /// <returns>User confirmation</returns>
        private ReplacementConfirmationDlg.UserActions AskForFileReplacementConfirmation(FileInfo source, FileInfo dest, string newNameForMovedFile)
        {
            // A dialog closed without accepting maps to Cancel.
            using (var dlg = new ReplacementConfirmationDlg())
            {
                dlg.Owner = this.Workspace.ActiveMonitor.Window;
                dlg.Initialize(Workspace, source, dest, newNameForMovedFile, dest.Directory != null ? dest.Directory.Name : "", true);
                bool? extDlgResult = dlg.ShowDialog();
                if (extDlgResult == null || !extDlgResult.Value)
                {
                    return ReplacementConfirmationDlg.UserActions.Cancel;
                }
                return dlg.Action;
            }
        }

        /// <summary>
        /// Copy a directory to a destination directory, used when copying folders.
        /// We must not immediat complete after copying but also going into subdirectories too.
        /// </summary>
        private void CopyDirectory(DirectoryInfo dest, DirectoryInfo source)
        {
            // An existing destination is left untouched, so this never merges into an existing
            // folder.
            if (dest.Exists)
            {
                return;
            }

            dest.Create();
            // Copy all files from the source directory
            FileInfo[] files = source.GetFiles();
            foreach (FileInfo sourceFile in files)
            {
                string destPath = Path.Combine(dest.FullName, sourceFile.Name);
                sourceFile.CopyTo(destPath);
            }

            // Copy all subdirectories from the source directory by using recursion
            DirectoryInfo[] srceDirs = source.GetDirectories();
            foreach (DirectoryInfo sourceDir in srceDirs)
            {
                var destDir = new DirectoryInfo(Path.Combine(dest.FullName, sourceDir.Name));
                CopyDirectory(destDir, sourceDir);
            }
        }

        // In the internal list, a lot of objects are Created twice or Deleted twice because FileSystemWatcher
        // is not pure and work like the is minority or majority with false event or/and same events.
        // The function recognize it and ignore the duplicated events.
        private bool CreateVaultItemFromFile(string elemPath)
        {
            // Returns true when the path is recognized as a folder, image or video, even if the
            // search filter keeps it out of the list. Returns false for an empty path, an unknown
            // extension or an IOException.
            if (string.IsNullOrEmpty(elemPath))
            {
                return false;
            }

            FileSystemInfo info = new FileInfo(elemPath);

            VaultItem item;
            var name = Path.GetFileNameWithoutExtension(elemPath);
            if ((info.Extension == string.Empty) && info.Attributes.HasFlag(FileAttributes.Directory))
            {
                info = new DirectoryInfo(elemPath);
                item = new FolderItem(name, info.LastWriteTimeUtc, 0, elemPath);
                if (string.IsNullOrEmpty(m_currentSearchFilter) || item.Name.ToLower().Contains(m_currentSearchFilter))
                {
                    VaultItems.Add(item);
                }

                return true;
            }

            foreach (var extension in Enum.GetNames(typeof(SupportedImageExtensions)))
            {
                if (info.Extension == "." + extension)
                {
                    try
                    {
                        item = new SnapshotItem(name, info.LastWriteTimeUtc, ((FileInfo)info).Length, elemPath);
                        if (string.IsNullOrEmpty(m_currentSearchFilter) || item.Name.ToLower().Contains(m_currentSearchFilter))
                        {
                            VaultItems.Add(item);
                        }
                        return true;
                    }
                    catch (IOException)
                    {
                        // Usually thrown when we copy an Asf file that has no been converted.
                        // Canceling it here it is safe.
                        return false;
                    }
                }
            }

            foreach (var extension in m_supportedVideoExtension)
            {
                // Videos also require the file to exist when this runs.
                if (info.Exists && info.Extension == string.Format(".{0}", extension))
                {
                    try
                    {
                        item = new VideoItem(name, info.LastWriteTimeUtc, ((FileInfo)info).Length, elemPath, Workspace);
                        if (string.IsNullOrEmpty(m_currentSearchFilter) || item.Name.ToLower().Contains(m_currentSearchFilter))
                        {
                            VaultItems.Add(item);
                        }
                        return true;
                    }
                    catch (IOException)
                    {
                        // Usually thrown when we copy an Asf file that has no been converted.
                        // Canceling it here it is safe.
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Called when the user selects Decrypt command.
        /// </summary>
        private void Decrypt(IList<string> filePaths)
        {
            // Attached for this request only; OnDecryptionCompleted removes it.
            if (m_videoService != null)
            {
                // Register callback
                m_videoService.DecryptionCompleted += OnDecryptionCompleted;
                m_videoService.Decrypt(filePaths);
                m_isDecrypting = true;
            }
        }

        /// <summary>
        /// Paths are compared after normalization through FullName. Only the first match is
        /// removed.
        /// </summary>
        private bool DeleteVaultItemFromFile(string elemPath)
        {
            VaultItem vaultItemToDelete = null;
            foreach (VaultItem item in VaultItems)
            {
                // FIsrt, we reduce the search to only the type
                if (item.ItemType == VaultItem.VaultItemType.Folder)
                {
                    if (new DirectoryInfo(item.FilePath).FullName == new DirectoryInfo(elemPath).FullName)
                    {
                        vaultItemToDelete = item;
                        break;
                    }
                }
                else
                {
                    if (new FileInfo(item.FilePath).FullName == new FileInfo(elemPath).FullName)
                    {
                        vaultItemToDelete = item;
                        break;
                    }
                }
            }
            if (vaultItemToDelete != null)
            {
                VaultItems.Remove(vaultItemToDelete);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Invokes the "Encrypt files" command on a list of files
        /// </summary>
        private void Encrypt(IList<string> filePaths)
        {
            if (m_videoService != null)
            {
                // Register callback
                m_videoService.EncryptionCompleted += OnEncryptionCompleted;
                m_videoService.Encrypt(filePaths);
                m_isEncrypting = true;
            }
        }

        private Interop.Application GetOutlookApplication()
        {
            Interop.Application oOutlookApp = null;
            try
            {
                // If an OUTLOOK process is running, its registered instance is used. Otherwise a
                // new instance is created from the class id. Any failure returns null, and Email
                // then reports that no client is available.
                Process[] processes = Process.GetProcessesByName("OUTLOOK");
                if (processes.Length != 0)
                {
                    oOutlookApp = Marshal.GetActiveObject("Outlook.Application") as Interop.Application;
                }
                else
                {
                    const string appGuid = "0006F03A-0000-0000-C000-000000000046";
                    Type officeType = Marshal.GetTypeFromCLSID(new Guid(appGuid));
                    oOutlookApp = Activator.CreateInstance(officeType) as Interop.Application;
                }
            }
            catch
            {
                //ignore error, the method return null.
            }
            return oOutlookApp;
        }

        /// <summary>
        /// Example: a print area of 800×1000 at (20,30) and an image of 1600×1200 give ratios 0.5
        /// and 0.833. The ratio 0.5 is used, so x = 0 and y = (1000 - 600) / 2 = 200. The origin is
        /// then added, giving (20,230) with size 800×600.
        /// </summary>
        private Rect GetPrintRect(System.Windows.Rect printArea, Size imageSize)
        {
            // Compute scaling ratios.  Since printing matrix should be uniform, select the smaller ratio as the scaling ratio
            double x_ratio = printArea.Width / imageSize.Width;
            double y_ratio = printArea.Height / imageSize.Height;
            double ratio = Math.Min(x_ratio, y_ratio);

            // Find spacing needed to center image
            double x;
            double y;
            if (x_ratio == ratio)
            {
                x = 0;
                y = (printArea.Height - imageSize.Height * ratio) / 2;
            }
            else
            {
                x = (printArea.Width - imageSize.Width * ratio) / 2;
                y = 0;
            }

            // add the origin offset
            x += printArea.Left;
            y += printArea.Top;

            // Apply transformation matrix to imagesize and find resized size of image
            double width = imageSize.Width * ratio;
            double height = imageSize.Height * ratio;

            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Posted at Background priority, so the pass starts on the dispatcher thread rather than
        /// on the worker thread.
        /// </summary>
        private void HierarchicalDepthSearch(string text, DirectoryInfo currentDir)
        {
            // Let the dispatcher post this, so it's delegated properly
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => TaskEx.FireAndForget(PopulateVaultItems(text, currentDir.FullName, true))));
        }

        /// <summary>
        /// This is the main task called when a folder is selected, we populate all the items by spawning various Tasks.
        /// </summary>
        /// <param name="searchFilter"></param>
        /// <param name="currentDir"></param>
        /// <param name="recursive"></param>
        public async Task PopulateVaultItems(string searchFilter, string currentDir,  bool recursive = false)
        {
            // Without a filter the pass is never recursive, and the metadata lookup table starts
            // empty.
            if (string.IsNullOrEmpty(searchFilter))
            {
                m_dictItemsToUpdate.Clear();
                recursive = false;
            }

            // Only one population pass runs at a time. A second request does not queue its own
            // arguments. It sets the cancel flag and returns, and FinalizeResults of the running
            // pass then restarts from m_currentSearchFilter and m_currentFolder, so the latest
            // folder and filter win.
            if (m_threadRunning)
            {
                m_cancelThread = true;
                return;
            }

            IsUpdatingFiles = true;
            m_threadRunning = true;

            // Counts passes that have started and are not yet finalized. FinalizeResults
            // decrements it.
            m_threadInstances++;

            // The listing runs on a pool thread and pushes its results through Dispatcher.Invoke.
            // The code after the await continues on the caller's context.
            await Task.Run(() => UpdateVaultBackground(currentDir, searchFilter, recursive));

            // The count is taken after the pass. The completion event is raised only for a
            // non-empty result.
            ItemCount = VaultItems.Count;

            if (ItemCount > 0 )
            {
                VaultItemsRefreshCompleted?.Invoke(this, null);
            }
            
            // When all files update, remove the spinner
            FinalizeResults(recursive);
        }

        /// <summary>
        /// Main thread Called from PopulateVaultItems
        /// </summary>
        private void UpdateVaultBackground(string directory, string searchFilter, bool recursive)
        {
            // 1st We group everything by folder and add them, this way user can see them immediatly
            BuildFirstColumnResults(directory, searchFilter, recursive);

            // 2nd Once the Folders are done, we calculate the size then then enqueue the updates
            UpdateRemainingColumns(directory, searchFilter, recursive);
        }

        private void FinalizeResults(bool recursive)
        {
            // Balances the increment in PopulateVaultItems. m_threadRunning drops only when this
            // count reaches zero.
            m_threadInstances--;

            if (m_threadInstances == 0)
            {
                m_threadRunning = false;
            }

            // A cancelled pass restarts from the fields, not from the arguments it was given,
            // unless Dispose has set m_killThread. The spinner is cleared only when no pass is
            // left and none was cancelled.
            if (m_cancelThread)
            {
                m_cancelThread = false;
                if (!m_killThread)
                {
                    // We run in the main thread (Task.Factory) so no need to run this task async.
                    TaskEx.FireAndForget(PopulateVaultItems(m_currentSearchFilter, m_currentFolder, !string.IsNullOrEmpty(m_currentSearchFilter)));
                }
            }
            else if (!m_threadRunning)
            {
                // The spinner is cleared through the dispatcher at Background priority.
                var stopTask = new Action(StopSpinningBallsAnimation);
                Dispatcher.Invoke(stopTask, DispatcherPriority.Background);
            }
        }

        private void StopSpinningBallsAnimation()
        {
            IsUpdatingFiles = false;
        }

        /// <summary>
        /// This thread process and build a list of object to be updated. This is afterwards run in the UI main thread.
        /// </summary>
        private void UpdateRemainingColumns(string directory, string searchFilter, bool recursive)
        {
            var items = new List<VaultItemData>();
            var videoFiles = new List<VideoFile>();

            if (Directory.Exists(directory))
            {
                var fileList = EnumerateFiles(directory, recursive).ToList();
                while (fileList.Count > 0 && !m_cancelThread)
                {
                    if (m_cancelThread)
                    {
                        return;
                    }

                    videoFiles.Clear();
                    // Same batching as the first pass: 1000 files are handled as 400, 400 and 200.
                    // A cancel between batches stops the remaining ones.
                    var fileSubset = fileList.Take(UpdateThreshold).ToList();
                    fileList.RemoveRange(0, fileSubset.Count);

                    foreach (var filePath in fileSubset)
                    {
                        var name = Path.GetFileNameWithoutExtension(filePath);

                        if (string.IsNullOrEmpty(name))
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(searchFilter))
                        {
                            if (!name.ToLower().Contains(searchFilter))
                            {
                                continue;
                            }
                        }

                        // Only extensions in m_supportedUpdateVideoExtension are read here. Files
                        // ending in asf or asx are listed as videos but get no VideoData from this
                        // pass.
                        if (m_supportedUpdateVideoExtension.Any(extension => filePath.ToLowerInvariant().EndsWith(extension)))
                        {
                            try
                            {
                                // With the flag set to true the constructor can throw. A file that
                                // throws keeps its first-pass values.
                                videoFiles.Add(new VideoFile(filePath, true));
                            }
                            catch (Exception)
                            {
                                // Do nothing, skip invalid file
                            }
                        }

                        if (m_supportedImageExtension.Any(extension => filePath.ToLowerInvariant().EndsWith(extension)))
                        {
                            var info = new FileInfo(filePath) as FileSystemInfo;
                            var item = new VaultItemData(name, info.LastWriteTimeUtc, ((FileInfo)info).Length, filePath, VaultItem.VaultItemType.Snapshot);
                            items.Add(item);
                        }
                    }

                    // Process the bulk elements
                    Action action = delegate
                                    {
                                        // Given that all this happens in background, it might have changed since the call was enqueued
                                        foreach (VaultItemData itemData in items)
                                        {
                                            if (!m_dictItemsToUpdate.ContainsKey(itemData.Name))
                                            {
                                                continue;
                                            }
                                            if (m_cancelThread)
                                                return;

                                            foreach (VaultItem vaultItem in m_dictItemsToUpdate[itemData.Name])
                                            {
                                                if (vaultItem.FilePath != itemData.FilePath)
                                                {
                                                    continue;
                                                }
                                                vaultItem.Size = itemData.Size;
                                                vaultItem.DateModified = itemData.DateModified;
                                            }
                                        }

                                        foreach (var videoFile in videoFiles)
                                        {
                                            var name = Path.GetFileNameWithoutExtension(videoFile.FilePath);
                                            if (string.IsNullOrEmpty(name))
                                            {
                                                continue;
                                            }

                                            if (!m_dictItemsToUpdate.ContainsKey(name))
                                            {
                                                continue;
                                            }

                                            if (m_cancelThread)
                                                return;

                                            var vaultItems = m_dictItemsToUpdate[name] as List<VaultItem>;
                                            if (vaultItems != null)
                                            {
                                                foreach (VaultItem vaultItem in vaultItems)
                                                {
                                                    // A video is updated only if both its path and its
                                                    // write time still match the item built in the first
                                                    // pass. A file rewritten in between keeps its
                                                    // first-pass values.
                                                    if (vaultItem.DateModified == videoFile.LastFileWriteTime
                                                        && vaultItem.FilePath == videoFile.FilePath)
                                                    {
                                                        var videoItem = (VideoItem) vaultItem;
                                                        if (videoItem.VideoData == null)
                                                        {
                                                            // We give the full video data to the view model.
                                                            videoItem.VideoData = videoFile;
                                                        }

                                                        // IsEncrypted is read from the file only for files
                                                        // valid in the encrypted format. For any other file
                                                        // it keeps its current value.
                                                        if (VideoFile.IsValidEncryptedVideoFile(videoFile.FilePath))
                                                        {
                                                            videoItem.IsEncrypted = G64FileEncryptor.IsEncrypted(videoFile.FilePath);
                                                        }
                                                        // The watermark text takes one of three states:
                                                        // watermarked, third-party validation, or neither.
                                                        if (videoFile.Watermarked)
                                                        {
                                                            videoItem.Watermark = TLanguage.GetString(6894);
                                                        }
                                                        else if (videoFile.UsesThirdPartyWatermarkingValidation)
                                                        {
                                                            videoItem.Watermark = TLanguage.GetString(10671);
                                                        }
                                                        else
                                                        {
                                                            videoItem.Watermark = TLanguage.GetString(570);
                                                        }

                                                        // Length is recomputed from zero on each pass. A
                                                        // multi-source sequential archive sums its sequence
                                                        // lengths. Any other multi-source file takes its
                                                        // longest sequence. Example: sequences of 10 and 5
                                                        // minutes give 15 minutes when sequential and 10
                                                        // minutes otherwise.
                                                        videoItem.Length = TimeSpan.Zero;
                                                        if (videoFile.ArchiveType == Lantedor.Video.IO.G64xArchive.ArchiveType.Sequential)
                                                        {
                                                            if (videoFile.UniqueSources.Count(x => StreamingType.IsVideo(x.MediaType)) > 1
                                                                && !string.IsNullOrWhiteSpace(videoFile.SpecificData))
                                                            {
                                                                XmlTileRecording xmlTileRecording = XmlTileRecording.Deserialize(videoFile.SpecificData);
                                                                if (xmlTileRecording != null)
                                                                {
                                                                    foreach (XmlTileRecording.XmlSequence xmlSequence in xmlTileRecording.Sequences)
                                                                    {
                                                                        videoItem.Length += (xmlSequence.EndTime - xmlSequence.StartTime);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (videoFile.UniqueSources.Count(x => StreamingType.IsVideo(x.MediaType)) > 1
                                                                && !string.IsNullOrWhiteSpace(videoFile.SpecificData))
                                                        {
                                                            XmlMultiTileExportPackage xmlExportPackage = XmlMultiTileExportPackage.Deserialize(videoFile.SpecificData);
                                                            if (xmlExportPackage != null)
                                                            {
                                                                foreach (XmlMultiTileExportPackage.XmlExportSequence xmlSequence in xmlExportPackage.Sequences)
                                                                {
                                                                    TimeSpan length = xmlSequence.EndTime - xmlSequence.StartTime;
                                                                    if (length > videoItem.Length)
                                                                    {
                                                                        videoItem.Length = length;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Fallback for single-source files, or when the
                                                        // sequence data gave no length: end minus start. It
                                                        // applies only when neither bound is
                                                        // DateTime.MinValue or DateTime.MaxValue.
                                                        if (videoItem.Length == TimeSpan.Zero && IsValidDateTime(videoFile.EndTime) && IsValidDateTime(videoFile.StartTime))
                                                        {
                                                            videoItem.Length = videoFile.EndTime - videoFile.StartTime;
                                                        }

                                                        videoItem.Size = videoFile.FileSize;
                                                        videoItem.DateModified = videoFile.LastFileWriteTime;
                                                    }
                                                }
                                            }
                                        }

                                        items.Clear();
                                    };
                    // Synchronous call. The background thread waits until this batch is applied,
                    // so items and videoFiles can be cleared and refilled for the next batch.
                    Dispatcher.Invoke(action, DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Helper function to validate if a <see cref="DateTime"/> is a valid one.
        /// Valid DateTime are not <see cref="DateTime.MaxValue"/> or <see cref="DateTime.MinValue"/>.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private static bool IsValidDateTime(DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue)
            {
                return false;
            }

            if (dateTime == DateTime.MaxValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Thread that builds the first part of the vault items matrix (what folders are shown).
        /// </summary>
        private void BuildFirstColumnResults(string directory, string searchFilter, bool recursive)
        {
            var searching = !string.IsNullOrEmpty(searchFilter);

            // Build a list of items & entires to update them
            var items = new List<VaultItemData>();
            var videoFiles = new List<VideoFile>();

            if (Directory.Exists(directory))
            {
                // Process directories insides if not seaching (otherwise directories might confuse when looking for files)
                if (!searching)
                {
                    // Only when not searching, and only direct subfolders. Hidden and system
                    // folders are left out.
                    var subDirectories = Directory.EnumerateDirectories(directory);
                    foreach (var subDirectory in subDirectories)
                    {
                        var info = new DirectoryInfo(subDirectory);
                        if (CanDisplayDirectory(info))
                        {
                            var item = new VaultItemData(info.Name, info.LastWriteTimeUtc, 0, subDirectory, VaultItem.VaultItemType.Folder);
                            items.Add(item);
                        }
                    }
                }

                // Folders gathered above go to the UI with the first file batch. When there are no
                // files, they go with the extra call after the loop. Once a batch has been applied
                // the list is empty, so that extra call then only refreshes the count.
                var fileList = EnumerateFiles(directory, recursive).ToList();
                // Process files with exceptions, this operation is very expensive and can throw at random.
                // Only process items in a subset so we can notify the UI and user with some data
                while (fileList.Count > 0 && !m_cancelThread)
                {
                    if (m_cancelThread)
                    {
                        return;
                    }
                    videoFiles.Clear();
                    // Batches of UpdateThreshold items let the UI show partial results. Example:
                    // 1000 files go out as 400, 400 and 200, and the cancel flag is checked
                    // between batches.
                    var fileSubset = fileList.Take(UpdateThreshold).ToList();
                    fileList.RemoveRange(0, fileSubset.Count);

                    foreach (var filePath in fileSubset)
                    {
                        var name = Path.GetFileNameWithoutExtension(filePath);

                        if (string.IsNullOrEmpty(name))
                        {
                            continue;
                        }

                        // Skips files removed between the listing and this check.
                        if (!File.Exists(filePath))
                        {
                            continue;
                        }

                        // Rely on search rather than extensions
                        if (searching && !name.ToLower().Contains(searchFilter))
                        {
                            continue;
                        }

                        if (m_supportedVideoExtension.Any(extension =>
                        {
                            const string dot = ".";
                            var ext = dot + extension;
                            return Path.GetExtension(filePath).ToLowerInvariant().Equals(ext);
                        }))
                        {
                            // The first pass creates videos and snapshots with size 0 so they show
                            // up at once. UpdateRemainingColumns later sets the real size, date
                            // and video metadata through m_dictItemsToUpdate.
                            var item = new VaultItemData(filePath, File.GetLastWriteTimeUtc(filePath), VaultItem.VaultItemType.Video);
                            items.Add(item);
                        }

                        if (m_supportedImageExtension.Any(extension =>
                        {
                            const string dot = ".";
                            var ext = dot + extension;
                            return Path.GetExtension(filePath).ToLowerInvariant().Equals(ext);
                        }))
                        {
                            var item = new VaultItemData(filePath, File.GetLastWriteTimeUtc(filePath), VaultItem.VaultItemType.Snapshot);
                            items.Add(item);
                        }
                    }

                    // Push the items of this subset to the UI
                    Dispatcher.Invoke(ActionUpdateVaultItems(items), DispatcherPriority.Background);
                }

                // One additional call to process the remaining items not processed
                Dispatcher.Invoke(ActionUpdateVaultItems(items), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Lazily enumerates the files of a folder, optionally recursing into the displayable subfolders.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        private static IEnumerable<string> EnumerateFiles(string folder, bool recursive)
        {
            // Try to list every subdir. If some are bogus/will complain (cos of security perhaps), we ignore.
            IEnumerable<string> fileList = null;
            // Lazy and depth-first: a folder's files come before those of its subfolders. A folder
            // whose listing throws IOException is skipped, and hidden or system subfolders are not
            // entered.
            try
            {
                fileList = Directory.EnumerateFiles(folder);
            }
            catch (IOException)
            {
                // Do nothing, we're skipping problematic folders
            }
            if (fileList != null)
            {
                foreach (string filePath in fileList)
                {
                    yield return filePath;
                }
            }

            if (recursive)
            {
                IEnumerable<string> subdirList = null;
                try
                {
                    subdirList = Directory.EnumerateDirectories(folder);
                }
                catch (IOException)
                {
                    // Do nothing, we're skipping problematic folders
                }

                if (subdirList != null)
                {
                    foreach (string subdirPath in subdirList)
                    {
                        DirectoryInfo info = null;
                        // If the DirectoryInfo cannot be created, info stays null and
                        // CanDisplayDirectory rejects it.
                        try { info = new DirectoryInfo(subdirPath);}
                        catch (IOException){}
                        
                        if (!CanDisplayDirectory(info))
                        {
                            continue;
                        }

                        foreach (string filePath in EnumerateFiles(subdirPath, recursive))
                        {
                            yield return filePath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Helper function that updates vault items
        /// </summary>
        /// <param name="items">Items to process</param>
        private System.Action ActionUpdateVaultItems(List<VaultItemData> items)
        {
            return new Action(() =>
            {
                // The list is reversed, then sorted newest first with a stable sort, so items with
                // equal DateModified come out in reverse enumeration order. Example: a(t1), b(t2),
                // c(t2), with t2 the later time, comes out as c, b, a.
                items.Reverse();
                foreach (var itemData in items.OrderByDescending(p => p.DateModified).ToList())
                {
                    VaultItem vaultItem = null;

                    if (itemData.VaultItemType == VaultItem.VaultItemType.Folder)
                    {
                        if (m_cancelThread) return;
                        vaultItem = new FolderItem(itemData.Name, itemData.DateModified, 0, itemData.FilePath);
                    }
                    else if (itemData.VaultItemType == VaultItem.VaultItemType.Snapshot)
                    {
                        if (m_cancelThread) return;
                        vaultItem = new SnapshotItem(itemData.Name, itemData.DateModified, itemData.Size, itemData.FilePath);
                    }
                    else if (itemData.VaultItemType == VaultItem.VaultItemType.Video)
                    {
                        if (m_cancelThread) return;
                        vaultItem = new VideoItem(itemData.Name, itemData.DateModified, itemData.Size, itemData.FilePath);
                    }

                    if (vaultItem != null)
                    {
                        VaultItems.Add(vaultItem);
                    }

                    // The key is the name without its extension, so "cam1.png" and "cam1.g64"
                    // share one list. The metadata pass looks up these lists to fill in size, date
                    // and video data on the items created here.
                    if (!m_dictItemsToUpdate.ContainsKey(itemData.Name))
                    {
                        List<VaultItem> itemsList = new List<VaultItem>();
                        itemsList.Add(vaultItem);
                        m_dictItemsToUpdate.Add(itemData.Name, itemsList);
                    }
                    else
                    {
                        m_dictItemsToUpdate[itemData.Name].Add(vaultItem);
                    }
                }

                // The background thread reuses this same list for its next batch.
                // Dispatcher.Invoke waits for this action, so the list is empty again before more
                // items are added.
                items.Clear();
                UpdateItemCount();
            });
        }

        /// <summary>
        /// Keeps track of the elements that have been created, deleted, and renamed after the last Vault refresh.
        /// Apply them to the files attribute of the folder and refresh the UI.
        /// </summary>
        private void ProcessDirectoryElementsUpdates()
        {
            // Renames are applied first, then creations, then deletions.
            var createdList = new List<string>();
            var isVaultUpdated = false;

            // lock to make sure the renamed, created and deleted lists are processed atomically.
            lock (s_listLock)
            {
                // Process Renamed
                foreach (var elem in m_directoryElemsRenamed)
                {
                    // If the old or the new path is already listed, the rename replaces that item.
                    // Otherwise the new path is added as a new item, which covers a file created
                    // and then renamed before a timer tick.
                    bool itemAlreadyExist = false;
                    foreach (VaultItem vaultItem in VaultItems)
                    {
                        string vaultItemFilePath = vaultItem.FilePath;
                        if (vaultItemFilePath == elem.Key || vaultItemFilePath == elem.Value)
                        {
                            itemAlreadyExist = true;
                        }
                    }

                    if (itemAlreadyExist)
                    {
                        var success = RenameSnapshotFromFile(elem.Key, elem.Value);
                        isVaultUpdated |= success;
                    }
                    else
                    {
                        var success = CreateVaultItemFromFile(elem.Value);
                        isVaultUpdated |= success;
                    }
                }

                // Process Created
                foreach (var elem in m_directoryElemsCreated)
                {
                    // Files that are currently being exported or converted are left pending
                    // until the operation completes.

                    bool itemAlreadyExist = VaultItems.Any(vaultItem => vaultItem.FilePath.Equals(elem));

                    // Compared as full paths against the export target and every path being
                    // converted. Matching entries stay in m_directoryElemsCreated and are retried
                    // on a later call, such as the one from OnExportCompleted or
                    // OnConversionCompleted.
                    if (m_itemBeingExported != elem && m_itemBeingConverted.All(convertedItem => convertedItem != elem))
                    {
                        createdList.Add(elem); // For removal later

                        // Don't handle already existing files (rename create events can hit this)
                        if (!itemAlreadyExist)
                        {
                            var success = CreateVaultItemFromFile(elem);
                            isVaultUpdated |= success;
                        }
                    }
                }

                // Process Deleted
                foreach (var elem in m_directoryElemsDeleted)
                {
                    var success = DeleteVaultItemFromFile(elem);
                    isVaultUpdated |= success;
                }
            }

            // Remove created elements that we processed, so they are not iterated from the m_directoryElements
            foreach (var elem in createdList)
            {
                // Only processed creations leave the queue; held ones remain. This runs outside
                // the lock, after the queues have been walked.
                m_directoryElemsCreated.Remove(elem);
            }

            // Keep pending renames and deletions while an encryption is in progress
            if (m_videoService == null || !m_videoService.IsEncrypting)
            {
                // While encrypting, these two queues are kept and replayed on a later call.
                // Replaying an already applied rename or delete finds no matching item, and
                // nothing changes.
                m_directoryElemsRenamed.Clear();
                m_directoryElemsDeleted.Clear();
            }

            if (isVaultUpdated)
            {
                UpdateItemCount();
            }

            // In all cases update the breadcrumbs
            UpdateBreadCrumbs?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// The item type comes from the new path. A new path that is not a folder, supported image
        /// or supported video returns false and leaves the old item listed.
        /// </summary>
        private bool RenameSnapshotFromFile(string oldElemPath, string newElemPath)
        {
            VaultItem.VaultItemType itemType = VaultItem.VaultItemType.Unknown;

            FileInfo info = new FileInfo(newElemPath);
            var isDirectory = info.Attributes.HasFlag(FileAttributes.Directory);
            if (isDirectory)
            {
                itemType = VaultItem.VaultItemType.Folder;
            }
            else
            {
                foreach (var extension in Enum.GetNames(typeof(SupportedImageExtensions)))
                {
                    if (info.Extension == "." + extension)
                    {
                        itemType = VaultItem.VaultItemType.Snapshot;
                        break;
                    }
                }

                foreach (var extension in m_supportedVideoExtension)
                {
                    if (info.Extension == "." + extension)
                    {
                        itemType = VaultItem.VaultItemType.Video;
                    }
                }
            }

            if (itemType == VaultItem.VaultItemType.Unknown)
            {
                return false;
            }

            VaultItem delItem = null;
            foreach (VaultItem item in VaultItems)
            {
                if (oldElemPath == item.FilePath)
                {
                    delItem = item;
                    break;
                }
            }

            if (delItem == null)
            {
                return false;                
            }

            VaultItem addItem;
            if (itemType == VaultItem.VaultItemType.Folder)
            {
                addItem = new FolderItem(info.Name, info.LastWriteTimeUtc, 0, newElemPath);
            }
            else if (itemType == VaultItem.VaultItemType.Snapshot)
            {
                // The name is the file name with its extension text removed.
                addItem = new SnapshotItem(info.Name.Replace(info.Extension, string.Empty), info.LastWriteTimeUtc, info.Length, newElemPath);
            }
            else if (itemType == VaultItem.VaultItemType.Video)
            {
                addItem = new VideoItem(info.Name.Replace(info.Extension, string.Empty), info.LastWriteTimeUtc, info.Length, newElemPath, Workspace);
            }
            else
            {
                addItem = null;
            }

            if (addItem != null)
            {
                if (VaultItems.Contains(delItem))
                {
                    VaultItems.Remove(delItem);
                }

                // With an empty filter every name matches, so the renamed item is always listed.
                if (string.IsNullOrEmpty(m_currentSearchFilter) || addItem.Name.ToLower().Contains(m_currentSearchFilter))
                {
                    VaultItems.Add(addItem);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread and only schedules the search.
        /// </summary>
        private void SearcherBwOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            var arrayParams = doWorkEventArgs.Argument as object[];
            if (arrayParams != null)
            {
                var searchedText = arrayParams[0] as string;
                var rootFolder = arrayParams[1] as DirectoryInfo;
                HierarchicalDepthSearch(searchedText, rootFolder);
            }
        }

        private void SearcherBwOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            IsSearchCurrentlyRunning = false;
        }

        /// <summary>
        /// Enable the timer if not started and update its interval if already started.
        /// </summary>
        private void StartFilesUpdateTimer()
        {
            // Stopping and starting resets the interval, which pushes processing back until events
            // pause for 800 ms.
            if (m_isFilesUpdateTimerActive)
            {
                FilesUpdateTimer.Stop();
                FilesUpdateTimer.Start();
            }
            else
            {
                FilesUpdateTimer.Start();
                m_isFilesUpdateTimerActive = true;
            }
        }

        /// <summary>
        /// The list is replaced before searching. The worker only posts HierarchicalDepthSearch to
        /// the dispatcher, so IsSearchCurrentlyRunning can turn false before results arrive, while
        /// IsUpdatingFiles follows the population itself.
        /// </summary>
        private void StartSearch(object sender, EventArgs e)
        {
            m_searchStartDelayTimer.Stop();
            IsInSearchMode = true;
            NoElementsFoundMessage = TLanguage.GetString(5035);
            VaultItems = new ObservableCollection<VaultItem>();


            var directory = new DirectoryInfo(CurrentFolderPath);

            var backgroundSearch = new BackgroundWorker();
            var arguments = new object[] { m_currentSearchFilter, directory };
            backgroundSearch.DoWork += SearcherBwOnDoWork;
            backgroundSearch.RunWorkerAsync(arguments);
            backgroundSearch.RunWorkerCompleted += SearcherBwOnRunWorkerCompleted;
            IsSearchCurrentlyRunning = true;
        }

        private void StopFilesUpdateTimer()
        {
            FilesUpdateTimer.Stop();
            m_isFilesUpdateTimerActive = false;
        }

        /// <summary>
        /// The text shows the selected count only when something is selected.
        /// </summary>
        private void UpdateItemCount()
        {
            ItemCount = VaultItems.Count;
            IsCurrentFolderEmpty = (ItemCount == 0);

            string visibleText = string.Empty;
            if (SelectedItemCount > 0)
            {
                visibleText = string.Format(TLanguage.GetString(5223), ItemCount, SelectedItemCount);
            }
            else
            {
                visibleText = string.Format(TLanguage.GetString(4938), ItemCount);
            }

            ItemDetails = visibleText;
        }

        private void UpdateWatermark(string watermarkStatus)
        {
            // Captured now because OnWatermarkValidationCompleted clears the field right after
            // calling this, which can happen before the posted update runs.
            var itemToUpdate = m_videoItemBeingValidated;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (itemToUpdate != null)
                {
                    itemToUpdate.Watermark = watermarkStatus;
                }
            }));
        }

        private void ValidateEmailClient()
        {
            // First check HKEY_CLASSES_ROOT, because this is what is used to determine which application handles this file type.
            try
            {
                // OpenSubKey returns null when the key is missing. The resulting exception is
                // swallowed and the per-user key is checked next. The test for "OUTLOOK.EXE" is
                // case-sensitive.
                RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(@"mailto\shell\open\command");
                object command = registryKey.GetValue("");
                if (command != null)
                {
                    string commandString = command as string;
                    if (commandString != null && commandString.Contains("OUTLOOK.EXE"))
                    {
                        // Only ever set to true here. This method never clears an earlier true.
                        ValidEmailClient = true;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // If we didn't find it in the ClassesRoot key, check in the HK_USER,
            // because HKCR is actualy a merge of HKEY_LOCAL_MACHINE/Software/Classes/ and HKEY_CURRENT_USER/Software/Classes.
            // This is because the HK_USER overrides the local machine, so a user can specify wich program to use for this
            // file type, while at the same time the machine has a default for all users.
            if (!ValidEmailClient)
            {
                try
                {
                    RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\mailto\shell\open\command");
                    object command = registryKey.GetValue("");
                    if (command != null)
                    {
                        string commandString = command as string;
                        if (commandString != null && commandString.Contains("OUTLOOK.EXE"))
                        {
                            ValidEmailClient = true;
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        #endregion

        #region Nested types
        /// <summary>
        /// Lightweight description of a vault entry, gathered in background before the vault items are built.
        /// </summary>
        public class VaultItemData
        {
            public string Name;
            public DateTime DateModified;
            public long Size;
            public string FilePath;
            public VaultItem.VaultItemType VaultItemType;

            /// <summary>
            /// The name is the file name without its extension. Size starts at 0 and is filled in
            /// by the metadata pass.
            /// </summary>
            public VaultItemData(string path, DateTime lastWriteUTC, VaultItem.VaultItemType type)
            {
                Name = Path.GetFileNameWithoutExtension(path);
                DateModified = lastWriteUTC;
                Size = 0;
                FilePath = path;
                VaultItemType = type;
            }

            public VaultItemData(string name, DateTime dateModified, long size, string path, VaultItem.VaultItemType type)
            {
                Name = name;
                DateModified = dateModified;
                Size = size;
                FilePath = path;
                VaultItemType = type;
            }
        }
        #endregion
    }
}
