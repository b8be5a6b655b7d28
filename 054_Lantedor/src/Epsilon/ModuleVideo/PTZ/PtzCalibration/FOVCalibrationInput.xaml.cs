using System;
using System.Windows;
using System.Windows.Data;
using Lantedor.VideoSurveillance.Presentation;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
    /// <summary>
    /// Interaction logic for FOVCalibrationInput.xaml
    /// </summary>
    public partial class FOVCalibrationInput
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for <see cref="RectangleCorner"/>
        /// </summary>
        public static readonly DependencyProperty CalibrationCornerProperty = DependencyProperty.Register(
            "CalibrationCorner",
            typeof(RectangleCorner),
            typeof(FOVCalibrationInput),
            new UIPropertyMetadata(RectangleCorner.BottomLeft, OnCalibrationCornerPropertyChanged));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the corner of the image to calibrate.
        /// </summary>
        public RectangleCorner RectangleCorner
        {
            get { return (RectangleCorner)GetValue(CalibrationCornerProperty); }
            set { SetValue(CalibrationCornerProperty, value); }
        }

        public override string ReturnToThisStepString => TLanguage.GetString(8847);

        private readonly FieldOfViewCalibrationOverlay m_fieldOfViewCalibrationOverlay = new FieldOfViewCalibrationOverlay();
        private bool m_isDisposed;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public FOVCalibrationInput()
        {
            InitializeComponent();

            // Unlike the boundary step, the operator may move the camera here but only in pan and
            // tilt, so the zoom stays as it was when a corner is clicked.
            LockPtzManipulation = false;
            AllowPanTiltOnly = true;

            m_fieldOfViewCalibrationOverlay.PointOnImageClicked += OnFieldOfViewCalibrationOverlayPointOnImageClicked;
            // The overlay is the video overlay for this step; a click on the image both records a
            // calibration point and moves the wizard on.
            VideoOverlayUserControl = m_fieldOfViewCalibrationOverlay;
        }

        /// <summary>
        /// Disposes resources.
        /// </summary>
        /// <param name="disposing">True if disposing, false if not.</param>
        protected override void Dispose(bool disposing)
        {
            // The flag keeps a second Dispose from unsubscribing and disposing the overlay twice.
            if (disposing && !m_isDisposed)
            {
                m_isDisposed = true;
                m_fieldOfViewCalibrationOverlay.PointOnImageClicked -= OnFieldOfViewCalibrationOverlayPointOnImageClicked;
                m_fieldOfViewCalibrationOverlay.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Add a field of view calibration input based on clicked position.
        /// </summary>
        /// <param name="clickedPosition">PIP coordinates that were clicked.</param>
        private void AddFieldOfViewCalibrationInput(Point clickedPosition)
        {
            // create the field of view calibration input.
            var fieldOfViewCalibrationPoint = new FOVCalibrationPoint(m_fieldOfViewCalibrationOverlay.Presenter.CurrentPTZPosition, clickedPosition);

            // Add field of view calibration input
            CalibrationPresenter.AddFieldOfViewCalibrationInput(fieldOfViewCalibrationPoint);
        }

        /// <summary>
        /// Handles the restart click event.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        void OnRestartClick(object sender, RoutedEventArgs e)
        {
            RequestCancel();
        }

        /// <summary>
        /// Handles the previous click event.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        void OnPreviousClick(object sender, RoutedEventArgs e)
        {
            // Points from this step are cleared before going back so that returning does not leave
            // stale inputs.
            CalibrationPresenter.ClearFieldOfViewCalibrationInput();
            RequestPreviousPage();
        }

        /// <summary>
        /// Handles the clicking on the PIP image of the overlay controller.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        void OnFieldOfViewCalibrationOverlayPointOnImageClicked(object sender, EventArgs<Point> e)
        {
            var clickedPosition = e.Data;

            AddFieldOfViewCalibrationInput(clickedPosition);

            RequestNextPage();
        }

        /// <summary>
        /// Handles the change of the PtzPresenter.
        /// </summary>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/></param>
        protected override void OnPtzPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPtzPresenterPropertyChanged(e);

            // In case the data context is not assigned and you still want to assign the PtzControlPresenter, use this code.
            m_fieldOfViewCalibrationOverlay.Initialize(PtzPresenter);
        }

        /// <summary>
        /// Sets up variable when CalibrationCorner dependency object is set externally.
        /// </summary>
        /// <param name="d">The DependencyObject firing the event.</param>
        /// <param name="e">The dependency property event args.</param>
        static void OnCalibrationCornerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fieldOfViewCalibrationOverlay = d as FOVCalibrationInput;
            fieldOfViewCalibrationOverlay?.OnCalibrationCornerPropertyChanged(e);
        }

        /// <summary>
        /// Sets up the control when the CalibrationCorner dependency object is set externally.
        /// </summary>
        /// <param name="e">The dependency property event args.</param>
        void OnCalibrationCornerPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The overlay corner is updated only for a real RectangleCorner value; anything else
            // leaves it as it was.
            if (e.NewValue is RectangleCorner)
            {
                var newCalibrationCorner = (RectangleCorner)e.NewValue;
                m_fieldOfViewCalibrationOverlay.CalibrationCorner = newCalibrationCorner;
            }
        }
    }

    /// <summary>
    /// Converts zoom enum values to its displayable string.
    /// </summary>
    [ValueConversion(typeof(RectangleCorner), typeof(string))]
    internal sealed class CalibrationCornerToDirectiveConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is RectangleCorner)
            {
                switch ((RectangleCorner)value)
                {
                    case RectangleCorner.BottomLeft:
                        return TLanguage.GetString(8717);
                    case RectangleCorner.BottomRight:
                        return TLanguage.GetString(8721);
                    case RectangleCorner.TopLeft:
                        return TLanguage.GetString(8722);
                    case RectangleCorner.TopRight:
                        return TLanguage.GetString(8718);
                }
            }
            // Any value that is not one of the four corners throws rather than returning text.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented since we are not capable of converting a message to a <see cref="RectangleCorner"/>
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
