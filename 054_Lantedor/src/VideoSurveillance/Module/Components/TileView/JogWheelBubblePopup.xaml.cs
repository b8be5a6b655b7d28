/*
 * Hosts a jog wheel in a popup over a video tile and turns its gestures into playback commands or
 * direct pause calls. Setting CurrentData pushes the tile's content into the wheel, and that
 * content must be an IVideoContent because the handlers cast it. When the popup opens over content
 * it hides the cursor and captures the mouse: on the popup itself when paused, where presses and
 * moves are re-raised on the wheel's background, or on the speed slider's thumb when playing.
 * Releasing the left button or the slider closes the popup, and closing restores the cursor.
 * Initialize must supply the workspace before any handler sends a command. SpeedToStringConverter
 * turns a playback speed into a label as a fraction or multiple of normal speed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    /// <summary>
    /// Popup control used to display jog wheel in video player but can show more content if necessary.
    /// </summary>
    public partial class JogWheelBubblePopup : BubblePopup
    {
        // Fields
        private IWorkspace m_workspace;

        // Properties
        public ITileContent CurrentData
        {
            get { return (ITileContent)GetValue(CurrentDataProperty); }
            set { SetValue(CurrentDataProperty, value); }
        }
        /// <summary>
        /// Changes route through OnCurrentDataPropertyChanged, which hands the new content to the
        /// jog wheel; null is ignored, so the wheel keeps the content it had.
        /// </summary>
        public static readonly DependencyProperty CurrentDataProperty =
            DependencyProperty.Register("CurrentData", typeof(ITileContent), typeof(JogWheelBubblePopup),
                                            new PropertyMetadata(null, OnCurrentDataPropertyChanged));
        public bool IsInPauseMode
        {
            get { return (bool)GetValue(IsInPauseModeProperty); }
            set { SetValue(IsInPauseModeProperty, value); }
        }
        /// <summary>
        /// Defaults to false and is set each time the popup opens over content, true when the video
        /// was paused at that moment; it records the mode the popup opened in, not the live pause
        /// state.
        /// </summary>
        public static readonly DependencyProperty IsInPauseModeProperty =
            DependencyProperty.Register("IsInPauseMode", typeof(bool), typeof(JogWheelBubblePopup), new PropertyMetadata(false));

        public JogWheelBubblePopup()
        {
            InitializeComponent();

            // Bindings inside the panel resolve against this popup's own properties, such as
            // CurrentData and IsInPauseMode.
            m_panel.DataContext = this;
        }

        /// <summary>
        /// Handle change of tile content.
        /// </summary>
        private static void OnCurrentDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback shared by all instances; the sender is checked as this type before
            // the instance method runs.
            JogWheelBubblePopup jogWheel = d as JogWheelBubblePopup;
            if (jogWheel != null)
                jogWheel.OnCurrentDataChanged();
        }

        /// <summary>
        /// Updates data context of jog wheel user control.
        /// </summary>
        private void OnCurrentDataChanged()
        {
            // The cast throws InvalidCastException when non-null content is not an IVideoContent.
            if (CurrentData != null)
                m_jogWheel.UpdateContent((IVideoContent)CurrentData);
        }

        /// <summary>
        /// Forwards the mouse button press to the jog wheel when the video is paused.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Events whose original source is the wheel itself have already reached it, so they
            // are not re-raised.
            if (e.OriginalSource.Equals(m_jogWheel))
                return;

            IVideoContent videoContent = (IVideoContent)CurrentData;
            if (videoContent == null)
                return;

            if (videoContent.IsPaused)
            {
                // A new args object carries the original device, timestamp and button, with Source
                // set to the wheel, so handlers on the wheel's background treat it as a press on
                // the wheel.
                MouseButtonEventArgs eventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice)
                {
                    RoutedEvent = MouseLeftButtonDownEvent,
                    Source = m_jogWheel
                };
                m_jogWheel.m_borderBackground.RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// A drag lasts only while the left button is held: the first move seen with it released
        /// ends capture and closes the popup. Otherwise, while paused, moves are forwarded to the
        /// wheel the same way as presses.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                ReleaseMouseCapture();
                IsOpen = false;
                return;
            }

            if (e.OriginalSource.Equals(m_jogWheel))
                return;

            IVideoContent videoContent = (IVideoContent)CurrentData;
            if (videoContent == null)
                return;

            if (videoContent.IsPaused)
            {
                MouseEventArgs eventArgs = new MouseEventArgs(e.MouseDevice, e.Timestamp, e.StylusDevice)
                    {
                        RoutedEvent = MouseMoveEvent,
                        Source = m_jogWheel
                    };
                m_jogWheel.m_borderBackground.RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// Execute command to play video with selected playback speed when mouse button is released.
        /// </summary>
        private void OnSpeedSliderReleased(object sender, EventArgs e)
        {
            IVideoContent videoContent = (IVideoContent)CurrentData;
            if (videoContent == null)
                return;

            // While playing, letting go of the slider sets playback back to normal speed on the
            // monitor; when paused no command is sent. Either way the popup closes.
            if (!videoContent.IsPaused)
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, PlaybackHelper.ePlaybackSpeed.NORMAL, Workspace.Commands.CommandScope.Monitor);

            IsOpen = false;
        }

        /// <summary>
        /// Pause video when we grab jog wheel to seek back or forward.
        /// </summary>
        private void OnJogWheelGrabbed(object sender, EventArgs e)
        {
            IVideoContent videoContent = (IVideoContent)CurrentData;
            if (videoContent == null)
                return;

            // Pauses only playing video; video already paused is left untouched.
            if (!videoContent.IsPaused)
                videoContent.Pause();
        }

        /// <summary>
        /// Execute command to update video playback speed.
        /// </summary>
        private void OnJogWheelSpeedChanged(object sender, EventArgs e)
        {
            // Ctrl and Shift held together, either side of each, send the speed with
            // MonitorAndTiles scope; Ctrl alone, Shift alone or neither falls through to the
            // monitor only.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeedAll, m_jogWheel.SliderSpeed, Workspace.Commands.CommandScope.MonitorAndTiles);
                    return;
                }
            }
            
            // The speed is read from the wheel's slider at the moment of the change.
            m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, m_jogWheel.SliderSpeed, Workspace.Commands.CommandScope.Monitor);
        }

        /// <summary>
        /// Execute command to step the video one frame backward.
        /// </summary>
        private void OnJogWheelTickBackward(object sender, EventArgs e)
        {
            // Same modifier rule as the speed handler: Ctrl+Shift steps one frame back with
            // MonitorAndTiles scope, anything else only on the monitor.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrameAll, null, Workspace.Commands.CommandScope.MonitorAndTiles);
                    return;
                }
            }
            
            m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrame, null, Workspace.Commands.CommandScope.Monitor);
        }

        /// <summary>
        /// Execute command to step the video one frame forward.
        /// </summary>
        private void OnJogWheelTickForward(object sender, EventArgs e)
        {
            // Same modifier rule: Ctrl+Shift steps one frame forward with MonitorAndTiles scope,
            // anything else only on the monitor.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrameAll, null, Workspace.Commands.CommandScope.MonitorAndTiles);
                    return;
                }
            }
            
            m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrame, null, Workspace.Commands.CommandScope.Monitor);
        }

        /// <summary>
        /// Clearing the override brings back the cursor hidden in OnPopupOpened.
        /// </summary>
        private void OnPopupClosed(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            IVideoContent videoContent = (IVideoContent)CurrentData;
            if (videoContent == null)
                return;
            // The slider's template part named Thumb is looked up on each opening; it is needed
            // only when playing, where mouse capture goes to it.
            System.Windows.Controls.Primitives.Thumb vsThumb = m_jogWheel.m_slider.Template.FindName("Thumb", m_jogWheel.m_slider) as System.Windows.Controls.Primitives.Thumb;
            // Playing video with no thumb found leaves cursor and capture as they are; paused
            // video carries on, since it captures the popup instead.
            if (vsThumb == null && !videoContent.IsPaused)
                return;

            // The cursor stays hidden until the popup closes.
            Mouse.OverrideCursor = Cursors.None;

            if (videoContent.IsPaused)
            {
                // Paused: the popup takes the mouse so OnMouseLeftButtonDown and OnMouseMove
                // receive the drag and forward it to the wheel.
                Mouse.Capture(this);
                IsInPauseMode = true;
            }
            else
            {
                // Playing: the thumb takes the mouse so dragging moves the speed slider directly.
                Mouse.Capture(vsThumb);
                IsInPauseMode = false;
            }
        }

        /// <summary>
        /// Initializes the <see cref="JogWheelBubblePopup"/>.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // Must run before any handler that sends a command, since those go through
            // m_workspace.
            m_workspace = workspace;
        }
    }

    /// <summary>
    /// Displays playback speed in a nice and readable way.
    /// </summary>
    public sealed class SpeedToStringConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Convert speed to display string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; any other type makes the cast throw.
            var speed = (double)value;
            // A label is built unless the speed lies in (HALF, NORMAL] and also maps to the NORMAL
            // enum value, in which case it is the fixed 1x; SpeedToVisibilityConverter tests the
            // same condition.
            if (speed <= PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.HALF)
                || speed > PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.NORMAL)
                || PlaybackHelper.ConvertSpeedToEnumValue(speed) != PlaybackHelper.ePlaybackSpeed.NORMAL)
            {
                var txt = string.Empty;
                // Between REALTIME_MINUS_ONE and NORMAL the speed shows as a fraction of NORMAL
                // with a truncated denominator: a speed a quarter of NORMAL gives 1/4x.
                if (speed > PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.REALTIME_MINUS_ONE) && speed < PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.NORMAL))
                {
                    txt += "1/";
                    txt += ((int)(PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.NORMAL) / speed)).ToString();
                }
                else if (speed > PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.HALF) && speed < PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.REALTIME_MINUS_ONE))
                {
                    txt += "-1/";
                    // The multiplication applies after the division, so the ratio NORMAL / speed
                    // is negated: a speed of minus a quarter of NORMAL in this range gives 4,
                    // shown as -1/4x.
                    txt += ((int)(PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.NORMAL) / speed*(-1))).ToString();
                }
                else
                {
                    // Remaining speeds show as a whole multiple of NORMAL truncated toward zero:
                    // two and a half times NORMAL shows as 2x.
                    txt = ((int)(speed / PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.NORMAL))).ToString();
                }
                txt += "x";
                return txt;
            }
            else
            {
                return "1x";
            }
        }

        /// <summary>
        /// Convert back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported; converting a label back throws.
            throw new NotSupportedException();
        }
    }
}
