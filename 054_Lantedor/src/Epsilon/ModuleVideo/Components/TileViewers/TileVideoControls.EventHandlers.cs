/*
 * Handlers for timers, content events, timeline events and entity-manager events keep the
 * timeline, the thumbnail strip and the tile's video content in step. Content events (mode, time,
 * speed, range, selection, sequences) push state into m_timeline. Timeline events (cursor drag,
 * range, selection, current time) push it back into the content. m_disableSeek and
 * m_isSettingTimelineRange keep the two directions from echoing each other. Several
 * DispatcherTimers drive periodic work: sliding the live window, refreshing sequences and events,
 * throttled seeking while dragging, the relative-time text and frame stepping. Dispose stops those
 * timers and removes the subscriptions made here and in Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Epsilon.ModuleVideo.Converters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Routables.EntityFields;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.VideoSurveillance.Module.Components.TileWidgets;
using Lantedor.VideoSurveillance.Windows.Controls.Thumbnails;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Commands;
using Lantedor.Platform.Interfaces.Tiles;
using EntityType = Lantedor.Synergis.Common.Enumerations.EntityType;
using VideoMode = Lantedor.Sentinel.Common.Config.Enumerations.VideoMode;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    partial class TileVideoControls
    {
        /// <summary>
        /// Called while the seek timer is triggered.
        /// </summary>
        private void OnTimerSeek(object sender, EventArgs e)
        {
            // Drag seeks are throttled. OnTimelineCursorTimeChanged only records the cursor time
            // and sets m_seekNeeded, and each tick of this timer, every DragSeekRefreshRate ms
            // (500 ms), performs at most one seek, to the latest position.
            if (m_content != null)
            {
                if (m_seekNeeded)
                {
                    Seek(m_content, m_datetimeSeek);
                    // The modifiers are read at each tick, not at drag start. With Ctrl+Shift
                    // held, every other video content is also sent to the same time.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent =>
                            {
                                if (videoContent != m_content)
                                {
                                    Seek(videoContent, m_datetimeSeek);
                                }
                            }
                            );
                        }
                    }
                    // Clearing the flag means a cursor held still causes no further seeks until
                    // its time changes again.
                    m_seekNeeded = false;
                }
            }
        }

        /// <summary>
        /// Called while the sequence timer is triggered.
        /// </summary>
        private void OnTimerSequenceList(object sender, EventArgs e)
        {
            DateTime now = DateTime.UtcNow;
            // DateTime.MinValue marks an unset content bound, so both bounds must be set.
            // Sequences are re-requested only when now lies inside the visible range, or up to
            // SequenceRefreshRate seconds after its end, and not while the user drags. Example: a
            // timeline that ended 2 s ago still refreshes, since now is before End + 5 s.
            if (m_content != null
                && m_content.BeginTime != DateTime.MinValue
                && m_content.EndTime != DateTime.MinValue
                && (now >= m_timeline.BeginTime && now <= m_timeline.EndTime.Add(new TimeSpan(0, 0, SequenceRefreshRate)))
                && !m_timeline.IsDragging)
            {
                m_content.NotifyTimelineRangeChanged();
            }
        }

        /// <summary>
        /// Called while the events timer is triggered.
        /// </summary>
        private void OnTimerEvents(object sender, EventArgs e)
        {
            DateTime now = DateTime.UtcNow;
            // Events are refreshed only while the current time falls inside the visible range, so
            // a timeline scrolled into the past stops polling.
            if (m_content != null && now >= m_timeline.BeginTime && now <= m_timeline.EndTime)
            {
                m_timeline.DataProvider.RefreshEvents();
            }
        }

        /// <summary>
        /// Called while the time range timer is triggered.
        /// </summary>
        private void OnTimerTimeRange(object sender, EventArgs e)
        {
            // This runs every TimeRangeRefreshRate ms (100 ms) and only for live content.
            if (m_content != null && m_content.VideoMode == VideoMode.Live)
            {
                DateTime now = DateTime.UtcNow;

                // m_disableSeek makes OnTimelineCurrentTimeChanged skip seeking while the cursor
                // is moved to now by this code. It is cleared at the end of this block.
                m_disableSeek = true;

                if (m_timeline.IsSnapToCursor)
                {
                    // The window keeps its width and is placed so that now sits 10% of that width
                    // before the right edge. Example: a 5-minute window gives an offset of 30 s,
                    // so start = now - 4 min 30 s and end = now + 30 s.
                    TimeSpan timeSpan = m_timeline.EndTime - m_timeline.BeginTime;
                    TimeSpan offset = TimeSpan.FromTicks((long)(timeSpan.Ticks * 0.1));

                    DateTime start = now - timeSpan + offset;
                    DateTime end = now + offset;

                    // This is the drift of the begin time as a percentage of the window width. The
                    // window moves only when the drift exceeds 0.1%, which is 0.3 s for a 5-minute
                    // window, so most 100 ms ticks leave the range alone.
                    double difference = (100d * (start - m_timeline.BeginTime).Ticks) / (timeSpan.Ticks);
                    if (Math.Abs(difference) > 0.1)
                    {
                        // BeginInit/EndInit batch both bounds, so the timeline takes them as one
                        // range change.
                        m_timeline.BeginInit();
                        m_timeline.BeginTime = start;
                        m_timeline.EndTime = end;
                        m_timeline.EndInit();

                        // The content's range is kept equal to the slid window, so later code
                        // reading m_content.BeginTime and EndTime sees the same range.
                        m_content.BeginTime = m_timeline.BeginTime;
                        m_content.EndTime = m_timeline.EndTime;

                        m_timeline.CurrentTime = now;

                        // The thumbnail strip follows only when it is visible and its begin time
                        // differs. If the strip is not already translated, its bounds are first
                        // set to the timeline's, and then it is translated to the new begin time.
                        if (m_thumbnailBar.Visibility == Visibility.Visible 
                            && m_timeline.BeginTime != m_thumbnailStrip.BeginTime)
                        {
                            if (!m_thumbnailStrip.IsTranslated)
                            {
                                m_thumbnailStrip.BeginTime = m_timeline.BeginTime;
                                m_thumbnailStrip.EndTime = m_timeline.EndTime;
                            }
                            
                            m_thumbnailStrip.TranslateBeginTimeTo(m_timeline.BeginTime);
                        }
                    }
                }
                else
                {
                    // Without snap-to-cursor the window stays where the user left it, and only the
                    // cursor moves to now.
                    m_timeline.CurrentTime = now;
                }

                m_disableSeek = false;
            }
        }

        /// <summary>
        /// Called while the relative time timer is triggered.
        /// </summary>
        private void OnTimerRelativeTimeTick(object sender, EventArgs e)
        {
            UpdateRelativeTime();
        }

        /// <summary>
        /// Called while the frame by frame timer is triggered.
        /// </summary>
        private void OnTimerFrameByFrame(object sender, EventArgs e)
        {
            // Holding the rewind or fast-forward button keeps its mouse capture, so capture is the
            // test for the button still being pressed. Nothing happens unless the content is in
            // playback mode.
            if (m_content != null && m_content.VideoMode == VideoMode.Playback)
            {
                if (m_rewind.IsMouseCaptured)
                {
                    // This reuses the variant chosen at press time, through
                    // m_isSynchronizedFramByFrameCommand.
                    Workspace.CommandManager.ExecuteCommand(m_isSynchronizedFramByFrameCommand ? WorkspaceCommands.PreviousFrameAll : WorkspaceCommands.PreviousFrame, new CommandContext(), m_content);
                }
                else if (m_fastForward.IsMouseCaptured)
                {
                    Workspace.CommandManager.ExecuteCommand(m_isSynchronizedFramByFrameCommand? WorkspaceCommands.NextFrameAll : WorkspaceCommands.NextFrame, new CommandContext(), m_content);
                }
                else
                {
                    // Neither button is held any more, so the timer that raised this tick stops
                    // itself.
                    StopTimer(sender as DispatcherTimer);
                }
            }
        }

        /// <summary>
        /// Called when the source content mode changes.
        /// </summary>
        private void OnVideoContentVideoModeChanged(object sender, EventArgs e)
        {
            // On a switch to live, the cursor moves to now without seeking, looping is turned off
            // and thumbnails are force-refreshed. State and display mode are updated on every mode
            // change, whichever direction it goes.
            if (m_content != null && m_content.VideoMode == VideoMode.Live)
            {
                m_disableSeek = true;
                m_timeline.CurrentTime = DateTime.UtcNow;
                m_disableSeek = false;
                m_content.IsLooping = false;
                RefreshThumbnails(true);
            }

            UpdateState();
            ApplyDisplayMode();
        }

        /// <summary>
        /// Called when the video time of the source content has changed.
        /// </summary>
        private void OnVideoContentVideoTimeChanged(object sender, EventArgs e)
        {
            // In live mode OnTimerTimeRange owns the cursor, so content time updates are ignored.
            if (m_content != null && m_content.VideoMode == VideoMode.Live)
                return;
            // Falls back to Data when the tile has no IVideoContent, so plain playback content
            // still drives the cursor.
            var content = m_content ?? Data as IPlaybackContent;
            // The cursor is not moved while the user drags or seeks, or while a range change made
            // on the timeline waits for the content, so the user's own changes are not
            // overwritten.
            if (content != null && (!m_timeline.IsDragging && !m_timeline.IsSeeking && !m_isSettingTimelineRange))
            {
                m_timeline.CurrentTime = content.CurrentTime;
            }
        }

        /// <summary>
        /// Called when the source contents playback speed changes.
        /// </summary>
        private void OnVideoContentPlaybackSpeedChanged(object sender, EventArgs e)
        {
            if (m_content != null)
            {
                // A speed change can reverse the direction, so the control state and the
                // auto-scroll direction are recomputed together.
                UpdateState();
                UpdateTimeline();
            }
        }

        /// <summary>
        /// Called when the source content playback state changes.
        /// </summary>
        private void OnVideoContentStateChanged(object sender, EventArgs e)
        {
            if (m_content != null)
            {
                UpdateState();
            }
        }

        /// <summary>
        /// Called when the source content sequences have changed.
        /// </summary>
        private void OnVideoContentPlaybackSequenceListReceived(object sender, PlaybackSequenceListEventArgs e)
        {
            // Sequences are accepted only once the content has both bounds. With snap-to-cursor,
            // the timeline first takes the content's range.
            if (m_content.BeginTime != DateTime.MinValue && m_content.EndTime != DateTime.MinValue)
            {
                if (m_timeline.IsSnapToCursor)
                {
                    m_timeline.BeginInit();
                    m_timeline.BeginTime = m_content.BeginTime;
                    m_timeline.EndTime = m_content.EndTime;
                    m_timeline.EndInit();
                }
                // The camera and range come from the event arguments, which are not checked
                // against the timeline's current range.
                m_timeline.AcceptSequences(e.Camera, e.StartTime, e.EndTime, e.SequenceList);
            }
        }

		/// <summary>
		/// Called when a bookmark is added to a video file.
		/// This allows us to raise an event to tell the timeline 
		/// to redraw, since the video is not a camera video content
		/// </summary>
		/// <param name="sender">the object who called us</param>
		/// <param name="e"> the event args</param>
		private void OnVideoFileBookmarkAddedEvent(object sender, EventArgs e)
        {
			// The bookmark arrives as the sender. A sender that is not an ITimelineEvent is
			// ignored.
			var newEvent = sender as ITimelineEvent;
			if(newEvent != null)
            {
				m_timeline.InsertVideoFileEvent(newEvent);
            }
        }

        private void OnVideoContentTimelineRangeChanged(object sender, EventArgs e)
        {
            // Applies a range change reported by the content to the timeline, then refreshes the
            // thumbnails when the strip's bounds differ from the new range.
            if (m_content.BeginTime != DateTime.MinValue && m_content.EndTime != DateTime.MinValue)
            {
                m_timeline.BeginInit();
                m_timeline.BeginTime = m_content.BeginTime;
                m_timeline.EndTime = m_content.EndTime;
                m_timeline.EndInit();

                if (m_thumbnailStrip.BeginTime != m_timeline.BeginTime || m_thumbnailStrip.EndTime != m_timeline.EndTime)
                {
                    RefreshThumbnails(false);
                }
                // This clears the flag set by OnTimelineTimeRangeChanged. It is only cleared here,
                // and only when the content has both bounds.
                m_isSettingTimelineRange = false;
            }
        }

        private void OnVideoContentSelectionChanged(object sender, EventArgs e)
        {
            DateTime selectionStart;
            DateTime selectionEnd;
            GetSelectionRange(out selectionStart, out selectionEnd);

            // The content's selection is copied to the timeline in one BeginInit/EndInit batch.
            m_timeline.BeginInit();
            m_timeline.SelectionStart = m_content.SelectionStart;
            m_timeline.SelectionEnd = m_content.SelectionEnd;
            m_timeline.EndInit();
        }

        private void OnVideoContentSeekNextEvent(object sender, EventArgs e)
        {
            // A request raised by the content to jump to the next event is handed to the
            // timeline's event navigation.
            SeekNextEvent();
        }

        private void OnVideoContentSeekPreviousEvent(object sender, EventArgs e)
        {
            // A request to jump to the previous event is handled the same way.
            SeekPreviousEvent();
        }

        private void OnVideoContentBlockCameraUpdated(object sender, EventArgs e)
        {
            if (m_content != null)
            {
                // The timeline's data provider receives the content's camera together with its
                // blocked ranges.
                m_timeline.DataProvider.AcceptBlockingRanges(m_content.Camera, m_content.BlockCameraRanges);
            }
        }

        private void OnVideoContentOverlayDisplayModeChanged(object sender, EventArgs e)
        {
            // A change of the content's overlay mode can hide or show the whole control.
            EvaluateVisibility();
        }

        private void OnVideoContentPlaybackSourceChanged(object sender, EventArgs e)
        {
            // Keeps the thumbnail strip reading from the same archive source as the content.
            if (m_thumbnailStrip != null)
                m_thumbnailStrip.PlaybackSource = m_content.PlaybackSource;
        }

        private void OnMenuItemAuxiliaryRecordingClick(object sender, RoutedEventArgs e)
        {
            // The menu item carries an archiver guid and a recording state. They are sent as a
            // key/value pair to ToggleRecording in local scope.
            TileVideoViewer.AuxiliaryRecordingMenuItem menuItem = sender as TileVideoViewer.AuxiliaryRecordingMenuItem;
            KeyValuePair<Guid, RecordingState> params_ = new KeyValuePair<Guid, RecordingState>(menuItem.ArchiverGuid, menuItem.ArchiverRecordingState);
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecording, params_, CommandScope.Local);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);
            // The double click is marked handled, so ancestor elements do not also receive it.
            e.Handled = true;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The synchronizer is taken from the monitor in DataContext, so it can only be found
            // once a monitor context is present.
            RetrieveVideoSynchronizer();
        }

        private void OnSynchronizerTimelineSnapToCursorChanged(object sender, EventArgs e)
        {
            // For content that synchronizes video, only the synchronizer turning snap-to-cursor
            // off is copied to this timeline. Turning it on is not propagated here.
            if (m_content != null && m_content.SynchronizeVideo 
                && m_videoSynchronizer != null && !m_videoSynchronizer.IsTimelineSnapToCursor)
            {
                m_timeline.IsSnapToCursor = m_videoSynchronizer.IsTimelineSnapToCursor;
            }
        }

        private void OnSynchronizerTimelineMovingChanged(object sender, EventArgs e)
        {
            if (m_content != null && m_content.SynchronizeVideo && m_videoSynchronizer != null)
            {
                // Mirrors the shared moving flag into IsDragging. That flag suspends
                // content-driven cursor updates and sequence refreshes in this tile.
                m_timeline.IsDragging = m_videoSynchronizer.IsTimelineMoving;
            }
        }

        private void OnTimelineCurrentTimeChanged(object sender, EventArgs e)
        {
            // Pushes a cursor change back to the content. The content's time is written only for
            // cursor times before now, so a cursor placed in the future is not copied.
            IPlaybackContent content = m_content ?? Data as IPlaybackContent;
            if (content != null)
            {
                if (content.CurrentTime != m_timeline.CurrentTime)
                {
                    if (m_timeline.CurrentTime < DateTime.UtcNow)
                    {
                        content.CurrentTime = m_timeline.CurrentTime;
                    }

                    // m_disableSeek is set while the control moves the cursor itself (in the live
                    // window, in Update, and on a switch to live), so only other changes cause a
                    // seek.
                    if (!m_disableSeek)
                    {
                        Seek(content, m_timeline.CurrentTime);

                        // Ctrl+Shift held at the time of the change seeks every other playback
                        // content to the same time.
                        if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                        {
                            TileLayoutHelper.ForeachContent<IPlaybackContent>(Workspace, playbackContent =>
                            {
                                if (playbackContent != content)
                                {
                                    Seek(playbackContent, m_timeline.CurrentTime);
                                }
                            }
                            );
                        }
                    }
                }
                // The control state is refreshed even when the content's time already matched the
                // cursor.
                UpdateState();
            }
        }

        private void OnTimelineCursorTimeChanged(object sender, EventArgs e)
        {
            // While dragging this only records the target. The seek itself happens in OnTimerSeek
            // or at drag completion.
            if (m_content != null || (Data != null && Data is IPlaybackContent))
            {
                if (m_timeline.IsDragging)
                {
                    if (m_datetimeSeek != m_timeline.CursorTime)
                    {
                        m_datetimeSeek = m_timeline.CursorTime;
                        m_seekNeeded = true;
                    }
                }
            }
        }

        private void OnTimelineSelectionChanged(object sender, EventArgs e)
        {
            // Only VideoContent loops. SetLooping does nothing until Update has enabled looping
            // updates.
            if (m_content is VideoContent)
            {
                SetLooping(m_timeline.SelectionStart, m_timeline.SelectionEnd);
            }
        }

        private void OnTimelineMovingStarted(object sender, EventArgs e)
        {
            if (m_content != null && m_content.SynchronizeVideo && m_videoSynchronizer != null)
            {
                // Publishes the drag through the synchronizer, whose change event sets IsDragging
                // on this and other subscribed controls.
                m_videoSynchronizer.IsTimelineMoving = true;
            }
        }

        private void OnTimelineMovingCompleted(object sender, EventArgs e)
        {
            if (m_content != null && m_content.SynchronizeVideo && m_videoSynchronizer != null)
            {
                // Clears the shared moving flag when the drag ends.
                m_videoSynchronizer.IsTimelineMoving = false;
            }
        }

        private void OnTimelineSelectionChanging(object sender, EventArgs e)
        {
            // Starting a selection turns looping on for VideoContent before
            // OnTimelineSelectionChanged applies the final bounds.
            VideoContent content = m_content as VideoContent;
            if (content != null)
            {
                content.IsLooping = true;
            }
        }

        private void OnTimelineCursorDragCompleted(Object sender, EventArgs e)
        {
            // Without an IVideoContent, the drop time is written straight to the Data playback
            // content.
            if (m_content == null && Data != null && (Data as IPlaybackContent) != null)
            {
                (Data as IPlaybackContent).CurrentTime = m_datetimeSeek;
            }

            if (m_content != null)
            {
                // The throttled seek stops and a final seek goes to the drop position, so the last
                // position is applied even when it fell between timer ticks.
                StopTimer(m_timerSeek);
                m_seekNeeded = false;
                Seek(m_content, m_datetimeSeek);
                // Only the contents that were playing or rewinding when a Ctrl+Shift drag began
                // are resumed, and then the set is emptied.
                if (m_playingBeforeDragContents.Count > 0)
                {
                    TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent =>
                    {
                        if (m_playingBeforeDragContents.Contains(videoContent))
                        {
                            videoContent.Resume();
                        }
                    });
                    m_playingBeforeDragContents.Clear();
                }

                // This tile resumes only if it was not paused when the drag started.
                if (m_wasPlayingBeforeDrag)
                {
                    m_content.Resume();
                    m_wasPlayingBeforeDrag = false;
                }
            }
        }

        private void OnTimelineCurrentTimeManuallyChanged(object sender, EventArgs e)
        {
        }

        private void OnTimelineSnapToCursorChanged(object sender, EventArgs e)
        {
            // Publishes this timeline's snap state to the synchronizer, for content that
            // synchronizes video.
            if (m_content != null && m_videoSynchronizer != null && m_content.SynchronizeVideo)
            {
                m_videoSynchronizer.IsTimelineSnapToCursor = m_timeline.IsSnapToCursor;
            }
        }

        private void OnTimelineTimeRangeChanged(object sender, EventArgs e)
        {
            if (m_content != null)
            {
                // m_isSettingTimelineRange holds off content-driven cursor updates and lets
                // RefreshThumbnails run until OnVideoContentTimelineRangeChanged clears it. It is
                // not set for content that is part of a sequential playback.
                if (!m_content.IsPartOfASequentialPlayback)
                {
                    m_isSettingTimelineRange = true;
                }
                
                // The range is written to the content first, and only then is the content notified
                // of the change.
                m_content.BeginTime = m_timeline.BeginTime;
                m_content.EndTime = m_timeline.EndTime;
                m_content.NotifyTimelineRangeChanged();
            }
        }

        private void OnThumbnailStrip_ThumbnailClicked(object sender, ThumbnailStrip.ThumbnailClickedEventArgs e)
        {
            if (e != null)
            {
                // Clicking a thumbnail seeks the timeline to that thumbnail's time. Null arguments
                // are ignored.
                m_timeline.Seek(e.Time);
            }
        }

        private void OnTimelineCursorDragStarted(object sender, EventArgs e)
        {
            // Drag start records whether this tile was playing, so the drop can resume it, and
            // then pauses it.
            if (m_content != null)
            {
                m_wasPlayingBeforeDrag = m_content.State != VideoState.Paused;
                m_content.Pause();
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // With Ctrl+Shift every other content is paused too. Those that were
                        // playing or rewinding are remembered so they can be resumed at the drop.
                        m_playingBeforeDragContents.Clear();
                        TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent =>
                        {
                            if (videoContent != m_content)
                            {
                                if (videoContent.State == VideoState.Playing || videoContent.State == VideoState.Rewinding)
                                {
                                    m_playingBeforeDragContents.Add(videoContent);
                                }
                                videoContent.Pause();
                            }
                        }
                        );
                    }
                }
                // Seeds the throttled seek with the cursor time at drag start and starts the seek
                // timer, which ticks every 500 ms.
                m_seekNeeded = true;
                m_datetimeSeek = m_timeline.CursorTime;
                m_timerSeek = StartTimer(m_timerSeek, new TimeSpan(0, 0, 0, 0, DragSeekRefreshRate), OnTimerSeek);
            }
        }

        private void OnTimelineExceptionOccurred(object target, Lantedor.Threading.ExceptionEventArgs args)
        {
            // Timeline errors are shown through the content. They are dropped when there is no
            // content or no exception object.
            if (m_content != null && args.Exception != null)
            {
                m_content.ShowException(args.Exception);
            }
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Bindings to the tile are made when the control enters a tile's visual tree and
            // cleared when it leaves one, so heights, font sizes and auto-hide always follow the
            // current tile.
            var Tile = Lantedor.Synergis.Tiles.Tile.RetrieveTileFromVisualTree(this);
            if (Tile != null)
            {
                // FallbackValue true shows the controls whenever the tile property cannot be
                // resolved.
                SetBinding(DisplayAutoHideControlsProperty, new Binding("DisplayAutoHideControls")
                {
                    Source = Tile,
                    FallbackValue = true
                });

                // Timeline and thumbnail heights are derived from the tile's actual height through
                // converters, with 35 as the fallback.
                m_timeline.SetBinding(HeightProperty, new Binding(ActualHeightProperty.Name)
                {
                    Source = Tile,
                    Converter = new TileHeightToTimelineHeightConverter(),
                    FallbackValue = 35d,
                });

                m_thumbnailStrip.SetBinding(HeightProperty, new Binding(ActualHeightProperty.Name)
                {
                    Source = Tile,
                    Converter = new TileHeightToThumbnailsHeightConverter(),
                    FallbackValue = 35d,
                });

                // One Binding object is shared by all six text elements. Each SetBinding call
                // creates its own expression from it.
                var binding = new Binding(ActualHeightProperty.Name)
                {
                    Source = Tile,
                    Converter = new TileHeightToFontSizeConverter(),
                    ConverterParameter = "10",
                };

                m_textSpeed.SetBinding(FontSizeProperty, binding);
                m_textVideoDate.SetBinding(FontSizeProperty, binding);
                m_textVideoTime.SetBinding(FontSizeProperty, binding);

                m_labelLive.SetBinding(FontSizeProperty, binding);
                m_labelDate.SetBinding(FontSizeProperty, binding);
                m_labelTime.SetBinding(FontSizeProperty, binding);
            }
            else
            {
                // Clears every binding set in the branch above, leaving local or default values in
                // effect.
                BindingOperations.ClearBinding(this, DisplayAutoHideControlsProperty);

                BindingOperations.ClearBinding(m_timeline, HeightProperty);
                BindingOperations.ClearBinding(m_thumbnailStrip, HeightProperty);

                BindingOperations.ClearBinding(m_textSpeed, FontSizeProperty);
                BindingOperations.ClearBinding(m_textVideoDate, FontSizeProperty);
                BindingOperations.ClearBinding(m_textVideoTime, FontSizeProperty);

                BindingOperations.ClearBinding(m_labelLive, FontSizeProperty);
                BindingOperations.ClearBinding(m_labelDate, FontSizeProperty);
                BindingOperations.ClearBinding(m_labelTime, FontSizeProperty);
            }
        }

        private void OnButtonThumbnailBarClick(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton)
            {
                // The thumbnail toggle's IsChecked can be null, and that counts as off.
                var button = (ToggleButton)sender;
                if (m_content != null)
                {
                    // The choice is stored on the content, so Update can restore the toggle when
                    // this content is shown again.
                    m_content.IsThumbnailActivated = button.IsChecked == true;
                }
                if (button.IsChecked == true)
                {
                    // Turning the bar on forces a refresh. Turning it off clears the strip's data.
                    RefreshThumbnails(true);
                }
                else
                {
                    m_thumbnailStrip.ClearData();
                }
            }
        }

        private void OnTimelineIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refresh timers run only while the timeline controls are visible. StartRefreshTimers
            // also runs each handler once immediately.
            if (m_timelineControls.IsVisible)
            {
                StartRefreshTimers();
            }
            else
            {
                StopRefreshTimers();
            }
        }

        private void OnTimeZoneServiceModified(object sender, EventArgs e)
        {
            // Receiving a modification means the time zone has changed.
            UpdateRelativeTime();
        }

        private void OnButtonGoToPresetClick(object sender, RoutedEventArgs e)
        {
            // The preset menu opens at the button that was clicked.
            m_menuPreset.PlacementTarget = sender as UIElement;
            m_menuPreset.IsOpen = true;
        }

        /// <summary>
        /// Called when an entity has changed
        /// </summary>
        private void OnEntityInvalidated(Object sender, EntityInvalidatedEventArgs e)
        {
            foreach (EventUpdateData eventUpdateData in e.Updates)
            {
                // The menu is rebuilt when the name bit is set in ValidFlag for an auxiliary
                // recording profile, or for an area. && binds tighter than ||, so each entity type
                // is paired with its own flag.
                if (eventUpdateData.EntityType == Lantedor.Synergis.Common.Enumerations.EntityType.AuxiliaryRecordingProfile &&
                    ((Int64)eventUpdateData.ValidFlag & (Int64)Lantedor.Synergis.Routables.EntityFields.AuxiliaryRecordingProfileValid.Name) == (Int64)Lantedor.Synergis.Routables.EntityFields.AuxiliaryRecordingProfileValid.Name ||
                    eventUpdateData.EntityType == Lantedor.Synergis.Common.Enumerations.EntityType.Area &&
                    ((Int64)eventUpdateData.ValidFlag & (Int64)VFEntityBase.Name) == (Int64)VFEntityBase.Name)
                {
                    // The menu is rebuilt once for each matching update, so a batch with several
                    // matches rebuilds it several times.
                    BuildAuxiliaryRecordingMenuItems();
                }
            }
        }

        private void OnEntityRemoved(Object sender, EntityRemovedEventArgs e)
        {
            foreach (EventInsertData eventInsertData in e.Updates)
            {
                // Any removed auxiliary recording profile triggers a rebuild. Other removed
                // entities are ignored.
                if (eventInsertData.EntityType == EntityType.AuxiliaryRecordingProfile)
                {
                    // An auxiliary recording profile has been removed. Rebuild the menu items
                    BuildAuxiliaryRecordingMenuItems();
                }
            }
        }

        /// <summary>
        /// (Re)builds the auxiliary recording playback menu items
        /// </summary>
        private void BuildAuxiliaryRecordingMenuItems()
        {
            // Only VideoContent can build these items. Otherwise the menu is left as it was.
            if (m_content != null && m_content is VideoContent)
            {
                // Existing items are dropped before the content builds a new submenu from this
                // menu.
                m_miAuxiliaryRecording.Items.Clear();
                MenuItem menuAuxiliaryRecordingWithSubMenu = (m_content as VideoContent).BuildAuxiliaryRecordingMenuItemsFromContent(m_miAuxiliaryRecording);
                // The items are copied to a list first, because removing them from the submenu
                // while enumerating its Items would change the collection being enumerated.
                List<MenuItem> menuItems = new List<MenuItem>(menuAuxiliaryRecordingWithSubMenu.Items.Cast<MenuItem>());

                // Remove the controls from the submenu and add them to the context menu.
                foreach (MenuItem menuItem in menuItems)
                {
                    // An item is removed from the submenu before being added here, since a WPF
                    // element can have only one logical parent.
                    menuAuxiliaryRecordingWithSubMenu.Items.Remove(menuItem);
                    m_miAuxiliaryRecording.Items.Add(menuItem);
                }

                // Re-enable the menus if the original menu has some items.
                if (menuItems.Any())
                {
                    // The menu is enabled when items exist. It is never disabled here, so an empty
                    // rebuild keeps the previous IsEnabled value.
                    m_miAuxiliaryRecording.IsEnabled = true;
                }

                // Every item is cast to AuxiliaryRecordingMenuItem, and the click handler is
                // attached to each one after every rebuild.
                foreach (TileVideoViewer.AuxiliaryRecordingMenuItem i in m_miAuxiliaryRecording.Items)
                {
                    i.Click += OnMenuItemAuxiliaryRecordingClick;
                }
            }
        }

        private void OnButtonRecordClick(object sender, EventArgs e)
        {
            // Ctrl+Shift toggles recording for all tiles in global scope. Otherwise only this
            // tile's content is toggled.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecordingAll, null, CommandScope.Global);
                    return;
                }
            }
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecording, new CommandContext(), m_content);
        }

        private void RecButtonPreviewMouseRightButtonDown(object s, MouseEventArgs e)
        {
            // The sender is expected to be a ContentControl that holds the record button. The
            // context menu shown is that button's own.
            var cc = s as ContentControl;
            var button = s is ContentControl ? cc.FindFirstLogicalChildOfType<Button>() : null;
            if (button != null)
            {
                // The items are rebuilt on every request, so the menu reflects the current
                // profiles.
                BuildAuxiliaryRecordingMenuItems();
                // The menu opens only when the content can access advanced archiving.
                if (m_content != null && (m_content as VideoContent).CanAccessAdvancedArchiving)
                {
                    button.ContextMenu.IsOpen = true;

                    // If user-initiated (via right button click)
                    if (e != null)
                    {
                        // A real right click places the menu at the mouse pointer and marks the
                        // event handled. A null event comes from ShowContextMenu.
                        e.Handled = true;
                        button.ContextMenu.Placement = PlacementMode.MousePoint;
                        button.ContextMenu.PlacementTarget = null;
                    }
                    // If triggered by command
                    else
                    {
                        // When opened by command, the menu is centred on the active tile, or on
                        // the active page if the tile engine or tile id is missing. GetTile
                        // receives tileId - 1, so the context's TileId is treated as one-based.
                        var tileEngine = Workspace?.ActiveMonitor?.SharedComponents[SharedComponents.TileCanvas].FirstOrDefault() as ITileEngine;
                        int? tileId = (Workspace?.ActiveMonitor?.ActivePage as ITileLayout)?.GetCurrentTileContext().TileId;
                        UIElement placementTarget = Workspace?.ActiveMonitor?.ActivePage as UIElement;

                        if (tileEngine != null && tileId != null)
                        {
                            placementTarget = tileEngine.GetTile((int)tileId - 1);
                        }
                        
                        button.ContextMenu.Placement = PlacementMode.Center;
                        button.ContextMenu.PlacementTarget = placementTarget;

                        // Only MenuItem entries are considered when choosing the item that
                        // receives focus.
                        var menuItemsAuxiliaryArchiving = button.ContextMenu.Items.OfType<MenuItem>().ToList();
                        if (menuItemsAuxiliaryArchiving.Any())
                        {
                            // Focusing the first element of the menu will give focus to the submenu automatically
                            menuItemsAuxiliaryArchiving.FirstOrDefault()?.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when unloading the application
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only when disposing is true, but base.Dispose runs in every case.
            if (disposing)
            {
                // Removes content event handlers and stops the seek and frame timers.
                UnsubscribeContent(m_content);

                // The time zone handler added in Initialize is removed before the service
                // reference is dropped.
                if (m_serviceTimeZone != null)
                {
                    m_serviceTimeZone.Modified -= OnTimeZoneServiceModified;
                    m_serviceTimeZone = null;
                }

                if (m_timerRelativeTime != null)
                {
                    // Each timer is stopped, detached from its handler and set to null. A later
                    // StartTimer call would create a new one.
                    StopTimer(m_timerRelativeTime);
                    m_timerRelativeTime.Tick -= OnTimerRelativeTimeTick;
                    m_timerRelativeTime = null;
                }

                if (m_timerSequenceList != null)
                {
                    StopTimer(m_timerSequenceList);
                    m_timerSequenceList.Tick -= OnTimerSequenceList;
                    m_timerSequenceList = null;
                }

                if (m_timerEvents != null)
                {
                    StopTimer(m_timerEvents);
                    m_timerEvents.Tick -= OnTimerEvents;
                    m_timerEvents = null;
                }

                if (m_timerTimeRange != null)
                {
                    StopTimer(m_timerTimeRange);
                    m_timerTimeRange.Tick -= OnTimerTimeRange;
                    m_timerTimeRange = null;
                }

                if (m_timerFrameByFrame != null)
                {
                    StopTimer(m_timerFrameByFrame);
                    m_timerFrameByFrame.Tick -= OnTimerFrameByFrame;
                    m_timerFrameByFrame = null;
                }

                if (m_timeline != null)
                {
                    // The timeline events subscribed in Update are removed before the timeline is
                    // disposed and the field is set to null.
                    m_timeline.TimeRangeChanged -= OnTimelineTimeRangeChanged;
                    m_timeline.CursorDragStarted -= OnTimelineCursorDragStarted;
                    m_timeline.CursorDragCompleted -= OnTimelineCursorDragCompleted;
                    m_timeline.CurrentTimeManuallyChanged -= OnTimelineCurrentTimeManuallyChanged;
                    m_timeline.Dispose();
                    m_timeline = null;
                }

                if (m_thumbnailStrip != null)
                {
                    // The thumbnail click handler from Update is removed before the strip is
                    // disposed.
                    m_thumbnailStrip.ThumbnailClicked -= OnThumbnailStrip_ThumbnailClicked;
                    m_thumbnailStrip.Dispose();
                    m_thumbnailStrip = null;
                }

                if (m_videoSynchronizer != null)
                {
                    // Synchronizer handlers are removed while the reference is still set, since
                    // UnsubscribeVideoSynchronizer checks it for null.
                    UnsubscribeVideoSynchronizer();
                    m_videoSynchronizer = null;
                }

                // Detaches from the entity manager events added by SubscribeProxy.
                UnsubscribeProxy();
            }
            base.Dispose(disposing);
        }
    }
}
