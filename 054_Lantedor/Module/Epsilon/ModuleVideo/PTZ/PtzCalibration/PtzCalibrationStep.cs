// Written from its callers in 054: the PTZ calibration control runs its steps (the absolute PTZ test, the boundaries
// computation, the two field-of-view inputs) one after the other; each step says how many inner steps it has, how the
// PTZ may be moved while it shows, what it draws over the video, and asks to go on, go back, cancel or close.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
    /// <summary>A step of the PTZ calibration, with the calibration's presenters.</summary>
    public class PtzCalibrationStep : UserControl, IDisposable
    {
        public static readonly DependencyProperty PtzPresenterProperty = DependencyProperty.Register("PtzPresenter", typeof(PtzControlPresenter), typeof(PtzCalibrationStep),
            new UIPropertyMetadata(null, (d, e) => ((PtzCalibrationStep)d).OnPtzPresenterPropertyChanged(e)));

        public static readonly DependencyProperty CalibrationPresenterProperty = DependencyProperty.Register("CalibrationPresenter", typeof(AbsolutePtzCalibrationPresenter), typeof(PtzCalibrationStep),
            new UIPropertyMetadata(null, (d, e) => ((PtzCalibrationStep)d).OnCalibrationPresenterPropertyChanged(e)));

        public static readonly DependencyProperty GoPreviousStepStringProperty = DependencyProperty.Register("GoPreviousStepString", typeof(string), typeof(PtzCalibrationStep), new UIPropertyMetadata(null));

        public event EventHandler NextPageRequested;

        public event EventHandler PreviousPageRequested;

        public event EventHandler CancelRequested;

        public event EventHandler CloseRequested;

        /// <summary>Raised with the inner step the step has reached.</summary>
        public event EventHandler<EventArgs<int>> InnerStepChanged;

        public PtzControlPresenter PtzPresenter
        {
            get { return (PtzControlPresenter)GetValue(PtzPresenterProperty); }
            set { SetValue(PtzPresenterProperty, value); }
        }

        public AbsolutePtzCalibrationPresenter CalibrationPresenter
        {
            get { return (AbsolutePtzCalibrationPresenter)GetValue(CalibrationPresenterProperty); }
            set { SetValue(CalibrationPresenterProperty, value); }
        }

        /// <summary>The text of the button that goes back to the previous step, or null on the first step.</summary>
        public string GoPreviousStepString
        {
            get { return (string)GetValue(GoPreviousStepStringProperty); }
            set { SetValue(GoPreviousStepStringProperty, value); }
        }

        /// <summary>The text that names this step on the next step's back button.</summary>
        public virtual string ReturnToThisStepString
        {
            get { return null; }
        }

        /// <summary>The number of inner steps the step counts for in the calibration's progress.</summary>
        public virtual int InnerStepCount
        {
            get { return 1; }
        }

        /// <summary>True while the step moves the PTZ itself, so the user's PTZ controls are locked.</summary>
        public bool LockPtzManipulation { get; protected set; }

        /// <summary>True while the user may pan and tilt but not zoom.</summary>
        public bool AllowPanTiltOnly { get; protected set; }

        /// <summary>What the step draws over the video, or null.</summary>
        public UserControl VideoOverlayUserControl { get; protected set; }

        /// <summary>Called each time the step is shown.</summary>
        public virtual void DoPageShowActions()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>Called when the PTZ presenter is replaced.</summary>
        protected virtual void OnPtzPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>Called when the calibration presenter is replaced.</summary>
        protected virtual void OnCalibrationPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        protected void RequestNextPage()
        {
            NextPageRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void RequestPreviousPage()
        {
            PreviousPageRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void RequestCancel()
        {
            CancelRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void RequestClose()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Tells the calibration that the step has reached this inner step.</summary>
        protected void FireInnerStepChanged(int innerStep)
        {
            InnerStepChanged?.Invoke(this, new EventArgs<int>(innerStep));
        }
    }
}
