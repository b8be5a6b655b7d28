/*
 * Button and mouse handlers for the tile's playback controls turn user clicks into actions on the
 * tile's video content. Most actions send workspace commands through Workspace.CommandManager,
 * with m_content as the target. Holding Ctrl and Shift together switches most actions to their
 * "All" command variants in global scope, which act across the workspace instead of only on this
 * tile. Rewind and fast forward share a frame-by-frame path: while the content is paused, pressing
 * the button steps one frame and starts m_timerFrameByFrame. That timer's tick keeps stepping
 * while the button holds mouse capture, and the click raised on release stops it. The seek popup
 * converts between the local time it shows and the UTC time it passes back to the content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Commands;
using VideoMode = Lantedor.Sentinel.Common.Config.Enumerations.VideoMode;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    public partial class TileVideoControls
    {
        /// <summary>
        /// Toggles between relative and absolute time display.
        /// </summary>
        private void OnPlaybackTimePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // SetRelativePlaybackTime does more than flip m_isRelativeTime: it rebinds the time
            // text with the matching converter and starts or stops the relative-time refresh
            // timer. Toggling the field directly would leave the text and the timer out of step
            // with it.
            SetRelativePlaybackTime(!m_isRelativeTime);
        }

        /// <summary>
        /// Opens a popup to seek the video to a specific date and time.
        /// </summary>
        private void OnButtonGoToClick(object sender, RoutedEventArgs e)
        {
            // A new popup and new content are built on every click. PlacementTarget is null when
            // sender is not a FrameworkElement, because of the as cast.
            var popup = new BubblePopup
            {
                DesiredPosition = BubblePosition.Top,
                IsArrowVisible = true,
                PlacementTarget = sender as FrameworkElement
            };

            var panel = new DockPanel { Margin = new Thickness(2), LastChildFill = false };

            // The picker shows the content's video time converted with ToLocalTime. The Go handler
            // converts the picked value back with ToUniversalTime before seeking, so the content
            // receives UTC.
            var dateTimePicker = new DateTimePicker { Value = m_content.VideoTime.ToLocalTime(), AreIconsVisible = false };
            panel.Children.Add(dateTimePicker);

            var buttonGo = new Button
            {
                Content = "Go",
                MinWidth = 70,
                Margin = new Thickness(4, 0, 0, 0),
                Background = Brushes.Green
            };
            buttonGo.Click += (o, args) =>
            {
                // The picker value is read when Go is clicked, not when the popup is built, so
                // edits made in the popup are honoured. The popup is closed after the seek is
                // requested.
                m_content.Seek(dateTimePicker.Value.ToUniversalTime());
                popup.IsOpen = false;
            };
            panel.Children.Add(buttonGo);

            popup.BubbleContent = panel;
            popup.IsOpen = true;
        }

        private void OnButtonLive_Click(object sender, RoutedEventArgs e)
        {
            // Ctrl+Shift sends every video content in the workspace to live mode. Ctrl alone, or
            // no modifier, falls through to the single-tile path below.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // ForeachContent visits each IVideoContent in the workspace. Only the entry
                    // that is this tile's content also re-snaps this tile's timeline.
                    TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent =>
                    {
                        videoContent.VideoMode = VideoMode.Live;
                        if (videoContent == m_content)
                        {
                            // Snapping to the cursor lets OnTimerTimeRange slide this timeline
                            // along with the current time.
                            m_timeline.IsSnapToCursor = true;
                        }
                    });
                    // Returning here skips the single-tile path below, which would otherwise set
                    // this content to live a second time.
                    return;
                }
            }

            // A tile without an IVideoContent has nothing to switch, so the click does nothing.
            if (m_content != null)
            {
                m_content.VideoMode = VideoMode.Live;
                m_timeline.IsSnapToCursor = true;
            }
        }

        private void OnButtonSlowMotionClick(object sender, RoutedEventArgs e)
        {
            // Ctrl+Shift sends ToggleSlowMotionAll in global scope with a null parameter.
            // Otherwise ToggleSlowMotion goes to this tile's content with a fresh CommandContext.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleSlowMotionAll, null, CommandScope.Global);
                    return;
                }
            }
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleSlowMotion, new CommandContext(), m_content);
        }

        private void OnButtonLoopClick(object sender, RoutedEventArgs e)
        {
            // Re-applying the loop is only done for playback content that is already looping.
            // SetLooping may snap the content's selection bounds to recorded video before it
            // applies them, and does nothing while looping updates are disabled.
            if (m_content != null && m_content.VideoMode == VideoMode.Playback && m_content.IsLooping)
            {
                SetLooping(m_content.SelectionStart, m_content.SelectionEnd);
            }
        }

        private void OnButtonPlayPauseClick(object sender, RoutedEventArgs e)
        {
            // Both Ctrl and Shift must be held to play or pause every tile. Any other combination
            // toggles only this tile.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPauseAll, null, CommandScope.Global);
            }
            else
            {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPause, new CommandContext(), m_content);
            }
            // Marking the click handled stops the routed event from bubbling, so ancestor elements
            // do not also react to it.
            e.Handled = true;
        }

        /// <summary>
        /// Steps one frame back while paused and keeps stepping while the button is held.
        /// </summary>
        private void OnRewindPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Frame stepping only happens while the content is paused. In any other state the
            // press does nothing here, and the Click raised on release runs the normal rewind
            // command instead.
            if (m_content != null && m_content.State == VideoState.Paused)
            {
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrameAll, null, CommandScope.Global);
                    // The flag records which variant was chosen, so that OnTimerFrameByFrame
                    // repeats the same command, all tiles or this tile, on each tick while the
                    // button stays pressed.
                    m_isSynchronizedFramByFrameCommand = true;
                }
                else
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrame, new CommandContext(), m_content);
                    m_isSynchronizedFramByFrameCommand = false;
                }
                // StartTimer reuses the existing timer when there is one, so repeated presses do
                // not stack timers. The repeat interval is FrameByFrameRefreshRate seconds, which
                // is 1 second.
                m_timerFrameByFrame = StartTimer(m_timerFrameByFrame, new TimeSpan(0, 0, FrameByFrameRefreshRate), OnTimerFrameByFrame);
            }
        }

        /// <summary>
        /// Steps one frame forward while paused and keeps stepping while the button is held.
        /// </summary>
        private void OnFastForwardPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same rules as the rewind press: frame stepping only while paused, with Ctrl+Shift
            // choosing the all-tiles command.
            if (m_content != null && m_content.State == VideoState.Paused)
            {
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrameAll, null, CommandScope.Global);
                    m_isSynchronizedFramByFrameCommand = true;
                }
                else
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrame, new CommandContext(), m_content);
                    m_isSynchronizedFramByFrameCommand = false;
                }
                // This is the same timer as on the rewind path. Its tick picks the direction by
                // checking which of the two buttons holds mouse capture.
                m_timerFrameByFrame = StartTimer(m_timerFrameByFrame, new TimeSpan(0, 0, FrameByFrameRefreshRate), OnTimerFrameByFrame);
            }
        }

        private void OnButtonRewindClick(object sender, RoutedEventArgs e)
        {
            // When paused, the press has already stepped a frame. The click raised on release
            // therefore only stops the repeat timer and must not start a rewind.
            if (m_content != null && m_content.State == VideoState.Paused)
            {
                StopTimer(m_timerFrameByFrame);
                return;
            }

            // Ctrl+Shift rewinds every tile through RewindAll in global scope. Ctrl alone falls
            // through to Rewind for this tile only.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.RewindAll, null, CommandScope.Global);
                    return;
                }
            }
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.Rewind, new CommandContext(), m_content);
        }

        private void OnButtonFastForwardClick(object sender, RoutedEventArgs e)
        {
            // This mirrors the rewind click: on release while paused, only the frame-by-frame
            // timer is stopped.
            if (m_content != null && m_content.State == VideoState.Paused)
            {
                StopTimer(m_timerFrameByFrame);
                return;
            }

            // Ctrl+Shift sends ForwardAll in global scope. Otherwise Forward goes to this tile's
            // content with a fresh CommandContext.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ForwardAll, null, CommandScope.Global);
                    return;
                }
            }
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.Forward, new CommandContext(), m_content);
        }
    }
}
