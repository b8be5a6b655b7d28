/*
 * A WPF control that shows a PTZ camera's live pan, tilt and zoom and lets the user send absolute
 * or relative moves and set-zero commands. Initialize picks the first proxied PTZ stream for the
 * client network and passes it to a PtzCoordinatesManager built in the constructor with this
 * control's Dispatcher. It then subscribes to the manager's coordinate events, which are formatted
 * into string properties for binding. Button handlers forward the dial values to the manager and
 * turn an ArgumentOutOfRangeException into a localized warning, and Dispose is the only place that
 * unsubscribes and releases the manager. The file also holds a multi-value converter that prepends
 * true to two doubles and delegates, and a directory node that builds its filtered subtree
 * recursively.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration;
using Lantedor.Media;
using Lantedor.Media.Events;
using Lantedor.Platform.Controls;
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.StreamManagement;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Options;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    /// <summary>
    /// Page that allow a supervised PTZ to know the coordinates of his pan, tilt and zoom.
    /// </summary>
    public partial class PtzCoordinatesDlg : UserControl, IDisposable
    {
        #region Constants
        /// <summary>
        /// Passed as the first integer argument of ControlPtz for SetZeroPanTilt: the
        /// restore-default button sends PtzReset there, while the use-current button sends
        /// PtzNoReset in both positions.
        /// </summary>
        const int PtzReset = 1;
        const int PtzNoReset = 0;
        #endregion
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public PtzCoordinatesDlg()
        {
            InitializeComponent();

            // The manager is created here, before Initialize, so the field can stay readonly; it
            // receives this control's Dispatcher.
            m_coordinatesManager = new PtzCoordinatesManager(Dispatcher);
            // Follows the current culture, so right-to-left languages mirror the layout.
            FlowDirection = TLanguage.CultureFlowDirection;
        }
        #endregion
        #region Implementation of IDisposable
        /// <summary>
        /// Unsubscribe to callback event and dispose the coordinate manager.
        /// </summary>
        public void Dispose()
        {
            // The public Dispose always passes true, so the unsubscribe and manager disposal in
            // Dispose(bool) run on every call.
            Dispose(true);
        }
        /// <summary>
        /// Unsubscribe to callback event and dispose the coordinate manager.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching the handler before disposing the manager stops coordinate events from
                // updating this control once it is released.
                m_coordinatesManager.CoordinatesReceived -= OnCoordinatesManagerCoordinatesReceived;
                m_coordinatesManager.Dispose();
            }
        }
        #endregion
        #region Dependency Properties
        /// <summary>
        /// CalibrationPresenter DP
        /// </summary>
        public static readonly DependencyProperty CalibrationPresenterProperty = DependencyProperty.Register("CalibrationPresenter", typeof(AbsolutePtzCalibrationPresenter), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(null));

        /// <summary>
        /// ChangePanProperty DP
        /// </summary>
        public static readonly DependencyProperty ChangePanProperty = DependencyProperty.Register("ChangePan", typeof(double), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(0d));

        /// <summary>
        /// ChangeTiltProperty DP
        /// </summary>
        public static readonly DependencyProperty ChangeTiltProperty = DependencyProperty.Register("ChangeTilt", typeof(double), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(0d));

        /// <summary>
        /// ChangeZoomProperty DP
        /// </summary>
        public static readonly DependencyProperty ChangeZoomProperty = DependencyProperty.Register("ChangeZoom", typeof(double), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(1d));

        /// <summary>
        /// CurrentPanProperty DP
        /// </summary>
        public static readonly DependencyProperty CurrentPanProperty = DependencyProperty.Register("CurrentPan", typeof(string), typeof(PtzCoordinatesDlg), new UIPropertyMetadata("0.00"));

        /// <summary>
        /// CurrentTiltProperty DP
        /// </summary>
        public static readonly DependencyProperty CurrentTiltProperty = DependencyProperty.Register("CurrentTilt", typeof(string), typeof(PtzCoordinatesDlg), new UIPropertyMetadata("0.00"));

        /// <summary>
        /// CurrentZoomProperty DP
        /// </summary>
        public static readonly DependencyProperty CurrentZoomProperty = DependencyProperty.Register("CurrentZoom", typeof(string), typeof(PtzCoordinatesDlg), new UIPropertyMetadata("0.0000"));

        /// <summary>
        /// MoveAbsoluteSupportedProperty DP
        /// </summary>
        public static readonly DependencyProperty MoveAbsoluteSupportedProperty = DependencyProperty.Register("MoveAbsoluteSupported", typeof(bool), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(false));

        /// <summary>
        /// MoveRelativeSupportedProperty DP
        /// </summary>
        public static readonly DependencyProperty MoveRelativeSupportedProperty = DependencyProperty.Register("MoveRelativeSupported", typeof(bool), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(false));

        /// <summary>
        /// SetZeroSupportedProperty DP
        /// </summary>
        public static readonly DependencyProperty SetZeroSupportedProperty = DependencyProperty.Register("SetZeroSupported", typeof(bool), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(false));

        /// <summary>
        /// IsShowingCoordinateEditionProperty DP
        /// </summary>
        public static readonly DependencyProperty IsShowingCoordinateEditionProperty = DependencyProperty.Register("IsShowingCoordinateEdition", typeof(bool), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(false));


        /// <summary>
        /// InCoortinatesCalibrationModeProperty DP
        /// </summary>
        public static readonly DependencyProperty InCoortinatesCalibrationModeProperty = DependencyProperty.Register("InCoortinatesCalibrationMode", typeof(bool), typeof(PtzCoordinatesDlg), new UIPropertyMetadata(false));
        #endregion
        #region Properties
        /// <summary>
        /// Local presenter for the calibration process
        /// </summary>
        public AbsolutePtzCalibrationPresenter CalibrationPresenter
        {
            // Stored only as a dependency property for bindings; nothing in this class reads or
            // sets it.
            get { return (AbsolutePtzCalibrationPresenter)GetValue(CalibrationPresenterProperty); }
            set { SetValue(CalibrationPresenterProperty, value); }
        }

        /// <summary>
        /// Value from the dialbox (pan change).
        /// </summary>
        public double ChangePan
        {
            // Dial values are sent unchanged to SetCoordinates by both move buttons; pan and tilt
            // default to 0.
            get => (double)GetValue(ChangePanProperty);
            set => SetValue(ChangePanProperty, value);
        }

        /// <summary>
        /// Value from the dialbox (tilt change).
        /// </summary>
        public double ChangeTilt
        {
            get => (double)GetValue(ChangeTiltProperty);
            set => SetValue(ChangeTiltProperty, value);
        }

        /// <summary>
        /// Value from the dialbox (zoom change).
        /// </summary>
        public double ChangeZoom
        {
            // Zoom defaults to 1 rather than 0, unlike pan and tilt.
            get => (double)GetValue(ChangeZoomProperty);
            set => SetValue(ChangeZoomProperty, value);
        }

        /// <summary>
        /// Value of the pan from the coordinates manager.
        /// </summary>
        public string CurrentPan
        {
            // Holds preformatted text written by OnCoordinatesManagerCoordinatesReceived; the
            // "0.00" default matches that two-decimal format.
            get => (string)GetValue(CurrentPanProperty);
            set => SetValue(CurrentPanProperty, value);
        }

        /// <summary>
        /// Value of the tilt from the coordinates manager.
        /// </summary>
        public string CurrentTilt
        {
            get => (string)GetValue(CurrentTiltProperty);
            set => SetValue(CurrentTiltProperty, value);
        }

        /// <summary>
        /// Value of the zoom from the coordinates manager.
        /// </summary>
        public string CurrentZoom
        {
            // Zoom is shown with four decimals, so its default is "0.0000" to match the received
            // format.
            get => (string)GetValue(CurrentZoomProperty);
            set => SetValue(CurrentZoomProperty, value);
        }

        /// <summary>
        /// Can the PTZ moved to absolute coordinates.
        /// </summary>
        public bool MoveAbsoluteSupported
        {
            // Set by Initialize from the camera's MoveAbsolutePtz capability; it stays false when
            // the camera reports no capabilities.
            set => SetValue(MoveAbsoluteSupportedProperty, value);
            get => (bool)GetValue(MoveAbsoluteSupportedProperty);
        }

        /// <summary>
        /// Can the PTZ moved to relative coordinates.
        /// </summary>
        public bool MoveRelativeSupported
        {
            // Set by Initialize from the MoveRelativePtz capability; it stays false when no
            // capabilities are reported.
            set => SetValue(MoveRelativeSupportedProperty, value);
            get => (bool)GetValue(MoveRelativeSupportedProperty);
        }

        /// <summary>
        /// Event raised when the state of the calibration mode change.
        /// </summary>
        public event EventHandler<EventArgs<bool>> IsInCalibrationModeChanged;

        /// <summary>
        /// Set by Initialize from the SetZeroPanTilt capability; false by default.
        /// </summary>
        public bool SetZeroSupported
        {
            set => SetValue(SetZeroSupportedProperty, value);
            get => (bool)GetValue(SetZeroSupportedProperty);
        }

        /// <summary>
        /// Flipped by the details toggle button; nothing else in this class changes it.
        /// </summary>
        public bool IsShowingCoordinateEdition
        {
            set => SetValue(IsShowingCoordinateEditionProperty, value);
            get => (bool)GetValue(IsShowingCoordinateEditionProperty);
        }

        /// <summary>
        /// Flipped by the coordinates button, which then raises IsInCalibrationModeChanged with the
        /// new value.
        /// </summary>
        public bool InCoortinatesCalibrationMode
        {
            set => SetValue(InCoortinatesCalibrationModeProperty, value);
            get => (bool)GetValue(InCoortinatesCalibrationModeProperty);
        }
        #endregion

        #region Private implementation

        /// <summary>
        /// Owned by this control: created in the constructor, configured in Initialize and disposed
        /// in Dispose.
        /// </summary>
        private readonly PtzCoordinatesManager m_coordinatesManager;
        #endregion

        #region Methods
        /// <summary>
        /// Initialize the communication to the coordinate manager
        /// </summary>
        public void Initialize(IWorkspace workspace, IBOCamera boCamera, StreamUsage streamUsage)
        {
            // Guid.Empty is passed to GetStreams when no network options are available for the
            // workspace.
            Guid clientNetwork = Guid.Empty;
            var networkOptions = OptionsHelper.GetCurrentNetworkOptions(workspace);
            if (networkOptions != null)
                clientNetwork = networkOptions.ClientNetwork;
            // Only PTZ streams in proxied-only mode are considered; FirstOrDefault yields null
            // when none exist, and that null is passed on to the manager as is.
            var url = boCamera.GetStreams(clientNetwork).Get(StreamingType.Ptz, StreamingMode.ProxiedOnly).FirstOrDefault();
            // The manager is told to query coordinates from the archiver, identified by the
            // camera's guid and name.
            m_coordinatesManager.Initialize(boCamera.EntityGuid, url, ReceivingMode.QueryFromArchiver, boCamera.Name, workspace.Proxy);
            // The current user's guid is sent to the manager under the key "ApplicationGuid".
            m_coordinatesManager.ConfigureAdditionalParameter("ApplicationGuid", workspace.Proxy.CurrentUserGuid);
            // The subscription is made only after the manager is initialized; Dispose removes it.
            m_coordinatesManager.CoordinatesReceived += OnCoordinatesManagerCoordinatesReceived;

            var PTZCapabilities = boCamera.PTZCapabilities;
            // When the camera reports no capabilities, the three support flags keep their current
            // values, which are false unless set earlier.
            if (PTZCapabilities != null)
            {

                //update command support
                MoveAbsoluteSupported = PTZCapabilities.IsSupportedCommand(PtzCommandType.MoveAbsolutePtz);
                MoveRelativeSupported = PTZCapabilities.IsSupportedCommand(PtzCommandType.MoveRelativePtz);
                SetZeroSupported = PTZCapabilities.IsSupportedCommand(PtzCommandType.SetZeroPanTilt);
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Sends the dial values as absolute coordinates. If the manager rejects one with
        /// ArgumentOutOfRangeException, its ParamName picks the localized label; for example "tilt"
        /// selects string 5308.
        /// </summary>
        private void OnButtonMoveAbsoluteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                m_coordinatesManager.SetCoordinates(PtzCoordinatesType.Absolute, ChangePan, ChangeTilt, ChangeZoom);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Any ParamName other than pan, tilt or zoom leaves this empty, so the warning
                // shows only the general text followed by " : ".
                string parameter = string.Empty;
                switch (ex.ParamName)
                {
                    case "pan":
                        parameter = TLanguage.GetString(5307);
                        break;
                    case "tilt":
                        parameter = TLanguage.GetString(5308);
                        break;
                    case "zoom":
                        parameter = TLanguage.GetString(5309);
                        break;
                }
                // Only ArgumentOutOfRangeException is caught here; any other exception from
                // SetCoordinates leaves this handler.
                EmoMessageBox.Show($"{TLanguage.GetString(1772)} : {parameter}", string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Same flow and error mapping as the absolute move, but the values are sent with
        /// PtzCoordinatesType.Relative.
        /// </summary>
        private void OnButtonMoveRelativeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                m_coordinatesManager.SetCoordinates(PtzCoordinatesType.Relative, ChangePan, ChangeTilt, ChangeZoom);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                string parameter = string.Empty;
                switch (ex.ParamName)
                {
                    case "pan":
                        parameter = TLanguage.GetString(5307);
                        break;
                    case "tilt":
                        parameter = TLanguage.GetString(5308);
                        break;
                    case "zoom":
                        parameter = TLanguage.GetString(5309);
                        break;
                }
                EmoMessageBox.Show($"{TLanguage.GetString(1772)} : {parameter}", string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
            }
        }

        private void OnButtonZeroRestoreDefaultClick(object sender, RoutedEventArgs e)
        {
            // Sends SetZeroPanTilt with PtzReset as the first integer and PtzNoReset as the
            // second.
            m_coordinatesManager.ControlPtz(PtzCommandType.SetZeroPanTilt, PtzReset, PtzNoReset);
        }

        private void OnButtonZeroUseCurrentClick(object sender, RoutedEventArgs e)
        {
            // Sends SetZeroPanTilt with both integers set to PtzNoReset, which differs from the
            // restore-default button only in the first argument.
            m_coordinatesManager.ControlPtz(PtzCommandType.SetZeroPanTilt, PtzNoReset, PtzNoReset);
        }
        private void OnButtonToggleDetailsClick(object sender, RoutedEventArgs e)
        {
            IsShowingCoordinateEdition = !IsShowingCoordinateEdition;
        }
        /// <summary>
        /// These dependency-property setters need the UI thread, and the manager was built with
        /// this control's Dispatcher.
        /// </summary>
        private void OnCoordinatesManagerCoordinatesReceived(object sender, PtzCoordinatesEventArgs e)
        {
            // Formats pan and tilt to two decimals and zoom to four; for example pan 12.3456
            // becomes "12.35" and zoom 0.5 becomes "0.5000".
            CurrentPan = $"{e.Coordinates.Pan:0.00}";
            CurrentTilt = $"{e.Coordinates.Tilt:0.00}";
            CurrentZoom = $"{e.Coordinates.Zoom:0.0000}";
        }
        #endregion

        private void OnButtonPtzCoordinatesClick(object sender, RoutedEventArgs e)
        {
            // The flag is toggled first, so the event carries the new state: true on entering
            // calibration mode and false on leaving it.
            InCoortinatesCalibrationMode = !InCoortinatesCalibrationMode;
            IsInCalibrationModeChanged?.Invoke(this, new EventArgs<bool>(InCoortinatesCalibrationMode));
        }
    }

    /// <summary>
    /// Converts a width and height pair into a path segment collection by reusing
    /// IsFirstToSegmentConverter with its first input fixed to true.
    /// </summary>
    public sealed class ControlDimensionToSegmentConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This stays null, so any input other than exactly two boxed doubles returns null.
            PathSegmentCollection result = null;
            if (values.Length == 2
                && values[0] is double
                && values[1] is double)
            {
                // For example, values {120.0, 30.0} become {true, 120.0, 30.0}, and the inner
                // converter's result is returned as is.
                object[] vars = new object[] { true, values[0], values[1] };
                return m_converter.Convert(vars, targetType, parameter, culture);
            }
            return result;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only, so a TwoWay binding that writes back fails here.
            throw new NotSupportedException();
        }
        #endregion
        #region Private member
        /// <summary>
        /// Each converter instance creates its own inner converter and reuses it for every Convert
        /// call.
        /// </summary>
        private readonly IMultiValueConverter m_converter = new Lantedor.Platform.Windows.Controls.RemoteBrowser.IsFirstToSegmentConverter();
        #endregion
    }

    /// <summary>
    /// Use for the directory viewer
    /// </summary>
    public class MydirectoryInfo : DependencyObject
    {
        /// <summary>
        /// Children can be various MydirectoryInfo elements, or can be empty - plus we can add more elements via code
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MydirectoryInfo> Children { get; private set; }

        /// <summary>
        /// File path
        /// </summary>
        public string Path
        {
            // Backed by a dependency property so bindings see changes; it holds the directory's
            // short name, which ToString also returns.
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        public string FullName
        {
            // A plain auto-property holding the full path, with no change notification, unlike
            // Path.
            get;
            set;
        }

        /// <summary>
        /// Path dependency property
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(MydirectoryInfo));

        /// <summary>
        /// Constructor for a directory info
        /// </summary>
        /// <param name="info">Directory info object</param>
        public MydirectoryInfo(System.IO.DirectoryInfo info)
        {
            // The constructor builds the whole subtree at once by recursing into every accepted
            // subdirectory.
            Path = info.Name;
            FullName = info.FullName;
            Children = new System.Collections.ObjectModel.ObservableCollection<MydirectoryInfo>();

            // We want only directory which directly or indirectly contains video allowed to play
            foreach (System.IO.DirectoryInfo dirInfo in info.GetDirectories())
            {
                // Only subdirectories that VaultPresenter.CanDisplayDirectory accepts are added;
                // rejected ones and their descendants are never visited.
                if (VaultPresenter.CanDisplayDirectory(dirInfo))
                {
                    // An IO or access error while building a child's subtree drops that child
                    // silently. An error from this node's own GetDirectories or from
                    // CanDisplayDirectory is not caught here and reaches the caller.
                    try
                    {
                        MydirectoryInfo newDir = new MydirectoryInfo(dirInfo);
                        Children.Add(newDir);
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the string representation
        /// </summary>
        /// <returns>The name of the directory.</returns>
        public override string ToString() => Path;
    }
}
