/*
 * A popup that plays live video for one camera and, for PTZ cameras, shows either a PTZ dashboard
 * with coordinate calibration or a simple PTZ overlay. Initialize records the camera and
 * subscribes to entity invalidations. StartLiveVideo then runs on Loaded, or at once if the window
 * is already loaded. It builds a VideoContent inside a TileContentGroup and wires that content
 * into the viewer, the info control, the PTZ widget and the monitor's popup slot. Stream-usage
 * changes restart the viewer, and lock-flag invalidations refresh the PTZ lock state on the
 * content. The calibration-mode dependency property is pushed into the PTZ dialog and its
 * presenter. Closing the window disposes everything, in unsubscribe-first order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using Lantedor.Platform.Windows.Controls;

using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Tiles.Contents;

using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.UnitDiscovery.Plugins;
using Lantedor.Synergis.Common.Interfaces.Plugins;
using Lantedor.Sentinel.Resources;
using Lantedor.Platform.Routables;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    /// <summary>
    /// Interaction logic for VideoViewerDlg.xaml
    /// </summary>
    public partial class VideoViewerDlg
    {
        #region Private Variables

        /// <summary>
        /// The content built by the latest StartLiveVideo call. Its event handlers are attached
        /// through SubscribeContent and detached through UnsubscribeContent.
        /// </summary>
        private IVideoContent m_videoContent;
        private IBOCamera m_boCamera;

        /// <summary>
        /// Records the stream usage last passed to the viewer. It is written after each
        /// InitializeVideo call.
        /// </summary>
        private StreamUsage m_currentDisplayedStreamUsaged;
        /// <summary>
        /// Created lazily, only for PTZ cameras that support none of the four positional commands,
        /// and then reused across later StartLiveVideo calls.
        /// </summary>
        private PtzVideoControl m_ptzVideoControl;

        #endregion

        #region Public Dependency properties

        public static readonly DependencyProperty IsPtzCoordinatesSupportedProperty =
            DependencyProperty.Register("IsPtzCoordinatesSupported", typeof(bool), typeof(VideoViewerDlg),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty OverlayControlProperty =
            DependencyProperty.Register("OverlayControl", typeof(UserControl), typeof(VideoViewerDlg),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Its change callback forwards each new value to the PTZ dialog and its calibration
        /// presenter, so setting this property is how calibration mode is switched on or off.
        /// </summary>
        public static readonly DependencyProperty InCoortinatesCalibrationModeProperty =
            DependencyProperty.Register("InCoortinatesCalibrationMode", typeof(bool), typeof(VideoViewerDlg),
            new UIPropertyMetadata(false, OnInCoortinatesCalibrationModePropertyChanged));

        public static readonly DependencyProperty IsLockingPtzControlsProperty =
            DependencyProperty.Register("IsLockingPtzControls", typeof(bool), typeof(VideoViewerDlg),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty VideoContentProperty =
            DependencyProperty.Register("VideoContent", typeof(IVideoContent), typeof(VideoViewerDlg), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVideoInfosSupportedProperty =
            DependencyProperty.Register("IsVideoInfosSupported", typeof(bool), typeof(VideoViewerDlg),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty PtzCalibrationControlProperty =
            DependencyProperty.Register("PtzCalibrationControl", typeof(PtzCalibrationControl), typeof(VideoViewerDlg),
            new PropertyMetadata(null));

        #endregion
        #region Public properties
        public bool IsPtzCoordinatesSupported
        {
            get { return (bool)GetValue(IsPtzCoordinatesSupportedProperty); }
            set { SetValue(IsPtzCoordinatesSupportedProperty, value); }
        }

        public UserControl OverlayControl
        {
            get { return (UserControl)GetValue(OverlayControlProperty); }
            set { SetValue(OverlayControlProperty, value); }
        }

        public bool InCoortinatesCalibrationMode
        {
            get { return (bool)GetValue(InCoortinatesCalibrationModeProperty); }
            set { SetValue(InCoortinatesCalibrationModeProperty, value); }
        }

        public bool IsLockingPtzControls
        {
            get { return (bool)GetValue(IsLockingPtzControlsProperty); }
            set { SetValue(IsLockingPtzControlsProperty, value); }
        }

        public IVideoContent VideoContent
        {
            get { return (IVideoContent)GetValue(VideoContentProperty); }
            set { SetValue(VideoContentProperty, value); }
        }

        public bool IsVideoInfosSupported
        {
            get { return (bool)GetValue(IsVideoInfosSupportedProperty); }
            set { SetValue(IsVideoInfosSupportedProperty, value); }
        }

        public PtzCalibrationControl PtzCalibrationControl
        {
            get { return (PtzCalibrationControl)GetValue(PtzCalibrationControlProperty); }
            set { SetValue(PtzCalibrationControlProperty, value); }
        }

		/// <summary>
		/// Re-raised from the calibration presenter's own event, keeping the presenter as the
		/// sender. It is hooked only when StartLiveVideo finds a presenter.
		/// </summary>
		public event DependencyPropertyChangedEventHandler CalibrationParametersChanged;
        #endregion

        #region Constructors

        public VideoViewerDlg()
        {
            // The calibration control is created once per dialog, placed in the content control
            // and subscribed here. Its events therefore stay hooked for the window's lifetime and
            // are released only in Dispose.
            PtzCalibrationControl = new PtzCalibrationControl();
            m_boCamera = null;

            InitializeComponent();

            m_ptzCalibrationContentControl.Content = PtzCalibrationControl;
            SubscribeCalibrationControl();

            m_ptzDlg.IsInCalibrationModeChanged += OnCalibrationModeChanged;

            // The flow direction follows the current UI culture, for right-to-left languages.
            FlowDirection = TLanguage.CultureFlowDirection;

            Loaded += OnLoaded;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Every event subscription is removed first, and only then are child controls disposed, so
        /// no handler runs against a disposed control. The viewer and the PTZ video control are
        /// nulled after disposal, so later null checks in the handlers skip them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {           
                UnsubscribeProxyEvents();
                UnsubscribeContent();
                UnsubscribeCalibrationControl();
                m_ptzDlg.IsInCalibrationModeChanged -= OnCalibrationModeChanged;

                if (m_ptzDlg.CalibrationPresenter != null)
                {
                    m_ptzDlg.CalibrationPresenter.CalibrationParametersChanged -= OnCalibrationPresenterCalibrationParametersChanged;
                }

                
                m_ptzWidget.Dispose();
                m_ptzDlg.Dispose();
               

                m_videoInfosCtl.Dispose();

                if (m_videoViewer != null)
                {
                    m_videoViewer.Dispose();
                    m_videoViewer = null;
                }

                  // Clears the active monitor's popup content, which StartLiveVideo pointed at
                  // this dialog's video content.
                  if (Workspace != null)
                {
                    IMonitor monitor = Workspace.ActiveMonitor as IMonitor;
                    if(monitor != null)
                         monitor.CurrentPopupContent = null;
                  } 

                if (m_ptzVideoControl != null)
                {
                    m_ptzVideoControl.Dispose();
                    m_ptzVideoControl = null;
                }

                if (PtzCalibrationControl != null)
                {
                    PtzCalibrationControl.Dispose();
                }

                
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns false when the workspace or camera is null, though base.Initialize has already
        /// run with the workspace by then. Passing the same camera GUID again is a no-op that
        /// returns true. Switching cameras detaches the proxy and content handlers before
        /// re-attaching, so OnEntityInvalidated is not subscribed twice.
        /// </summary>
        public bool Initialize(IWorkspace workspace, IBOCamera boCamera)
        {
            base.Initialize(workspace);

            if (workspace == null || boCamera == null)
            {
                return false;
            }

            //Already loaded
            if(m_boCamera != null && boCamera.EntityGuid == m_boCamera.EntityGuid)
            {
                return true;
            }

            if (m_boCamera != null)
            {
             
                UnsubscribeProxyEvents();
                UnsubscribeContent();
              
            }

            SubscribeProxyEvents();
            

            m_boCamera = boCamera;

            IsPtzCoordinatesSupported = false;
            IsVideoInfosSupported = !boCamera.IsPluginCamera; //Cant call Get-----CameraInfos for plugin camera.

            // When the window is not yet loaded, OnLoaded starts the video later. When it is, the
            // video starts here, because Loaded will not fire again.
            if (IsLoaded)
            {
              
                StartLiveVideo();
            }

            return true;
        }

        public void UpdateCalibrationPresenter(AbsolutePtzCalibrationPresenter other)
        {

            // Does nothing until StartLiveVideo has created a calibration presenter for a camera
            // with positional PTZ support.
            if (PtzCalibrationControl.CalibrationPresenter != null)
            {
                PtzCalibrationControl.CalibrationPresenter.Update(other);
            }
        }

        /// <summary>
        /// Closing the window is treated as the end of its life, so every resource is released
        /// here.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Dispose();
        }

        #endregion

        #region Private methods
        /// <summary>
        /// IsPtzLocked becomes true for any LockState whose integer value is nonzero. The lock
        /// owner and owning application are copied from the camera as they are.
        /// </summary>
        private void UpdatePtzLockState()
        {
           
            if (m_videoContent != null && m_boCamera != null)
            {
                m_videoContent.IsPtzLocked = (int)m_boCamera.LockState != 0;
                m_videoContent.PtzLockOwner = m_boCamera.LockingUserId;
                m_videoContent.PtzLockOwnerApp = m_boCamera.LockingUserAppId;
            }
        }

        /// <summary>
        /// Expects Initialize to have set m_boCamera and Workspace. Each call builds a fresh
        /// VideoContent and tile group.
        /// </summary>
        private void StartLiveVideo()
        {

            //Get ready to play video, need to create videocontent and associate to the tiles. 
            //Base on the Data to get ptz capability and initialize ptzcontrol. 
            TileContentGroup tileContentGroup = new TileContentGroup();
            tileContentGroup.Initialize(Workspace as IWorkspace);

            
            m_videoContent = new VideoContent(m_boCamera);
            VideoContent = m_videoContent;

            // Merging the content into the group lets the PTZ widget, the calibration control and
            // the overlay presenter reach this content through the group.
            tileContentGroup.Merge((IContent)m_videoContent);
 
            //subscribe event
            m_videoContent.VideoViewer = m_videoViewer;
            // Handlers are attached only after VideoViewer is assigned, because both handlers act
            // on the viewer.
            SubscribeContent();

            IMonitor monitor = Workspace.ActiveMonitor as IMonitor;
            if (monitor != null)
               monitor.CurrentPopupContent = m_videoContent;

            m_videoInfosCtl.Initialize(Workspace);
            m_videoInfosCtl.VideoContent = m_videoContent;

          
            //Ptz widget to show Pan, tilt, zoom
            m_ptzWidget.Initialize(Workspace as IWorkspace);
            TilePluginContext pluginContext = new TilePluginContext(null, null, tileContentGroup, null);
            m_ptzWidget.Update(pluginContext);

            IPTZCapabilities ptzCapabilities = m_boCamera.PTZCapabilities;
            
            // A non-PTZ camera, or one without capabilities, hides the PTZ dashboard entirely.
            if (!m_boCamera.IsPtz || ptzCapabilities == null)
            {
                m_dashboard.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_dashboard.Visibility = Visibility.Visible;

                // If the camera supports at least one of move, preset move, zoom-to-position or
                // focus-to-position, it gets the full PTZ dialog and calibration. Otherwise the
                // lighter PtzVideoControl is shown as the video overlay instead.
                if (ptzCapabilities.IsSupportedCommand(PtzCommandType.ptzMove)
                    || ptzCapabilities.IsSupportedCommand(PtzCommandType.ptzPresetMove)
                    || ptzCapabilities.IsSupportedCommand(PtzCommandType.ptzZoomToPosition)
                    || ptzCapabilities.IsSupportedCommand(PtzCommandType.ptzFocusToPosition))
                {
                    IsPtzCoordinatesSupported = true;                 
                    m_ptzDlg.Initialize(Workspace, m_boCamera, m_videoContent.StreamUsage);
                    PtzCalibrationControl.Initialize(Workspace,
                        m_boCamera.EntityGuid,
                        m_videoContent,
                        m_videoViewer,
                        tileContentGroup);
                    if (PtzCalibrationControl.CalibrationPresenter != null)
                    {
                        // The PTZ dialog and the calibration control share one presenter, so
                        // parameter changes made in either one are seen by both.
                        m_ptzDlg.CalibrationPresenter = PtzCalibrationControl.CalibrationPresenter;
                        PtzCalibrationControl.CalibrationPresenter.CalibrationParametersChanged += OnCalibrationPresenterCalibrationParametersChanged;
                    }
                }
                else
                {
                    if (m_ptzVideoControl == null)
                    {
                        m_ptzVideoControl = new PtzVideoControl();
                        m_ptzVideoControl.Initialize(Workspace);
                    }

                    m_ptzVideoControl.Presenter.SetCurrentData(m_videoContent);
                    m_ptzVideoControl.Presenter.Data = tileContentGroup;

                    OverlayControl = m_ptzVideoControl;
                }
            }

            // Playback starts last, after the content's stream usage is final, so the viewer opens
            // the same stream the content reports.
            if (m_videoViewer != null)
            {
                m_videoViewer.Initialize(Workspace);
                m_videoViewer.InitializeVideo(m_boCamera, m_videoContent.StreamUsage);
                m_videoViewer.SwitchToLive();
                m_currentDisplayedStreamUsaged = m_videoContent.StreamUsage;
            }
        }

        private void SubscribeProxyEvents()
        {
            // Proxy is read only after base.Initialize has run. If it is null, no invalidation
            // handler is attached.
            if(Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            }
        }
        private void UnsubscribeProxyEvents()
        {
            if (Proxy != null)
            {
              
                Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            }
        }

        private void SubscribeCalibrationControl()
        {
            if (PtzCalibrationControl != null)
            {
                PtzCalibrationControl.CalibrationStepOverlayChanged += OnVideoOverlayChanged;
                PtzCalibrationControl.CanClose += OnCalibrationControlCanClose;
            }
        }

        private void UnsubscribeCalibrationControl()
        {
            if (PtzCalibrationControl != null)
            {
                PtzCalibrationControl.CalibrationStepOverlayChanged -= OnVideoOverlayChanged;
                PtzCalibrationControl.CanClose -= OnCalibrationControlCanClose;
            }
        }

        private void SubscribeContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.StreamUsageChanged += OnVideoContentStreamUsageChanged;
                m_videoContent.PTZCommand += OnVideoContentPTZCommand;
            }
        }
        private void UnsubscribeContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.StreamUsageChanged -= OnVideoContentStreamUsageChanged;
                m_videoContent.PTZCommand -= OnVideoContentPTZCommand;
            }
        }

        #endregion

        #region Private events

        private void OnEntityInvalidated(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            
            if(m_boCamera != null)
            {
                // Only the first update for this camera whose ValidFlag has the 1024 bit set
                // triggers a refresh. For example, a flag value of 1025 gives 1025 & 1024 = 1024
                // and matches, while 1023 gives 0 and is skipped.
                foreach(EventUpdateData data in e.Updates)
                {
                    if(data.EntityGuid == m_boCamera.EntityGuid)
                    {
                        if (((int)data.ValidFlag & 1024) == 1024)
                        {           
                            UpdatePtzLockState();  
                            return;                       
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// Keeps the overlay container the same size as the video viewer, so overlay controls line
        /// up with the rendered image.
        /// </summary>
        private void OnVideoViewerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (m_videoViewer != null)
            {
                m_overlayContainer.Width = e.NewSize.Width;
                m_overlayContainer.Height = e.NewSize.Height;
            }
        }

        void OnVideoDimensionRefreshed(object sender, EventArgs e)
        {
            // Copies the viewer's rendering dimension to the content, where content consumers can
            // read it.
            if (m_videoViewer != null && VideoContent != null)
            {
                VideoContent.RenderingDimension = m_videoViewer.RenderingDimension;
            }
        }

        private void OnCalibrationModeChanged(object sender, EventArgs<bool> e)
        {
            // The event is ignored until a camera and its content exist, so calibration mode
            // cannot be entered before the video has started.
            if (m_videoContent == null || m_boCamera == null)
                return;

            InCoortinatesCalibrationMode = e.Data;
        }

       

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            StartLiveVideo();
        }
        #region subscribe to the event on videocontent
        /// <summary>
        /// The viewer is stopped first and restarted on the content's new stream usage. If the
        /// camera can no longer be fetched from the entity manager, the viewer stays stopped.
        /// </summary>
        protected void OnVideoContentStreamUsageChanged(object sender, EventArgs e)
        {

            if (m_videoViewer == null || m_videoContent == null || m_boCamera == null)
                return;

            m_videoViewer.Stop();

            var updatedCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_boCamera.EntityGuid);

            // Camera deleted?
            if (updatedCamera == null)
                return;

            //Initialize Video don't need new control.
            m_videoViewer.InitializeVideo(m_boCamera, m_videoContent.StreamUsage);

            //Switch to live
            m_videoViewer.SwitchToLive();
            m_currentDisplayedStreamUsaged = m_videoContent.StreamUsage;

        }

        /// <summary>
        /// Relays PTZ commands raised on the content to the viewer, unchanged. Nothing is sent once
        /// the viewer has been disposed.
        /// </summary>
        protected void OnVideoContentPTZCommand(object sender, PTZCommandEventArgs e)
        {
            if (m_videoViewer == null)
                return;

            m_videoViewer.ControlPTZ(e.PTZCommand, e.Arg1, e.Arg2);
        }

        /// <summary>
        /// The calibration control supplies an overlay for each calibration step. This replaces any
        /// PtzVideoControl overlay that was set earlier.
        /// </summary>
        private void OnVideoOverlayChanged(object sender, EventArgs<UserControl> e)
        {
            OverlayControl = e.Data;
        }

        /// <summary>
        /// Leaving calibration goes through the dependency property, so its change callback also
        /// turns the mode off in the PTZ dialog and the presenter.
        /// </summary>
        private void OnCalibrationControlCanClose(object sender, EventArgs e)
        {
            InCoortinatesCalibrationMode = false;
        }

        private void OnCalibrationPresenterCalibrationParametersChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CalibrationParametersChanged != null)
            {
	            CalibrationParametersChanged(sender, e);
            }
        }
        #endregion

        #region Dependency properties events

        /// <summary>
        /// The static callback required by the dependency property passes the change to the owning
        /// dialog instance, and ignores any other kind of DependencyObject.
        /// </summary>
        private static void OnInCoortinatesCalibrationModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VideoViewerDlg test = d as VideoViewerDlg;

            if (test != null)
            {
                test.OnInCoortinatesCalibrationModePropertyChanged(e);
            }
        }

        private void OnInCoortinatesCalibrationModePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            m_ptzDlg.InCoortinatesCalibrationMode = (bool)e.NewValue;

            if (m_ptzDlg.CalibrationPresenter != null)
            {
                m_ptzDlg.CalibrationPresenter.InCoortinatesCalibrationMode = (bool)e.NewValue;
            }
        }

        #endregion
        #endregion
    }
}
