using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Configuration;
using Lantedor.Epsilon.ModuleVideo.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    public partial class TailingViewer : TilePluginBase, ITileViewerView
    {
        #region Fields

        public static readonly DependencyProperty VideoStreamHeightProperty;
        public static readonly DependencyProperty VideoStreamWidthProperty;

        /// <summary>
        /// Read once in the static constructor. Both stay 0 when the "GeneralSettings" section is
        /// missing, and PrepareVideo then returns at once.
        /// </summary>
        private static readonly int MaxPrepareCountTile;
        private static readonly int MaxPrepareCountTotal;

        /// <summary>
        /// Prepared videos summed over every TailingViewer instance, so the total limit is shared
        /// across tiles. Each instance adds and removes only its own m_preparedVideoContents.Count.
        /// </summary>
        private static int s_prepareCountTotal;

        // Variables needed by the "Prepare" method. 
        private readonly Dictionary<Guid, ITileContentGroup> m_preparedTileContents = new Dictionary<Guid, ITileContentGroup>();
        /// <summary>
        /// Keyed by camera guid. Its Count is this tile's share of s_prepareCountTotal and must
        /// only change together with that total.
        /// </summary>
        private readonly Dictionary<Guid, ITileContent> m_preparedVideoContents = new Dictionary<Guid, ITileContent>();
        private IVideoContent m_videoContent;
        /// <summary>
        /// Camera.Tailing string last applied to the panel. Update compares against it to detect a
        /// change in the visual tracking data.
        /// </summary>
        private string m_visualTrackinString;
        private VisualTrackingXml m_visualTrackingXml;

        #endregion

        #region Info

        /// <summary>
        /// Gets the content info viewer.
        /// </summary>
        public IContentInfoViewer ContentInfoViewer
        {
            get { return null; }
        }

        /// <summary>
        /// The context menu items specific to this viewer
        /// </summary>
        public IList<Control> ContextMenuItems
        {
            get { return null; }
        }

        /// <summary>
        /// Visual element where the tile viewer prefer to display in tile
        /// </summary>
        public TileViewPlacement Placement
        {
            get { return TileViewPlacement.Resize; }
        }

        #endregion

        #region DependencyProperty

        /// <summary>
        /// Gets or sets the video stream height property.
        /// </summary>
        public double VideoStreamHeight
        {
            get { return (double)GetValue(VideoStreamHeightProperty); }
            set { SetValue(VideoStreamHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the video stream width property.
        /// </summary>
        public double VideoStreamWidth
        {
            get { return (double)GetValue(VideoStreamWidthProperty); }
            set { SetValue(VideoStreamWidthProperty, value); }
        }

        #endregion

        /// <summary>
        /// Defaults of 1280 by 960 give a 4:3 ratio until the content reports its real dimensions.
        /// </summary>
        static TailingViewer()
        {
            VideoStreamHeightProperty = DependencyProperty.Register("VideoStreamHeight", typeof(double), typeof(TailingViewer),
                new PropertyMetadata(960d));

            VideoStreamWidthProperty = DependencyProperty.Register("VideoStreamWidth", typeof(double), typeof(TailingViewer),
                new PropertyMetadata(1280d));

            var config = GlobalConfigurationManager.GetConfigurationSection<VisualTrackingConfig>("GeneralSettings");
            if (config != null)
            {
                MaxPrepareCountTile = config.MaxPrepareVideoPerTile;
                MaxPrepareCountTotal = config.MaxPrepareVideoTotal;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TailingViewer()
        {
            InitializeComponent();

            ClipToBounds = true;
        }

        /// <summary>
        /// Releases the panel and the event subscriptions.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the panel, then detaches from content and proxy events so neither publisher
            // keeps a reference to this viewer.
            m_tailingPanel.Dispose();
            UnsubscribeContent();
            UnsubscribeProxy();

            s_prepareCountTotal -= m_preparedVideoContents.Count;
            m_preparedVideoContents.Clear();
            m_preparedTileContents.Clear();
        }

        /// <summary>
        /// Called when the <see cref="TilePluginBase.CurrentData" /> property value has changed
        /// </summary>
        protected override void OnCurrentDataChanged()
        {
            // Must run before the base call, while m_videoContent still holds the old content;
            // otherwise the old handlers could no longer be removed.
            UnsubscribeContent();

            base.OnCurrentDataChanged();

            m_videoContent = CurrentData as IVideoContent;

            m_tailingPanel.UpdateVideoContent(m_videoContent);

            SubscribeContent();
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (m_videoContent != null)
            {
                foreach (var entityData in e.Updates)
                {
                    // Only a name change on this tile's camera re-evaluates visibility. One match
                    // is enough, so the loop stops there.
                    if (entityData.EntityGuid == m_videoContent.Camera && (entityData.ValidFlag & ValidFlags.Name) == ValidFlags.Name)
                    {
                        EvaluateVisibility();
                        break;
                    }
                }
            }
        }

        private void OnTailingPanelEntitySelected(object sender, EntitySelectedEventArgs e)
        {
            ChangeCurrentTileContent(e.EntityGuid);
        }

        private void OnVideoContentStateChanged(object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        private void OnVideoContentStreamDimensionChanged(object sender, EventArgs e)
        {
            // For example, 1920 by 1080 gives 1.78. A difference of 0.1 or less from the panel
            // ratio is ignored, and zones are rebuilt only for a larger change.
            var ratio = m_videoContent.RenderingDimension.Width / m_videoContent.RenderingDimension.Height;

            if (Math.Abs(ratio - m_tailingPanel.PanelRatio) > 0.1)
            {
                m_tailingPanel.PanelRatio = ratio;

                // Make sure there is a valid visualTracking content before calling the upate
                if (m_visualTrackingXml != null)
                {
                    m_tailingPanel.Update(m_visualTrackingXml);
                }
            }
        }

        private void OnVideoContentViewWindowChanged(object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            // The panel takes the Epsilon workspace interface. The cast throws if the given
            // workspace does not implement it.
            m_tailingPanel.Initialize((Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace, false);

            SubscribeProxy();
        }

        /// <summary>
        /// Updates the component content.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Update(ITilePluginContext context)
        {
            // Evaluated before base.Update, which may change CurrentData and m_videoContent.
            bool sameVideo = CurrentData is IVideoContent &&
                m_videoContent != null &&
                m_videoContent.Camera == ((IVideoContent)CurrentData).Camera;

            base.Update(context);

            if (!sameVideo)
            {
                // A different camera hides the viewer and switches tailing off until the checks
                // below set it again.
                Visibility = Visibility.Hidden;
                if (m_videoContent != null)
                {
                    m_videoContent.IsTailingActivated = false;
                }
            }

            // Without video content only the prepare cache is released. Nothing else in this
            // method runs.
            if (m_videoContent == null)
            {
                // We have to clean the prepare cache as soon as the current tab has changed to
                // avoid extra requests to the server with the possibility that prepared video are sequenced
                // and will have to wait before they are displayed.
                if (m_preparedVideoContents.Count > 0)
                {
                    PrepareVideo(new List<Guid>());
                }

                return;
            }

            var isTailing = false;
            if (context.State != null)
            {
                isTailing = context.State.IsTailing;
            }

            TBOCamera camera = null;
            // Camera stays null when tailing is not supported, which leads to the clearing branch
            // below.
            if (TailingViewerBuilder.IsSupported(Workspace, m_videoContent, isTailing))
            {
                camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera) as TBOCamera;
            }

            // Clear the panel before doing anything else because we want to prepare new videos
            // before performing the zones update
            var visualTrackingChanged = false;
            // Another camera, no usable camera, nothing applied yet, or a changed Tailing string
            // each reset the panel.
            if (!sameVideo || camera == null || m_visualTrackinString == null || !m_visualTrackinString.Equals(camera.Tailing))
            {
                m_tailingPanel.Clear();
                m_visualTrackingXml = null;
                m_visualTrackinString = null;
                visualTrackingChanged = true;
            }

            if (camera != null && camera.VisualTrackingXml != null)
            {
                var ratio = m_videoContent.RenderingDimension.Width / m_videoContent.RenderingDimension.Height;
                var ratioChanged = Math.Abs(ratio - m_tailingPanel.PanelRatio) > 0.1;
                if (ratioChanged)
                {
                    m_tailingPanel.PanelRatio = ratio;
                }

                // Zones and prepared videos are rebuilt only when the tracking data or the ratio
                // changed.
                if (visualTrackingChanged || ratioChanged)
                {
                    m_visualTrackingXml = camera.VisualTrackingXml;
                    m_visualTrackinString = camera.Tailing;

                    m_tailingPanel.Update(m_visualTrackingXml);
                    // Must follow the panel update, since it reads the zone entities that update
                    // produced.
                    PrepareVideo(m_tailingPanel.ZoneEntities);
                }

                m_videoContent.IsTailingActivated = true;
            }
            else
            {
                // This occurs when a change has been detected in the camera but the entity is not loaded in the entity manager.
                // It relates to DS-17031, which indicates that some changes in the entities are sometimes reported multiple times,
                // It also occurs when the cameraguid contained in the TileContent is valid but the camera has been removed
                if (camera != null && camera.VisualTrackingXml == null)
                {
                    m_videoContent.IsTailingActivated = true;
                }
                else
                {
                    m_videoContent.IsTailingActivated = false;
                }

                // We have to clean the prepare cache as soon as the current zone is not valid to
                // avoid extra requests to the server with the possibility that prepared video are sequenced
                // and will have to wait before they are displayed.
                if (m_preparedVideoContents.Count > 0)
                {
                    PrepareVideo(new List<Guid>());
                }
            }

            EvaluateVisibility();
        }

        /// <summary>
        /// Returns null when the workspace has no ITileContentBuilderService or the service builds
        /// nothing.
        /// </summary>
        private ITileContentGroup BuildContent(Guid entityGuid)
        {
            ITileContentGroup content = null;

            var tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
            if (tileContentBuilderService != null)
            {
                content = tileContentBuilderService.Build(entityGuid);
            }

            return content;
        }

        /// <summary>
        /// Uses the content prepared for that camera when present, otherwise builds it anew. Does
        /// nothing without an active monitor whose page is a tile layout or a layout host.
        /// </summary>
        private void ChangeCurrentTileContent(Guid guid)
        {
            ITileContentGroup tileContent = null;
            if (m_preparedTileContents.ContainsKey(guid))
            {
                tileContent = m_preparedTileContents[guid];
            }

            // In case the video was not pull from the service anymore
            if (tileContent == null)
            {
                tileContent = BuildContent(guid);
            }

            if (tileContent != null)
            {
                var monitor = Workspace.ActiveMonitor;
                if (monitor != null)
                {
                    // Find if the current active page is a TileLayout or a TileLayoutHost
                    ITileLayout layout = null;

                    if (monitor.ActivePage is ITileLayout)
                    {
                        layout = (ITileLayout)monitor.ActivePage;
                    }
                    else
                        if (monitor.ActivePage is ITileLayoutHost)
                        {
                            // A layout host contributes the layout it currently displays.
                            layout = ((ITileLayoutHost)monitor.ActivePage).DisplayedLayout;
                        }

                    if (layout != null)
                    {
                        // Switch the content to the layout to start playable the selected video.
                        layout.ShowInActiveTile(tileContent);
                    }
                }
            }
        }

        #region ITileViewerView Members

        Visibility ITileViewerView.Visibility
        {
            get { return base.Visibility; }
            set { base.Visibility = value; }
        }

        #endregion

        private void EvaluateVisibility()
        {
            var shouldBeVisible = true;

            // Visible only with video content, a running camera and a Live, Zero or Playback
            // state.
            if (m_videoContent != null)
            {
                // Only toggle visibility if the current viewer can Display Video
                shouldBeVisible &= IsStateValid();
            }
            else
            {
                shouldBeVisible = false;
            }

            if (shouldBeVisible)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns false when the camera entity is not loaded in the entity manager.
        /// </summary>
        private bool IsCameraRunning()
        {
            if (m_videoContent == null)
            {
                return false;
            }

            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);
            if (camera == null)
            {
                return false;
            }

            return camera.Running;
        }

        private bool IsStateValid()
        {
            if (m_videoContent == null || !IsCameraRunning())
            {
                return false;
            }

            // It was decided that the Tailing should be visible if the camera is in playback also (same condition than the
            // SPOT buttons). In fact it seems there is no case where the video control will be in playback and the tailing 
            // visible. Since the tailing is only supported by cameras that doesn't support playback, I suspect the retrieval of 
            // the property to be problematic because the video control cannot give it back to the component.

            return (m_videoContent.State == VideoState.Live)
                || (m_videoContent.State == VideoState.Zero)
                || (m_videoContent.State == VideoState.Playback);
        }

        private void PrepareVideo(IList<Guid> entityGuids)
        {
            // Zero or negative limits, or no Data to prepare on, disable preparing. The caches and
            // the shared count are then left untouched.
            if (MaxPrepareCountTile <= 0 || MaxPrepareCountTotal <= 0 || Data == null)
            {
                return;
            }

            // An empty list releases this tile's whole share of the shared count and passes an
            // empty list to Data.Prepare.
            if (entityGuids.Count == 0)
            {
                s_prepareCountTotal -= m_preparedVideoContents.Count;
                m_preparedVideoContents.Clear();
                m_preparedTileContents.Clear();

                Data.Prepare(new List<ITileContent>());
                return;
            }

            // Look for cameras for which the ListBox expanded and content prepared
            var cameraQuery = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
            foreach (var entityGuid in entityGuids)
            {
                // Only guids that resolve to cameras survive. A failed or empty query leaves
                // nothing to prepare.
                cameraQuery.AddQuery(entityGuid, EntityType.Camera, ValidFlags.Name);
            }

            var queryResult = Proxy.EntityManager.ExecuteEntityQuery(cameraQuery);
            var expandedCameras = queryResult.Successful && queryResult.ResultCount > 0 ? new List<Guid>(queryResult.Results) : new List<Guid>();

            // This tile's current share, subtracted in the total check because the new set
            // replaces it rather than adding to it.
            var totalPrepareCount = m_preparedVideoContents.Count;
            var preparedTileContents = new Dictionary<Guid, ITileContentGroup>();
            var preparedVideoContents = new List<ITileContent>();
            foreach (var expandedCamera in expandedCameras)
            {
                // First process the per tile prepare count restriction
                // Should not exceed max prepare (prepared count in tile)
                if (preparedVideoContents.Count == MaxPrepareCountTile)
                {
                    break;
                }

                // We have to make sure the total content isn't exceed by prepeared count
                // total prepared count - (before prepared + next going to prepare) should less than the max
                if ((s_prepareCountTotal + preparedVideoContents.Count - totalPrepareCount) >= MaxPrepareCountTotal)
                {
                    break;
                }

                var tileContent = BuildContent(expandedCamera);
                if (tileContent != null)
                {
                    foreach (var viewerContent in tileContent.Contents)
                    {
                        var videoContent = viewerContent as IVideoContent;
                        if (videoContent != null)
                        {
                            // The tile's own camera is never prepared.
                            var addItem = videoContent.Camera != m_videoContent.Camera;
                            if (addItem)
                            {
                                // Make sure we don't prepare the same camera twice
                                foreach (var preparedVideoContent in preparedVideoContents)
                                {
                                    if (((IVideoContent)preparedVideoContent).Camera == videoContent.Camera)
                                    {
                                        addItem = false;
                                        break;
                                    }
                                }

                                if (addItem)
                                {
                                    // Copy the specific playback range and video mode to the prepared content to speed-up
                                    // the video retrieval.
                                    if (m_videoContent.VideoMode == VideoMode.Playback)
                                    {
                                        if (m_videoContent.SpecificPlaybackRange != null)
                                        {
                                            videoContent.SpecificPlaybackRange = m_videoContent.SpecificPlaybackRange;
                                        }
                                        videoContent.VideoMode = VideoMode.Playback;
                                    }

                                    preparedVideoContents.Add(videoContent);
                                    // At most one video content is taken from each built group.
                                    break;
                                }
                            }
                        }
                    }

                    // Track prepeard tile contents though no prepared video.
                    if (preparedVideoContents.Count > 0)
                    {
                        preparedTileContents.Add(expandedCamera, tileContent);
                    }
                }
            }

            // Find if something has changed
            var hasChanged = m_preparedVideoContents.Count != preparedVideoContents.Count;
            if (!hasChanged)
            {
                foreach (IVideoContent preparedVideoContent in preparedVideoContents)
                {
                    if (!m_preparedVideoContents.ContainsKey(preparedVideoContent.Camera))
                    {
                        hasChanged = true;
                        break;
                    }
                }
            }

            if (hasChanged)
            {
                // Swaps this tile's old share for the new one. For example, a total of 7 with an
                // old share of 3 and a new one of 5 gives 9.
                s_prepareCountTotal -= m_preparedVideoContents.Count;
                s_prepareCountTotal += preparedVideoContents.Count;

                m_preparedVideoContents.Clear();
                m_preparedTileContents.Clear();

                foreach (var keyValuePair in preparedTileContents)
                {
                    m_preparedTileContents.Add(keyValuePair.Key, keyValuePair.Value);
                }

                foreach (IVideoContent videoContent in preparedVideoContents)
                {
                    m_preparedVideoContents.Add(videoContent.Camera, videoContent);
                }

                // Data.Prepare is given the whole new list of prepared videos.
                Data.Prepare(preparedVideoContents);
            }
        }

        /// <summary>
        /// Paired with UnsubscribeContent, and both act on whatever m_videoContent currently holds.
        /// </summary>
        private void SubscribeContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.ViewWindowChanged += OnVideoContentViewWindowChanged;
                m_videoContent.StateChanged += OnVideoContentStateChanged;

                // Track change in dimension (xResolution, YResolution) to adapt the triggers
                // and the green box.
                m_videoContent.StreamDimensionChanged += OnVideoContentStreamDimensionChanged;
            }
        }

        private void SubscribeProxy()
        {
            Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
        }

        private void UnsubscribeContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.ViewWindowChanged -= OnVideoContentViewWindowChanged;
                m_videoContent.StateChanged -= OnVideoContentStateChanged;
                m_videoContent.StreamDimensionChanged -= OnVideoContentStreamDimensionChanged;
            }
        }

        private void UnsubscribeProxy()
        {
            Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
        }
    }
}
