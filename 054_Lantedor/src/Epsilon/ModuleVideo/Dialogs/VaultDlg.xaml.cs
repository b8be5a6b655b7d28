namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    using Lantedor.Epsilon.Common.Data.Tasks;
    using Lantedor.Epsilon.Common.DragDrop;
    using Lantedor.Epsilon.ModuleVideo.Helpers;
    using Lantedor.Epsilon.ModuleVideo.Options;
    using Lantedor.Epsilon.ModuleVideo.Presenters;
    using Lantedor.Epsilon.ModuleVideo.Printing;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Metadata;
    using Lantedor.Platform.Windows.Controls.RemoteBrowser;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Define;
    using Lantedor.Synergis.Common.Interfaces.CE.RemoteEntities;
    using Lantedor.Synergis.Common.Interfaces.Notifications;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.Synergis.Windows.Data.Notifications;
    using Lantedor.Video.QuickPlay;
    using Lantedor.VideoSurveillance.Common;
    using Lantedor.VideoSurveillance.Interfaces.Video;
    using Lantedor.Windows.Controls;
    using Lantedor.Windows.Controls.DragDropManager;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for VaultDlg.xaml
    /// </summary>
    public partial class VaultDlg : WorkspaceWindow
    {
        #region Fields

        /// <summary>
        /// m_items
        /// </summary>
        private readonly ObservableCollection<MydirectoryInfo> m_items = new ObservableCollection<MydirectoryInfo>();

        /// <summary>
        /// The m_presenter
        /// </summary>
        private readonly VaultPresenter m_presenter = new VaultPresenter();

        /// <summary>
        /// m_minHorizontalDragDist
        /// </summary>
        private const long m_minHorizontalDragDist = 10;

        /// <summary>
        /// m_minVerticalDragDist
        /// </summary>
        private const long m_minVerticalDragDist = 5;

        /// <summary>
        /// m_listviewView
        /// </summary>
        private ViewBase m_listviewView;

        /// <summary>
        /// m_listviewItemPanelTemplate
        /// </summary>
        private ItemsPanelTemplate m_listviewItemPanelTemplate;

        /// <summary>
        /// The m_next element queue
        /// </summary>
        private List<DirectoryInfo> m_nextElementQueue;

        /// <summary>
        /// The m_previous element queue
        /// </summary>
        private List<DirectoryInfo> m_previousElementQueue;

        /// <summary>
        /// The m_numberOfPreviewFrames
        /// </summary>
        private const int m_numberOfPreviewFrames = 10;

        /// <summary>
        /// The m_previewFramesWidth
        /// </summary>
        private const int m_previewFramesWidth = 240;

        /// <summary>
        /// The m_list box dragdrop manager
        /// </summary>
        private ListBoxDragDropManager<VaultItem> m_listBoxdragDropManager;

        /// <summary>
        /// The m_popup
        /// </summary>
        private ModalPopup m_popup;

        /// <summary>
        /// The _audit view
        /// </summary>
        private AuditMetadataView m_auditView;

        /// <summary>
        /// The m_item to select
        /// </summary>
        private VaultItem m_itemToSelect;

        /// <summary>
        /// The m_sort parameter changed handler
        /// </summary>
        private EventHandler m_sortParameterChangedHandler;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Identifies the CurrentHoveredItem dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentHoveredItemProperty = DependencyProperty.Register("CurrentHoveredItem", typeof(ListViewItem), typeof(VaultDlg));

        /// <summary>
        /// Identifies the Popup dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupProperty = DependencyProperty.Register("Popup", typeof(Popup), typeof(VaultDlg));

        /// <summary>
        /// The vault root property
        /// </summary>
        public static readonly DependencyProperty VaultRootProperty = DependencyProperty.Register("VaultRoot", typeof(MydirectoryInfo), typeof(VaultDlg));

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this dialog closes automatically on log off.
        /// </summary>
        protected override bool AutoCloseOnLoggOff => false;

        /// <summary>
        /// Gets or sets the name of the current folder
        /// </summary>
        public string CurrentDirectoryPath
        {
            get => Presenter.CurrentFolderPath;

            set => Presenter.CurrentFolderPath = value;
        }

        /// <summary>
        /// Gets or sets the item currently hovered by the mouse
        /// </summary>
        public ListViewItem CurrentHoveredItem
        {
            get => (ListViewItem)GetValue(CurrentHoveredItemProperty);

            set => SetValue(CurrentHoveredItemProperty, value);
        }

        /// <summary>
        /// Gets the items composing the breadcrumbs
        /// </summary>
        public ObservableCollection<MydirectoryInfo> MyItems => m_items;

        /// <summary>
        /// Gets or sets the popup where metadata and audit informations are displayed
        /// </summary>
        public Popup Popup
        {
            get => (Popup)GetValue(PopupProperty);

            set => SetValue(PopupProperty, value);
        }

        /// <summary>
        /// Gets the view model of the dialog
        /// </summary>
        public VaultPresenter Presenter => m_presenter;

        /// <summary>
        /// Gets or sets vault root
        /// </summary>
        /// <value>The vault root.</value>
        public MydirectoryInfo VaultRoot
        {
            get => (MydirectoryInfo)GetValue(VaultRootProperty);

            set => SetValue(VaultRootProperty, value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VaultDlg"/> class.
        /// </summary>
        public VaultDlg()
        {
            InitializeComponent();
            m_menuItemView.DataContext = Presenter;
            m_menuItemSort.DataContext = Presenter;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Release the unmanaged resources
        /// </summary>
        /// <param name="disposing">Indicate wether this instance is being disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribe to events from presenter
            if (disposing && m_presenter != null)
            {
                // Presenter events are unhooked before it is disposed, so late events cannot reach
                // this window.
                m_presenter.UpdateBreadCrumbs -= OnUpdateBreadCrumbs;
                m_presenter.VaultItemsRefreshCompleted -= OnVaultItemsRefreshed;
                if (m_sortParameterChangedHandler != null)
                {
                    var sortParameterDpd = DependencyPropertyDescriptor.FromProperty(VaultPresenter.SortParameterProperty, typeof(VaultPresenter));
                    sortParameterDpd?.RemoveValueChanged(m_presenter, m_sortParameterChangedHandler);
                    m_sortParameterChangedHandler = null;
                }
                m_presenter.Dispose();
            }
            m_nextElementQueue = null;
            m_previousElementQueue = null;

            if (m_listBoxdragDropManager != null)
            {
                m_listBoxdragDropManager.BeforeDrag -= OnBeforeDrag;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the System.Windows.UIElement.PreviewKeyDown routed event.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Escape closes the metadata popup first and is consumed, so that it does not also
            // cancel and close the dialog.
            if (e.Key == Key.Escape && m_popup != null && m_popup.IsVisible)
            {
                m_popup.Close();
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        #endregion Protected functions

        #region Command handler

        /// <summary>
        /// Called when [button show metadata click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonShowMetadataClick(object sender, RoutedEventArgs e)
        {
            G64xAuditMetadata metaData = null;
            // Snapshots take precedence. A video's metadata is read only when the selection has no
            // snapshot.
            SnapshotItem snapshot = Presenter.SelectedVaultItems.OfType<SnapshotItem>().FirstOrDefault();

            if (snapshot != null)
            {
                // Check if there is metadata in the snapshot
                using (FileStream snapshotFilestream = new FileStream(snapshot.FilePath, FileMode.Open, FileAccess.Read))
                {
                    // The file stream stays open while the bitmap is used, because GDI+ reads from
                    // it lazily.
                    Bitmap snapshotBmp = new Bitmap(snapshotFilestream);

                    try
                    {
                        // Any failure to read or parse the embedded audit text yields null. The
                        // view is then shown with no metadata rather than the error reaching the
                        // user.
                        string imageMetaData = snapshotBmp.GetMetaValue(MetaProperty.G64xAuditMetadata, Path.GetExtension(snapshot.FilePath));
                        metaData = imageMetaData == null ? null : G64xAuditMetadata.Deserialize(imageMetaData);
                    }
                    catch
                    {
                        metaData = null;
                    }
                }
            }
            else
            {
                VideoItem videoItem = Presenter.SelectedVaultItems.OfType<VideoItem>().FirstOrDefault();
                if (videoItem != null)
                {
                    VideoFile videoFile = new VideoFile(videoItem.FilePath, false);

                    if (!string.IsNullOrEmpty(videoFile.Metadata))
                    {
                        metaData = G64xAuditMetadata.Deserialize(videoFile.Metadata);
                    }
                }
            }

            if (m_auditView == null)
            {
                m_auditView = new AuditMetadataView();
            }
            // The view and popup are created once and reused for every metadata request.
            m_auditView.Initialize(metaData);

            if (m_popup == null)
            {
                m_popup = new ModalPopup { Owner = this };
                m_popup.Initialize(Workspace);
            }

            m_popup.Content = m_auditView;
            m_popup.Show();
        }

        /// <summary>
        /// Called when [breadcrumbs selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBreadcrumbsSelectionChanged(object sender, RoutedEventArgs e)
        {
            MydirectoryInfo selectedDirectoryInfo = e.OriginalSource as MydirectoryInfo;

            if (selectedDirectoryInfo != null)
            {
                // The current folder is pushed onto the back history only when the history already
                // has more than one entry and its head is not the current folder. This avoids
                // pushing the same folder twice in a row.
                if (m_previousElementQueue.Count > 1 && CurrentDirectoryPath != m_previousElementQueue[0].FullName)
                {
                    m_previousElementQueue.Insert(0, new DirectoryInfo(m_presenter.CurrentFolderPath));
                }

                LoadDirectory(selectedDirectoryInfo.FullName);
            }
        }

        /// <summary>
        /// Called when [browse to file location].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBrowseToFileLocation(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                VaultItem vaultItem = element.DataContext as VaultItem;
                if (vaultItem != null)
                {
                    DirectoryInfo directory;
                    if (vaultItem.ItemType == VaultItem.VaultItemType.Folder)
                    {
                        // A folder result opens its parent, and a file result opens its containing
                        // directory. A folder at the drive root has no parent and is ignored.
                        directory = ((DirectoryInfo)vaultItem.GetInfo()).Parent;
                    }
                    else
                    {
                        directory = ((FileInfo)vaultItem.GetInfo()).Directory;
                    }

                    if (directory != null)
                    {
                        m_searchbox.Clear();
                        Presenter.IsInSearchMode = false;
                        // The item is remembered so it can be selected once the presenter reports
                        // that the target folder has refreshed. The search is cleared first so the
                        // full folder is listed.
                        m_itemToSelect = vaultItem;
                        LoadDirectory(directory.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Called when [vault items refreshed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnVaultItemsRefreshed(object sender, EventArgs e)
        {
            if (m_itemToSelect != null)
            {
                // Selection is done by name, since the refreshed folder holds new item instances.
                // The pending item is cleared after one use.
                SelectVaultItem(m_itemToSelect.Name);
                m_itemToSelect = null;
            }
        }

        /// <summary>
        /// Called when [button close click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Called when [button create new folder].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonCreateNewFolder(object sender, RoutedEventArgs e)
        {
            m_presenter.CreateNewFolder();
        }

        /// <summary>
        /// Called when [button open explorer click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonOpenExplorerClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = m_list.SelectedValue as VaultItem;

            m_presenter.OpenExplorer(selectedItem == null ? m_presenter.CurrentFolderPath : selectedItem.FilePath);
        }

        /// <summary>
        /// Called when [command convert video can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandConvertVideoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.ConvertVideoCanExecute();
        }

        /// <summary>
        /// Called when [command convert video executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandConvertVideoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.ConvertVideo();
        }

        /// <summary>
        /// Called when [command decrypt file can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDecryptFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.DecryptFilesCanExecute();
        }

        /// <summary>
        /// Called when [command decrypt file executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDecryptFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.DecryptFiles();
        }

        /// <summary>
        /// Called when [command delete can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.NonEmptySelection;
        }

        /// <summary>
        /// Called when [command delete executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.DeleteVaultItems();
        }

        /// <summary>
        /// Called when [command email can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandEmailCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.EmailCanExecute();
        }

        /// <summary>
        /// Called when [command email executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandEmailExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.Email();
        }

        /// <summary>
        /// Called when [command encrypt file can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandEncryptFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.EncryptFilesCanExecute();
        }

        /// <summary>
        /// Called when [command encrypt file executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandEncryptFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.EncryptFiles();
        }

        /// <summary>
        /// Called when [command open file can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandOpenFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.OpenCanExecute();
        }

        /// <summary>
        /// Called when [command open file executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandOpenFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_presenter.SingleSelection)
            {
                Open(m_presenter.SelectedVaultItems[0]);
            }
        }

        /// <summary>
        /// Called when [command edit can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.EditCanExecute();
        }

        /// <summary>
        /// Called when [command edit executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_presenter.SingleSelection)
            {
                m_presenter.Edit();
            }
        }

        /// <summary>
        /// Called when [command package can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandPackageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.PackageCanExecute();
        }

        /// <summary>
        /// Called when [command package executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandPackageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            PackageVideoFiles();
        }

        /// <summary>
        /// Called when [command print can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandPrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.PrintCanExecute();
        }

        /// <summary>
        /// Called when [command print executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandPrintExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.Print();
        }

        /// <summary>
        /// Called when [command rename can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandRenameCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.SingleSelection;
        }

        /// <summary>
        /// Called when [command rename executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandRenameExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.Rename();
        }

        /// <summary>
        /// Called when [command validate file can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandValidateFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.ValidateFileCanExecute();
        }

        /// <summary>
        /// Called when [command validate file executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandValidateFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.ValidateFile();
        }

        /// <summary>
        /// Called when [item holder preview key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnItemHolderPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                PreviousDirectory();
            }
        }

        /// <summary>
        /// Called when [list box preview key pressed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnListBoxPreviewKeyPressed(object sender, KeyEventArgs e)
        {
            if (m_list == null)
            {
                return;
            }

            if (e.Key == Key.F2)
            {
                if (m_presenter.SingleSelection)
                {
                    m_presenter.Rename();
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Delete)
            {
                m_presenter.DeleteVaultItems();
                e.Handled = true;
            }
            else if (e.Key == Key.C && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // true copies and false cuts, as Ctrl+C and Ctrl+X.
                m_presenter.CopySelectedItemsToBuffer(true);
            }
            else if (e.Key == Key.X && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                m_presenter.CopySelectedItemsToBuffer(false);
            }
            else if (e.Key == Key.V && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                m_presenter.PasteItemsFromBuffer();
            }
        }

        /// <summary>
        /// Called when [list box selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_presenter.OnVaultItemSelectionChanged(m_list.SelectedItems);

            // The menu entry is visible for any snapshot or for videos with the .g64x extension.
            // The comparison is case-sensitive. Whether it is enabled is a separate rule from the
            // presenter.
            m_showPropsButton.Visibility = m_presenter.SelectedVaultItems.OfType<SnapshotItem>().Any() ||
                                           m_presenter.SelectedVaultItems.OfType<VideoItem>().Any(v => Path.GetExtension(v.FilePath) == ".g64x")
                ? Visibility.Visible
                : Visibility.Collapsed;

            m_showPropsButton.IsEnabled = m_presenter.CanShowMetadata;
        }

        /// <summary>
        /// Called when [list view drag over].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void OnListViewDragOver(object sender, DragEventArgs e)
        {
            var listViewItem = sender as FrameworkElement;
            if (sender != null && listViewItem != null)
            {
                VaultItem vaultItem = listViewItem.DataContext as VaultItem;
                // Only folders accept drops, and only when CanDrop passes. The event is always
                // marked handled, so the list's own drag logic does not override the effect.
                e.Effects = vaultItem != null && vaultItem.ItemType == VaultItem.VaultItemType.Folder && CanDrop(e, vaultItem)
                    ? DragDropEffects.Move
                    : DragDropEffects.None;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called when [list view item drag enter].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void OnListViewItemDragEnter(object sender, DragEventArgs e)
        {
            var listViewItem = sender as FrameworkElement;
            if (sender != null && listViewItem != null)
            {
                VaultItem vaultItem = listViewItem.DataContext as VaultItem;
                e.Effects = vaultItem != null && vaultItem.ItemType == VaultItem.VaultItemType.Folder && CanDrop(e, vaultItem)
                    ? DragDropEffects.Move
                    : DragDropEffects.None;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called when [list view item drop].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void OnListViewItemDrop(object sender, DragEventArgs e)
        {
            var listViewItem = sender as FrameworkElement;
            var sourceList = new List<string>();

            if (sender != null && listViewItem != null)
            {
                var targetVaultItem = listViewItem.DataContext as VaultItem;
                if (targetVaultItem != null)
                {
                    var targetDirectory = new DirectoryInfo(targetVaultItem.FilePath);
                    targetDirectory.Refresh();
                    // Only an existing target folder accepts a drop. Any other payload or target
                    // leaves the drop ignored.
                    if (targetDirectory.Exists && e.Data.GetDataPresent(typeof(List<string>)))
                    {
                        sourceList = e.Data.GetData(typeof(List<string>)) as List<string>;
                    }
                    else if (targetDirectory.Exists && e.Data.GetDataPresent(typeof(string)))
                    {
                        var item = e.Data.GetData(typeof(string)) as string;

                        if (item != null)
                        {
                            sourceList.Add(item);
                        }
                    }
                    else
                    {
                        // Something not Usefull was dropped
                        return;
                    }
                    var currentSelectedItem = string.Empty;

                    try
                    {
                        foreach (var item in sourceList)
                        {
                            currentSelectedItem = item;

                            // Whether to move a folder or a file is decided from the current
                            // selection, not from each dragged path. So every path is treated the
                            // same way as the selection.
                            if (Presenter.SelectionContainsFolders)
                            {
                                var sourceDirectory = new DirectoryInfo(item);
                                string subFolderDestination = Path.Combine(targetDirectory.FullName, sourceDirectory.Name);
                                var destinationDirectory = new DirectoryInfo(subFolderDestination);
                                // A folder whose name is free at the destination is moved as a
                                // whole. If a folder with that name already exists, the two are
                                // merged through the presenter instead.
                                if (sourceDirectory.Exists && !destinationDirectory.Exists)
                                {
                                    sourceDirectory.MoveTo(subFolderDestination);
                                }
                                else if (sourceDirectory.Exists && destinationDirectory.Exists)
                                {
                                    m_presenter.CombineDirectories(destinationDirectory, sourceDirectory, false);
                                }
                            }
                            else
                            {
                                FileHelper.TryToMoveFile(Workspace, targetDirectory.FullName, item, false);
                            }
                        }
                    }
                    catch (IOException)
                    {
                        // The first IOException stops the remaining moves and reports the path
                        // that failed. Items moved before it stay moved.
                        EmoMessageBox.Show(TLanguage.GetString(222), string.Format(TLanguage.GetString(10665), currentSelectedItem), TLanguage.GetString(2322),
                                      EmoMessageBoxImage.Exclamation, null);
                    }
                }
            }
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SynchBreadcrumb();
        }

        /// <summary>
        /// Called when [menu sort by clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnMenuSortByClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                // Resetting to Other first forces a value change even when the same sort entry is
                // clicked again, so the SortParameter change handler registered in Initialize
                // always reruns SortThumnbails.
                Presenter.SortParameter = SortParameter.Other;
                // The menu Tag holds a SortParameter value set through x:Static, so this cast
                // relies on every Sort by menu entry keeping such a Tag.
                Presenter.SortParameter = (SortParameter)element.Tag;
            }
        }

        /// <summary>
        /// Called when [menu view clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnMenuViewClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                // The Tag is the icon scale. 0 means the details grid and 0.5, 1, 2 and 3 mean
                // icon sizes. If parsing fails, scale stays 0 and the details view is shown.
                double.TryParse(element.Tag.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out double scale);

                // Resetting to Other first makes choosing the same view twice still raise a
                // change. A Tag that matches none of the listed scales leaves the view type at
                // Other.
                Presenter.CurrentViewType = ViewType.Other;

                if (scale.Equals(0)) //Details
                {
                    Presenter.CurrentViewType = ViewType.Details;
                }
                else if (scale.Equals(0.5)) //SmallIcon
                {
                    Presenter.CurrentViewType = ViewType.SmallIcon;
                }
                else if (scale.Equals(1)) //MediumIcon
                {
                    Presenter.CurrentViewType = ViewType.MediumIcon;
                }
                else if (scale.Equals(2)) //LargeIcon
                {
                    Presenter.CurrentViewType = ViewType.LargeIcon;
                }
                else if (scale.Equals(3))//ExtraLargeIcon
                {
                    Presenter.CurrentViewType = ViewType.ExtraLargeIcon;
                }

                if (scale == 0)
                {
                    ActivateDetailsListView();
                }
                else
                {
                    ActivateThumbnailListView();
                }
                Presenter.IsListDisplayVisible = scale == 0;
                Presenter.Scale = scale;
            }
        }

        /// <summary>
        /// Called when [mouse down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.XButton1)
            {
                //Back button
                PreviousDirectory();
                e.Handled = true;
            }

            if (e.ChangedButton == MouseButton.XButton2)
            {
                //Forward button
                NextDirectory();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when [search requested].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSearchRequested(object sender, EventArgs e)
        {
            SearchTextbox search = sender as SearchTextbox;

            if (search != null && search.Text != null)
            {
                // The search text is lowercased before it is passed on. Clearing the filter also
                // triggers a search with the empty text.
                m_presenter.Search(search.Text.ToLower());
            }
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the listView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnSortableListeViewDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item == null)
            {
                return;
            }

            VaultItem vaultItem = item.DataContext as VaultItem;
            if (vaultItem != null)
            {
                Open(vaultItem);
            }
        }

        /// <summary>
        /// Activates the details list view.
        /// </summary>
        private void ActivateDetailsListView()
        {
            m_list.ItemContainerStyle = Resources["ListViewItemWithPopupStyle"] as Style;
            // This restores the panel and grid captured at the end of Initialize. If they were
            // never captured, the list is left with no View.
            m_list.ItemsPanel = m_listviewItemPanelTemplate;
            m_list.View = m_listviewView;

        }

        /// <summary>
        /// Activates the thumbnail (normal) list view
        /// </summary>
        private void ActivateThumbnailListView()
        {
            m_list.ItemContainerStyle = Resources["SortableListViewItemStyle"] as Style;
            m_list.ItemTemplate = Resources["VaultItemTemplate"] as DataTemplate;
            m_list.ItemsPanel = Resources["SortableListViewItemPanel"] as ItemsPanelTemplate;

            //Save current ListView
            if (m_list.View != null)
            {
                // The GridView is saved before View is cleared, so ActivateDetailsListView can
                // restore it later. Skipping a null View keeps a second thumbnail switch from
                // overwriting the saved grid.
                m_listviewView = m_list.View;
            }
            // Clearing View is what makes the ItemsPanel and ItemTemplate set above take effect. A
            // GridView would ignore them.
            m_list.View = null;
        }

        /// <summary>
        /// The SortThumnbails
        /// </summary>
        private void SortThumnbails()
        {
            // When SortParameter is Other, the existing sort order is left as it is. The menu
            // handler passes through Other briefly, so that intermediate state must not rebuild
            // the sort.
            if (Presenter.SortParameter == SortParameter.Other) //If it needs to be ordered by one-by-one thumbnail.
            {
                return;
            }

            m_presenter.ValidateSnapshotsExist();

            SortDescription sortDescription = new SortDescription();
            SortDescription folderSortDescription = new SortDescription("IsFolder", ListSortDirection.Descending); // folder first

            switch (Presenter.SortParameter)
            {
                case SortParameter.Name:
                    sortDescription = new SortDescription("Name", ListSortDirection.Ascending);
                    break;

                case SortParameter.Date:
                    sortDescription = new SortDescription("DateModified", ListSortDirection.Descending);
                    break;

                case SortParameter.Size:
                    sortDescription = new SortDescription("Size", ListSortDirection.Descending);
                    break;
            }

            // IsFolder descending is always the first key, so folders stay above files whatever
            // the second key is. Name sorts ascending, while Date and Size sort descending.
            m_list.Items.SortDescriptions.Clear();
            m_list.Items.SortDescriptions.Add(folderSortDescription);
            m_list.Items.SortDescriptions.Add(sortDescription);
        }

        /// <summary>
        /// Called when [update bread crumbs].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="routedEventArgs">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUpdateBreadCrumbs(object sender, RoutedEventArgs routedEventArgs)
        {
            SynchBreadcrumb();
        }

        /// <summary>
        /// Called when [vault item mouse double click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnVaultItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                VaultItem vaultItem = element.DataContext as VaultItem;
                if (vaultItem != null)
                {
                    Open(vaultItem);
                }
            }
        }

        /// <summary>
        /// Called when [vault view preview mouse up].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void OnVaultViewPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // The context menu is opened by hand at the mouse position with the presenter as
                // its data context, because it is a resource and is not attached to the list.
                m_menuAdvanced.Placement = PlacementMode.MousePoint;
                m_menuAdvanced.PlacementTarget = e.OriginalSource as FrameworkElement;
                m_menuAdvanced.DataContext = Presenter;
                m_menuAdvanced.IsOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when [list sorting changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SortingEventArgs"/> instance containing the event data.</param>
        private void OnListSortingChanged(object sender, Lantedor.Windows.Controls.SortingEventArgs e)
        {
            var dataView = CollectionViewSource.GetDefaultView(m_list.ItemsSource);
            if (dataView != null)
            {
                // The column-click sort replaces the menu sort but keeps folders first. The column
                // name from the event must match a property name on the items.
                dataView.SortDescriptions.Clear();

                // Add intelligent Sorting (to get folders first)
                dataView.SortDescriptions.Add(new SortDescription("IsFolder", ListSortDirection.Descending));

                // Add another sort that will actually sort the view based on the column you clicked.
                dataView.SortDescriptions.Add(new SortDescription(e.SortBy, e.Direction));

                // Refresh the view to reflect the sort description changes.
                dataView.Refresh();
            }
        }

        #endregion Command handler

        #region Public methods

        /// <summary>
        /// Initializes this instance
        /// </summary>
        /// <param name="workspace">The workspace owner of this dialog box</param>
        public override void Initialize(Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);

            //Init the vault root
            CurrentDirectoryPath = GetVaultRootDirectoryPath();

            //Init the presenter
            m_presenter.Initialize(workspace, CurrentDirectoryPath);

            // SortParameter is a dependency property on the presenter. Watching it means any
            // change, whether from the menu or elsewhere, triggers SortThumnbails.
            var sortParameterDpd = DependencyPropertyDescriptor.FromProperty(VaultPresenter.SortParameterProperty, typeof(VaultPresenter));
            if (sortParameterDpd != null)
            {
                m_sortParameterChangedHandler = (sender, args) => SortThumnbails();
                sortParameterDpd.AddValueChanged(m_presenter, m_sortParameterChangedHandler);
            }

            DateTimeToStringConverter converter = Resources["DateTimeToStringConverter"] as DateTimeToStringConverter;

            if (converter != null)
            {
                converter.TimeZoneService = Workspace.Services.Get<ITimeZoneService>();
            }

            // The initial sort is applied here, because no change event has fired yet.
            SortThumnbails();

            // The history lists are created only here. Navigation handlers that run before
            // Initialize would hit null lists.
            m_nextElementQueue = new List<DirectoryInfo>();
            m_previousElementQueue = new List<DirectoryInfo>();

            m_listBoxdragDropManager = new ListBoxDragDropManager<VaultItem>(m_list);
            m_listBoxdragDropManager.Enabled = true;
            m_listBoxdragDropManager.AllowsMultipleSelection = true;
            m_listBoxdragDropManager.ShowDragAdorner = true;
            SubscribeListBoxDragDropManager();

            // Subscribe to presenter events
            m_presenter.UpdateBreadCrumbs += OnUpdateBreadCrumbs;
            m_presenter.VaultItemsRefreshCompleted += OnVaultItemsRefreshed;

            // The designer grid and panel are captured here, after the XAML is loaded, so the
            // details view can be restored after switching to thumbnails.
            m_listviewView = m_list.View;
            m_listviewItemPanelTemplate = m_list.ItemsPanel;
        }

        /// <summary>
        /// Subscribes to the ListBoxdragDropManager events.
        /// </summary>
        private void SubscribeListBoxDragDropManager()
        {
            m_listBoxdragDropManager.BeforeDrag += OnBeforeDrag;
        }

        /// <summary>
        /// Loads the directory.
        /// </summary>
        /// <param name="folderPath"> the target path</param>
        public void LoadDirectory(string folderPath)
        {
            try
            {
                m_presenter.LoadFolderContent(folderPath);
                // The path is stored only after the presenter has loaded the folder without
                // throwing. A failed load keeps the previous folder as current.
                CurrentDirectoryPath = folderPath;
                SynchBreadcrumb();
            }
            catch (IOException)
            {
                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(6643),
                                                                               System.Windows.Forms.MessageBoxIcon.Hand));
            }
            catch (UnauthorizedAccessException) //happens when trying to access C:\Inetpub\wwwroot
            {
                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(6643),
                                                                               System.Windows.Forms.MessageBoxIcon.Hand));
            }
        }

        /// <summary>
        /// Goes to the next entry in the directory path
        /// </summary>
        public void NextDirectory()
        {
            // Navigation happens only if the head entry still exists on disk. A stale entry blocks
            // forward navigation until the history changes.
            if (m_nextElementQueue.Count != 0 && m_nextElementQueue[0].Exists)
            {
                // The current folder is pushed onto the other history before loading. The head is
                // removed only after LoadDirectory, because the load reads it first. If the load
                // fails, the head is still dropped.
                m_previousElementQueue.Insert(0, new DirectoryInfo(CurrentDirectoryPath));
                LoadDirectory(m_nextElementQueue[0].FullName);
                m_nextElementQueue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Returns to the previous entry in the path.
        /// </summary>
        public void PreviousDirectory()
        {
            if (m_previousElementQueue.Count != 0 && m_previousElementQueue[0].Exists)
            {
                m_nextElementQueue.Insert(0, new DirectoryInfo(CurrentDirectoryPath));
                LoadDirectory(m_previousElementQueue[0].FullName);
                m_previousElementQueue.RemoveAt(0);
            }

            // The breadcrumb is resynced even when nothing was popped, so it always reflects the
            // current path.
            SynchBreadcrumb();
        }

        /// <summary>
        /// Selects the vault item.
        /// </summary>
        /// <param name="selection">item to select</param>
        public void SelectVaultItem(string selection)
        {
            VaultItem toSelect = m_presenter.VaultItemFromName(selection);

            if (toSelect != null)
            {
                m_list.SelectedItems.Clear();

                // Only for details view
                if (Presenter.IsListDisplayVisible)
                {
                    m_list.SelectedItems.Add(toSelect);
                }

                m_list.ScrollIntoView(toSelect);
                Presenter.SelectItem(toSelect);
                // Command availability depends on the presenter selection, so the CanExecute
                // checks are asked to run again.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion

        #region Drag And Drop

        /// <summary>
        /// Called when [before drag].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="cancel">The cancel.</param>
        /// <returns>Returns sender drag object</returns>
        protected object OnBeforeDrag(object source, out bool cancel)
        {
            cancel = false;

            // Only a list of vault items becomes drag data. Any other source returns null.
            if (source is List<VaultItem>)
            {
                // Extract all selected VaultItems.FilePath to a list
                List<string> selectedPaths = (source as List<VaultItem>).Select(vaultItem => vaultItem.FilePath).ToList();

                // Return first element only to avoid bugs
                if (selectedPaths != null && selectedPaths.Count == 1)
                {
                    // A single selection is dragged as a plain string path, and several are
                    // dragged as a List of strings. The drop and CanDrop handlers accept both
                    // forms.
                    return selectedPaths[0];
                }
                return selectedPaths;
            }

            // No directory and no file
            return null;
        }

        #endregion Drag and Drop

        #region Private methods

        /// <summary>
        /// Returns the vault root directory path
        /// </summary>
        /// <returns>Returns the vault's root path</returns>
        private string GetVaultRootDirectoryPath()
        {
            var path = VaultOptionsPage.DefaultVaultPath;

            var options = Workspace.Options["Vault"];
            if (options != null)
            {
                var optionsPath = (string)options["SnapshotFolder"];
                // The configured folder is used only if it is non-empty and already exists.
                // Otherwise the default path is used and created below.
                if (!string.IsNullOrEmpty(optionsPath) && Directory.Exists(optionsPath))
                {
                    path = optionsPath;
                }
            }

            //Create vault's directory if it doesn't exist
            DirectoryInfo rootDirectory = new DirectoryInfo(path);
            if (!rootDirectory.Exists)
            {
                rootDirectory.Create();
            }

            //Save vault root directory in this
            VaultRoot = new MydirectoryInfo(rootDirectory);

            return path;
        }
        /// <summary>
        /// Opens the specified vault item.
        /// </summary>
        /// <param name="item"> the target item </param>
        private void Open(VaultItem item)
        {
            VideoItem videoItem = item as VideoItem;

            if (videoItem != null && Workspace != null)
            {
                if (videoItem.IsEncrypted)
                {
                    // An encrypted video is not played directly. Opening it runs the presenter's
                    // decrypt flow for the selection instead, and only when decryption is allowed.
                    if (m_presenter.DecryptFilesCanExecute())
                    {
                        m_presenter.DecryptFiles();
                    }
                }
                else
                {
                    videoItem.Open(Workspace);
                }
            }
            else
            {
                item.Open();
                if (item.ItemType == VaultItem.VaultItemType.Folder)
                {
                    // Opening a folder starts a new branch of history, so the forward entries are
                    // discarded.
                    m_previousElementQueue.Insert(0, new DirectoryInfo(m_presenter.CurrentFolderPath));
                    m_nextElementQueue.Clear();
                    LoadDirectory(item.FilePath);
                }
            }
        }

        /// <summary>
        /// Packages the video files.
        /// </summary>
        private void PackageVideoFiles()
        {
            using (var packagePrintDialog = new PackageVideoFilesDlg())
            {
                packagePrintDialog.Initialize(Workspace);

                foreach (var item in Presenter.SelectedVaultItems)
                {
                    packagePrintDialog.SelectedVideoFiles.Add(item.FilePath);
                }

                packagePrintDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Synchronizes the breadcrumb's textual values with the items of the directory path
        /// </summary>
        private void SynchBreadcrumb()
        {
            List<object> directoryTrail = new List<object>();

            List<object> vaultRootDirectoryTrail = new List<object>();

            DirectoryInfo directoryInfo = new DirectoryInfo(CurrentDirectoryPath);
            directoryTrail.Add(directoryInfo);

            // This collects every ancestor of the current folder up to the drive root.
            while (directoryInfo.Parent != null)
            {
                directoryInfo = directoryInfo.Parent;
                directoryTrail.Add(directoryInfo);
            }

            // This re-reads the options and creates the root directory if it is missing, each time
            // the breadcrumb syncs. It also resets VaultRoot.
            DirectoryInfo vaultRootdirectoryInfo = new DirectoryInfo(GetVaultRootDirectoryPath());
            vaultRootDirectoryTrail.Add(vaultRootdirectoryInfo);

            while (vaultRootdirectoryInfo != null && vaultRootdirectoryInfo.Parent != null)
            {
                vaultRootDirectoryTrail.Add(vaultRootdirectoryInfo.Parent);
                vaultRootdirectoryInfo = vaultRootdirectoryInfo.Parent;
            }

            // The vault root and all of its ancestors are removed, so the breadcrumb shows only
            // levels below the root. Comparison is by exact FullName string, so a difference in
            // case or a trailing separator is not matched.
            List<object> filteredPath = directoryTrail.FindAll(o1 =>
            {
                DirectoryInfo di1 = o1 as DirectoryInfo;
                return (!vaultRootDirectoryTrail.Exists(o2 =>
                {
                    DirectoryInfo di2 = o2 as DirectoryInfo;
                    return di1.FullName == di2.FullName;
                }));
            });

            // The trail was built from the leaf upward, so it is reversed to run from the top
            // level down.
            filteredPath.Reverse();

            m_items.Clear();

            foreach (var item in filteredPath)
            {
                try
                {
                    // Any folder whose info throws an IOException is left out of the breadcrumb
                    // instead of aborting the sync.
                    m_items.Add(new MydirectoryInfo((DirectoryInfo)item));
                }
                catch (IOException)
                {
                }
            }

            if (m_items.Count > 0)
            {
                m_breadcrumb.GoToRange(new List<object>(m_items));
            }
            else
            {
                // When the current folder is the vault root itself, the trail is empty and the
                // breadcrumb goes to its root.
                m_breadcrumb.GoToRoot();
            }
        }

        /// <summary>
        /// Called when [mouse wheel].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseWheelEventArgs" /> instance containing the event data.</param>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                ViewType currentViewType;

                var viewTypes = Enum.GetValues(typeof(ViewType));
                // The view type is derived from the scale by doubling it, so ViewType values must
                // be 0 to 6 in the same order as the scales. For example, a scale of 1.5 gives 3,
                // and going one step up gives 4, which is a scale of 2.
                var index = Array.IndexOf(viewTypes, (ViewType)Convert.ToInt32(Presenter.Scale * 2));

                if (e.Delta > 0)
                {
                    // The upper bound is Length - 2, so the wheel never steps onto the last enum
                    // value. This keeps it on Other, which the menu handler also uses and which
                    // has no scale.
                    if (index < viewTypes.Length - 2)
                    {
                        currentViewType = (ViewType)viewTypes.GetValue(++index);
                        // The inverse mapping from view type to scale: a ViewType value of 4 gives
                        // a scale of 2.0.
                        Presenter.Scale = (int)currentViewType / 2d;
                        Presenter.CurrentViewType = currentViewType;
                    }
                }
                else
                {
                    if (index > 0)
                    {
                        currentViewType = (ViewType)viewTypes.GetValue(--index);
                        Presenter.Scale = (int)currentViewType / 2d;
                        Presenter.CurrentViewType = currentViewType;
                    }
                }

                // The details grid is used only at scale 0. Every other scale switches to the
                // wrap-panel thumbnail layout.
                Presenter.IsListDisplayVisible = Presenter.Scale == 0;
                if (Presenter.IsListDisplayVisible)
                {
                    ActivateDetailsListView();
                }
                else
                {
                    ActivateThumbnailListView();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Determines whether this instance [can drop] the specified item.
        /// </summary>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        /// <param name="item">The item.</param>
        /// <returns>
        /// <c>true</c> if this instance [can drop] the specified item; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDrop(DragEventArgs e, VaultItem item)
        {
            if (item != null)
            {
                if (e.Data.GetDataPresent(typeof(List<string>)))
                {
                    var sourceList = e.Data.GetData(typeof(List<string>)) as List<string>;
                    if (sourceList != null)
                    {
                        // A folder cannot be a drop target for itself. Dropping is refused if any
                        // dragged path equals the target's path.
                        return sourceList.All(x => x != item.FilePath);
                    }
                }
                else if (e.Data.GetDataPresent(typeof(string)))
                {
                    var source = e.Data.GetData(typeof(string)) as string;
                    if (source != null)
                    {
                        return source != item.FilePath;
                    }
                }
            }
            return false;
        }

        #endregion Private Methods
    }
}
