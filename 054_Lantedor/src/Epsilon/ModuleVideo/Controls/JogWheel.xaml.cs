/*
 * Turns horizontal drags and mouse-wheel steps on a wheel image into tick events, and a
 * spring-loaded slider into a playback speed. UpdateContent swaps the subscribed IVideoContent,
 * and that content's state, mode and speed events drive Update, which sets the slider range, the
 * selection band, the wheel image and the enabled state. Slider moves go through UpdateSpeed,
 * which maps the integer slider position to SliderSpeed, and JogWheelSpeedChanged is throttled by
 * a 500 ms DispatcherTimer. The shared m_ignoreSliderChange flag is raised whenever the control
 * moves the slider itself, so those moves neither change SliderSpeed nor raise events. Releasing
 * the slider animates it back to 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    /// <summary>
    /// Interaction logic for JogWheel.xaml
    /// </summary>
    public partial class JogWheel
    {
        #region Constants
        /// <summary>
        /// Horizontal distance in device-independent pixels that the pointer must move past the
        /// last reference point before a tick is raised. For example, moving from X=10 to X=15
        /// gives 5 &gt; 4 and ticks, while X=14 gives exactly 4 and does not.
        /// </summary>
        private const double m_tickDelta = 4.0;

        #endregion

        #region Dependency property

        /// <summary>
        /// SliderSpeed dependency property
        /// </summary>
        public static readonly DependencyProperty SliderSpeedProperty =
            DependencyProperty.Register("SliderSpeed", typeof(PlaybackHelper.ePlaybackSpeed), typeof(JogWheel), new PropertyMetadata(PlaybackHelper.ePlaybackSpeed.__1x));

        /// <summary>
        /// Gets or sets the slider speed.
        /// </summary>
        public PlaybackHelper.ePlaybackSpeed SliderSpeed
        {
            get { return (PlaybackHelper.ePlaybackSpeed)GetValue(SliderSpeedProperty); }
            set { SetValue(SliderSpeedProperty, value); }
        }

        /// <summary>
        /// IsFrameByFrameSupported dependency property
        /// </summary>
        public static readonly DependencyProperty IsFrameByFrameSupportedProperty =
            DependencyProperty.Register("IsFrameByFrameSupported", typeof(bool), typeof(JogWheel), new PropertyMetadata(false));


        /// <summary>
        /// Gets or sets a value indicating whether this instance is frame by frame supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is frame by frame supported; otherwise, <c>false</c>.
        /// </value>
        public bool IsFrameByFrameSupported
        {
            get
            {
                return (bool)GetValue(IsFrameByFrameSupportedProperty);
            }
            set
            {
                SetValue(IsFrameByFrameSupportedProperty, value);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Current content whose events are hooked. Any replacement must go through
        /// UnsubscribeContent first so the old content stops calling back into this control.
        /// </summary>
        private IVideoContent m_content;
        /// <summary>
        /// Set while the control changes the slider value itself (spring-back, mode change,
        /// slow-motion switch), so OnSliderValueChanged neither recomputes SliderSpeed nor raises
        /// JogWheelSpeedChanged for those changes.
        /// </summary>
        private bool m_ignoreSliderChange;
        private bool m_bIsDragging;
        /// <summary>
        /// Pointer position at the last raised tick. Tick distance is measured from here, so each
        /// tick needs a fresh 4-pixel move.
        /// </summary>
        private Point m_ptReference;
        /// <summary>
        /// Pointer position at the button press. The wheel image offset is the total horizontal
        /// distance from this point, not from the last tick.
        /// </summary>
        private Point m_ptOriginalClick;

        /// <summary>
        /// Created on the first tick and reused for later ticks.
        /// </summary>
        private SoundPlayer m_player;

        /// <summary>
        /// Slow-motion status last seen by OnPlaybackSpeedChanged. It starts false, so the first
        /// slow-motion speed counts as a change.
        /// </summary>
        private bool m_isSlowMotion;
        /// <summary>
        /// Null until the first slider change, then kept and restarted for later bursts.
        /// </summary>
        private DispatcherTimer m_timerSpeedChanged;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the jog wheel is grabbed.
        /// </summary>
        public event EventHandler JogWheelGrabbed;

        /// <summary>
        /// Event raised when the jog wheer is released.
        /// </summary>
        public event EventHandler JogWheelReleased;

        /// <summary>
        /// Event raised when the jog wheel turns by one tick forward.
        /// </summary>
        public event EventHandler JogWheelTickForward;

        /// <summary>
        /// Event raised when the jog wheel turns by one tick backward.
        /// </summary>
        public event EventHandler JogWheelTickBackward;

        /// <summary>
        /// Event raised when the jog whell is at a different speed.
        /// </summary>
        public event EventHandler JogWheelSpeedChanged;

        /// <summary>
        /// Event raised when the slider is released.
        /// </summary>
        public event EventHandler SliderReleased;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="JogWheel"/> class.
        /// </summary>
        public JogWheel()
        {
            InitializeComponent();

            // Returns at once here because no content is assigned yet.
            Update();
        }

        /// <summary>
        /// Updates the video content.
        /// </summary>
        /// <param name="content">The content.</param>
        public void UpdateContent(IVideoContent content)
        {
            // The old camera is captured before the swap because the refresh below depends on
            // whether the camera changed.
            Guid oldCameraGuid = m_content != null ? m_content.Camera : Guid.Empty;

            UnsubscribeContent(m_content);
            m_content = content;
            SubscribeContent(m_content);

            // Refreshes only when the new content shows a different camera. New content for the
            // same camera, or null content, leaves the visuals as they were. A camera of
            // Guid.Empty on first assignment also skips the refresh.
            if (m_content != null && m_content.Camera != oldCameraGuid)
            {
                Update();
            }
        }

        #region Update methods

        /// <summary>
        /// Reads the current content and configures the slider and image. The range and selection
        /// are set even when video is not started. Visibility, the image and IsEnabled are only
        /// touched once it has started.
        /// </summary>
        private void Update()
        {
            if (m_content == null) { return; }

            // Update the slider range
            if (PlaybackHelper.IsSlowMotion(m_content.PlaybackSpeed) && m_content.VideoMode != VideoMode.None)
            {
                // Eight positions, -4 to 3, match the eight entries of the slow-motion table in
                // UpdateSpeed.
                m_slider.Minimum = -4;
                m_slider.Maximum = 3;
            }
            else
            {
                // Eighteen positions, -9 to 8, match the normal table in UpdateSpeed.
                m_slider.Minimum = -9;
                m_slider.Maximum = 8;
            }

            // Update the selection range
            if (m_content.VideoMode == VideoMode.None)
            {
                m_slider.SelectionStart = 0;
                m_slider.SelectionEnd = 8;
            }
            else if (!m_content.IsSmoothReverseSupported)
            {
                // With smooth reverse supported and a mode set, neither branch runs and the
                // previous selection values stay.
                m_slider.SelectionStart = -5;
                m_slider.SelectionEnd = -1;
            }

            // Stops before the visibility and enabled changes, so an unstarted video keeps
            // whatever state the last started update left.
            if (!Helpers.VideoStateHelper.IsVideoStarted(m_content.State))
            {
                return;
            }

            // Update the flag
            m_slider.IsSelectionRangeEnabled = !m_content.IsSmoothReverseSupported;

            // Update the button / slider state depending if video is playing or not.
            if (m_content.IsPaused)
            {
                // A new BitmapImage is built on every update. When paused, the slider is hidden
                // and the whole control is enabled only if frame-by-frame stepping is supported.
                m_imageFrame.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Lantedor.VideoSurveillance.Module;Component/Resources/JogWheel - paused.png"));
                m_slider.Visibility = Visibility.Collapsed;
                IsEnabled = IsFrameByFrameSupported;
            }
            else
            {
                m_imageFrame.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Lantedor.VideoSurveillance.Module;Component/Resources/JogWheel - playing.png"));
                m_slider.Visibility = Visibility.Visible;
                IsEnabled = true;
            }
        }

        private void UpdateSpeed()
        {
            // The cast truncates toward zero: 2.7 becomes 2, and -0.5 becomes 0.
            int val = (int)m_slider.Value;

            // Picks the table by the content's current speed. Positions outside the chosen table's
            // cases leave SliderSpeed unchanged.
            if (m_content != null && PlaybackHelper.IsSlowMotion(m_content.PlaybackSpeed))
            {
                switch (val)
                {
                    case -4: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_4x; break;
                    case -3: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_6x; break;
                    case -2: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_8x; break;
                    case -1: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_12x; break;
                    case 0: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_16x; break;
                    case 1: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_24x; break;
                    case 2: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_32x; break;
                    case 3: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_48x; break;
                }
            }
            else
            {
                switch (val)
                {
                    case -9: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__0_12x; break;
                    case -8: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__0_16x; break;
                    case -7: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__0_20x; break;
                    case -6: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__0_24x; break;
                    case -5: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__0_36x; break;
                    case -4: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__0_50x; break;
                    case -3: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__0_75x; break;
                    case -2: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_00x; break;
                    case -1: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1_50x; break;
                    // Position 0 gives __1x, the property's default, so the rest position of the
                    // normal range matches the initial SliderSpeed.
                    case 0: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__1x; break;
                    case 1: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__3_00x; break;
                    case 2: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__4_00x; break;
                    case 3: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__6_00x; break;
                    case 4: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__8_00x; break;
                    case 5: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__12_00x; break;
                    case 6: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__16_00x; break;
                    case 7: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__24_00x; break;
                    case 8: SliderSpeed = PlaybackHelper.ePlaybackSpeed.__32_00x; break;
                }
            }
        }

        private void PlayTick()
        {
            // Any failure to load or play the sound is traced and swallowed, so a bad sound
            // resource never interrupts the drag or the wheel handling.
            try
            {
                if (m_player == null)
                {
                    // The stream is read from the application's resources. Creation happens once,
                    // and later calls skip straight to Play.
                    m_player = new SoundPlayer(Application.GetResourceStream(new System.Uri("pack://application:,,,/Lantedor.VideoSurveillance.Module;Component/Resources/Tick.wav")).Stream);
                    m_player.LoadAsync();
                    m_player.Stop();
                }

                m_player.Play();
            }
            catch (Exception ex)
            {
                Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("Unable to play the jog wheel tick sound", ex);
            }
        }
        #endregion

        #region Mouse events
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Origin and reference start at the same point. Capturing the mouse on the Border
            // keeps move and release events arriving even when the pointer leaves it.
            m_bIsDragging = true;
            m_ptOriginalClick = Mouse.GetPosition(this);
            m_ptReference = m_ptOriginalClick;
            ((Border)sender).CaptureMouse();

            // Listeners receive null event args, here and in every other event this control
            // raises.
            if (JogWheelGrabbed != null) { JogWheelGrabbed(this, null); }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_bIsDragging = false;
            ((Border)sender).ReleaseMouseCapture();

            if (JogWheelReleased != null) { JogWheelReleased(this, null); }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves without a prior press on the wheel are ignored.
            if (!m_bIsDragging)
                return;

            Point pt = Mouse.GetPosition(this);

            // Shifts the image viewport by the total drag distance so the wheel texture follows
            // the pointer. The width of 72 and height of 10 are fixed.
            m_imageFrame.Viewport = new Rect(pt.X - m_ptOriginalClick.X, 0, 72, 10);

            double x = Math.Abs(pt.X - m_ptReference.X);

            // At most one tick per move event, however far the pointer jumped. A 20-pixel jump
            // gives a single tick and then resets the reference to the new point.
            if (x > m_tickDelta)
            {
                if (pt.X > m_ptReference.X)
                {
                    if (JogWheelTickForward != null) { JogWheelTickForward(this, null); }
                }
                else
                {
                    if (JogWheelTickBackward != null) { JogWheelTickBackward(this, null); }
                }
                // Resetting the reference here means the next tick needs another 4-pixel move from
                // this point.
                m_ptReference = pt;
                PlayTick();
            }
        }

        /// <summary>
        /// Each wheel notch acts as a full grab, tick and release sequence, so listeners see the
        /// same order of events as a short drag.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (JogWheelGrabbed != null) { JogWheelGrabbed(this, null); }

            // A delta of 0 falls into the backward branch.
            if (e.Delta > 0)
            {
                // Nudges the texture by one unit per notch, relative to its current offset.
                m_imageFrame.Viewport = new Rect(m_imageFrame.Viewport.Left + 1, 0, 72, 10);

                if (JogWheelTickForward != null) { JogWheelTickForward(this, null); }
            }
            else
            {
                m_imageFrame.Viewport = new Rect(m_imageFrame.Viewport.Left - 1, 0, 72, 10);

                if (JogWheelTickBackward != null) { JogWheelTickBackward(this, null); }
            }

            PlayTick();
            if (JogWheelReleased != null) { JogWheelReleased(this, null); }

            // Marks the event handled so it does not keep routing to parent elements.
            e.Handled = true;
        }

        #endregion

        #region Slider events
        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes caused by the control itself are dropped before the speed is recomputed.
            if (m_ignoreSliderChange) { return; }

            // SliderSpeed is updated on every user change, even inside the throttle window, so the
            // later timer event reports the latest value.
            UpdateSpeed();

            // Slider speed can be changed at a very high rate. We must compensate for this behavior with a delay mechanism so that only one change is reported.
            if (m_timerSpeedChanged == null || !m_timerSpeedChanged.IsEnabled)
            {
                if (JogWheelSpeedChanged != null) { JogWheelSpeedChanged(this, null); }

                // The first change in a burst is reported at once. The timer fires 500 ms after it
                // starts and is not pushed back by later changes. Changes within that window are
                // covered by the single event raised when the timer fires.
                m_timerSpeedChanged = StartTimer(m_timerSpeedChanged, new TimeSpan(0, 0, 0, 0, 500), new EventHandler(OnTimerSpeedChanged));
            }
        }

        /// <summary>
        /// Handled when the slider speed timer has elapsed without updating the slider speed.
        /// It is stopped and the event is sent.
        /// </summary>
        private void OnTimerSpeedChanged(object sender, EventArgs e)
        {
            // Stops the timer so it fires once per burst. The next slider change then reports
            // immediately again.
            StopTimer(m_timerSpeedChanged);

            if (JogWheelSpeedChanged != null) { JogWheelSpeedChanged(this, null); }
        }

        private void SliderDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Listeners are told about the release before the slider starts moving back.
            if (SliderReleased != null) { SliderReleased(this, null); }

            // Spring back animation to 0
            m_ignoreSliderChange = true;
            // Animates from the current value to 0 over 300 ms. Slider changes during the
            // animation are ignored because the flag is already set.
            DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(300)));
            animation.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTarget(animation, m_slider);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Slider.ValueProperty));
            // The storyboard releases Value after completing; EndSpringBack then sets the base
            // value to 0.
            Storyboard storyboard = new Storyboard() { Children = { animation } };
            storyboard.Completed += EndSpringBack;
            storyboard.Begin();
        }

        private void EndSpringBack(object sender, EventArgs e)
        {
            // Because the flag is still set, this reset to 0 does not update SliderSpeed.
            // SliderSpeed keeps the speed chosen before release.
            m_slider.Value = 0;
            m_ignoreSliderChange = false;
        }

        #endregion

        #region Timer methods
        private DispatcherTimer StartTimer(DispatcherTimer timer, TimeSpan timespan, EventHandler handler)
        {
            if (timer == null)
            {
                // This DispatcherTimer constructor overload takes the callback and starts the
                // timer immediately, so no Start call is needed. The caller must store the
                // returned instance.
                timer = new DispatcherTimer(timespan, DispatcherPriority.Normal, handler, this.Dispatcher);
            }
            else
            {
                // Restarts the existing timer with its original interval and handler. The timespan
                // and handler arguments are not applied in this branch.
                timer.Start();
            }

            return timer;
        }

        private void StopTimer(DispatcherTimer timer)
        {
            // Safe to call with null or an already stopped timer.
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }
        #endregion

        #region Subscription methods

        /// <summary>
        /// Must be called with the same instance later passed to UnsubscribeContent so the handlers
        /// are detached. Null is ignored.
        /// </summary>
        private void SubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.StateChanged += OnVideoStateChanged;
                content.VideoModeChanged += OnVideoModeChanged;
                content.PlaybackSpeedChanged += OnPlaybackSpeedChanged;
            }
        }

        private void UnsubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.StateChanged -= OnVideoStateChanged;
                content.VideoModeChanged -= OnVideoModeChanged;
                content.PlaybackSpeedChanged -= OnPlaybackSpeedChanged;
            }
        }
        #endregion

        #region Events on IVideoContent
        private void OnVideoStateChanged(object sender, EventArgs e)
        {
            Update();
        }

        private void OnVideoModeChanged(object sender, EventArgs e)
        {
            // The slider is reset to 0 quietly, so SliderSpeed and listeners are not told about
            // this reset.
            m_ignoreSliderChange = true;
            m_slider.Value = 0;
            Update();
            m_ignoreSliderChange = false;
        }

        private void OnPlaybackSpeedChanged(object sender, EventArgs e)
        {
            // Reacts only when the speed crosses into or out of slow motion, because only then do
            // the slider range and table change. Changing Minimum or Maximum can move Value, and
            // the flag keeps that from being reported as a user speed change.
            if (m_content != null && m_isSlowMotion != PlaybackHelper.IsSlowMotion(m_content.PlaybackSpeed))
            {
                m_isSlowMotion = PlaybackHelper.IsSlowMotion(m_content.PlaybackSpeed);
                m_ignoreSliderChange = true;
                Update();
                m_ignoreSliderChange = false;
            }
        }
        #endregion
    }
}
