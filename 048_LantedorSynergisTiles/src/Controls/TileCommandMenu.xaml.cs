namespace Lantedor.Synergis.Tiles.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Epsilon.Common.Interfaces.Pages;
    using Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Common.Interfaces.Pages;
    using Lantedor.Synergis.Windows.Data.Converters;

    /// <summary>
    /// TileCommandMenu control
    /// </summary>
    public sealed partial class TileCommandMenu : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to -1. TileNumberToStringConverter adds one, so a stored 0 shows as "1" and the
        /// unset default shows as "0".
        /// </summary>
        public static readonly DependencyProperty TileNumberProperty = DependencyProperty.Register("TileNumber", typeof(int), typeof(TileCommandMenu), new PropertyMetadata(-1));
        public static readonly DependencyProperty IsTailingProperty = DependencyProperty.Register("IsTailing", typeof(bool), typeof(TileCommandMenu), new PropertyMetadata(false));
        public static readonly DependencyProperty IsTrackingProperty = DependencyProperty.Register("IsTracking", typeof(bool), typeof(TileCommandMenu), new PropertyMetadata(false));
        public static readonly DependencyProperty IsUnpackedTileProperty = DependencyProperty.Register("IsUnpackedTile", typeof(bool), typeof(TileCommandMenu), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ShowTileNumberProperty = DependencyProperty.Register("ShowTileNumber", typeof(bool), typeof(TileCommandMenu), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsAlarmArmedProperty = DependencyProperty.Register("IsAlarmArmed", typeof(bool), typeof(TileCommandMenu), new PropertyMetadata(false));
        #endregion
        #region Constructor, destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public TileCommandMenu()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the tile number.
        /// </summary>
        public int TileNumber
        {
            get { return (int)GetValue(TileNumberProperty); }
            set { SetValue(TileNumberProperty, value); }
        }

        /// <summary>
        /// Determines if the tile is tailing.
        /// </summary>
        public bool IsTailing
        {
            get { return (bool)GetValue(IsTailingProperty); }
            set { SetValue(IsTailingProperty, value); }
        }

        /// <summary>
        /// Determines if the tile is tracking.
        /// </summary>
        public bool IsTracking
        {
            get { return (bool)GetValue(IsTrackingProperty); }
            set { SetValue(IsTrackingProperty, value); }
        }

        /// <summary>
        /// Determines if the tile is armed for alarms.
        /// </summary>
        public bool IsAlarmArmed
        {
            get { return (bool)GetValue(IsAlarmArmedProperty); }
            set { SetValue(IsAlarmArmedProperty, value); }
        }

        /// <summary>
        /// Determines if the tile is unpacked.
        /// </summary>
        public bool IsUnpackedTile
        {
            get { return (bool)GetValue(IsUnpackedTileProperty); }
            set { SetValue(IsUnpackedTileProperty, value); }
        }

        /// <summary>
        /// Determines if the tile number is shown.
        /// </summary>
        public bool ShowTileNumber
        {
            get { return (bool)GetValue(ShowTileNumberProperty); }
            set { SetValue(ShowTileNumberProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the command menu control, binding the font size directly to the tile height.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="tile">The parent tile.</param>
        public void Initialize(IWorkspace workspace, Tile tile)
        {
            // With a null tile no binding is made, and the number keeps its default font size.
            if (tile != null)
            {
                // Update the size of the font based on the size of the tile.
                Binding binding = new Binding("ActualHeight");
                // Bound to the tile's ActualHeight, so the font size is recomputed on every tile
                // resize.
                binding.Source = tile;

                TileHeightToFontSizeConverter converter = new TileHeightToFontSizeConverter();
                binding.Converter = converter;

                // Setup the binding
                m_tileNumber.SetBinding(TextBlock.FontSizeProperty, binding);
            }
        }

        /// <summary>
        /// Called when the tile command menu was asked to be opened.
        /// NOTE: DON'T CHANGE PREVIEWMOUSEDOWN WITH PREVIEWMOUSEUP;
        ///       THE OPERATION HAS TO BE MADE TO THE TILE WHEN MOUSE DOWN IS RECEIVED (UI SMOOTHNESS)
        /// </summary>
        /// <param name="sender">Sender is the top-grid element</param>
        /// <param name="e">Event data</param>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Show the context menu from the parent tile.
            Tile currentTile = Tile.RetrieveTileFromVisualTree(this);
            // If no tile is found in the visual tree, nothing opens, but the event is still marked
            // handled below.
            if (currentTile != null)
            {
                currentTile.ShowContextMenu(true);
            }

            // Event handled, no need to propagate (this prevents bubbling down the event to the toplevel tile which leads to single clicks/double clicks)
            e.Handled = true;
        }        
        #endregion        

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

    }

    /// <summary>
    /// Converts an integer based tile number to a string based representation (+1 value and string value)
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    internal sealed class TileNumberToStringConverter : IValueConverter
    {
        /// <summary>
        /// Convert from value to target value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="typeTarget"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-int input, such as an unset binding value, yields null, which leaves the number
            // empty. For example, 4 becomes "5".
            if (value is int)
            {
                int tileNumber = (int) value;

                // Increment by one and return the value as a string
                tileNumber++;

                // Convert to string and return it
                return tileNumber.ToString();
            }
            return null;
        }

        /// <summary>
        /// Convert back the target value to source value.  Not supported here.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="typeTarget"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            // The number is display-only, so the binding is one-way.
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
