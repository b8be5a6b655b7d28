using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Caps;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Caps;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities;
using Lantedor.Synergis.Common.Interfaces.Incident;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.IncidentPlugins;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Plays the clips of an incident's tile recording one after another, forward or in rewind, and
    /// hands the active clip to the parent group as its current override.
    /// </summary>
    public class SequentialPlaybackContent : TileContent, ISequentialPlaybackContent
    {
        /// Identifies the CanGoBackward dependency property.
        public static readonly DependencyProperty CanGoBackwardProperty = DependencyProperty.Register(nameof(CanGoBackward), typeof(bool), typeof(SequentialPlaybackContent), new PropertyMetadata(false));

        /// Identifies the CanGoForward dependency property.
        public static readonly DependencyProperty CanGoForwardProperty = DependencyProperty.Register(nameof(CanGoForward), typeof(bool), typeof(SequentialPlaybackContent), new PropertyMetadata(false));

        /// Identifies the CurrentSequence dependency property.
        public static readonly DependencyProperty CurrentSequenceProperty = DependencyProperty.Register(nameof(CurrentSequence), typeof(int), typeof(SequentialPlaybackContent), new PropertyMetadata(0));

        protected DateTime m_currentStartTime;
        protected DateTime m_currentEndTime;
        protected ITileContentGroup m_parentContent;
        protected bool m_pausedBeforeSeeking;
        protected IVideoContent m_preparedContent;
        protected TileRecording m_tileRecording;
        protected IVideoContent m_videoContent;
        /// <summary>
        /// Set only when a clip's range ends with no clip left in the play direction; cleared on
        /// every load.
        /// </summary>
        protected bool m_endReached;
        private readonly DispatcherTimer m_timerSkipSequence;

        public SequentialPlaybackContent(Guid incident, ITileContentGroup parentContent)
            : this()
        {
            Incident = incident;
            m_parentContent = parentContent;
            SubscribeParentContent();
        }

        /// <summary>
        /// Occurs when the video time changes.
        /// </summary>
        public event EventHandler VideoTimeChanged;

        /// <summary>
        /// Gets the tile recording.
        /// </summary>
        public TileRecording TileRecording
        {
            get => m_tileRecording;
            protected set => m_tileRecording = value;
        }

        /// <summary>
        /// Gets the attached data of the incident.
        /// </summary>
        public List<IncidentDataEntry> AttachedData { get; protected set; }

        /// <summary>
        /// Gets the cameras.
        /// </summary>
        public ReadOnlyObservableCollection<IEntityItem> Cameras => new ReadOnlyObservableCollection<IEntityItem>(m_cameras);

        /// <summary>
        /// Gets or sets a value indicating whether the previous sequence can be loaded.
        /// </summary>
        public bool CanGoBackward
        {
            get => (bool)GetValue(CanGoBackwardProperty);
            set => SetValue(CanGoBackwardProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the next sequence can be loaded.
        /// </summary>
        public bool CanGoForward
        {
            get => (bool)GetValue(CanGoForwardProperty);
            set => SetValue(CanGoForwardProperty, value);
        }

        /// <summary>
        /// Gets or sets the current sequence position.
        /// </summary>
        public int CurrentSequence
        {
            get => (int)GetValue(CurrentSequenceProperty);
            set => SetValue(CurrentSequenceProperty, value);
        }

        /// <summary>
        /// Gets the incident.
        /// </summary>
        public Guid Incident { get; private set; }

        /// <summary>
        /// Gets the video time.
        /// </summary>
        public DateTime VideoTime => m_videoContent.VideoTime;

        /// <summary>
        /// Gets a value indicating whether the end of the sequences has been reached.
        /// </summary>
        public bool EndReached => m_endReached && m_videoContent != null && !m_videoContent.IsLooping;

        /// <summary>
        /// Gets or sets the parent content.
        /// </summary>
        public ITileContentGroup ParentContent
        {
            get => m_parentContent;
            set
            {
                UnsubscribeParentContent();
                m_parentContent = value;
                SubscribeParentContent();
            }
        }

        #region Implementation

        // The cameras.
        protected readonly ObservableCollection<IEntityItem> m_cameras = new ObservableCollection<IEntityItem>();
        /// <summary>
        /// Position of m_preparedContent, or -1 when nothing is prepared; the two must be kept in
        /// step.
        /// </summary>
        protected int m_preparedPosition = -1;

        /// Default constructor.
        protected SequentialPlaybackContent()
        {
            // the timer is set to 3 seconds as a failsafe, if the SequentialPlaybackContent tile content doesn't
            //skip sequence after 3 seconds, it will skip it itself
            m_timerSkipSequence = new DispatcherTimer(TimeSpan.FromSeconds(3), DispatcherPriority.Normal, OnTimerSkipSequence, Dispatcher);
            // The timer only runs while the clip is stopped or not initialized; if it stays that
            // way for 3 seconds the clip is skipped.
            m_timerSkipSequence.IsEnabled = false;
        }

        /// Parent content current changed handler.
        /// The sender.
        /// The  instance containing the event data.
        protected void OnParentContentCurrentChanged(object sender, EventArgs e)
        {
            // CurrentChanged fires for every child change, so the reload happens only when this
            // content has become the current child.
            if (Equals(m_parentContent.Current)) // Only when this is the new current.
            {
                // Starts over at the first clip, forward, at normal speed, playing, with listening
                // off.
                LoadSequence(0, DateTime.MinValue, 1, false, false, false); // We start at zero.
            }
        }

        /// <summary>
        /// Fires at most once per stall: it moves on, then stops itself until the next state change
        /// starts it again.
        /// </summary>
        private void OnTimerSkipSequence(object sender, EventArgs e)
        {
            MoveToFollowingSequence();
            m_timerSkipSequence.Stop();
        }

        /// Updates the parent group.
        /// The group.
        public override void UpdateParentGroup(ITileContentGroup group)
        {
            base.UpdateParentGroup(group);
            ParentContent = group;
            // With a video content loaded, its speed and pause state are kept; otherwise the
            // defaults are used.
            if (m_videoContent == null)
            {
                LoadSequence(0, DateTime.MinValue, 1, false, false, false);
            }
            else
            {
                LoadSequence(0);
            }
        }

        /// What to do when the content sequence changes
        protected void OnVideoContentCurrentTimeChanged(object sender, EventArgs e)
        {
            // -1 means no clip is to be prepared on this tick.
            var position = -1;

            // Start preparing next sequence.
            if (m_preparedContent == null && !m_videoContent.IsRewind && m_currentEndTime - m_videoContent.VideoTime < TimeSpan.FromSeconds(5) && CurrentSequence < m_tileRecording.Edit.Count - 1)
            {
                position = CurrentSequence + 1;
            }
            else if (m_preparedContent == null && m_videoContent.IsRewind && m_videoContent.VideoTime - m_currentStartTime < TimeSpan.FromSeconds(5) && CurrentSequence > 0)
            {
                position = CurrentSequence - 1;
            }

            // The null check on m_preparedContent above means at most one clip is prepared at a
            // time. It stays prepared until LoadSequence clears it.
            if (position != -1)
            {
                PrepareNextSequence(position, DateTime.MinValue, m_videoContent.PlaybackSpeed, m_videoContent.IsPaused, m_videoContent.IsRewind, m_videoContent.IsListening);
            }

            if (VideoTimeChanged != null)
            {
                VideoTimeChanged(this, EventArgs.Empty);
            }
        }

        /// What to do on a video state change
        protected void OnVideoContentStateChanged(object sender, EventArgs e)
        {
            // Any other state counts as progress and cancels a pending skip.
            if (m_videoContent.State == VideoState.Stopped || m_videoContent.State == VideoState.NotInitialized)
            {
                // A running timer is not restarted, so repeated stop notifications do not keep
                // pushing the skip back.
                if (!m_timerSkipSequence.IsEnabled)
                {
                    m_timerSkipSequence.Start();
                }
            }
            else
            {
                m_timerSkipSequence.Stop();
            }
        }

        private void OnVideoContentSpecificEndReached(object sender, EventArgs e)
        {
            // The move only happens when a clip exists in the current play direction. Otherwise
            // the end is recorded so that EndReached reports it.
            if ((CanGoBackward && m_videoContent.IsRewind) || (CanGoForward && !m_videoContent.IsRewind))
            {
                MoveToFollowingSequence();
            }
            else
            {
                m_endReached = true;
            }
        }

        /// Begins the seek.
        public void BeginSeek()
        {
            // A pause caused by reaching the end does not count as a user pause, so playback
            // resumes after the seek.
            m_pausedBeforeSeeking = m_videoContent.IsPaused && !m_endReached;
            m_videoContent.Pause();
        }

        /// Seeks the sequence playlist to the specified sequence and time.
        /// The sequence position.
        /// The date time.
        public void EndSeek(int position, DateTime seekTime)
        {
            // Seeking into another clip rebuilds the video content. Seeking within the current
            // clip only repositions it.
            if (position != CurrentSequence) // Playing a new video.
            {
                LoadSequence(position, seekTime, m_videoContent.PlaybackSpeed, m_pausedBeforeSeeking, m_videoContent.IsRewind, m_videoContent.IsListening);
            }
            else // Playing the current video.
            {
                m_videoContent.Seek(seekTime);
                if (!m_pausedBeforeSeeking)
                {
                    m_videoContent.Resume();
                }
            }
        }

        /// Loads the sequence at the specified position.
        /// The position.
        public void LoadSequence(int position)
        {
            // Keeps the current speed, direction and listening state. Being paused at the end is
            // not carried over.
            LoadSequence(position, DateTime.MinValue, m_videoContent.PlaybackSpeed, m_videoContent.IsPaused && !m_endReached, m_videoContent.IsRewind, m_videoContent.IsListening);
        }

        /// Restarts the sequences at the begining.
        public void RestartSequences()
        {
            LoadSequence(0);
        }

        private void MoveToFollowingSequence()
        {
            // A looping clip replays its own range, so no move is made from either the end event
            // or the skip timer.
            if (m_videoContent.IsLooping)
            {
                return;
            }

            if (m_videoContent.IsRewind)
            {
                PreviousSequence();
            }
            else
            {
                NextSequence();
            }
        }

        /// Moves to the next sequence.
        public void NextSequence()
        {
            if (CanGoForward)
            {
                LoadSequence(CurrentSequence + 1, DateTime.MinValue, m_videoContent.PlaybackSpeed, m_videoContent.IsPaused && !m_endReached, m_videoContent.IsRewind, m_videoContent.IsListening);
            }
        }

        /// Moves to the previous sequence.
        public void PreviousSequence()
        {
            if (CanGoBackward)
            {
                LoadSequence(CurrentSequence - 1, DateTime.MinValue, m_videoContent.PlaybackSpeed, m_videoContent.IsPaused && !m_endReached, m_videoContent.IsRewind, m_videoContent.IsListening);
            }
        }

        /// Builds the video content.
        /// The tile playback 
        /// A video content 
        protected virtual IVideoContent BuildVideoContent(TilePlayback tilePlayback)
        {
            // Virtual so that derived classes can supply another video content for a playback
            // entry.
            return new VideoContent(tilePlayback.Source);
        }

        /// Clones the core of the object.
        /// The clone object.
        protected override void CloneCore(IContent clone)
        {
            if (clone is SequentialPlaybackContent content)
            {
                content.Incident = Incident;
            }

            base.CloneCore(clone);
        }

        /// Determines the image.
        protected override void DetermineImage()
        {
            ImageSource = ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.TileSequence);
        }

        /// Determines the title.
        protected override void DetermineTitle()
        {
            Title = TLanguage.GetString(10098);
            FullPathTitle = Title;
        }

        /// Initializes this instance.
        protected override void Initialize()
        {
            base.Initialize();
            if (m_tileRecording == null && Proxy.IsLoggedOn)
            {
                var incident = Proxy.IncidentManager.GetIncident(Incident);
                if (incident != null)
                {
                    AttachedData = incident.GetAttachedData("tileRecording");
                    if (AttachedData != null && AttachedData.Count == 1)
                    {
                        // Only a single attached recording entry is used. With none or several, no
                        // recording is loaded and no cameras are listed.
                        m_tileRecording = new TileRecording(AttachedData[0].Data);
                    }
                }
            }

            if (m_tileRecording != null)
            {
                // RetrieveCameraItem may remove entries from Edit while this loop runs.
                foreach (var tilePlayback in m_tileRecording.Edit.Enumerate())
                {
                    var tileC = RetrieveCameraItem(tilePlayback);

                    if (tileC != null)
                    {
                        m_cameras.Add(tileC);
                    }
                }
            }
        }

        /// Initializes the video content.
        /// Content of the video.
        /// The seek time.
        /// The tile playback.
        /// The speed.
        /// if set to true [paused].
        /// if set to true [reverse].
        /// if set to true [listening].
        protected void InitializeVideoContent(IVideoContent videoContent, DateTime seekTime, TilePlayback tilePlayback, double speed, bool paused, bool reverse, bool listening)
        {
            videoContent.Initialize(Workspace);

            videoContent.VideoMode = Sentinel.Common.Config.Enumerations.VideoMode.Playback;
            // The 10-second margin on each side loads video beyond the clip range so adjacent
            // clips can merge. The play range itself stays at the exact clip bounds.
            videoContent.BeginTime = tilePlayback.StartTime - TimeSpan.FromSeconds(10); // We load before to be able to merge sequences.
            videoContent.EndTime = tilePlayback.EndTime + TimeSpan.FromSeconds(10); // We load after to be able to merge sequences.
            videoContent.PlaybackSpeed = speed;
            videoContent.IsPaused = paused;
            videoContent.SpecificPlaybackRange = new DateTimeRange(tilePlayback.StartTime, tilePlayback.EndTime);
            videoContent.AttachedIncident = Incident;
            videoContent.SequentialPlaybackContent = this;
            videoContent.PlaybackSourceUri = tilePlayback.SourceUri;
            videoContent.IsListening = listening;
            // DateTime.MinValue means "no seek time": the clip starts at its end when rewinding,
            // otherwise at its start.
            if (seekTime != DateTime.MinValue)
            {
                videoContent.VideoTime = seekTime;
            }
            else
            {
                if (reverse)
                {
                    videoContent.VideoTime = tilePlayback.EndTime;
                }
                else
                {
                    videoContent.VideoTime = tilePlayback.StartTime;
                }
            }
        }

        /// Loads the sequence at the specified position.
        /// The time to seek.
        /// The speed.
        /// if set to true [paused].
        /// if set to true [reverse].
        /// if set to true [listening].
        protected void LoadSequence(int position, DateTime seekTime, double speed, bool paused, bool reverse, bool listening)
        {
            // Without a recording this does nothing, and the current video content stays
            // subscribed.
            if (m_tileRecording == null || m_tileRecording.Edit == null)
            {
                return;
            }

            // Handlers come off the old content before it is replaced, so its late events cannot
            // drive navigation.
            UnsubscribeVideoContent();

            m_videoContent = null;
            // Edit positions are one-based, while CurrentSequence is zero-based.
            CurrentSequence = position;
            m_endReached = false;
            var sequence = m_tileRecording.Edit.GetSequenceFromPosition(CurrentSequence + 1);
            // If no clip exists at the position, m_videoContent stays null and CanGoForward and
            // CanGoBackward keep their old values.
            if (sequence != null)
            {
                // The prepared content is reused only for the same position and only when there is
                // no explicit seek. Otherwise a fresh content is built.
                if (m_preparedContent != null && m_preparedPosition == position && seekTime == DateTime.MinValue)
                {
                    m_videoContent = m_preparedContent;
                    m_videoContent.PlaybackSpeed = speed;
                }
                else
                {
                    m_videoContent = BuildVideoContent(sequence);
                }

                // The prepared content is always cleared, so an unused preparation is dropped and
                // never reused for a different position.
                m_preparedContent = null;
                m_preparedPosition = -1;

                // The reused prepared content is initialized a second time with the current
                // arguments, so that direction, pause and seek match the time of the load.
                InitializeVideoContent(m_videoContent, seekTime, sequence, speed, paused, reverse, listening);
                m_currentEndTime = sequence.EndTime;
                m_currentStartTime = sequence.StartTime;
                SubscribeVideoContent();

                if (m_parentContent != null)
                {
                    m_parentContent.CurrentOverride = m_videoContent;
                }

                // With a recording of N clips, forward is allowed at positions 0 to N-2, and
                // backward is allowed at positions 1 to N-1.
                CanGoForward = CurrentSequence < m_tileRecording.Edit.Count - 1;
                CanGoBackward = CurrentSequence > 0;
            }
        }

        /// Prepares the next sequence at the specified position.
        /// The position.
        /// The time to seek.
        /// The speed.
        /// if set to true [paused].
        /// if set to true [reverse].
        /// if set to true [listening].
        protected void PrepareNextSequence(int position, DateTime seekTime, double speed, bool paused, bool reverse, bool listening)
        {
            // Converted to a one-based Edit position, as in LoadSequence.
            var sequence = m_tileRecording.Edit.GetSequenceFromPosition(position + 1);
            if (sequence != null)
            {
                m_preparedContent = BuildVideoContent(sequence);
                InitializeVideoContent(m_preparedContent, seekTime, sequence, speed, paused, reverse, listening);
                // The parent is told about the prepared content ahead of time, so it can be
                // readied before it becomes the override.
                m_parentContent.Prepare(new List<ITileContent>() { m_preparedContent });
                m_preparedPosition = position;
            }
        }

        /// Retrieves the camera item.
        /// The tile playback.
        /// The camera item, or null if the camera does not exist.
        protected virtual IEntityItem RetrieveCameraItem(TilePlayback tilePlayback)
        {
            // A missing camera entity drops its entry from the recording. The updated recording is
            // then exposed as AttachedData.
            var entity = Proxy.EntityManager.GetEntity<IBOEntity>(tilePlayback.Source);

            if (entity != null)
            {
                return new Platform.Windows.Controls.EntityItem(Proxy, tilePlayback.Source);
            }

            // Remove the data from Tile recording.
            m_tileRecording.Edit.Remove(tilePlayback);

            // Attached the recording without the missing camera.
            AttachedData = new List<IncidentDataEntry>()
            {
                new IncidentDataEntry("tileRecording", m_tileRecording.AttachedData)
            };

            return null;
        }

        /// Subscribes this instance.
        protected void SubscribeParentContent()
        {
            if (m_parentContent != null)
            {
                m_parentContent.CurrentChanged += OnParentContentCurrentChanged;
            }
        }

        /// Subscribes the video content.
        protected void SubscribeVideoContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.StateChanged += OnVideoContentStateChanged;
                m_videoContent.SpecificRangeEndReached += OnVideoContentSpecificEndReached;
                m_videoContent.CurrentTimeChanged += OnVideoContentCurrentTimeChanged;
            }
        }

        /// Unsubscribes this instance.
        protected void UnsubscribeParentContent()
        {
            if (m_parentContent != null)
            {
                m_parentContent.CurrentChanged -= OnParentContentCurrentChanged;
            }
        }

        /// Unsubscribes the video content.
        protected void UnsubscribeVideoContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.StateChanged -= OnVideoContentStateChanged;
                m_videoContent.SpecificRangeEndReached -= OnVideoContentSpecificEndReached;
                m_videoContent.CurrentTimeChanged -= OnVideoContentCurrentTimeChanged;
            }
        }

        #endregion
    }
}
