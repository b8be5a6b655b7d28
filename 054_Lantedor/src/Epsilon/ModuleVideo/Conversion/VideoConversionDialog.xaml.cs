/*
 * Shows the video file conversions held by a conversion service, lets the user cancel or remove
 * the selected entries, and opens Explorer on a converted file when the user double-clicks it.
 * After construction, Initialize must be called. It connects the presenter to the service, binds
 * the list to the service's collection, and restores the window geometry and column widths from
 * the "Export" options. On close, those values are written back, and the presenter detaches from
 * the service events. The Cancel and Clear commands are enabled according to the states of the
 * selected items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    /// <summary>
    /// Interaction logic for VideoConversionDialog.xaml
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class VideoConversionDialog : WorkspaceWindow
    {
        #region Attributes
        
        /// <summary>
        /// Set once the presenter has been disposed, so later Dispose(true) calls skip it.
        /// </summary>
        private bool m_isDisposed;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets or sets the view model for this dialog.
        /// </summary>
        public VideoConversionDialogPresenter Presenter { get; set; }

        #endregion Properties

        #region Life cycle
        
        /// <summary>
        /// Constructor
        /// </summary>
        public VideoConversionDialog()
        {
            // Created before InitializeComponent so it already exists when the markup loads; it
            // has no service until Initialize runs.
            Presenter = new VideoConversionDialogPresenter();
            InitializeComponent();
        }
        
        /// <summary>
        /// Releases resources
        /// </summary>
        /// <param name="disposing">Indicates the method is called from the Dispose method.</param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed on every call; only the disposing path releases the
            // presenter.
            base.Dispose(disposing);
            if (disposing && !m_isDisposed)
            {
                if (Presenter != null)
                {
                    Presenter.Dispose();
                }

                m_isDisposed = true;
            }
        }
        
        /// <summary>
        /// Perform unitialization when closing
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // The size and position are saved first, while the window still has them. Dispose then
            // detaches the presenter from the service events.
            SaveDialogProperties();
            Dispose();
            base.OnClosed(e);
        }
        
        private void OnButtonCloseClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
        
        private void OnCommandCancelCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // CanExecute starts out false, so an empty selection, or one with no Waiting or
            // Started item, leaves Cancel disabled.
            foreach (IVideoFileConversion item in m_lvConversions.SelectedItems)
            {
                if (item.State == VideoConversionState.Waiting || item.State == VideoConversionState.Started)
                {
                    e.CanExecute = true;
                    break;
                }
            }
        }

        private void OnCommandCancelExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            CancelSelectedItems();
        }
        
        private void OnCommandClearCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Clear needs a non-empty selection with no active item. For example, selecting one
            // finished item and one Started item disables it.
            e.CanExecute = m_lvConversions.SelectedItems.Count > 0;

            foreach (IVideoFileConversion item in m_lvConversions.SelectedItems)
            {
                if (item.State == VideoConversionState.Started || item.State == VideoConversionState.Waiting)
                {
                    e.CanExecute = false;
                    break;
                }
            }
        }

        private void OnCommandClearExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ClearSelectedItems();
        }
        
        private void OnListViewConversionsMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (m_lvConversions.SelectedItem != null)
            {
                string path = (m_lvConversions.SelectedItem as IVideoFileConversion).FilePath;
                // If the file is not on disk, the double-click does nothing.
                if (!File.Exists(path))
                {
                    return;
                }

                // Explorer's /select switch opens the containing folder with the file highlighted.
                Process.Start("explorer.exe", "/select, " + path);
            }
        }
        
        #endregion Life cycle

        #region Methods

        /// <summary>
        /// Initialize the dialog
        /// </summary>
        /// <param name="workspace">Workspace</param>
        /// <param name="conversionService">Video Conversion Service.</param>
        public void Initialize(IWorkspace workspace, IVideoConversionService conversionService)
        {
            // This runs before LoadDialogProperties, which reads Workspace.Options at the end.
            Initialize(workspace);
            InitializeConverters();

            Presenter.Initialize(conversionService);
            // The list shows the service's own collection, so conversions added or changed by the
            // service appear without copying.
            m_lvConversions.ItemsSource = Presenter.FileConversions;

            // This is done last, after the presenter and the list are set up.
            LoadDialogProperties();
        }

        
        /// <summary>
        /// Cancel the selected items in the ListView.
        /// </summary>
        private void CancelSelectedItems()
        {
            // Only Waiting or Started items are passed on. For example, selecting three items of
            // which one is Started cancels just that one.
            var conversionsToCancel = new List<IVideoFileConversion>();

            foreach (IVideoFileConversion item in m_lvConversions.SelectedItems)
            {
                if (item.State == VideoConversionState.Started || item.State == VideoConversionState.Waiting)
                {
                    conversionsToCancel.Add(item);
                }
            }

            Presenter.CancelConversions(conversionsToCancel);
        }
        
        /// <summary>
        /// Remove the selected items in the ListView.
        /// </summary>
        private void ClearSelectedItems()
        {
            // The selection is copied into a separate list so the presenter gets a snapshot rather
            // than the live selection, which changes as items are removed.
            var conversionsToClear = new List<IVideoFileConversion>();
            foreach (IVideoFileConversion item in m_lvConversions.SelectedItems)
            {
                conversionsToClear.Add(item);
            }
            
            Presenter.ClearConversions(conversionsToClear);
        }

        /// <summary>
        /// Initialize value converters.
        /// </summary>
        private void InitializeConverters()
        {
            // If the key is missing or holds another type, the as-cast yields null and the
            // converter is left as declared.
            var durationConverter = Resources["TimeSpanToStringConverter"] as Synergis.Windows.Data.Converters.TimeSpanToStringConverter;
            if (durationConverter != null)
            {
                // Durations are shown without a days part.
                durationConverter.IncludeDays = false;
            }
        }
        
        /// <summary>
        /// Load the dialog properties.
        /// </summary>
        private void LoadDialogProperties()
        {
            // Manual placement makes the restored Top and Left values take effect instead of a
            // computed startup position.
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            IOptionsExtension optionsExtension = Workspace.Options["Export"];
            if (optionsExtension != null)
            {
                // Each stored value is unboxed as a double, so every key read here must hold a
                // double.
                Width  = (double)optionsExtension["ConversionDialogWidth"];
                Height = (double)optionsExtension["ConversionDialogHeight"];
                Top    = (double)optionsExtension["ConversionDialogTop"];
                Left   = (double)optionsExtension["ConversionDialogLeft"];

                m_gvcDestinationFolder.Width = (double)optionsExtension["DestinationFolderColumnWidth"];
                m_gvcDuration.Width          = (double)optionsExtension["DurationColumnWidth"];
                m_gvcFileSize.Width          = (double)optionsExtension["FileSizeColumnWidth"];
                m_gvcProgress.Width          = (double)optionsExtension["ProgressionColumnWidth"];
                m_gvcSourceFile.Width        = (double)optionsExtension["SourceFileColumnWidth"];
                m_gvcSourcePath.Width        = (double)optionsExtension["SourcePathColumnWidth"];
                m_gvcStatus.Width            = (double)optionsExtension["StatusColumnWidth"];
            }
        }

        /// <summary>
        /// Save the dialog properties.
        /// </summary>
        private void SaveDialogProperties()
        {
            IOptionsExtension optionsExtension = Workspace.Options["Export"];
            if (optionsExtension != null)
            {
                // The rendered size is stored, and it is read back as Width and Height on the next
                // load.
                optionsExtension["ConversionDialogWidth"] = ActualWidth;
                optionsExtension["ConversionDialogHeight"] = ActualHeight;
                optionsExtension["ConversionDialogTop"] = Top;
                optionsExtension["ConversionDialogLeft"] = Left;

                optionsExtension["DestinationFolderColumnWidth"] = m_gvcDestinationFolder.Width;
                optionsExtension["DurationColumnWidth"]          = m_gvcDuration.Width;
                optionsExtension["FileSizeColumnWidth"]          = m_gvcFileSize.Width;
                optionsExtension["ProgressionColumnWidth"]       = m_gvcProgress.Width;
                optionsExtension["SourceFileColumnWidth"]        = m_gvcSourceFile.Width;
                optionsExtension["SourcePathColumnWidth"]        = m_gvcSourcePath.Width;
                optionsExtension["StatusColumnWidth"]            = m_gvcStatus.Width;
                
                // All eleven values are written before the single Save call.
                optionsExtension.Save();
            }
        }
        #endregion Methods
    }
}
