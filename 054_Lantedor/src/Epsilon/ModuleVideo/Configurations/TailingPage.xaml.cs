/*
 * Code-behind for a camera page where zones are drawn over live video, each zone is linked to a
 * list of entity GUIDs, and the result is stored as VisualTrackingXml. The presenter hands in a
 * video viewer through SetVideoPlayer and moves zone data in and out through SetVisualTrackingXml
 * and GetVisualTrackingXml. Events from the tailing panel, the viewer and the side widgets all
 * lead back to Presenter.FireConfigurationChanged or to a refresh of the selected zone's entity
 * list. Initialize must run before any event arrives, because it binds the panel to the
 * presenter's entity GUID and gives the tools and toolbar items their surface editor. Dispose
 * detaches the handlers first and then disposes the panel, the tools, the viewer and the designer.
 */
using Lantedor.Epsilon.ModuleVideo.Controls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.ToolbarItems;
using Lantedor.Platform.Windows.Controls.Tools;
using Lantedor.Platform.Windows.Controls.Tools.SurfaceEditor;
using Lantedor.Platform.Windows.Controls.Widgets;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Config;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.Windows.Controls.SurfaceEditor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using WpfMath = System.Math;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Interaction logic for TailingPage.xaml
    /// </summary>
    public partial class TailingPage : ConfigurationSubPageView<TailingPagePresenter>
    {
        public TailingPage()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty IsEntitySelectedProperty = DependencyProperty.Register("IsEntitySelected", typeof(bool), typeof(TailingPage));
        public bool IsEntitySelected
        {
            get
            {
                return (bool)GetValue(IsEntitySelectedProperty);
            }
            set
            {
                SetValue(IsEntitySelectedProperty, value);
            }
        }

        /// <summary>
        /// True only while the tailing panel has a zone selected. UpdateZoneEntities recomputes it
        /// from SelectedZone.
        /// </summary>
        public static readonly DependencyProperty IsZoneSelectedProperty = DependencyProperty.Register("IsZoneSelected", typeof(bool), typeof(TailingPage));
        public bool IsZoneSelected
        {
            get
            {
                return (bool)GetValue(IsZoneSelectedProperty);
            }
            set
            {
                SetValue(IsZoneSelectedProperty, value);
            }
        }

        /// <summary>
        /// Mirrors m_tailingPanel.SelectedZone. OnSelectedZoneChanged copies it, and
        /// SetVisualTrackingXml and SetVideoPlayer reset it to null.
        /// </summary>
        public static readonly DependencyProperty SelectedZoneProperty = DependencyProperty.Register("SelectedZone", typeof(UIElement), typeof(TailingPage));
        public UIElement SelectedZone
        {
            get
            {
                return (UIElement)GetValue(SelectedZoneProperty);
            }
            set
            {
                SetValue(SelectedZoneProperty, value);
            }
        }

        /// <summary>
        /// Both video size properties are registered with a default of 0.
        /// </summary>
        public static readonly DependencyProperty VideoHeightProperty = DependencyProperty.Register("VideoHeight", typeof(double), typeof(TailingPage), new PropertyMetadata(0d));
        public double VideoHeight
        {
            get => (double)GetValue(VideoHeightProperty);
            set =>  SetValue(VideoHeightProperty, value);
        }

        public static readonly DependencyProperty VideoWidthProperty = DependencyProperty.Register("VideoWidth", typeof(double), typeof(TailingPage), new PropertyMetadata(0d));
        public double VideoWidth
        {
            get => (double)GetValue(VideoWidthProperty);
            set => SetValue(VideoWidthProperty, value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before their sources are disposed, so a late event cannot
                // reach a component that has already been torn down.
                UnsubscribeVideoPlayer();
                UnsubscribeTailingPanel();
                UnsubscribeWidgets();

                if (m_tailingPanel != null)
                {
                    m_tailingPanel.Dispose();
                    m_tailingPanel = null;
                }
                if (m_entityBrowserDesignerTool != null)
                {
                    m_entityBrowserDesignerTool.Dispose();
                    m_entityBrowserDesignerTool = null;
                }
                if (m_videoViewer != null)
                {
                    // The viewer is stopped before it is disposed, and the field is nulled so
                    // SetVideoSize returns early after disposal.
                    m_videoViewer.Stop();
                    m_videoViewer.Dispose();
                    m_videoViewer = null;
                }
                if (m_designer != null)
                {
                    m_designer.Dispose();
                    m_designer = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The rectangle tool is checked first, so it wins if both tools report selected. A null
        /// CreateElementType means that drawing on the panel creates no shape.
        /// </summary>
        private void OnDrawingToolsIsSelectedChanged(object sender, BoolEventArgs e)
        {
            if (m_rectangleTool.IsSelected)
            {
                m_tailingPanel.CreateElementType = typeof(Rectangle);
            }
            else if (m_ellipseTool.IsSelected)
            {
                m_tailingPanel.CreateElementType = typeof(Ellipse);
            }
            else
            {
                m_tailingPanel.CreateElementType = null;
            }
        }

        private void OnPresenterEntityChanged(object sender, EventArgs e)
        {
            // The entity list widget is rebuilt for the new entity. The current entity GUID is
            // passed as a one-element array together with the panel's tailable entity types.
            m_entityListWidget.Initialize(Workspace,
                                          new EntityTypeCollection(m_tailingPanel.TailableEntityTypes),
                                          new Guid[] { Presenter.EntityGuid });
        }

        private void OnPresenterIsActiveChanged(object sender, EventArgs e)
        {
            // Only the move to inactive has an effect here: the panel's zones are cleared, and
            // becoming active leaves the panel untouched.
            if (!Presenter.IsActive)
            {
                m_tailingPanel.Clear();
            }
        }

        private void OnSelectedZoneChanged(object sender, EventArgs e)
        {
            SelectedZone = m_tailingPanel.SelectedZone;

            // A new zone, or no selection at all, puts the colour widget back to its fixed
            // defaults. An existing zone keeps whatever the widget already shows.
            if (m_tailingPanel.IsNewZone || SelectedZone == null)
            {
                InitializeColorsWidget();
            }

            // After each selection change the designer goes back to the select tool, so a drawing
            // tool does not stay armed.
            m_designer.SelectedTool = m_selectDesignerTool;

            UpdateZoneEntities();
        }

        private void OnSurfaceEditorSizeChanged(object sender, EventArgs e)
        {
            SetVideoSize();
        }

        private void OnTailingPanelModified(object sender, EventArgs e)
        {
            Presenter.FireConfigurationChanged();

            // Size and position fields are only refreshed when a zone is selected, because there
            // is otherwise no element to read from.
            if (m_sizeAndPositionWidget != null && SelectedZone != null)
            {
                m_sizeAndPositionWidget.UpdateElementProperties();
            }
        }

        private void OnVideoDimensionRefreshed(object sender, EventArgs e)
        {
            // The aspect ratio is width divided by height, done in double, so 1920 by 1080 gives
            // about 1.778. A zero height gives infinity or NaN rather than an exception.
            SetTailingPanelAspectRatio(m_videoViewer.RenderingDimension.Width / (double)m_videoViewer.RenderingDimension.Height);
            SetVideoSize();
        }

        private void OnVideoStarted(object sender, EventArgs e)
        {
            // The panel stays collapsed from SetVideoPlayer until the video starts, so zones are
            // never shown over an empty host.
            m_tailingPanel.Visibility = Visibility.Visible;
        }

        private void OnVideoStopped(object sender, EventArgs e)
        {
            m_tailingPanel.Visibility = Visibility.Collapsed;
        }

        private void OnZoneColorOrBorderChanged(object sender, EventArgs e)
        {
            Presenter.FireConfigurationChanged();
        }

        /// <summary>
        /// One handler serves two directions, and the sender decides which. A change coming from
        /// the TailingPanel reloads the list from the zone; a change from the entity list widget
        /// pushes the widget's entities into the selected zone.
        /// </summary>
        private void OnZoneEntitiesChanged(object sender, EventArgs e)
        {
            if (sender is TailingPanel)
            {
                UpdateZoneEntities();
            }
            else if (m_entityListWidget != null)
            {
                m_tailingPanel.SetSelectedZoneEntities(m_entityListWidget.Entities);
            }
        }

        private void OnZoneSizeOrPositionChanged(object sender, EventArgs e)
        {
            Presenter.FireConfigurationChanged();
        }

        public void DeleteSelectedZone()
        {
            m_tailingPanel.DeleteSelectedZone();
        }

        public void SetTailingPanelAspectRatio(double videoAspectRatio)
        {
            // Ratios within 0.001 of each other count as equal, so 1.7778 against 1.7772 changes
            // nothing. The current zones are read before the ratio changes and then fed back
            // through Update, so the existing zones are rebuilt under the new ratio.
            if (WpfMath.Abs(videoAspectRatio - m_tailingPanel.PanelRatio) > 0.001)
            {
                VisualTrackingXml visualTracking = GetVisualTrackingXml();
                m_tailingPanel.PanelRatio = videoAspectRatio;
                m_tailingPanel.Update(visualTracking);
            }
        }

        /// <summary>
        /// Fits the video host inside the surface editor at the video's aspect ratio. It also sets
        /// the factor that the size and position widget uses between the panel's own surface size
        /// and the size shown on screen.
        /// </summary>
        public void SetVideoSize()
        {
            if (m_videoViewer == null)
            {
                return;
            }
            double height;
            double width;
            double videoRatio = m_videoViewer.RenderingDimension.Width / (double)m_videoViewer.RenderingDimension.Height;
            double tailingPanelRatio = m_designer.SurfaceEditor.ActualWidth / m_designer.SurfaceEditor.ActualHeight;
            // For a 16:9 video (about 1.778) in an 800 by 600 editor (about 1.333), the video is
            // wider, so width is 800 and height is 450. In a 1000 by 400 editor (2.5), height
            // stays 400 and width becomes about 711.
            if (videoRatio > tailingPanelRatio)
            {
                width = m_designer.SurfaceEditor.ActualWidth;
                height = width / videoRatio;
                // When the width limits the fit, the factor comes from widths; in the other branch
                // it comes from heights. Either way it matches the dimension that was fitted.
                m_sizeAndPositionWidget.ConversionFactor = m_tailingPanel.SurfaceEditor.Width / m_designer.SurfaceEditor.ActualWidth;
            }
            else
            {
                height = m_designer.SurfaceEditor.ActualHeight;
                width = height * videoRatio;
                m_sizeAndPositionWidget.ConversionFactor = m_tailingPanel.SurfaceEditor.Height / m_designer.SurfaceEditor.ActualHeight;
            }
            m_videoHostWidget.Height = height;
            m_videoHostWidget.Width = width;
        }

        protected override void Initialize()
        {
            // Order matters here. The designer needs the workspace before the tools use it, and
            // SetBindings needs Presenter to be set. The panel's events are subscribed only after
            // the panel is initialized.
            base.Initialize();
            m_designer.Initialize(Workspace);
            SetBindings();

            m_entityBrowserDesignerTool.Initialize(Workspace, m_tailingPanel.TailableEntityTypes);
            m_selectDesignerTool.Initialize(Workspace, m_designer, m_tailingPanel.SurfaceEditor);
            m_tailingPanel.Initialize(Workspace, true);
            SubscribeTailingPanel();

            // Each toolbar item may be absent, and any item that is present works on the panel's
            // surface editor.
            if (m_deleteToolbarItem != null)
            {
                m_deleteToolbarItem.Initialize(m_tailingPanel.SurfaceEditor);
            }
            if (m_copyToolbarItem != null)
            {
                m_copyToolbarItem.Initialize(m_tailingPanel.SurfaceEditor);
            }
            if (m_cutToolbarItem != null)
            {
                m_cutToolbarItem.Initialize(m_tailingPanel.SurfaceEditor);
            }
            if (m_pasteToolbarItem != null)
            {
                m_pasteToolbarItem.Initialize(m_tailingPanel.SurfaceEditor);
            }
            if (m_bringToFrontToolbarItem != null)
            {
                m_bringToFrontToolbarItem.Initialize(m_tailingPanel.SurfaceEditor);
            }
            if (m_sendToBackToolbarItem != null)
            {
                m_sendToBackToolbarItem.Initialize(m_tailingPanel.SurfaceEditor);
            }

            // The select tool is the starting tool, and OnSelectedZoneChanged returns to it after
            // each selection change.
            m_designer.SelectedTool = m_selectDesignerTool;
        }

        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            // Presenter can be null here, so the presenter-specific handlers are attached only
            // when one exists. The base subscription always runs first.
            if (Presenter != null)
            {
                Presenter.IsActiveChanged += new EventHandler(OnPresenterIsActiveChanged);
                Presenter.EntityChanged += new EventHandler(OnPresenterEntityChanged);
            }
        }

        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();
            if (Presenter != null)
            {
                Presenter.IsActiveChanged -= new EventHandler(OnPresenterIsActiveChanged);
                Presenter.EntityChanged -= new EventHandler(OnPresenterEntityChanged);
            }
        }

        internal VisualTrackingXml GetVisualTrackingXml()
        {
            return m_tailingPanel.GetVisalTrackingXml();
        }

        internal void SetVisualTrackingXml(VisualTrackingXml visualTrackingXml, bool isReadOnly)
        {
            // Read-only is set before Update, so the zones are loaded under the new editing mode.
            // The selection is then cleared because the old zone objects no longer apply.
            m_tailingPanel.IsReadOnly = isReadOnly;
            m_tailingPanel.Update(visualTrackingXml);
            SelectedZone = null;
        }

        internal void SetVideoPlayer(IVideoViewer player)
        {
            // The previous viewer's handlers are detached first, so its events no longer reach
            // this page once it is replaced.
            UnsubscribeVideoPlayer();

            m_videoViewer = player;
            SubscribeVideoPlayer();
            m_tailingPanel.Visibility = Visibility.Collapsed;
            SelectedZone = null;
            m_videoHostWidget.Content = m_videoViewer;
        }

        private void InitializeColorsWidget()
        {
            if (m_colorAndBorderWidget != null)
            {
                // Resets the colour and border widget to the fixed default brushes and values
                // given here. Nothing happens when the widget is absent.
                m_colorAndBorderWidget.InitializeProperties(Brushes.SteelBlue, 0.6, Brushes.Black, 0);
            }
        }

        private void SetBindings()
        {
            // A one-way binding from the presenter's EntityGuid to the panel's CurrentEntityGuid.
            // The panel follows entity changes on its own, and nothing is written back to the
            // presenter.
            Binding binding = new Binding();
            binding.Source = Presenter;
            binding.Path = new PropertyPath(ConfigurationSubPagePresenter.EntityGuidProperty.Name);
            binding.Mode = System.Windows.Data.BindingMode.OneWay;

            m_tailingPanel.SetBinding(TailingPanel.CurrentEntityGuidProperty, binding);
        }

        private void SubscribeTailingPanel()
        {
            if (m_tailingPanel != null)
            {
                m_tailingPanel.SelectedZoneChanged += new EventHandler(OnSelectedZoneChanged);
                m_tailingPanel.Modified += new EventHandler(OnTailingPanelModified);
                m_tailingPanel.SelectedZoneEntitiesChanged += new EventHandler(OnZoneEntitiesChanged);
            }
        }

        private void SubscribeVideoPlayer()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.VideoStarted += new EventHandler(OnVideoStarted);
                m_videoViewer.VideoStopped += new EventHandler(OnVideoStopped);
                m_videoViewer.VideoDimensionRefreshed += new EventHandler(OnVideoDimensionRefreshed);
            }
        }

        private void UnsubscribeTailingPanel()
        {
            if (m_tailingPanel != null)
            {
                m_tailingPanel.SelectedZoneChanged -= new EventHandler(OnSelectedZoneChanged);
                m_tailingPanel.Modified -= new EventHandler(OnTailingPanelModified);
                m_tailingPanel.SelectedZoneEntitiesChanged -= new EventHandler(OnZoneEntitiesChanged);
            }
        }

        private void UnsubscribeVideoPlayer()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.VideoStarted -= new EventHandler(OnVideoStarted);
                m_videoViewer.VideoStopped -= new EventHandler(OnVideoStopped);
                m_videoViewer.VideoDimensionRefreshed -= new EventHandler(OnVideoDimensionRefreshed);
            }
        }

        /// <summary>
        /// Detaches the handlers of the three side widgets. Each widget is checked for null on its
        /// own, so missing widgets are skipped.
        /// </summary>
        private void UnsubscribeWidgets()
        {
            if (m_entityListWidget != null)
            {
                m_entityListWidget.ConfigurationChanged -= new System.EventHandler<EventArgs>(OnZoneEntitiesChanged);
            }

            if (m_colorAndBorderWidget != null)
            {
                m_colorAndBorderWidget.ConfigurationChanged -= new System.EventHandler<EventArgs>(OnZoneColorOrBorderChanged);
            }

            if (m_sizeAndPositionWidget != null)
            {
                m_sizeAndPositionWidget.ConfigurationChanged -=new System.EventHandler<EventArgs>(OnZoneSizeOrPositionChanged);
            }
        }

        private void UpdateZoneEntities()
        {
            // The mirror collection is emptied on every call, even when no zone is selected. The
            // widget's list, by contrast, is cleared only when a zone is selected.
            m_zoneEntities.Clear();

            IsZoneSelected = SelectedZone != null;
            if (IsZoneSelected)
            {
                List<Guid> entities = m_tailingPanel.GetSelectedZoneEntities();
                m_entityListWidget.Entities.Clear();
                // The zone's GUIDs are copied in order into both the mirror collection and the
                // widget. Refresh runs once after all of them are added, not once per GUID.
                foreach (Guid entity in entities)
                {
                    m_zoneEntities.Add(entity);
                    m_entityListWidget.Entities.Add(entity);
                }
                m_entityListWidget.Refresh();
            }
        }

        /// <summary>
        /// Holds the selected zone's entity GUIDs as an observable collection. UpdateZoneEntities
        /// is the only code that rebuilds it.
        /// </summary>
        private readonly ObservableCollection<Guid> m_zoneEntities = new ObservableCollection<Guid>();
        /// <summary>
        /// The viewer set by SetVideoPlayer. The presenter builds it and also stops and disposes it
        /// in ReleaseVideoPlayer.
        /// </summary>
        private IVideoViewer m_videoViewer;
    }
}
