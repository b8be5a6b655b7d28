/*
 * Places a camera entity on a map as a field-of-view item that tracks recording and motion state.
 * Initialize, or a change of entity id, looks up the camera business object. That object then
 * drives the PTZ flag, the update checks, and the recording, motion and icon values. Update reads
 * those values on the calling thread and applies them through the dispatcher, and a motion change
 * relaunches a pulse animation built from template parts in OnApplyTemplate. The ShowMotion and
 * ShowRecording options travel to and from the stored MOCamera map object, and smart clicks steer
 * a PTZ camera by pixel offset.
 */
namespace Lantedor.Platform.Maps.Items
{
    using Lantedor.Epsilon.Common.Interfaces.Media.Reporting;
    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Geometry;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Common;
    using Lantedor.Platform.Maps.MapEngine;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.VideoSurveillance.Common.Enumerations;
    using Lantedor.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    [MapLayer("{4C3AD830-61B2-43C4-BD71-36E5AA4ED7FB}", DiagnosticId.VSDashboard_RefreshCameraConnectionDegraded, 3000)]
    public class Camera : FieldOfViewMapItem, ISmartClickCapable
    {
        public static readonly DependencyProperty ShowRecordingProperty;
        public static readonly DependencyProperty ShowMotionProperty;
        public static readonly DependencyProperty IsOnMotionProperty;
        public static readonly DependencyProperty MotionEllipseProperty;
        public static readonly DependencyProperty BackgroundEllipseProperty;
        public static readonly DependencyProperty IsRecordingProperty;

        /// <summary>
        /// Camera business object. It stays null until Initialize or an entity id change finds it,
        /// and most members return early or fall back to defaults while it is null.
        /// </summary>
        private IBOCamera m_boCamera;
        /// <summary>
        /// Built in OnApplyTemplate and cleared in Dispose; motion changes are ignored while it is
        /// null.
        /// </summary>
        private Animation m_motionAnimation;
        /// <summary>
        /// Entity id seen at the last change, so the field of view can be moved from the old id to
        /// the new one.
        /// </summary>
        private Guid m_previousEntityId;

        public override Guid LayerId
        {
            get
            {
                return new Guid("{4C3AD830-61B2-43C4-BD71-36E5AA4ED7FB}");
            }
        }

        public bool ShowRecording
        {
            get { return (bool)GetValue(ShowRecordingProperty); }
            set { SetValue(ShowRecordingProperty, value); }
        }

        public bool ShowMotion
        {
            get { return (bool)GetValue(ShowMotionProperty); }
            set { SetValue(ShowMotionProperty, value); }
        }

        public bool IsRecording
        {
            get { return (bool)GetValue(IsRecordingProperty); }
            set { SetValue(IsRecordingProperty, value); }
        }

        public bool IsOnMotion
        {
            get { return (bool)GetValue(IsOnMotionProperty); }
            set { SetValue(IsOnMotionProperty, value); }
        }

        public Ellipse MotionEllipse
        {
            get { return (Ellipse)GetValue(MotionEllipseProperty); }
            set { SetValue(MotionEllipseProperty, value); }
        }

        public Ellipse BackgroundEllipse
        {
            get { return (Ellipse)GetValue(BackgroundEllipseProperty); }
            set { SetValue(BackgroundEllipseProperty, value); }
        }

        public override bool IsFixed
        {
            // Treated as fixed unless a known camera is both flagged PTZ and reports the PTZ
            // feature; with no business object the item is always fixed.
            get { return m_boCamera == null || !m_boCamera.IsPtz || !m_boCamera.IsFeatureSupported(CameraFeatureCapabilties.PTZ); }
        }

        public override IList<EntityType> SupportedEntityTypes
        {
            get { return new List<EntityType> { EntityType.Camera }; }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Camera; }
        }

