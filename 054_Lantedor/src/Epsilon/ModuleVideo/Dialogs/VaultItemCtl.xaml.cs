/*
 * Code-behind for a vault thumbnail that shows a still image and cycles through preview frames
 * while the mouse is directly over it. Setting the DataContext to a VaultItem or setting
 * VaultImageManager runs LoadImage, which resets Frames and picks the image. Snapshots are handed
 * to the manager, videos get the video icon or the first cached preview frame, and folders get the
 * folder icon. On hover a DispatcherTimer advances the frame every 300 ms; on leave the timer
 * stops and the first frame or the icon is restored. Dispose only sets IsDisposed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public partial class VaultItemCtl : UserControl, IDisposable
    {
        #region Dependency Properties
        public static readonly DependencyProperty FramesProperty = DependencyProperty.Register("Frames", typeof(List<System.Drawing.Image>), typeof(VaultItemCtl));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(System.Drawing.Image), typeof(VaultItemCtl));
        public static readonly DependencyProperty ThumbHeightProperty = DependencyProperty.Register("ThumbHeight", typeof(double), typeof(VaultItemCtl));
        public static readonly DependencyProperty ThumbWidthProperty = DependencyProperty.Register("ThumbWidth", typeof(double), typeof(VaultItemCtl));
        /// <summary>
        /// The change callback runs LoadImage, so the image is picked once both a manager and a
        /// VaultItem DataContext are present, whichever arrives last.
        /// </summary>
        public static readonly DependencyProperty VaultManagerProperty = DependencyProperty.Register("VaultImageManager", typeof(VaultImageManager), typeof(VaultItemCtl), new PropertyMetadata(OnPropertySnapshotManagerChanged));
        #endregion
        #region Private members
        /// <summary>
        /// Frame interval; with it, a 4-frame preview loops once every 1.2 seconds.
        /// </summary>
        private const long m_frameChangeDelayMilliseconds = 300;
        private int m_frameIndex;
        private List<System.Drawing.Image> m_frames = new List<System.Drawing.Image>();
        #endregion
        public VaultItemCtl()
        {
            InitializeComponent();
            // Binding a different item to this control reloads its image and frames.
            DataContextChanged += OnDataContextChanged;

            FrameUpdateTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(m_frameChangeDelayMilliseconds),
            };
            FrameUpdateTimer.Tick += OnChangeCurrentFrame;
        }
        #region Properties
        public List<System.Drawing.Image> Frames
        {
            get { return (List<System.Drawing.Image>)GetValue(FramesProperty); }
            set { SetValue(FramesProperty, value); }
        }
        public DispatcherTimer FrameUpdateTimer { get; set; }
        public System.Drawing.Image Image { get { return (System.Drawing.Image)GetValue(ImageProperty); } set { SetValue(ImageProperty, value); } }
        public double ThumbHeight { get { return (double)GetValue(ThumbHeightProperty); } set { SetValue(ThumbHeightProperty, value); } }
        public double ThumbWidth { get { return (double)GetValue(ThumbWidthProperty); } set { SetValue(ThumbWidthProperty, value); } }
        public VaultImageManager VaultImageManager
        {
            get { return (VaultImageManager)GetValue(VaultManagerProperty); }
            set { SetValue(VaultManagerProperty, value); }
        }
        /// <summary>
        /// Set by Dispose, which SnapshotsVirtualizingWrapPanel calls when it removes the container
        /// holding this control.
        /// </summary>
        internal bool IsDisposed { get; private set; }

        #endregion

        #region Methods
        #region Public
        public void Dispose()
        {
            IsDisposed = true;
        }
        #endregion

        #region Private
        private static void OnPropertySnapshotManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VaultItemCtl ctl)
            {
                ctl.OnSnapshotManagerChanged();
            }
        }

        /// <summary>
        /// Called every time we pass over a snapshot item in the wrap panel
        /// </summary>
        protected override void OnIsMouseDirectlyOverChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsMouseDirectlyOverChanged(e);

            // Entering shows the next frame at once, rather than waiting a full interval for the
            // first Tick.
            if ((bool)e.NewValue)
            {
                LoadNextFrame();
                FrameUpdateTimer.Start();
            }
            else
            {
                FrameUpdateTimer.Stop();

                // Frames may have been set only from the preview cache, so an empty list or null
                // first frame falls back to the icon; an item without frames keeps its image.
                if (Frames != null && Frames.Count > 0 && Frames[0] != null)
                {
                    Image = Frames[0];
                }
                else if (Frames != null)
                {
                    Image = ImageProvider.GetImage(Images.LargeImage.Video);
                }
            }
        }

        private void OnChangeCurrentFrame(object sender, EventArgs e)
        {
            LoadNextFrame();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LoadImage();
        }

        private void OnSnapshotManagerChanged()
        {
            LoadImage();
        }

        private void LoadImage()
        {
            // Without a manager nothing is loaded; assigning one later re-runs this method through
            // the property callback.
            if (VaultImageManager == null)
                return;

            if (DataContext is VaultItem item)
            {
                // Cleared first so frames from a previously bound item are neither shown nor
                // cycled for this one; the index resets along with them.
                Frames = null;
                m_frameIndex = 0;

                if (item.ItemType == VaultItem.VaultItemType.Snapshot)
                {
                    // Snapshot images come from the manager, which receives this control. Frames
                    // stay null, so hovering a snapshot neither cycles nor replaces its image.
                    VaultImageManager.GetImage(this, item);
                    return;
                }

                if (item.ItemType == VaultItem.VaultItemType.Video)
                {
                    Image = ImageProvider.GetImage(Images.LargeImage.Video);
                    // The icon is set first so a video with no cached preview still shows
                    // something. Frames come only from the preview cache and are not loaded here.
                    if (PreviewFramesManager.Instance.IsItemInCache(item))
                    {
                        Frames = PreviewFramesManager.Instance.GetFramesFromCache(item);
                        // A cached list whose first entry is null keeps the video icon; hovering
                        // still cycles the list as it is.
                        if (Frames.Count > 0 && Frames[0] != null)
                        {
                            Image = Frames[0];
                        }
                    }
                    return;
                }

                if (item.ItemType == VaultItem.VaultItemType.Folder)
                {
                    Image = ImageProvider.GetImage(Images.LargeImage.Folder);
                }
            }
        }

        /// <summary>
        /// Wraps around the frame list, e.g. with 3 frames the index goes 1, 2, 0, 1. A null or
        /// empty list leaves the current image as it is.
        /// </summary>
        private void LoadNextFrame()
        {
            if (Frames == null || Frames.Count == 0)
                return;

            // The index survives mouse leave, so re-hovering continues from where the last cycle
            // stopped, even though Image was reset to frame 0.
            m_frameIndex++;
            m_frameIndex %= Frames.Count;
            Image = Frames[m_frameIndex];
        }
        #endregion
        #endregion
    }
}
