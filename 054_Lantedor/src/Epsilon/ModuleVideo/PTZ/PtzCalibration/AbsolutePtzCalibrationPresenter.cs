/*
 * Holds the editable calibration settings of one PTZ camera as WPF dependency properties, loads
 * them from the camera entity's PTZ-specific XML configuration and writes them back, and derives
 * field-of-view values from pairs of clicked image points and camera positions. Initialize must
 * run first: it stores the workspace and camera and loads the saved values at once, and every
 * later load, save or support check reads the camera it fetched. Most property changes pass
 * through one static callback into the CalibrationParametersChanged event. The pan and tilt offset
 * and inversion properties first refresh IsPanTiltModified. Whether offsets are supported depends
 * on both the camera's capabilities and the protocol value passed to OnProtocolChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Common.Serialization;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
    /// <summary>
    /// One field-of-view calibration sample: the camera position reported at that moment and the
    /// point the user clicked in the image, compared pairwise in UpdateFieldOfView.
    /// </summary>
    public class FOVCalibrationPoint
    {
        /// <summary>
        /// X and Y are differenced between samples to get the position change; Z is checked against
        /// 1.0, and any sample above it makes the whole calibration fail.
        /// </summary>
        public Point3D PtzPosition { get; private set; }
        public Point ClickedPosition { get; private set; }

        public FOVCalibrationPoint(Point3D currentPtzPosition, Point clickedPosition)
        {
            PtzPosition = currentPtzPosition;
            ClickedPosition = clickedPosition;
        }
    }

    public class AbsolutePtzCalibrationPresenter : DependencyObject, IDisposable
    {
        /// <summary>
        /// Samples kept in arrival order; only consecutive pairs are compared, so the order in
        /// which they are added changes the result.
        /// </summary>
        private readonly List<FOVCalibrationPoint> m_fovCaptures = new List<FOVCalibrationPoint>();
        private Guid m_cameraGuid;
        private IBOCamera m_boCamera;
        private IWorkspace m_workspace;
        private IVideoContent m_videoContent;
        private IVideoViewer m_videoViewer;

        /// <summary>
        /// Protocol value set through OnProtocolChanged; it starts at 0, which makes
        /// IsCoordinatesOffsetSupported return false until a nonzero value arrives.
        /// </summary>
        int LegacyProtocol;

        #region Dependency Properties

        /// <summary>
        /// Properties registered with OnCalibrationParametersPropertyChanged raise
        /// CalibrationParametersChanged whenever their value actually changes; WPF skips the
        /// callback when a property is set to the value it already holds.
        /// </summary>
        public static readonly DependencyProperty MaxZoomFactorProperty =
            DependencyProperty.Register("MaxZoomFactor", typeof (double), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0.0, OnCalibrationParametersPropertyChanged));

        public double MaxZoomFactor
        {
            get { return (double)GetValue(MaxZoomFactorProperty); }
            set { SetValue(MaxZoomFactorProperty, value); }
        }

        /// <summary>
        /// The four absolute offset and inversion properties use OnPanTiltPropertyChanged instead,
        /// which refreshes IsPanTiltModified before raising the same event.
        /// </summary>
        public static readonly DependencyProperty AbsTiltOffsetProperty =
            DependencyProperty.Register("AbsTiltOffset", typeof (int), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0, OnPanTiltPropertyChanged));

        public int AbsTiltOffset
        {
            get { return (int)GetValue(AbsTiltOffsetProperty); }
            set { SetValue(AbsTiltOffsetProperty, value); }
        }

        public static readonly DependencyProperty AbsPanOffsetProperty =
            DependencyProperty.Register("AbsPanOffset", typeof (int), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0, OnPanTiltPropertyChanged));

        public int AbsPanOffset
        {
            get { return (int)GetValue(AbsPanOffsetProperty); }
            set { SetValue(AbsPanOffsetProperty, value); }
        }

        public static readonly DependencyProperty AbsTiltInvertedProperty =
            DependencyProperty.Register("AbsTiltInverted", typeof (bool), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(false, OnPanTiltPropertyChanged));

        public bool AbsTiltInverted
        {
            get { return (bool)GetValue(AbsTiltInvertedProperty); }
            set { SetValue(AbsTiltInvertedProperty, value); }
        }

        public static readonly DependencyProperty AbsPanInvertedProperty =
            DependencyProperty.Register("AbsPanInverted", typeof (bool), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(false, OnPanTiltPropertyChanged));

        public bool AbsPanInverted
        {
            get { return (bool)GetValue(AbsPanInvertedProperty); }
            set { SetValue(AbsPanInvertedProperty, value); }
        }

        public static readonly DependencyProperty HorizontalFieldOfViewProperty =
            DependencyProperty.Register("HorizontalFieldOfView", typeof (double), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0.0, OnCalibrationParametersPropertyChanged));

        public double HorizontalFieldOfView
        {
            get { return (double)GetValue(HorizontalFieldOfViewProperty); }
            set { SetValue(HorizontalFieldOfViewProperty, value); }
        }

        /// <summary>
        /// Derived flag maintained by OnPanTiltChanged; it has no change callback, so setting it
        /// does not raise CalibrationParametersChanged.
        /// </summary>
        public static readonly DependencyProperty IsPanTiltModifiedProperty =
            DependencyProperty.Register("IsPanTiltModified", typeof(bool), typeof(AbsolutePtzCalibrationPresenter),
            new PropertyMetadata(false));

        public bool IsPanTiltModified
        {
            get { return (bool) GetValue(IsPanTiltModifiedProperty); }
            set { SetValue(IsPanTiltModifiedProperty, value); }
        }

        public static readonly DependencyProperty VerticalFieldOfViewProperty =
            DependencyProperty.Register("VerticalFieldOfView", typeof (double), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0.0, OnCalibrationParametersPropertyChanged));

        public double VerticalFieldOfView
        {
            get { return (double)GetValue(VerticalFieldOfViewProperty); }
            set { SetValue(VerticalFieldOfViewProperty, value); }
        }

        public static readonly DependencyProperty InvertPanAxisProperty =
            DependencyProperty.Register("InvertPanAxis", typeof (bool), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(false, OnCalibrationParametersPropertyChanged));

        public bool InvertPanAxis
        {
            get { return (bool)GetValue(InvertPanAxisProperty); }
            set { SetValue(InvertPanAxisProperty, value); }
        }

        public static readonly DependencyProperty InvertTiltAxisProperty =
            DependencyProperty.Register("InvertTiltAxis", typeof (bool), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(false, OnCalibrationParametersPropertyChanged));

        public bool InvertTiltAxis
        {
            get { return (bool)GetValue(InvertTiltAxisProperty); }
            set { SetValue(InvertTiltAxisProperty, value); }
        }

        public static readonly DependencyProperty MinimumPanAngleProperty =
            DependencyProperty.Register("MinimumPanAngle", typeof (double), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0.0, OnCalibrationParametersPropertyChanged));

        public double MinimumPanAngle
        {
            get { return (double)GetValue(MinimumPanAngleProperty); }
            set { SetValue(MinimumPanAngleProperty, value); }
        }

        public static readonly DependencyProperty MaximumPanAngleProperty =
            DependencyProperty.Register("MaximumPanAngle", typeof (double), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0.0, OnCalibrationParametersPropertyChanged));

        public double MaximumPanAngle
        {
            get { return (double)GetValue(MaximumPanAngleProperty); }
            set { SetValue(MaximumPanAngleProperty, value); }
        }

        public static readonly DependencyProperty MinimumTiltAngleProperty =
            DependencyProperty.Register("MinimumTiltAngle", typeof (double), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0.0, OnCalibrationParametersPropertyChanged));

        public double MinimumTiltAngle
        {
            get { return (double)GetValue(MinimumTiltAngleProperty); }
            set { SetValue(MinimumTiltAngleProperty, value); }
        }

        public static readonly DependencyProperty MaximumTiltAngleProperty =
            DependencyProperty.Register("MaximumTiltAngle", typeof (double), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(0.0, OnCalibrationParametersPropertyChanged));

        public double MaximumTiltAngle
        {
            get { return (double)GetValue(MaximumTiltAngleProperty); }
            set { SetValue(MaximumTiltAngleProperty, value); }
        }

        public static readonly DependencyProperty TiltFlipModeProperty =
            DependencyProperty.Register("TiltFlipMode", typeof (FlipMode), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(FlipMode.NoFlip, OnCalibrationParametersPropertyChanged));

        public FlipMode TiltFlipMode
        {
            get { return (FlipMode)GetValue(TiltFlipModeProperty); }
            set { SetValue(TiltFlipModeProperty, value); }
        }

        public static readonly DependencyProperty UseCoordinatesControlsProperty =
            DependencyProperty.Register("UseCoordinatesControls", typeof (bool), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(false, OnCalibrationParametersPropertyChanged));

        public bool UseCoordinatesControls
        {
            get { return (bool)GetValue(UseCoordinatesControlsProperty); }
            set { SetValue(UseCoordinatesControlsProperty, value); }
        }

        /// <summary>
        /// No change callback is registered, so toggling this mode does not raise
        /// CalibrationParametersChanged.
        /// </summary>
        public static readonly DependencyProperty InCoortinatesCalibrationModeProperty =
            DependencyProperty.Register("InCoortinatesCalibrationMode", typeof (bool), typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(false));

        public bool InCoortinatesCalibrationMode
        {
            get { return (bool)GetValue(InCoortinatesCalibrationModeProperty); }
            set { SetValue(InCoortinatesCalibrationModeProperty, value); }
        }

        /// <summary>
        /// Recomputed from IsCoordinatesOffsetSupported on load, on Update and on protocol change;
        /// it also has no change callback.
        /// </summary>
        public static readonly DependencyProperty SupportCoordinatesOffsetProperty =
            DependencyProperty.Register("SupportCoordinatesOffset", typeof (bool),
                                        typeof (AbsolutePtzCalibrationPresenter),
                                        new UIPropertyMetadata(false));

        public bool SupportCoordinatesOffset
        {
            get { return (bool)GetValue(SupportCoordinatesOffsetProperty); }
            set
            {
                if ((bool)GetValue(SupportCoordinatesOffsetProperty) != value)
                    SetValue(SupportCoordinatesOffsetProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Raised once per changed calibration property, including during LoadConfig and Update, so
        /// listeners receive each property separately rather than one batch.
        /// </summary>
        public event DependencyPropertyChangedEventHandler CalibrationParametersChanged;

        public IVideoViewer VideoViewer
        {
            get { return m_videoViewer; }
        }

        public IVideoContent VideoContent
        {
            get { return m_videoContent; }
        }

        public IWorkspace Workspace
        {
            get { return m_workspace; }
        }

        /// <summary>
        /// Reads through the workspace stored by Initialize, so it cannot be used before Initialize
        /// has run.
        /// </summary>
        public IDatastoreProxy Proxy
        {
            get { return m_workspace.Proxy; }
        }

        public bool CanPanTilt{ get; set; }
        public bool CanZoom { get; set; }

        public AbsolutePtzCalibrationPresenter()
        {
            CanPanTilt = true;
            CanZoom = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Empty hook for subclasses to override; Dispose only forwards here with true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        /// <summary>
        /// Stores the collaborators, looks up the camera entity by its guid through the workspace
        /// proxy and loads its saved calibration, so the properties hold stored values as soon as
        /// this returns. SupportCoordinatesOffset is computed here from the current LegacyProtocol,
        /// which is 0 on a new presenter, so it stays false until OnProtocolChanged supplies a
        /// nonzero value.
        /// </summary>
        public void Initialize(IWorkspace workspace, Guid cameraGuid, IVideoContent videoContent, IVideoViewer videoViewer)
        {
            m_workspace = workspace;
            m_cameraGuid = cameraGuid;
            m_videoViewer = videoViewer;
            m_videoContent = videoContent;

            m_boCamera = m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_cameraGuid);
            LoadConfig();
        }

        public void LoadConfig()
        {
            // Parses the camera's stored XML; if that does not yield XmlPtzCoordinates, the cast
            // gives null and every property keeps its current value.
            var ptzCoordinates = XmlBusinessObjectBase.Deserialize(m_boCamera.PtzSpecificConfig, typeof(XmlPtzCoordinates)) as XmlPtzCoordinates;
            if(ptzCoordinates != null)
            {
                MaxZoomFactor = ptzCoordinates.MaxZoomFactor;
                AbsPanOffset = ptzCoordinates.AbsolutePanOffset;
                AbsTiltOffset = ptzCoordinates.AbsoluteTiltOffset;
                AbsPanInverted = ptzCoordinates.AbsolutePanInverted;
                AbsTiltInverted = ptzCoordinates.AbsoluteTiltInverted;
                HorizontalFieldOfView = ptzCoordinates.HorizontalFieldOfView;
                VerticalFieldOfView = ptzCoordinates.VerticalFieldOfView;
                InvertPanAxis = ptzCoordinates.InvertPanAxis;
                InvertTiltAxis = ptzCoordinates.InvertTiltAxis;
                MinimumPanAngle = ptzCoordinates.MinimumPanAngle;
                MaximumPanAngle = ptzCoordinates.MaximumPanAngle;
                MinimumTiltAngle = ptzCoordinates.MinimumTiltAngle;
                MaximumTiltAngle = ptzCoordinates.MaximumTiltAngle;
                TiltFlipMode = ptzCoordinates.TiltFlipMode;
                UseCoordinatesControls = ptzCoordinates.UseCoordinatesControls;
                // Computed last, after the camera values are applied; it depends on the camera and
                // LegacyProtocol, not on the XML.
                SupportCoordinatesOffset = IsCoordinatesOffsetSupported();
            }
        }

        /// <summary>
        /// Starts from the stored config rather than a new object, so any XmlPtzCoordinates fields
        /// this presenter does not expose keep their saved values. It then overwrites the exposed
        /// fields and commits.
        /// </summary>
        public void SaveConfig()
        {
            var ptzCoordinates = XmlBusinessObjectBase.Deserialize(m_boCamera.PtzSpecificConfig, typeof(XmlPtzCoordinates)) as XmlPtzCoordinates;
            if (ptzCoordinates != null)
            {
                // Doubles are narrowed to float for storage, so a later LoadConfig can return
                // slightly different values; for example, 0.1 comes back as 0.100000001490116.
                ptzCoordinates.MaxZoomFactor = (float)MaxZoomFactor;
                // When offsets are unsupported, the offsets are written as 0 and the inversions as
                // false, whatever the properties show, so such a camera is saved with neutral
                // offsets.
                ptzCoordinates.AbsolutePanOffset = (IsCoordinatesOffsetSupported()) ? AbsPanOffset : 0;
                ptzCoordinates.AbsoluteTiltOffset = (IsCoordinatesOffsetSupported()) ? AbsTiltOffset : 0;
                ptzCoordinates.AbsolutePanInverted = (IsCoordinatesOffsetSupported()) ? AbsPanInverted : false;
                ptzCoordinates.AbsoluteTiltInverted = (IsCoordinatesOffsetSupported()) ? AbsTiltInverted : false;
                ptzCoordinates.HorizontalFieldOfView = (float)HorizontalFieldOfView;
                ptzCoordinates.VerticalFieldOfView = (float)VerticalFieldOfView;
                ptzCoordinates.InvertPanAxis = InvertPanAxis;
                ptzCoordinates.InvertTiltAxis = InvertTiltAxis;
                ptzCoordinates.MinimumPanAngle = (float)MinimumPanAngle;
                ptzCoordinates.MaximumPanAngle = (float)MaximumPanAngle;
                ptzCoordinates.MinimumTiltAngle = (float)MinimumTiltAngle;
                ptzCoordinates.MaximumTiltAngle = (float)MaximumTiltAngle;
                ptzCoordinates.TiltFlipMode = TiltFlipMode;
                ptzCoordinates.UseCoordinatesControls = UseCoordinatesControls;


                // Serialized back into the camera entity; nothing persists until UpdateDS below.
                m_boCamera.PtzSpecificConfig = SerializationHelper.SerializeToCompactXml(ptzCoordinates, typeof(XmlPtzCoordinates), true);
            }

            // Runs even when the stored XML could not be parsed; in that case the entity's config
            // is left unchanged.
            m_workspace.Proxy.EntityManager.UpdateDS();
        }

        /// <summary>
        /// Copies the field-of-view, axis, zoom, offset, angle and flip values from another
        /// presenter, and each assignment raises its own change event. SupportCoordinatesOffset is
        /// recomputed from this presenter's own camera and protocol rather than copied.
        /// </summary>
        public void Update(AbsolutePtzCalibrationPresenter other)
        {
            HorizontalFieldOfView = other.HorizontalFieldOfView;
            InvertPanAxis = other.InvertPanAxis;
            InvertTiltAxis = other.InvertTiltAxis;
            MaxZoomFactor = other.MaxZoomFactor;
            AbsPanOffset = other.AbsPanOffset;
            AbsTiltOffset = other.AbsTiltOffset;
            AbsPanInverted = other.AbsPanInverted;
            AbsTiltInverted = other.AbsTiltInverted;
            MaximumPanAngle = other.MaximumPanAngle;
            MaximumTiltAngle = other.MaximumTiltAngle;
            MinimumPanAngle = other.MinimumPanAngle;
            MinimumTiltAngle = other.MinimumTiltAngle;
            TiltFlipMode = other.TiltFlipMode;
            VerticalFieldOfView = other.VerticalFieldOfView;
            SupportCoordinatesOffset = IsCoordinatesOffsetSupported();
        }

        /// <summary>
        /// Estimates field of view as the mean, over consecutive sample pairs, of camera movement
        /// per clicked distance on each axis. Example: clicks at (100, 50) then (300, 150) with
        /// positions (10, 5) then (30, 15) give deltas (200, 100) and (20, 10), so both ratios are
        /// 0.1; with one pair the divisor Count - 1 is 1, and both fields become 0.1. Returns false
        /// and leaves both properties untouched when there are fewer than two samples or any
        /// sample's Z exceeds 1.0.
        /// </summary>
        private bool UpdateFieldOfView()
        {
            bool success = true;
            if(m_fovCaptures.Count > 1)
            {
                FOVCalibrationPoint previousPosition = null;
                double totalHorizontalFov = 0, totalVerticalFov = 0;
                foreach (var fovCapture in m_fovCaptures)
                {
                    // One out-of-range sample ends the loop and discards ratios already summed,
                    // because the assignments below run only on success.
                    if (fovCapture.PtzPosition.Z > 1.0)
                    {
                        success = false;
                        break;
                    }

                    // The first sample only seeds previousPosition; each later one pairs with its
                    // predecessor, so n samples give n - 1 ratios.
                    if(previousPosition != null)
                    {
                        // Delta from click points
                        var deltaClick = new Vector(Math.Abs(fovCapture.ClickedPosition.X - previousPosition.ClickedPosition.X),
                                                    Math.Abs(fovCapture.ClickedPosition.Y - previousPosition.ClickedPosition.Y));

                        // Delta from PTZ position
                        var deltaPtzPosition = new Vector(Math.Abs(fovCapture.PtzPosition.X - previousPosition.PtzPosition.X),
                                                          Math.Abs(fovCapture.PtzPosition.Y - previousPosition.PtzPosition.Y));

                        // The absolute values taken above make both ratios positive whichever
                        // direction the click or the camera moved.
                        var deltaFov = new Point(deltaPtzPosition.X / deltaClick.X, deltaPtzPosition.Y / deltaClick.Y);

                        totalHorizontalFov += deltaFov.X;
                        totalVerticalFov += deltaFov.Y;
                    }

                    previousPosition = fovCapture;
                }

                if(success == true)
                {
                    // Vertical is set before horizontal, so CalibrationParametersChanged fires in
                    // that order when both change.
                    VerticalFieldOfView = totalVerticalFov / (m_fovCaptures.Count - 1);
                    HorizontalFieldOfView = totalHorizontalFov / (m_fovCaptures.Count - 1);
                }
            }
            else
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Appends a sample and recomputes once at least two exist; callers see the outcome only
        /// through whether the field-of-view properties change.
        /// </summary>
        internal void AddFieldOfViewCalibrationInput(FOVCalibrationPoint fovCalibrationPoint)
        {
            m_fovCaptures.Add(fovCalibrationPoint);
            if(m_fovCaptures.Count > 1)
            {
                UpdateFieldOfView();
            }
        }

        /// <summary>
        /// Empties the sample list so the next samples start a new series; the field-of-view
        /// properties keep their last computed values.
        /// </summary>
        internal void ClearFieldOfViewCalibrationInput()
        {
            m_fovCaptures.Clear();
            if (m_fovCaptures.Count > 1)
            {
                UpdateFieldOfView();
            }
        }

        /// <summary>
        /// Static callback shared by most registrations; the type check skips objects of other
        /// types and forwards to the instance handler.
        /// </summary>
        private static void OnCalibrationParametersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as AbsolutePtzCalibrationPresenter;
            if(presenter != null)
            {
                presenter.OnCalibrationParametersPropertyChanged(e);
            }
        }

        /// <summary>
        /// Passes the original arguments on, so subscribers can tell from e.Property which property
        /// changed, along with its old and new values.
        /// </summary>
        private void OnCalibrationParametersPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if(CalibrationParametersChanged != null)
            {
                CalibrationParametersChanged(this, e);
            }
        }

        /// <summary>
        /// Refreshes IsPanTiltModified first and then raises the common event, so subscribers
        /// already see the updated flag.
        /// </summary>
        private static void OnPanTiltPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as AbsolutePtzCalibrationPresenter;
            if(presenter != null)
            {
                presenter.OnPanTiltChanged();
            }

            OnCalibrationParametersPropertyChanged(d, e);
        }

        /// <summary>
        /// True when either offset is nonzero or either axis is inverted. For example, both offsets
        /// at 0 with AbsPanInverted set gives true, and all four at their defaults gives false.
        /// </summary>
        private void OnPanTiltChanged()
        {
            IsPanTiltModified = (AbsTiltOffset != 0 ||
                AbsPanOffset != 0 ||
                AbsTiltInverted ||
                AbsPanInverted);
        }

        /// <summary>
        /// Stores the protocol and re-evaluates offset support; a value of 0 turns support off.
        /// </summary>
        public void OnProtocolChanged(int nProtocol)
        {
            LegacyProtocol = nProtocol;
            SupportCoordinatesOffset = IsCoordinatesOffsetSupported();
        }

        /// <summary>
        /// The short-circuit order keeps the null checks ahead of the capability lookups. Support
        /// needs a PTZ camera, a nonzero protocol, and either the relative pan or the relative
        /// pan-tilt command.
        /// </summary>
        private bool IsCoordinatesOffsetSupported()
        {
            return m_boCamera != null &&
                    m_boCamera.IsPtz &&
                    LegacyProtocol != 0 && 
                    m_boCamera.PTZCapabilities != null &&
                    (m_boCamera.PTZCapabilities.IsSupportedCommand(PtzCommandType.PanRelative) ||
                    m_boCamera.PTZCapabilities.IsSupportedCommand(PtzCommandType.PanTiltRelative));
        }
    }
}
