using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Interaction logic for VideoStatusDisplay.xaml
    /// </summary>
    /// <remarks>
    /// ThreadSafety: Public methods are not thread safe, since they can add or remove controls from Visual Tree, all calls
    /// have to be made from the UI thread.
    /// </remarks>
    public partial class VideoStatusDisplay : UserControl, IWorkspaceExtension
    {
        
        /// <summary>
        /// Caps the status list; once a 51st item is added, the oldest is dropped so at most 50
        /// stay visible.
        /// </summary>
        private const int MaxItemCount = 50;

        /// <summary>
        /// stores the current tab view
        /// </summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Store the settings toggle button state.
        /// </summary>
        public static readonly DependencyProperty CanShowStreamStatusProperty = DependencyProperty.Register("CanShowStreamStatus", typeof(Boolean), typeof(VideoStatusDisplay));

        /// <summary>
        /// Store the settings toggle button state.
        /// </summary>
        public bool CanShowStreamStatus
        {
            get { return (bool)GetValue(CanShowStreamStatusProperty); }
            set { SetValue(CanShowStreamStatusProperty, value); }
        }

        #region Dependency properties
        /// <summary>
        /// Store the status item.
        /// </summary>
        public static readonly DependencyProperty StatusItemsProperty = DependencyProperty.Register("StatusItems", typeof(ReadOnlyObservableCollection<VideoStatusItem>), typeof(VideoStatusDisplay));

        /// <summary>
        /// Store the status item.
        /// </summary>
        public ReadOnlyObservableCollection<VideoStatusItem> StatusItems
        {
            get
            {
                return (ReadOnlyObservableCollection<VideoStatusItem>)GetValue(StatusItemsProperty);
            }
            set
            {
                SetValue(StatusItemsProperty, value);
            }
        }

        /// <summary>
        /// Store the flag to indicate that the video redirection status can be shown.
        /// </summary>
        public static readonly DependencyProperty RedirectionStatusSupportedProperty = DependencyProperty.Register(
            "RedirectionStatusSupported", typeof(bool), typeof(VideoStatusDisplay), new PropertyMetadata(false));

        /// <summary>
        /// Store the flag to indicate that the video redirection status can be shown.
        /// </summary>
        public bool RedirectionStatusSupported
        {
            get
            {
                return (bool)GetValue(RedirectionStatusSupportedProperty);
            }
            set
            {
                SetValue(RedirectionStatusSupportedProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Private field for <see cref="StatusItems"/>
        /// </summary>
        private readonly ObservableCollection<VideoStatusItem> m_statusItems = new ObservableCollection<VideoStatusItem>();

        /// <summary>
        /// Event raised by pressing the toggle stream status button.
        /// </summary>
        public event EventHandler ToggleStatusExecuted;

        /// <summary>
        /// Event raised by pressing the toggle stream status button.
        /// </summary>
        public event EventHandler ToggleRedirectionStatusExecuted;

        /// <summary>
        /// Initializes a new instance of the VideoStatusDisplay class.
        /// </summary>
        public VideoStatusDisplay()
        {
            InitializeComponent();

            // Only the read-only wrapper is exposed, so bound views can observe but never alter
            // the list; all changes go through AddStatus and ClearStatusList.
            StatusItems = new ReadOnlyObservableCollection<VideoStatusItem>(m_statusItems);
        }

        /// <summary>
        /// Initializes the <see cref="IWorkspaceExtension"/>.
        /// </summary>
        /// <param name="workspace">The <see cref="Workspace"/> to associate with this <see cref="IWorkspaceExtension"/>.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // Only the first workspace is kept; later Initialize calls are ignored.
            if (Workspace != null)
              return;
            
            // The cast throws if the workspace does not implement the Epsilon workspace interface.
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;                 
        }

        /// <summary>
        /// Show the specified state in the display list.
        /// </summary>
        /// <param name="text">The display text.</param>
        /// <param name="isStatusInProgress">Is the status still in progress?</param>
        public void AddStatus(string text, bool isStatusInProgress)
        {
            AddStatus(text, isStatusInProgress, string.Empty);
        }

        /// <summary>
        /// Show the specified state in the display list.
        /// </summary>
        /// <param name="text">The display text.</param>
        /// <param name="isStatusInProgress">Is the status still in progress?</param>
        /// <param name="help">Display help text</param>
        public void AddStatus(string text, bool isStatusInProgress, string help)
        {
            // Reset the state of the previous item
            if (m_statusItems.Count > 0)
            {
                // Only the latest entry keeps its InProgress or Done state; older entries are
                // demoted so the converters show them as finished in white with no help button.
                m_statusItems[m_statusItems.Count - 1].State = VideoStatusState.Previous;
            }

            // Add new state
            m_statusItems.Add(new VideoStatusItem(isStatusInProgress ? VideoStatusState.InProgress : VideoStatusState.Done, text, help));

            // Enforce max item count by removing old items
            if (m_statusItems.Count > MaxItemCount)
            {
                // Trimming runs after the add, so the count reaches 51 momentarily before dropping
                // back to 50.
                m_statusItems.RemoveAt(0);
            }

            // Always ensure that the latest status added is visible.
            m_scrollViewer.ScrollToEnd();
        }

        /// <summary>
        /// Clear the video status display list.
        /// </summary>
        public void ClearStatusList()
        {
            m_statusItems.Clear();
        }

        /// <summary>
        /// Called when the user presses the toggle status button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event argument.</param>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            if (ToggleStatusExecuted != null)
            {
                ToggleStatusExecuted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Called when the user presses the redirection status button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event argument.</param>
        private void OnButtonRedirectionStatusClicked(object sender, RoutedEventArgs e)
        {
            if (ToggleRedirectionStatusExecuted != null)
            {
                ToggleRedirectionStatusExecuted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Called when the user presses and item help button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event argument.</param>
        private void OnButtonHelpClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button != null)
            {
                // The help button sits inside the item template, so its DataContext is the status
                // item that was clicked.
                var item = button.DataContext as VideoStatusItem;
                if (item != null)
                {
                    var popup = new Popup();
                    popup.Child = new VideoStatusHelp(item.Text, item.Help);
                    popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                    // StaysOpen false lets the popup close itself when the user clicks elsewhere,
                    // so no reference is kept to close it.
                    popup.StaysOpen = false;
                    popup.AllowsTransparency = true;
                    popup.IsOpen = true;
                    // Marked handled so the click does not bubble further up the visual tree.
                    e.Handled = true;
                }
            }
        }
    }

    /// <summary>
    /// Converter from VideoStatusState to ImageSource,
    /// </summary>
    internal sealed class VideoStatusStateToImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert the ConnectionStatus value to the right ImageSource
        /// </summary>
        /// <param name="value">Expected to be a VideoStatusState</param>
        /// <param name="targetType">ImageSource</param>
        /// <param name="parameter">Ignored</param>
        /// <param name="culture">CultureInfo.CurrentCulture</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VideoStatusState)
            {
                var status = (VideoStatusState)value;
                switch (status)
                {
                    // Previous and Done items show the accepted icon; only the current InProgress
                    // item shows the wait icon.
                    case VideoStatusState.Previous:
                    case VideoStatusState.Done:
                        return ImageProvider.GetImageSource(Images.SmallImage.Accepted);
                    case VideoStatusState.InProgress:
                        return ImageProvider.GetImageSource(Images.SmallImage.Wait);
                }
            }
            return null;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Converter from VideoStatusState to Foreground.
    /// </summary>
    internal sealed class VideoStatusStateToForegroundConverter : IValueConverter
    {
        /// <summary>
        /// Convert the ConnectionStatus value to the right foreground
        /// </summary>
        /// <param name="value">Expected to be a VideoStatusState</param>
        /// <param name="targetType">ImageSource</param>
        /// <param name="parameter">Ignored</param>
        /// <param name="culture">CultureInfo.CurrentCulture</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VideoStatusState)
            {
                var status = (VideoStatusState)value;
                switch (status)
                {
                    case VideoStatusState.InProgress:
                    case VideoStatusState.Done:
                        return Brushes.LimeGreen;
                    case VideoStatusState.Previous:
                        return Brushes.White;
                }
            }
            return Brushes.White;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Converter from VideoStatusState to Visibility.
    /// </summary>
    internal sealed class VideoStatusStateToHelpVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Convert the ConnectionStatus value to the right visibility
        /// </summary>
        /// <param name="value">Expected to be a VideoStatusState</param>
        /// <param name="targetType">ImageSource</param>
        /// <param name="parameter">Ignored</param>
        /// <param name="culture">CultureInfo.CurrentCulture</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Help is offered only for the in-progress item, so it disappears once the item is
            // demoted to Previous.
            if (value is VideoStatusState && (VideoStatusState)value == VideoStatusState.InProgress)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    
}
