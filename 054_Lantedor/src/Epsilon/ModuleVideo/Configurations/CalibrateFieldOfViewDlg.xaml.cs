/*
 * A WPF dialog that shows a camera's live video and lets the user edit its PTZ calibration values:
 * maximum zoom factor, horizontal field of view and vertical field of view. Initialize must be
 * called after construction; it binds the presenter and video viewer to the workspace, loads the
 * camera entity, fills the three dependency properties from the camera's serialized
 * PtzSpecificConfig, and starts live video when the user has the video privilege. Save writes the
 * edited values back into that config string, pushes entity changes to the datastore and closes.
 * Cancel closes without writing anything.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using Lantedor.Epsilon.ModuleVideo.PTZ;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Workspace;
    using Lantedor.Serialization;
    using XmlBusinessObjectBase = Lantedor.Sentinel.Common.XmlBusinessObjects.XmlBusinessObjectBase;
    /// <summary>
    /// Interaction logic for CalibrateFieldOfViewDlg.xaml
    /// </summary>
    public partial class CalibrateFieldOfViewDlg : WorkspaceWindow
    {
        #region DependencyProperty

        /// <summary>
        /// Use to get/set the value aligned with the HorizontalFieldOfView of the 
        /// XmlPtzCoordinates
        /// </summary>
        public static readonly DependencyProperty HorizontalFieldOfViewProperty =
            DependencyProperty.Register("HorizontalFieldOfView", typeof(double), typeof(CalibrateFieldOfViewDlg), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Filled from the camera config as a float and cast back to float on save, so values
        /// beyond float precision are rounded.
        /// </summary>
        public double HorizontalFieldOfView
        {
            get => (double)GetValue(HorizontalFieldOfViewProperty);
            set => SetValue(HorizontalFieldOfViewProperty, value);
        }

        /// <summary>
        /// Use to set/get the value, indicating to the ptzPresenter whether to update the live 
        /// camera value.  According to this property, the commands will take different action, target on 
        /// synergis' camera or local copy of camera 
        /// </summary>
        public static readonly DependencyProperty IsInAdvanceModeProperty =
            DependencyProperty.Register("IsInAdvanceMode", typeof(bool), typeof(CalibrateFieldOfViewDlg), new UIPropertyMetadata(false));
        /// <summary>
        /// Nothing in this dialog changes it, so it stays at its default of false unless set from
        /// outside.
        /// </summary>
        public bool IsInAdvanceMode
        {
            get => (bool)GetValue(IsInAdvanceModeProperty);
            set => SetValue(IsInAdvanceModeProperty, value);
        }

        /// <summary>
        /// max zoom factor of camera
        /// </summary>
        public static readonly DependencyProperty MaxZoomFactorProperty =
            DependencyProperty.Register("MaxZoomFactor", typeof(double), typeof(CalibrateFieldOfViewDlg), new UIPropertyMetadata(0.0));
        /// <summary>
        /// Stays 0.0 if the camera config cannot be read as XmlPtzCoordinates.
        /// </summary>
        public double MaxZoomFactor
        {
            get => (double)GetValue(MaxZoomFactorProperty);
            set => SetValue(MaxZoomFactorProperty, value);
        }

        /// <summary>
        /// ptzPresenter
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(PtzControlPresenter), typeof(CalibrateFieldOfViewDlg), new UIPropertyMetadata(null));

        /// <summary>
        /// Created in the constructor but not usable against the workspace until Initialize calls
        /// Presenter.Initialize.
        /// </summary>
        public PtzControlPresenter Presenter
        {
            get => (PtzControlPresenter)GetValue(PresenterProperty);
            set => SetValue(PresenterProperty, value);
        }
        /// <summary>
        /// Use to get/set the value aligned with the VerticalFieldOfView of the 
        /// XmlPtzCoordinates
        /// </summary>
        public static readonly DependencyProperty VerticalFieldOfViewProperty =
            DependencyProperty.Register("VerticalFieldOfView", typeof(double), typeof(CalibrateFieldOfViewDlg), new UIPropertyMetadata(0.0));

        public double VerticalFieldOfView
        {
            get => (double)GetValue(VerticalFieldOfViewProperty);
            set => SetValue(VerticalFieldOfViewProperty, value);
        }
        #endregion

        /// <summary>
        /// Null until Initialize runs; Save and InitializeVideo both dereference it, so they depend
        /// on Initialize having been called first.
        /// </summary>
        IBOCamera m_boCamera;
        Guid m_cameraGuid;
        /// <summary>
        /// Created with the field, so it is never null; the constructor places it in the XAML host.
        /// </summary>
        private readonly Lantedor.Sentinel.Common.Interfaces.Video.IVideoViewer m_videoViewer = new Lantedor.Epsilon.ModuleVideo.Video.VideoViewer();
        public CalibrateFieldOfViewDlg()
        {
            InitializeComponent();

            //Presenter initiation
            this.Presenter = new PtzControlPresenter();

            m_videoViewerHost.Content = m_videoViewer;
        }

        #region Private methods

        /// <summary>
        /// Cancel change action
        /// </summary>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saving changes, while not sending commands to hardware
        /// </summary>
        private void OnButtonSaveClick(object sender, RoutedEventArgs e)
        {
            // If PtzSpecificConfig does not deserialize to XmlPtzCoordinates, the result is null
            // and the edited values are dropped, but UpdateDS still runs and the dialog still
            // closes.
            XmlPtzCoordinates xmlPtzCoordinatesDefine = XmlBusinessObjectBase.Deserialize(this.m_boCamera.PtzSpecificConfig, typeof(XmlPtzCoordinates)) as XmlPtzCoordinates;
            if (xmlPtzCoordinatesDefine != null)
            {
                xmlPtzCoordinatesDefine.MaxZoomFactor = (float)this.MaxZoomFactor;
                xmlPtzCoordinatesDefine.HorizontalFieldOfView = (float)this.HorizontalFieldOfView;
                xmlPtzCoordinatesDefine.VerticalFieldOfView = (float)this.VerticalFieldOfView;
                // Only the three calibration fields are changed on the deserialized object, so its
                // other PTZ settings are written back as they were read.
                this.m_boCamera.PtzSpecificConfig = SerializationHelper.SerializeToCompactXml(xmlPtzCoordinatesDefine, typeof(XmlPtzCoordinates), true);
            }
            // Commits the modified camera entity to the datastore through the workspace proxy.
            this.Workspace.Proxy.EntityManager.UpdateDS();
            this.Close();
        }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid cameraGuid)
        {
            // Must run before Presenter.Initialize, because that call reads this.Workspace, which
            // the base call sets.
            base.Initialize(workspace);
            this.Presenter.Initialize(this.Workspace);
            m_cameraGuid = cameraGuid;

            if (m_videoViewer != null)
            {
                ((IWorkspaceExtension)m_videoViewer).Initialize((Lantedor.Workspace.IWorkspace)workspace);
            }

            m_boCamera = this.Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_cameraGuid);
            // When deserialization fails, the dependency properties keep their defaults (0.0) and
            // the camera config is left untouched.
            XmlPtzCoordinates PtzCoordinates = XmlBusinessObjectBase.Deserialize(m_boCamera.PtzSpecificConfig, typeof(XmlPtzCoordinates)) as XmlPtzCoordinates;
            if (PtzCoordinates != null)
            {
                this.MaxZoomFactor = PtzCoordinates.MaxZoomFactor;
                this.HorizontalFieldOfView = PtzCoordinates.HorizontalFieldOfView;
                this.VerticalFieldOfView = PtzCoordinates.VerticalFieldOfView;
            }

            // Runs last because it passes m_boCamera to the viewer, which has to be loaded first.
            InitializeVideo();
        }

        private void ApplyLiveMode()
        {
            this.m_videoViewer.SwitchToLive();
        }

        /// <summary>
        /// Initialize the video.
        /// </summary>
        private void InitializeVideo()
        {
            // The viewer is prepared for the live stream in all cases; only the switch to live
            // playback depends on the privilege check.
            this.m_videoViewer.InitializeVideo(this.m_boCamera, StreamUsage.Live, false, false);

            // If liveVideo privileges are denied, don't try to display it.
            if (VerifyPrivilege())
            {
                this.ApplyLiveMode();
            }
        }

        private void PtzMoveMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button senderBtn = sender as Button;
            if (senderBtn != null)
            {
                // Capturing the mouse keeps the button receiving mouse events while the pointer is
                // dragged outside it; PtzMoveMouseUp releases the capture.
                senderBtn.CaptureMouse();
            }
        }



        private void PtzMoveMouseUp(object sender, MouseButtonEventArgs e)
        {
            Button senderBtn = sender as Button;
            if (senderBtn != null)
            {
                // Releases the capture taken in PtzMoveMouseLeftButtonDown so other controls
                // receive mouse input again.
                senderBtn.ReleaseMouseCapture();

            }
        }

        /// <summary>
        /// Verify the live video privilege for the camera.
        /// </summary>
        private bool VerifyPrivilege()
        {
            bool isAllowed = true;

            // If denied, display a message to the user and return false.
            if (!this.Workspace.Privileges.HasPrivilege(this.m_cameraGuid, Privilege.AllowVideo))
            {
                this.m_videoViewer.DisplayNoPrivilegeMessage();
                isAllowed = false;
            }

            return isAllowed;
        }
        #endregion
    }
}
