/*
 * Shows a popup list of entities next to a single video viewer that previews the entity under the
 * mouse, and lets the user click the selection or drag it out as video content. Initialize wires
 * up the workspace, the viewer and its events. PrepareContents resolves one camera per entity and
 * asks the viewer to preload them, and UpdateVideoContent supplies the mode, times and stream
 * settings that every playback call reads. Hovering a list item changes SelectedEntityItem, whose
 * handler sets SelectedEntity and calls PlayPreview. The mouse handlers share a set of flags so
 * that a short press and release raises EntityClicked and closes the popup, while a larger move
 * starts a drag. A static counter shared by all boxes caps how many cameras are prepared in total.
 */
using Lantedor.Configuration;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    /// <summary>
    /// A control to view multiple videos
    /// </summary>
    public partial class TailingBox : CustomOpenStatePopup
    {
        /// <summary>
        /// Dependency property <see cref="SelectedEntity"/>
        /// </summary>
        public static readonly DependencyProperty SelectedEntityProperty = DependencyProperty.Register(nameof(SelectedEntity), typeof(Guid), typeof(TailingBox), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Dependency property <see cref="SelectedEntityItem"/>
        /// </summary>
        private static readonly DependencyProperty SelectedEntityItemProperty = DependencyProperty.Register(nameof(SelectedEntityItem), typeof(EntityItem), typeof(TailingBox), new PropertyMetadata(null, OnPropertySelectedEntityItemChanged));
        /// <summary>
        /// Per-box and cross-box preparation limits, read once by the static constructor; if the
        /// configuration section is missing they stay zero, and PrepareContents then prepares
        /// nothing.
        /// </summary>
        private static readonly int MaxPrepareCountTile;
        private static readonly int MaxPrepareCountTotal;
        /// <summary>
        /// Total number of cameras held for preparation across all tailing boxes. Each box adds its
        /// own count and removes it in Clear, PrepareContents or Dispose.
        /// </summary>
        private static int s_prepareCountTotal;

        /// <summary>
        /// Entities shown in the list; SetEntities keeps only items whose type is not None.
        /// </summary>
        private readonly ObservableCollection<EntityItem> m_entityItems = new ObservableCollection<EntityItem>();
        /// <summary>
        /// Maps entity id to camera id for preloaded streams the viewer reported as rendering, so
        /// PlayPreview can switch to them directly; emptied when the viewer clears its prepared
        /// videos or PrepareCameras starts over.
        /// </summary>
        private readonly Dictionary<Guid, Guid> m_preparedContents = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Maps entity id to the first camera PrepareContents resolved for it; its Count is this
        /// box's share of the shared preparation total.
        /// </summary>
        private readonly Dictionary<Guid, IBOCamera> m_contentCameras = new Dictionary<Guid, IBOCamera>();

        /// <summary>
        /// Event triggered when a device is clicked
        /// </summary>
        public event EventHandler EntityClicked;

        /// <summary>
        /// Camera the viewer was last initialized or switched to; PrepareCameras skips it so the
        /// visible stream is not prepared a second time.
        /// </summary>
        private Guid m_currentCamera = Guid.Empty;
        /// <summary>
        /// m_isDragReady is armed by a left press and captures the mouse, m_isDragging is true only
        /// while DoDragDrop runs, and m_isMouseLeftButtonDown marks a press that the matching
        /// release treats as a click.
        /// </summary>
        private bool m_isDragging;
        private bool m_isDragReady;
        private bool m_isMouseLeftButtonDown;
        /// <summary>
        /// Set when the viewer reports InitializeVideoCompleted and reset when UpdateVideoContent
        /// receives null.
        /// </summary>
        private bool m_isPlayerInitialized;
        /// <summary>
        /// Set when PrepareContents had to initialize the viewer first; the completion handler then
        /// runs the deferred PrepareCameras.
        /// </summary>
        private bool m_isPreparePending;
        private Point m_ptMouseDown;
        /// <summary>
        /// Content whose mode, time range, speed, pause state and stream usage drive all playback;
        /// while it is null PlayPreview does nothing.
        /// </summary>
        private IVideoContent m_videoContent;

        /// <summary>
        /// Get the entities of the tailing box
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> EntityItems => new ReadOnlyObservableCollection<EntityItem>(m_entityItems);

        /// <summary>
        /// Gets the selected entity identifier.
        /// </summary>
        public Guid SelectedEntity
        {
            get => (Guid)GetValue(SelectedEntityProperty);
            private set => SetValue(SelectedEntityProperty, value);
        }

        /// <summary>
        /// Get the workspace of the selection box
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        private EntityItem SelectedEntityItem
        {
            get => (EntityItem)GetValue(SelectedEntityItemProperty);
            set => SetValue(SelectedEntityItemProperty, value);
        }

        /// <summary>
        /// Reads both limits from the GeneralSettings section once for all boxes; a zero or
        /// negative value in either one disables preparation.
        /// </summary>
        static TailingBox()
        {
            var config = GlobalConfigurationManager.GetConfigurationSection<VisualTrackingConfig>("GeneralSettings");
            if (config != null)
            {
                MaxPrepareCountTile = config.MaxPrepareVideoPerTile;
                MaxPrepareCountTotal = config.MaxPrepareVideoTotal;
            }
        }

        /// <summary>
        /// Creates a new TailingBox
        /// </summary>
        public TailingBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Creates a new TailingBox
        /// </summary>
        /// <param name="entities">Entities of the tailing box</param>
        public TailingBox(IEnumerable<EntityItem> entities) : this()
        {
            SetEntities(entities);
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Handlers are detached before the viewer is stopped and disposed, then this box's
            // cameras are returned to the shared count.
            UnsubscribeVideoViewer();
            m_videoViewer.Stop();
            m_videoViewer.Dispose();
            // Clearing right after subtracting keeps a later Clear or PrepareContents from
            // subtracting the same cameras again.
            s_prepareCountTotal -= m_contentCameras.Count;
            m_contentCameras.Clear();
            base.Dispose();
        }

        private static void OnPropertySelectedEntityItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TailingBox tailingBox)
            {
                tailingBox.OnSelectedEntityItemChanged();
            }
        }

        /// <inheritdoc />
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Resetting the item makes OnSelectedEntityItemChanged set SelectedEntity to empty, so
            // the next opening starts with nothing selected.
            SelectedEntityItem = null;
        }

        /// <summary>
        /// Prepares the opening.
        /// </summary>
        public void PrepareOpen()
        {
            // With a single entity there is no hover to start a preview, and the change handler
            // only previews lists of more than one, so the lone item is selected and previewed
            // here; larger lists wait for the mouse.
            SelectedEntity = Guid.Empty;
            if (m_entityItems.Count == 1)
            {
                SelectedEntityItem = m_entityItems[0];
                PlayPreview();
            }
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only mouse-downs raised by other elements are passed to the application window
            // handler; presses on the popup itself are left to its own handlers.
            if (sender != this)
            {
                OnApplicationWindowPreviewMouseDown(sender, e);
            }
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Nothing to do while a drag is already running or when no press has armed one.
            if (m_isDragging || !m_isDragReady)
            {
                return;
            }

            var pt = e.GetPosition(this);
            // A move of 8 or more on either axis from the press point starts a drag; for example a
            // press at (10,10) and a move to (18,12) gives a dx of 8 and qualifies, while (15,15)
            // does not.
            if (Math.Abs(m_ptMouseDown.X - pt.X) >= 8d ||
                Math.Abs(m_ptMouseDown.Y - pt.Y) >= 8d)
            {
                try
                {
                    if (SelectedEntity != Guid.Empty && Workspace != null)
                    {
                        var builder = Workspace.Services.Get<ITileContentBuilderService>();
                        if (builder != null)
                        {
                            var data = builder.BuildDraggableObject(SelectedEntity, this, ContentTypes.VideoContent);
                            if (data != null)
                            {
                                // The box stops accepting drops so it cannot receive its own drag;
                                // DoDragDrop returns only when the drag ends.
                                AllowDrop = false;
                                m_isDragging = true;
                                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when no data was built or building throws, so crossing the
                    // threshold always disarms the drag and the next press has to arm it again.
                    AllowDrop = true;
                    m_isDragReady = false;
                    m_isDragging = false;
                }
            }

            e.Handled = true;
            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// Leaving the box with no button held clears the list selection, but only when there are
        /// several entries; a lone entry stays selected.
        /// </summary>
        private void OnBoxMouseLeft(object sender, MouseEventArgs e)
        {
            if (!m_isMouseLeftButtonDown)
            {
                if (m_entityItems.Count > 1)
                {
                    m_lbEntities.SelectedItem = null;
                }
            }
        }

        private void OnEntityClicked()
        {
            EntityClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The hovered item's Tag holds its EntityItem, and selecting it is what drives the
        /// preview.
        /// </summary>
        private void OnListItemMouseEntered(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element && element.Tag is EntityItem entityItem)
            {
                m_lbEntities.SelectedItem = entityItem;
            }
        }

        /// <summary>
        /// A press arms a click or drag only when something is selected; capturing the mouse sends
        /// the matching release back to this item.
        /// </summary>
        private void OnListItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_lbEntities.SelectedItem != null && sender is ListBoxItem element)
            {
                m_isMouseLeftButtonDown = true;
                if (!m_isDragReady)
                {
                    m_isDragReady = true;
                    m_ptMouseDown = e.GetPosition(this);
                    element.CaptureMouse();
                }
            }
        }

        /// <summary>
        /// A release always disarms the drag; it raises EntityClicked, when an entity is selected,
        /// and closes the popup only if a press was recorded, so a stray release just drops the
        /// capture.
        /// </summary>
        private void OnListItemPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem element)
            {
                m_isDragReady = false;
                element.ReleaseMouseCapture();
                if (m_isMouseLeftButtonDown)
                {
                    if (SelectedEntity != Guid.Empty)
                    {
                        OnEntityClicked();
                    }

                    m_isMouseLeftButtonDown = false;
                    IsOpen = false;
                }
            }
        }

        /// <summary>
        /// A change that arrives while a drag is armed or running counts as no selection and clears
        /// SelectedEntity; only lists of more than one entity preview from here, since PrepareOpen
        /// handles the single case.
        /// </summary>
        private void OnSelectedEntityItemChanged()
        {
            if (SelectedEntityItem != null && !m_isDragging && !m_isDragReady)
            {
                SelectedEntity = SelectedEntityItem.Guid;
                m_lbEntities.Focus();
                if (m_entityItems.Count > 1)
                {
                    PlayPreview();
                }
            }
            else
            {
                SelectedEntity = Guid.Empty;
            }
        }

        /// <summary>
        /// Same arming as for a list item, but it needs no selection and captures the mouse on the
        /// border that overlays the thumbnail.
        /// </summary>
        private void OnVideoThumbnailPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_isMouseLeftButtonDown = true;
            if (!m_isDragReady)
            {
                m_isDragReady = true;
                m_ptMouseDown = e.GetPosition(this);
                m_borderMouseEvents.CaptureMouse();
            }
        }

        /// <summary>
        /// Mirrors the list-item release: it disarms, reports a click on a selected entity and
        /// closes the popup.
        /// </summary>
        private void OnVideoThumbnailPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_isDragReady = false;
            m_borderMouseEvents.ReleaseMouseCapture();
            if (m_isMouseLeftButtonDown)
            {
                if (SelectedEntity != Guid.Empty)
                {
                    OnEntityClicked();
                }

                m_isMouseLeftButtonDown = false;
                IsOpen = false;
            }
        }

        /// <summary>
        /// Completes the deferred step of PrepareContents: once the viewer is ready and content
        /// exists, the other cameras are preloaded.
        /// </summary>
        private void OnVideoViewerInitializeVideoCompleted(object sender, EventArgs e)
        {
            m_isPlayerInitialized = true;
            if (m_isPreparePending && m_videoContent != null)
            {
                PrepareCameras();
            }
        }

        /// <summary>
        /// The viewer dropped its preloaded streams, so no entity may switch to them any more.
        /// </summary>
        private void OnVideoViewerPreparedVideosCleared(object sender, EventArgs e)
        {
            m_preparedContents.Clear();
        }

        /// <summary>
        /// Several entities can resolve to the same camera, so every entity whose camera matches
        /// the rendering one is recorded or overwritten; failed preparations are ignored and those
        /// entities fall back to InitializeVideo in PlayPreview.
        /// </summary>
        private void OnVideoViewerPreparedVideoIsRendering(object sender, PreparedVideoEventArgs e)
        {
            if (e.IsSucceeded)
            {
                foreach (var cameraPair in m_contentCameras)
                {
                    if (cameraPair.Value.EntityGuid == e.PreparedCamera)
                    {
                        if (!m_preparedContents.ContainsKey(cameraPair.Key))
                        {
                            m_preparedContents.Add(cameraPair.Key, e.PreparedCamera);
                        }
                        else
                        {
                            m_preparedContents[cameraPair.Key] = e.PreparedCamera;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clear the entities of this <see cref="TailingBox"/>
        /// </summary>
        public void Clear()
        {
            // This box's cameras leave the shared count before the map is emptied, so the total
            // stays the sum over all live boxes.
            m_entityItems.Clear();
            s_prepareCountTotal -= m_contentCameras.Count;
            m_contentCameras.Clear();
            m_preparedContents.Clear();
        }

        /// <summary>
        /// Initialize the tailing box with the specified <see cref="IWorkspace"/>
        /// </summary>
        /// <param name="workspace">the workspace to initialized the video viewer</param>
        public void Initialize(IWorkspace workspace)
        {
            // PrepareContents, PlayPreview and PlayVideo read Workspace and use the viewer set up
            // here, so this must run first.
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            Workspace = workspace;
            ApplicationWindow = workspace.ActiveMonitor.Window;
            m_videoViewer.Initialize(workspace);

            SubscribeVideoViewer();
        }

        /// <summary>
        /// Prepare the specified contents
        /// </summary>
        /// <param name="entityIds">The identifier of entities</param>
        public void PrepareContents(IEnumerable<Guid> entityIds)
        {
            // The previous cameras are released first, so at the limit checks below the shared
            // total counts only the other boxes.
            s_prepareCountTotal -= m_contentCameras.Count;
            m_contentCameras.Clear();
            if (MaxPrepareCountTile <= 0 || MaxPrepareCountTotal <= 0)
            {
                return;
            }

            foreach (var entityId in entityIds)
            {
                // Duplicate ids are skipped and do not count toward the limit.
                if (m_contentCameras.ContainsKey(entityId))
                {
                    continue;
                }

                if (m_contentCameras.Count == MaxPrepareCountTile)
                {
                    break;
                }

                // For example, with a total limit of 10, other boxes holding 8 and this box
                // already holding 2, 8 + 2 >= 10 ends the loop.
                if (s_prepareCountTotal + m_contentCameras.Count >= MaxPrepareCountTotal)
                {
                    break;
                }

                var builder = Workspace.Services.Get<ITileContentBuilderService>();
                if (builder != null)
                {
                    var group = builder.Build(entityId);
                    if (group != null)
                    {
                        // Only the first video content whose camera resolves is kept for each
                        // entity; other contents of the group are ignored.
                        foreach (var c in group.Contents)
                        {
                            if (c is IVideoContent content)
                            {
                                var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(content.Camera);
                                if (camera != null)
                                {
                                    m_contentCameras.Add(entityId, camera);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (m_contentCameras.Count > 0)
            {
                // The box's count joins the shared total only once, after the loop.
                s_prepareCountTotal += m_contentCameras.Count;
                if (m_isPlayerInitialized)
                {
                    // If the viewer already shows one of these cameras it is kept; otherwise the
                    // viewer is initialized with the first entry the dictionary enumerates.
                    if (!m_contentCameras.ContainsKey(m_videoViewer.Camera))
                    {
                        var camera = m_contentCameras.First().Value;
                        m_currentCamera = camera.EntityGuid;
                        m_videoViewer.InitializeVideo(camera);
                    }

                    PrepareCameras();
                }
                else
                {
                    // The viewer is not ready yet, so it is initialized now and PrepareCameras is
                    // deferred to InitializeVideoCompleted.
                    var camera = m_contentCameras.First().Value;
                    m_currentCamera = camera.EntityGuid;
                    m_videoViewer.InitializeVideo(camera);
                    m_isPreparePending = true;
                }

                // Content that is not synchronized starts playing right away.
                if (m_videoContent != null && !m_videoContent.SynchronizeVideo)
                {
                    PlayVideo();
                }
            }
        }

        /// <summary>
        /// Set the entities of the tailing box
        /// </summary>
        public void SetEntities(IEnumerable<EntityItem> entities)
        {
            // Replaces the whole list; items whose type is None are dropped.
            m_entityItems.Clear();
            foreach (EntityItem item in entities)
            {
                if (item.Type != EntityType.None)
                {
                    m_entityItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Updates the content of the video viewer inside the preview.
        /// </summary>
        /// <param name="content">The video content.</param>
        public void UpdateVideoContent(IVideoContent content)
        {
            // Null content stops the viewer and marks it uninitialized, so the next
            // PrepareContents initializes it and defers preparation again.
            m_videoContent = content;
            if (m_videoContent == null)
            {
                m_isPlayerInitialized = false;
                m_videoViewer.Stop();
            }
        }

        /// <summary>
        /// Callers make sure m_videoContent is not null. The camera is looked up by the viewer's
        /// current camera id, and if it cannot be found live remains allowed.
        /// </summary>
        private void PlayVideo()
        {
            bool supportPlayback = true;
            var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_videoViewer.Camera);
            if (camera != null)
            {
                supportPlayback = camera.IsFeatureSupported(CameraFeatureCapabilties.CloudPlayback);
            }

            // Live content is shown live only when the camera supports the CloudPlayback feature;
            // otherwise the viewer is moved to the content's time range and seeks to its current
            // time.
            if (m_videoContent.VideoMode == Sentinel.Common.Config.Enumerations.VideoMode.Live && supportPlayback)
            {
                m_videoViewer.SwitchToLive();
            }
            else
            {
                m_videoViewer.SetTimelineRange(m_videoContent.BeginTime, m_videoContent.EndTime);
                m_videoViewer.Seek(m_videoContent.VideoTime);
            }
        }

        /// <summary>
        /// Tries, in this order: the camera already on screen, a preloaded stream, a camera
        /// resolved by PrepareContents, and finally a camera built on demand.
        /// </summary>
        private void PlayPreview()
        {
            if (m_videoContent == null || SelectedEntity == Guid.Empty || m_videoViewer == null)
            {
                return;
            }

            // The viewer already shows this camera, so it only resyncs and opens, and the other
            // cameras are not prepared again.
            if (m_videoViewer.Camera == SelectedEntity)
            {
                PlayVideo();
                IsOpen = true;
                return;
            }

            if (m_preparedContents.ContainsKey(SelectedEntity))
            {
                m_currentCamera = m_preparedContents[SelectedEntity];
                // A preloaded stream is switched to while keeping the content's speed and pause
                // state.
                m_videoViewer.SwitchToPreparedVideo(m_currentCamera, m_videoContent.PlaybackSpeed, m_videoContent.IsPaused, null);
            }
            else if (m_contentCameras.ContainsKey(SelectedEntity))
            {
                var camera = m_contentCameras[SelectedEntity];
                m_currentCamera = camera.EntityGuid;
                m_videoViewer.InitializeVideo(camera);
                PlayVideo();
            }
            else
            {
                // The entity was never resolved, so its first video content with a known camera is
                // built the same way PrepareContents does it.
                var builder = Workspace.Services.Get<ITileContentBuilderService>();
                if (builder != null)
                {
                    var group = builder.Build(SelectedEntity);
                    if (group != null)
                    {
                        foreach (var c in group.Contents)
                        {
                            if (c is IVideoContent content)
                            {
                                var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(content.Camera);
                                if (camera != null)
                                {
                                    m_currentCamera = camera.EntityGuid;
                                    m_videoViewer.InitializeVideo(camera);
                                    PlayVideo();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The other cameras are prepared again around the new current camera before the popup
            // opens.
            PrepareCameras();
            IsOpen = true;
        }

        /// <summary>
        /// Live mode preloads every other camera whose re-fetched entity is missing or supports
        /// CloudPlayback, using the content's stream usage; a specific playback range preloads
        /// every other camera with that range. Any other mode prepares nothing, yet the prepared
        /// map is still emptied.
        /// </summary>
        private void PrepareCameras()
        {
            m_preparedContents.Clear();
            m_isPreparePending = false;
            if (m_videoContent.VideoMode == Sentinel.Common.Config.Enumerations.VideoMode.Live)
            {
                var contentCameras = new List<Tuple<IBOCamera, bool, StreamUsage>>();
                foreach (var cameraPair in m_contentCameras)
                {
                    if (cameraPair.Value.EntityGuid == m_currentCamera)
                    {
                        continue;
                    }

                    var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(cameraPair.Value.EntityGuid);
                    if (camera == null || camera.IsFeatureSupported(CameraFeatureCapabilties.CloudPlayback))
                    {
                        contentCameras.Add(new Tuple<IBOCamera, bool, StreamUsage>(cameraPair.Value, false, m_videoContent.StreamUsage));
                    }
                }

                if (contentCameras.Count > 0)
                {
                    m_videoViewer.PrepareLiveVideo(contentCameras);
                }
            }
            else if (m_videoContent.SpecificPlaybackRange != null)
            {
                //remove the visibleCamera, we should not prepare the Camera that is already visible, when the mode is specific playback

                List<KeyValuePair<IBOCamera, IDateTimeRange>> contentCameras = new List<KeyValuePair<IBOCamera, IDateTimeRange>>();

                foreach (KeyValuePair<Guid, IBOCamera> cameraPair in m_contentCameras)
                {
                    if (cameraPair.Value.EntityGuid == m_currentCamera)
                    {
                        continue;
                    }

                    contentCameras.Add(new KeyValuePair<IBOCamera, IDateTimeRange>(cameraPair.Value, m_videoContent.SpecificPlaybackRange));
                }

                if (contentCameras.Count > 0)
                {
                    m_videoViewer.PrepareSpecificPlaybackRange(contentCameras);
                }
            }
        }

        /// <summary>
        /// All three viewer events are hooked only if the viewer exists.
        /// </summary>
        private void SubscribeVideoViewer()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.PreparedVideoIsRendering += OnVideoViewerPreparedVideoIsRendering;
                m_videoViewer.PreparedVideosCleared += OnVideoViewerPreparedVideosCleared;
                m_videoViewer.InitializeVideoCompleted += OnVideoViewerInitializeVideoCompleted;
            }
        }

        /// <summary>
        /// InitializeVideoCompleted is detached only while the player has not reported
        /// initialization; the other two events are always detached.
        /// </summary>
        private void UnsubscribeVideoViewer()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.PreparedVideoIsRendering -= OnVideoViewerPreparedVideoIsRendering;
                m_videoViewer.PreparedVideosCleared -= OnVideoViewerPreparedVideosCleared;
                if (!m_isPlayerInitialized)
                {
                    m_videoViewer.InitializeVideoCompleted -= OnVideoViewerInitializeVideoCompleted;
                }
            }
        }
    }
}
