/*
 * A PTZ calibration wizard step that lets the user move the camera and check the absolute limits
 * on a live video overlay. A PtzVideoControl serves as the overlay: when the PTZ presenter is
 * assigned, the control is bound to it and each coordinate report widens the captured pan, tilt
 * and zoom extremes. When the calibration presenter is assigned, five PropertyMatch objects are
 * built against its limit properties and its parameter changes are followed. The edited
 * calibration values are pushed onto the overlay's presenter whenever those parameters change, and
 * also on page show or presenter assignment if the constructor flag is set. Dispose detaches both
 * presenters before disposing the overlay and popup handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Lantedor.Epsilon.ModuleVideo.PTZ.RadarCloneOverlay;
using Lantedor.Sentinel.ViewManagement;
using Lantedor.Sentinel.ViewManagement.Sources;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
    /// <summary>
    /// Interaction logic for TestAbsolutePtz.xaml
    /// </summary>
    public partial class TestAbsolutePtz : PtzCalibrationStep
    {
        /// <summary>
        /// False until the first coordinate event arrives; while false, the handler seeds every
        /// captured value with that event's coordinates instead of comparing against the old ones.
        /// </summary>
        public static readonly DependencyProperty HasReceivedCoordinatesProperty = DependencyProperty.Register("HasReceivedCoordinates", typeof(bool), typeof(TestAbsolutePtz), new UIPropertyMetadata(false));
        /// <summary>
        /// This and the four PropertyMatch properties below stay null until
        /// OnCalibrationPresenterPropertyChanged creates them, each tied by name to one calibration
        /// presenter property.
        /// </summary>
        public static readonly DependencyProperty MaxZoomCapturedProperty = DependencyProperty.Register("MaxZoomCaptured", typeof(PropertyMatch), typeof(TestAbsolutePtz), new UIPropertyMetadata(null));
        public static readonly DependencyProperty MinTiltCapturedProperty = DependencyProperty.Register("MinTiltCaptured", typeof(PropertyMatch), typeof(TestAbsolutePtz), new UIPropertyMetadata(null));
        public static readonly DependencyProperty MaxTiltCapturedProperty = DependencyProperty.Register("MaxTiltCaptured", typeof(PropertyMatch), typeof(TestAbsolutePtz), new UIPropertyMetadata(null));
        public static readonly DependencyProperty MinPanCapturedProperty = DependencyProperty.Register("MinPanCaptured", typeof(PropertyMatch), typeof(TestAbsolutePtz), new UIPropertyMetadata(null));
        public static readonly DependencyProperty MaxPanCapturedProperty = DependencyProperty.Register("MaxPanCaptured", typeof(PropertyMatch), typeof(TestAbsolutePtz), new UIPropertyMetadata(null));
        /// <summary>
        /// Created with the step and used as the video overlay. It is bound to the PTZ presenter
        /// when one is assigned, receives the edited limits in TestEditedValues and is disposed in
        /// Dispose.
        /// </summary>
        private readonly Components.TileViewers.PtzVideoControl m_ptzVideoControl = new Lantedor.Epsilon.ModuleVideo.Components.TileViewers.PtzVideoControl();
        /// <summary>
        /// Built in the constructor with this step as its argument; it serves the off-limits
        /// warning tooltip and is disposed with the step.
        /// </summary>
        private readonly OffLimitsNotificationPopupHandler m_offLimitsPopupHandler;

        public bool HasReceivedCoordinates
        {
            get { return (bool)GetValue(HasReceivedCoordinatesProperty); }
            set { SetValue(HasReceivedCoordinatesProperty, value); }
        }

        public PropertyMatch MaxZoomCaptured
        {
            get { return (PropertyMatch)GetValue(MaxZoomCapturedProperty); }
            set { SetValue(MaxZoomCapturedProperty, value); }
        }

        public PropertyMatch MinTiltCaptured
        {
            get { return (PropertyMatch)GetValue(MinTiltCapturedProperty); }
            set { SetValue(MinTiltCapturedProperty, value); }
        }

        public PropertyMatch MaxTiltCaptured
        {
            get { return (PropertyMatch)GetValue(MaxTiltCapturedProperty); }
            set { SetValue(MaxTiltCapturedProperty, value); }
        }

        public PropertyMatch MinPanCaptured
        {
            get { return (PropertyMatch)GetValue(MinPanCapturedProperty); }
            set { SetValue(MinPanCapturedProperty, value); }
        }

        public PropertyMatch MaxPanCaptured
        {
            get { return (PropertyMatch)GetValue(MaxPanCapturedProperty); }
            set { SetValue(MaxPanCapturedProperty, value); }
        }

        /// <summary>
        /// Set only by the constructor; when true, UpdateOverlayControl applies the edited
        /// calibration values on page show and when a calibration presenter is assigned.
        /// </summary>
        public bool TakeOverridenPtzCalibration { get; private set; }

        public override string ReturnToThisStepString
        {
            get
            {
                // Label comes from the localized string table by numeric id.
                return Sentinel.Resources.TLanguage.GetString(18);
            }
        }

        public TestAbsolutePtz(bool takeOverridenPtzCalibration)
        {
            InitializeComponent();
            // Manipulation is left unlocked, since the captured extremes are gathered from the
            // coordinates reported while the camera moves.
            LockPtzManipulation = false;
            VideoOverlayUserControl = m_ptzVideoControl;
            TakeOverridenPtzCalibration = takeOverridenPtzCalibration;
            m_offLimitsPopupHandler = new OffLimitsNotificationPopupHandler(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both presenters are detached first so no event handler runs against the overlay
                // control after it is disposed.
                UnsubscribePtzPresenter();
                UnsubscribeCalibrationPresenter();
                m_ptzVideoControl.Dispose();
                m_offLimitsPopupHandler.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void DoPageShowActions()
        {
            UpdateOverlayControl();
        }

        private void UpdateOverlayControl()
        {
            if (TakeOverridenPtzCalibration)
            {
                TestEditedValues();
            }
        }

        private void SubscribePtzPresenter()
        {
            if (PtzPresenter != null)
            {
                PtzPresenter.CurrentCoordinatesChanged += OnPtzPresenterCurrentCoordinatesChanged;
            }
        }

        private void UnsubscribePtzPresenter()
        {
            if (PtzPresenter != null)
            {
                PtzPresenter.CurrentCoordinatesChanged -= OnPtzPresenterCurrentCoordinatesChanged;
            }
        }

        private void SubscribeCalibrationPresenter()
        {
            if (CalibrationPresenter != null)
            {
                CalibrationPresenter.CalibrationParametersChanged += OnCalibrationParametersChanged;
            }
        }

        private void UnsubscribeCalibrationPresenter()
        {
            if (CalibrationPresenter != null)
            {
                CalibrationPresenter.CalibrationParametersChanged -= OnCalibrationParametersChanged;
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // The calibration configuration is saved before the close request, so the edited
            // values persist when the wizard closes from this step.
            CalibrationPresenter.SaveConfig();
            RequestClose();
        }

        private void OnNextStepClick(object sender, RoutedEventArgs e)
        {
            RequestNextPage();
        }

        private void OnPtzPresenterCurrentCoordinatesChanged(object sender, EventArgs<Point3D> e)
        {
            // Example: a first event of (0, 0, 1) seeds all five values; a following (30, -10, 4)
            // gives max pan 30, min pan 0, max tilt 0, min tilt -10 and max zoom 4. X is pan, Y
            // tilt, Z zoom, and zoom keeps only a maximum.
            Point3D coordinates = e.Data;
            MaxPanCaptured.CapturedValue = coordinates.X > MaxPanCaptured.CapturedValue || HasReceivedCoordinates == false ? coordinates.X : MaxPanCaptured.CapturedValue;
            MinPanCaptured.CapturedValue = coordinates.X < MinPanCaptured.CapturedValue || HasReceivedCoordinates == false ? coordinates.X : MinPanCaptured.CapturedValue;
            MaxTiltCaptured.CapturedValue = coordinates.Y > MaxTiltCaptured.CapturedValue || HasReceivedCoordinates == false ? coordinates.Y : MaxTiltCaptured.CapturedValue;
            MinTiltCaptured.CapturedValue = coordinates.Y < MinTiltCaptured.CapturedValue || HasReceivedCoordinates == false ? coordinates.Y : MinTiltCaptured.CapturedValue;
            MaxZoomCaptured.CapturedValue = coordinates.Z > MaxZoomCaptured.CapturedValue || HasReceivedCoordinates == false ? coordinates.Z : MaxZoomCaptured.CapturedValue;
            // Set only after all five updates so that every value of the first event is treated as
            // a seed.
            HasReceivedCoordinates = true;
        }

        private void OnCalibrationParametersChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TestEditedValues();
        }

        protected override void OnPtzPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The old presenter is taken from the event args because PtzPresenter already returns
            // the new value here, so UnsubscribePtzPresenter could not reach the old one.
            PtzControlPresenter oldValue = e.OldValue as PtzControlPresenter;
            if (oldValue != null)
            {
                oldValue.CurrentCoordinatesChanged -= OnPtzPresenterCurrentCoordinatesChanged;
            }

            base.OnPtzPresenterPropertyChanged(e);

            // The overlay is initialized and given the new presenter before subscribing, so later
            // calls to TestEditedValues find a non-null overlay presenter.
            m_ptzVideoControl.Initialize(PtzPresenter.Workspace);
            m_ptzVideoControl.Presenter = PtzPresenter;
            SubscribePtzPresenter();
        }

        protected override void OnCalibrationPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // As with the PTZ presenter, the outgoing calibration presenter is detached through
            // e.OldValue since CalibrationPresenter already holds the new one.
            AbsolutePtzCalibrationPresenter oldValue = e.OldValue as AbsolutePtzCalibrationPresenter;
            if (oldValue != null)
            {
                oldValue.CalibrationParametersChanged -= OnCalibrationParametersChanged;
            }

            base.OnCalibrationPresenterPropertyChanged(e);
            // New PropertyMatch objects replace the previous ones, so the five extremes are
            // tracked against the properties of the newly assigned presenter.
            MinPanCaptured = new PropertyMatch(CalibrationPresenter, "MinimumPanAngle");
            MaxPanCaptured = new PropertyMatch(CalibrationPresenter, "MaximumPanAngle");
            MinTiltCaptured = new PropertyMatch(CalibrationPresenter, "MinimumTiltAngle");
            MaxTiltCaptured = new PropertyMatch(CalibrationPresenter, "MaximumTiltAngle");
            MaxZoomCaptured = new PropertyMatch(CalibrationPresenter, "MaxZoomFactor");
            SubscribeCalibrationPresenter();
            // Applies the new presenter's values to the overlay only when the override flag is
            // set; otherwise they are applied on the first CalibrationParametersChanged.
            UpdateOverlayControl();
        }

        private void TestEditedValues()
        {
            // Either presenter may still be missing, because this runs from page show and from
            // presenter assignment in any order; nothing is copied until both exist.
            if (CalibrationPresenter != null && m_ptzVideoControl.Presenter != null)
            {
                m_ptzVideoControl.Presenter.MinimumPanAngle = CalibrationPresenter.MinimumPanAngle;
                m_ptzVideoControl.Presenter.MaximumPanAngle = CalibrationPresenter.MaximumPanAngle;
                m_ptzVideoControl.Presenter.MinimumTiltAngle = CalibrationPresenter.MinimumTiltAngle;
                m_ptzVideoControl.Presenter.MaximumTiltAngle = CalibrationPresenter.MaximumTiltAngle;
                m_ptzVideoControl.Presenter.MaximumZoomFactor = CalibrationPresenter.MaxZoomFactor;
                m_ptzVideoControl.Presenter.InvertTiltAxis = CalibrationPresenter.InvertTiltAxis;
                m_ptzVideoControl.Presenter.InvertPanAxis = CalibrationPresenter.InvertPanAxis;
                m_ptzVideoControl.Presenter.TiltFlipMode = CalibrationPresenter.TiltFlipMode;
                m_ptzVideoControl.Presenter.UseCoordinatesControls = CalibrationPresenter.UseCoordinatesControls;
                m_ptzVideoControl.Presenter.HorizontalFieldOfView = CalibrationPresenter.HorizontalFieldOfView;
                m_ptzVideoControl.Presenter.VerticalFieldOfView = CalibrationPresenter.VerticalFieldOfView;
                // All eleven values are copied before a single Update call, so the overlay is
                // refreshed once rather than once per property.
                m_ptzVideoControl.Update(false);
            }
        }

        private void OnNotificationToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The popup handler is asked to show the warning if it exists; the base tooltip
            // handling runs in every case afterwards.
            if (m_offLimitsPopupHandler != null)
            {
                m_offLimitsPopupHandler.OpenWarningToolTip(sender, e);
            }

            OnToolTipOpening(e);
        }
    }
}
