/*
 * A popup control that plays a list of video preview frames as a slideshow, setting CurrentFrame
 * from a DispatcherTimer. LoadFrames replaces the list with its non-null frames, shows one
 * immediately and restarts the timer. Each Tick then moves to the next frame, wrapping at the end.
 * Dispose empties the list, after which ticks change nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public partial class VideoFramePreviewPopup : UserControl, IDisposable
    {
        /// <summary>
        /// Milliseconds between frames, so 5 frames cycle every 1.5 seconds.
        /// </summary>
        private const long m_frameChangeDelayMilliseconds = 300;
        private int m_frameIndex;

        #region Dependency Properties
        public static readonly DependencyProperty CurrentFrameProperty = DependencyProperty.Register("CurrentFrame", typeof(System.Drawing.Image), typeof(VideoFramePreviewPopup));
        public static readonly DependencyProperty FramesProperty = DependencyProperty.Register("Frames", typeof(List<System.Drawing.Image>), typeof(VideoFramePreviewPopup));
        public static readonly DependencyProperty IsPreviewAllowedProperty = DependencyProperty.Register("IsPreviewAllowed", typeof(bool), typeof(VideoFramePreviewPopup), new PropertyMetadata(true));
        #endregion

        #region Properties
        public System.Drawing.Image CurrentFrame
        {
            get { return (System.Drawing.Image)GetValue(CurrentFrameProperty); }
            set { SetValue(CurrentFrameProperty, value); }
        }

        public List<System.Drawing.Image> Frames
        {
            get { return (List<System.Drawing.Image>)GetValue(FramesProperty); }
            set { SetValue(FramesProperty, value); }
        }

        public DispatcherTimer FrameUpdateTimer { get; set; }

        /// <summary>
        /// Becomes true on the first LoadFrames call and is never reset, even if that call supplied
        /// no non-null frames.
        /// </summary>
        public bool HasFrames { get; private set; }

        public bool IsPreviewAllowed
        {
            get { return (bool)GetValue(IsPreviewAllowedProperty); }
            set { SetValue(IsPreviewAllowedProperty, value); }
        }
        #endregion

        #region Constructors
        public VideoFramePreviewPopup()
        {
            FrameUpdateTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(m_frameChangeDelayMilliseconds),
            };
            FrameUpdateTimer.Tick += OnChangeCurrentFrame;

            // Each instance gets its own list here. LoadFrames and Dispose clear and refill this
            // same list rather than assigning a new one.
            Frames = new List<System.Drawing.Image>();
            InitializeComponent();
        }
        #endregion

        #region Methods
        #region Public
        public void Dispose()
        {
            Frames.Clear();
        }
        #endregion

        #region Private
        private void OnChangeCurrentFrame(object sender, EventArgs e)
        {
            LoadNextFrame();
        }

        /// <summary>
        /// Add the available frames with the poper interval and load the first frame from the list
        /// </summary>
        /// <param name="framesToLoad">List of frames that needs to be loaded</param>
        public void LoadFrames(List<System.Drawing.Image> framesToLoad)
        {
            HasFrames = true;
            FrameUpdateTimer.Stop();
            Frames.Clear();
            // Null entries are dropped, so [a, null, b] leaves 2 frames; framesToLoad itself must
            // not be null for the foreach.
            foreach (var frame in framesToLoad)
            {
                if (frame != null)
                {
                    Frames.Add(frame);
                }
            }

            // m_frameIndex is not reset, so the first frame shown is at (old index + 1) mod the
            // new count. For example, index 4 with 3 new frames shows frame 2.
            LoadNextFrame();
            FrameUpdateTimer.Start();
        }

        private void LoadNextFrame()
        {
            // With an empty list (nothing loaded, all entries null, or after Dispose),
            // CurrentFrame keeps its last value.
            if (Frames.Count == 0)
                return;

            m_frameIndex++;
            m_frameIndex %= Frames.Count;
            CurrentFrame = Frames[m_frameIndex];
        }
        #endregion
        #endregion
    }
}