        static Camera()
        {
            ShowRecordingProperty = DependencyProperty.Register("ShowRecording", typeof(bool), typeof(Camera), new PropertyMetadata(false));
            ShowMotionProperty = DependencyProperty.Register("ShowMotion", typeof(bool), typeof(Camera), new PropertyMetadata(false));
            // Only IsOnMotion has a change callback, which restarts the motion animation.
            IsOnMotionProperty = DependencyProperty.Register("IsOnMotion", typeof(bool), typeof(Camera), new PropertyMetadata(false, OnIsOnMotionPropertyChanged));
            MotionEllipseProperty = DependencyProperty.Register("MotionEllipse", typeof(Ellipse), typeof(Camera), new PropertyMetadata(null));
            BackgroundEllipseProperty = DependencyProperty.Register("BackgroundEllipse", typeof(Ellipse), typeof(Camera), new PropertyMetadata(null));
            IsRecordingProperty = DependencyProperty.Register("IsRecording", typeof(bool), typeof(Camera), new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Camera), new FrameworkPropertyMetadata(typeof(Camera)));
        }

        public Camera()
        {
        }

        public Camera(Guid entityId) : base(entityId)
        {
        }

        /// <summary>
        /// Copies the stored display options from the map object; the other constructors keep their
        /// false defaults.
        /// </summary>
        public Camera(MOCamera camera) : base(camera)
        {
            ShowMotion = camera.ShowMotion;
            ShowRecording = camera.ShowRecording;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (Template != null)
            {
                // An icon already set, such as a custom one applied by Update, is kept; the
                // template image is only a fallback.
                if (Icon == null)
                {
                    Icon = Template.Resources["CameraImage"] as BitmapSource;
                }

                var grid = Template.FindName("PART_Grid", this) as System.Windows.Controls.Grid;

                if (grid != null)
                {
                    // Refreshes the grid's tooltip binding so it reflects values set before the
                    // template was applied.
                    var bindingExpression = grid.GetBindingExpression(ToolTipProperty);
                    if (bindingExpression != null)
                    {
                        bindingExpression.UpdateTarget();
                    }
                }
                // These lookups must run before InitializeAnimation, whose tracks target
                // MotionEllipse.
                EllipseSelection = Template.FindName("PART_Ellipse", this) as Ellipse;
                MotionEllipse = Template.FindName("PART_MotionEllipse", this) as Ellipse;
                BackgroundEllipse = Template.FindName("PART_BackgroundEllipse", this) as Ellipse;
            }
            if (BackgroundEllipse != null)
            {
                BackgroundEllipse.Visibility = Visibility.Collapsed;
            }
            // Each template application replaces any earlier animation with one bound to the newly
            // found ellipse.
            InitializeAnimation();
            OnIsOnlineChanged(IsOnline);
            // Online state is applied and readiness signalled only after the parts and the
            // animation exist.
            SignalReady();
        }

        static void OnIsOnMotionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera cameraView = d as Camera;

            if (cameraView != null)
            {
                cameraView.OnIsOnMotionChanged();
            }
        }

        void OnIsOnMotionChanged()
        {
            // Every change first stops the pulse, and only a change to true relaunches it, so
            // turning motion off leaves it stopped. Nothing happens while ShowMotion is off or the
            // ellipse or animation is missing.
            if (ShowMotion && MotionEllipse != null && m_motionAnimation != null)
            {
                m_motionAnimation.Stop();

                if (IsOnMotion)
                {
                    m_motionAnimation.Launch(2000);
                }
            }
        }

        public void OnSmartClick(SmartClickPosition smartClickPosition, bool displayVideo)
        {
            if (m_boCamera == null)
            {
                return;
            }
            // Only PTZ cameras are steered; for other cameras the click can still open video
            // below.
            if (m_boCamera.IsPtz)
            {
                if (m_fovAdorner == null || MapEngine == null)
                {
                    return;
                }
                var position = new Coordinate(smartClickPosition.Latitude, smartClickPosition.Longitude);
                var smartClickPixelCoordinates = MapEngine.CoordinateToPixel(position);

                var coordinate = new Coordinate(Latitude, Longitude);
                var objectPixelCoordinates = MapEngine.CoordinateToPixel(coordinate);

                // Either conversion can fail to give a point, and then the PTZ move is skipped.
                if (smartClickPixelCoordinates.HasValue && objectPixelCoordinates.HasValue)
                {
                    // Offset of the click from the camera in screen pixels. A click at pixel (150,
                    // 80) with the camera at (100, 100) gives (50, -20), which is handed to the
                    // adorner to move the PTZ.
                    var pixelPosition = new System.Windows.Point(smartClickPixelCoordinates.Value.X - objectPixelCoordinates.Value.X,
                        smartClickPixelCoordinates.Value.Y - objectPixelCoordinates.Value.Y);
                    m_fovAdorner.MovePtzToPixelCoordinates(pixelPosition);
                }
            }
            // Video display does not depend on the PTZ branch, but it still needs a known camera.
            if (displayVideo)
            {
                Display();
            }
        }

        public override void ApplyVisibility()
        {
            base.ApplyVisibility();
            // Hidden cameras skip the field-of-view refresh.
            if (IsVisible)
            {
                UpdateFieldOfView();
            }
        }

        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            if (workspace != null)
            {
                // Resolves the business object once the workspace's proxy is available.
                m_boCamera = workspace.Proxy.EntityManager.GetEntity<IBOCamera>(EntityId);
            }
        }

        public override bool IsUpdateRequired(EventUpdateData update)
        {
            if (base.IsUpdateRequired(update))
                return true;
            // Beyond the base checks, only updates for this camera entity count: a changed custom
            // icon or a recording-state change.
            if (update.EntityGuid == m_entityId && update.EntityType == EntityType.Camera)
            {
                if (m_boCamera != null && m_boCamera.CustomIcon != m_customIconId)
                    return true;

                if (update.ValidFlag.HasFlag(ValidFlags.RecordingStates))
                    return true;
            }
            return false;
        }

        public override void Update(EventUpdateData updateData)
        {
            base.Update(updateData);

            if (m_boCamera == null)
                return;

            bool isRecording = false;
            bool isOnMotion = false;
            if (MapHost != null)
            {
                // Manual, Schedule and Motion recording states all show as recording, and any
                // other state shows as not recording. With no map host both flags stay false.
                isRecording = m_boCamera.RecordingState == RecordingState.Manual || m_boCamera.RecordingState == RecordingState.Schedule || m_boCamera.RecordingState == RecordingState.Motion;
                isOnMotion = m_boCamera.IsMotionThresholdExceeded;
            }
            // Values are computed here and captured, while the dependency properties and the icon
            // are set on the dispatcher thread that owns this element. The action runs later, so
            // the business object is checked again.
            Action updateAction = () =>
            {
                if (m_boCamera == null)
                    return;
                IsRecording = isRecording;
                IsOnMotion = isOnMotion;
                m_customIconId = m_boCamera.CustomIcon;
                // A custom icon takes precedence. Without one, the template's camera image is
                // restored, or the icon is left unchanged when no template is applied yet.
                if (m_customIconId != Guid.Empty)
                {
                    Icon = EntityImage.GetSmallImage(Proxy, m_entityId, false, false, m_customIconId);
                }
                else
                {
                    if (Template != null)
                    {
                        Icon = Template.Resources["CameraImage"] as BitmapSource;
                    }
                }
            };
            Dispatcher.BeginInvoke(updateAction);
        }

        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();
            if (Proxy != null)
            {
                m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(EntityId);
                // Refreshes the displayed state for the new entity with no event data.
                Update(null);
                // Moves the field of view from the previous entity to the new one.
                UpdateFieldOfView(m_previousEntityId, EntityId);

                // While monitoring, any notification shown for this item is hidden and the alarm
                // notifications are recomputed.
                if (MapHost != null && MapHost.Monitoring != null && MapHost.IsMonitoring)
                {
                    if (MapHost.HasNotification(this))
                    {
                        MapHost.HideNotification(this);
                    }
                    MapHost.Monitoring.UpdateAlarmsNotifications();
                }
            }
            // Recorded even without a proxy, so the next change starts from this id.
            m_previousEntityId = EntityId;
        }

        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            base.OnInvalidated(flags, isLocalUpdate);
            var mo = MapObject as MOCamera;
            if (mo != null)
            {
                // Pulls the display options from the stored map object; FillMapObject does the
                // reverse.
                ShowMotion = mo.ShowMotion;
                ShowRecording = mo.ShowRecording;
            }
        }

        protected override void FillMapObject(IMapObject obj)
        {
            base.FillMapObject(obj);
            var mo = obj as MOCamera;
            if (mo != null)
            {
                mo.ShowMotion = ShowMotion;
                mo.ShowRecording = ShowRecording;
            }
        }

        public SmartClickInformations GetSmartClickInformations()
        {
            // PTZ is reported as false when no business object is known.
            return new SmartClickInformations (
                    Latitude,
                    Longitude,
                    MaxDistance,
                    m_boCamera != null && m_boCamera.IsPtz,
                    Offset,
                    AngleOfView,
                    ShowFieldOfView);
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOCamera();
        }

        void InitializeAnimation()
        {
            var easingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut };
            // One opacity track and two storyboard tracks scaling X and Y, using values 0 and 8,
            // all with a quadratic ease-out. The property paths expect the ellipse's
            // RenderTransform to be a TransformGroup whose first child is a ScaleTransform.
            m_motionAnimation = new Animation
            {
                new AnimationTrack(MotionEllipse, OpacityProperty, null, 0d, easingFunction),
                new AnimationTrack(MotionEllipse, AnimationType.Storyboard, "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)", 0d,
                    8d, easingFunction),
                new AnimationTrack(MotionEllipse, AnimationType.Storyboard, "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)", 0d,
                    8d, easingFunction)
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing and dropping the animation makes later motion changes no-ops.
                if (m_motionAnimation != null)
                {
                    m_motionAnimation.Clear();
                    m_motionAnimation = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
