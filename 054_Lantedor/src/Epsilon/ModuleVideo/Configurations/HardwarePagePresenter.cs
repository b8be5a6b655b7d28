/*
 * Backs the hardware tab of a camera's configuration page: it loads the camera, its video encoder
 * device and its unit from the entity manager, and exposes their pan-tilt-zoom (PTZ), audio, lens,
 * image stabilization and unit-specific settings as dependency properties for the HardwarePage
 * view. LoadCameraFromWorkspace is the single load path, reached from RefreshData, ResetState,
 * SaveState, EnableProtocolChange and remote invalidations. Property-changed callbacks copy each
 * edit back into Camera or VideoEncoderDevice and call FireConfigurationChanged. The
 * m_isInitializing and m_refreshing flags stop some of those write-backs while a load is feeding
 * values in. Initialize must run before any load, because loading reads the PTZ protocol list and
 * the unit extension service that it sets up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Epsilon.ModuleVideo.Views;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Synergis.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.Configuration;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.ManagementProxy;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Registered as a configuration sub-page for camera unit entities; its view is created by
    /// CreateView.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.CameraUnit)]
    public sealed class HardwarePagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Each property below is a dependency property so the view can bind to it. WPF runs a
        /// registered change callback only when the stored value actually changes, so assigning the
        /// current value again writes nothing back to the camera.
        /// </summary>
        public static readonly DependencyProperty CalibrationPresenterProperty = DependencyProperty.Register("CalibrationPresenter", typeof(AbsolutePtzCalibrationPresenter), typeof(HardwarePagePresenter), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CameraLensConfigurationProperty = DependencyProperty.Register("CameraLensConfiguration", typeof(ICameraLensConfiguration), typeof(HardwarePagePresenter), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CameraLensTypesProperty = DependencyProperty.Register("CameraLensTypes", typeof(ObservableCollection<LensType>), typeof(HardwarePagePresenter), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CameraLinkChangeSupportedProperty = DependencyProperty.Register("CameraLinkChangeSupported", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata());
        public static readonly DependencyProperty CanChangeLensProperty = DependencyProperty.Register("CanChangeLens", typeof(bool), typeof(HardwarePagePresenter), new UIPropertyMetadata(false));
        public static readonly DependencyProperty DeletionSupportedProperty = DependencyProperty.Register("DeletionSupported", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata());
        public static readonly DependencyProperty HasVideoSpecificConfigurationProperty = DependencyProperty.Register("HasVideoSpecificConfiguration", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFederatedCameraProperty = DependencyProperty.Register("IsFederatedCamera", typeof(bool), typeof(HardwarePagePresenter), new UIPropertyMetadata(false));
        /// <summary>
        /// Changing IsPtz switches the camera between standard and PTZ in OnIsPtzChanged, which
        /// reads Camera and so needs a loaded camera.
        /// </summary>
        public static readonly DependencyProperty IsPtzProperty = DependencyProperty.Register("IsPtz", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata(false, OnIsPtzPropertyChanged));
        public static readonly DependencyProperty IsPtzProtocolValidProperty = DependencyProperty.Register("IsPtzProtocolValid", typeof(bool), typeof(HardwarePagePresenter));
        public static readonly DependencyProperty MicrophoneProperty = DependencyProperty.Register("Microphone", typeof(Guid), typeof(HardwarePagePresenter), new PropertyMetadata(Guid.Empty, OnMicrophonePropertyChanged));
        public static readonly DependencyProperty ProtocolChangeSupportedProperty = DependencyProperty.Register("ProtocolChangeSupported", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata());
        public static readonly DependencyProperty PtzAddressProperty = DependencyProperty.Register("PtzAddress", typeof(int), typeof(HardwarePagePresenter), new PropertyMetadata(0, OnPtzAddressPropertyChanged));
        public static readonly DependencyProperty PtzIdleCommandNumberProperty = DependencyProperty.Register("PtzIdleCommandNumber", typeof(int), typeof(HardwarePagePresenter), new PropertyMetadata(0, OnPtzIdleCommandNumberPropertyChanged));
        public static readonly DependencyProperty PtzIdleCommandProperty = DependencyProperty.Register("PtzIdleCommand", typeof(PtzIdleActionType), typeof(HardwarePagePresenter), new PropertyMetadata(PtzIdleActionType.NoAction, OnPtzIdleCommandPropertyChanged));
        public static readonly DependencyProperty PtzIdleDelayProperty = DependencyProperty.Register("PtzIdleDelay", typeof(int), typeof(HardwarePagePresenter), new PropertyMetadata(0, OnPtzIdleDelayPropertyChanged));
        public static readonly DependencyProperty PtzLockDelayProperty = DependencyProperty.Register("PtzLockDelay", typeof(int), typeof(HardwarePagePresenter), new PropertyMetadata(0, OnPtzLockDelayPropertyChanged));
        public static readonly DependencyProperty PtzNumberChangeSupportedProperty = DependencyProperty.Register("PtzNumberChangeSupported", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata());
        /// <summary>
        /// The default instance is created once at registration and shared by every presenter until
        /// PtzProtocol is assigned.
        /// </summary>
        public static readonly DependencyProperty PtzProtocolProperty = DependencyProperty.Register("PtzProtocol", typeof(SupportedProtocol), typeof(HardwarePagePresenter), new PropertyMetadata(new SupportedProtocol(), OnProtocolPropertyChanged));
        /// <summary>
        /// Filled by InitializePtzProtocolBuilders; it remains null if no protocol service or
        /// builder is available.
        /// </summary>
        public static readonly DependencyProperty PtzProtocolsProperty = DependencyProperty.Register("PtzProtocols", typeof(List<SupportedProtocol>), typeof(HardwarePagePresenter), new PropertyMetadata());
        public static readonly DependencyProperty PtzSerialPortProperty = DependencyProperty.Register("PtzSerialPort", typeof(Guid), typeof(HardwarePagePresenter), new PropertyMetadata(Guid.Empty, OnPtzSerialPortPropertyChanged));
        /// <summary>
        /// Selecting a lens type rebuilds the lens configuration control and the camera's lens in
        /// OnSelectedLensTypeChanged, except during a load.
        /// </summary>
        public static readonly DependencyProperty SelectedLensTypeProperty = DependencyProperty.Register("SelectedLensType", typeof(LensType), typeof(HardwarePagePresenter), new UIPropertyMetadata(null, OnSelectedLensTypePropertyChanged));
        public static readonly DependencyProperty SerialPortWarningEnabledProperty = DependencyProperty.Register("SerialPortWarningEnabled", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty SpeakerProperty = DependencyProperty.Register("Speaker", typeof(Guid), typeof(HardwarePagePresenter), new PropertyMetadata(Guid.Empty, OnSpeakerPropertyChanged));
        public static readonly DependencyProperty SupportAbsoluteCoordinatesProperty = DependencyProperty.Register("SupportAbsoluteCoordinates", typeof(bool), typeof(HardwarePagePresenter), new UIPropertyMetadata(false));
        public static readonly DependencyProperty SupportImageRelativePositionningProperty = DependencyProperty.Register("SupportImageRelativePositionning", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty VideoSpecificConfigurationProperty = DependencyProperty.Register("VideoSpecificConfiguration", typeof(IVideoSpecificConfiguration), typeof(HardwarePagePresenter), new PropertyMetadata(null));
        /// <summary>
        /// The four image stabilization properties share one callback, which pushes mode and level
        /// to the encoder device.
        /// </summary>
        public static readonly DependencyProperty IsImageStabilizationSupportedProperty = DependencyProperty.Register("IsImageStabilizationSupported", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata(false, OnImageStabilizationChanged));
        public static readonly DependencyProperty IsImageStabilizationLevelSupportedProperty = DependencyProperty.Register("IsImageStabilizationLevelSupported", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata(false, OnImageStabilizationChanged));
        public static readonly DependencyProperty ImageStabilizationModesProperty = DependencyProperty.Register("ImageStabilizationModes", typeof(List<SettingMode>), typeof(HardwarePagePresenter), new PropertyMetadata(null));
        public static readonly DependencyProperty ImageStabilizationModeProperty = DependencyProperty.Register("ImageStabilizationMode", typeof(SettingMode), typeof(HardwarePagePresenter), new PropertyMetadata(SettingMode.Disable, OnImageStabilizationChanged));
        public static readonly DependencyProperty ImageStabilizationLevelProperty = DependencyProperty.Register("ImageStabilizationLevel", typeof(int), typeof(HardwarePagePresenter), new PropertyMetadata(0, OnImageStabilizationChanged));
        public static readonly DependencyProperty SpecifyRotationAndDirectionOffsetsProperty = DependencyProperty.Register("SpecifyRotationAndDirectionOffsets", typeof(bool), typeof(HardwarePagePresenter), new PropertyMetadata(false));
        /// <summary>
        /// Shared entry that GetSupportedLensTypes always puts first and
        /// UpdateLensConfigurationFromBo selects when the camera has no lens.
        /// </summary>
        private static readonly LensType s_NormalLensType = new LensType(Guid.Empty, TLanguage.GetString(1578), false);
        /// <summary>
        /// One viewer instance is handed to both the calibration presenter and the lens
        /// configuration control; it is disposed and cleared in Dispose.
        /// </summary>
        private VideoViewer m_videoViewer = new VideoViewer();
        /// <summary>
        /// Extension for the lens type last selected or loaded; UpdateBoCameraLens and
        /// UpdateControlLens use it to copy lenses in each direction.
        /// </summary>
        private ICameraLensExtension m_cameraLensExtension;
        /// <summary>
        /// True while LoadCameraFromWorkspace runs, so that OnSelectedLensTypeChanged ignores the
        /// selection set by UpdateLensConfigurationFromBo and does not rebuild the lens.
        /// </summary>
        private bool m_isInitializing;

        /// <summary>
        /// True while the unit-specific configuration is being fed from the device, so its Modified
        /// events and image stabilization changes do not write back to VideoEncoderDevice.
        /// </summary>
        private bool m_refreshing;

        /// <summary>
        /// Obtained in Initialize and used to resolve lens extensions and the unit's video
        /// extension.
        /// </summary>
        private IUnitExtensionService m_unitExtensionService;

        /// <summary>
        /// Extension for the camera's unit, resolved on each load from the unit's ExtensionId; it
        /// supplies VideoSpecificConfiguration.
        /// </summary>
        private IVideoUnitExtension m_videoUnitExtension;

        /// <summary>
        /// Sets the tab caption and icon from localized resources and images.
        /// </summary>
        public HardwarePagePresenter()
        {
            Name = TLanguage.GetString(5919);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.CameraUnit);
        }
        public AbsolutePtzCalibrationPresenter CalibrationPresenter
        {
            get => (AbsolutePtzCalibrationPresenter)GetValue(CalibrationPresenterProperty);
            set => SetValue(CalibrationPresenterProperty, value);
        }

        /// <summary>
        /// Reloaded from the entity manager on every load; every change handler writes into this
        /// object, and it stays null until a load finds the entity.
        /// </summary>
        public IBOCamera Camera { get; private set; }

        public ICameraLensConfiguration CameraLensConfiguration
        {
            get => (ICameraLensConfiguration)GetValue(CameraLensConfigurationProperty);
            set => SetValue(CameraLensConfigurationProperty, value);
        }

        public ObservableCollection<LensType> CameraLensTypes
        {
            get => (ObservableCollection<LensType>)GetValue(CameraLensTypesProperty);
            set => SetValue(CameraLensTypesProperty, value);
        }

        public bool CameraLinkChangeSupported
        {
            get => (bool)GetValue(CameraLinkChangeSupportedProperty);
            set => SetValue(CameraLinkChangeSupportedProperty, value);
        }

        public bool CanChangeLens
        {
            get => (bool)GetValue(CanChangeLensProperty);
            set => SetValue(CanChangeLensProperty, value);
        }

        public bool DeletionSupported
        {
            get => (bool)GetValue(DeletionSupportedProperty);
            set => SetValue(DeletionSupportedProperty, value);
        }

        public bool HasVideoSpecificConfiguration
        {
            get => (bool)GetValue(HasVideoSpecificConfigurationProperty);
            set => SetValue(HasVideoSpecificConfigurationProperty, value);
        }

        /// <summary>
        /// A plain property rather than a dependency property, so setting it raises no change
        /// notification to bindings; the same holds for LockDelayChangeSupported.
        /// </summary>
        public bool IdleDelayChangeSupported { get; set; }

        public bool IsFederatedCamera
        {
            get => (bool)GetValue(IsFederatedCameraProperty);
            set => SetValue(IsFederatedCameraProperty, value);
        }

        public bool IsPtz
        {
            get => (bool)GetValue(IsPtzProperty);
            set => SetValue(IsPtzProperty, value);
        }

        public bool IsPtzProtocolValid
        {
            get => (bool)GetValue(IsPtzProtocolValidProperty);
            set => SetValue(IsPtzProtocolValidProperty, value);
        }

        public bool LockDelayChangeSupported { get; set; }

        public Guid Microphone
        {
            get => (Guid)GetValue(MicrophoneProperty);
            set => SetValue(MicrophoneProperty, value);
        }

        public override int Priority => 600;

        /// <summary>
        /// The first builder returned by the protocol service; it supplies both the protocol list
        /// and the capability XML used when a protocol is applied.
        /// </summary>
        public IPtzProtocolBuilder ProtocolBuilder { get; set; }

        public bool ProtocolChangeSupported
        {
            get => (bool)GetValue(ProtocolChangeSupportedProperty);
            set => SetValue(ProtocolChangeSupportedProperty, value);
        }

        public int PtzAddress
        {
            get => (int)GetValue(PtzAddressProperty);
            set => SetValue(PtzAddressProperty, value);
        }

        public PtzIdleActionType PtzIdleCommand
        {
            get => (PtzIdleActionType)GetValue(PtzIdleCommandProperty);
            set => SetValue(PtzIdleCommandProperty, value);
        }

        public int PtzIdleCommandNumber
        {
            get => (int)GetValue(PtzIdleCommandNumberProperty);
            set => SetValue(PtzIdleCommandNumberProperty, value);
        }

        /// <summary>
        /// The setter calls OnPtzIdleDelayChanged itself, and the registered callback also calls it
        /// when the value differs, so a write through this wrapper reaches the camera once or
        /// twice; bindings call SetValue directly and go through the callback only.
        /// </summary>
        public int PtzIdleDelay
        {
            get => (int)GetValue(PtzIdleDelayProperty);

            set
            {
                SetValue(PtzIdleDelayProperty, value);
                OnPtzIdleDelayChanged();
            }
        }

        /// <summary>
        /// Same pattern as PtzIdleDelay: explicit handler call in the setter plus the registered
        /// callback on change.
        /// </summary>
        public int PtzLockDelay
        {
            get => (int)GetValue(PtzLockDelayProperty);

            set
            {
                SetValue(PtzLockDelayProperty, value);
                OnPtzLockDelayChanged();
            }
        }

        public bool PtzNumberChangeSupported
        {
            get => (bool)GetValue(PtzNumberChangeSupportedProperty);
            set => SetValue(PtzNumberChangeSupportedProperty, value);
        }

        public SupportedProtocol PtzProtocol
        {
            get => (SupportedProtocol)GetValue(PtzProtocolProperty);
            set => SetValue(PtzProtocolProperty, value);
        }

        public List<SupportedProtocol> PtzProtocols
        {
            get => (List<SupportedProtocol>)GetValue(PtzProtocolsProperty);
            set => SetValue(PtzProtocolsProperty, value);
        }

        public Guid PtzSerialPort
        {
            get => (Guid)GetValue(PtzSerialPortProperty);
            set => SetValue(PtzSerialPortProperty, value);
        }

        public LensType SelectedLensType
        {
            get => (LensType)GetValue(SelectedLensTypeProperty);
            set => SetValue(SelectedLensTypeProperty, value);
        }

        public bool SerialPortWarningEnabled
        {
            get => (bool)GetValue(SerialPortWarningEnabledProperty);
            set => SetValue(SerialPortWarningEnabledProperty, value);
        }

        public Guid Speaker
        {
            get => (Guid)GetValue(SpeakerProperty);
            set => SetValue(SpeakerProperty, value);
        }

        public bool SupportAbsoluteCoordinates
        {
            get => (bool)GetValue(SupportAbsoluteCoordinatesProperty);
            set => SetValue(SupportAbsoluteCoordinatesProperty, value);
        }

        public bool SupportImageRelativePositionning
        {
            get => (bool)GetValue(SupportImageRelativePositionningProperty);
            set => SetValue(SupportImageRelativePositionningProperty, value);
        }

        /// <summary>
        /// The camera's encoder device, reloaded with the camera; it is null when the device entity
        /// cannot be found.
        /// </summary>
        public IBOVideoEncoderDevice VideoEncoderDevice { get; private set; }

        public IVideoSpecificConfiguration VideoSpecificConfiguration
        {
            get => (IVideoSpecificConfiguration)GetValue(VideoSpecificConfigurationProperty);
            set => SetValue(VideoSpecificConfigurationProperty, value);
        }

        public List<SettingMode> ImageStabilizationModes
        {
            get => (List<SettingMode>)GetValue(ImageStabilizationModesProperty);
            set => SetValue(ImageStabilizationModesProperty, value);
        }

        public SettingMode ImageStabilizationMode
        {
            get => (SettingMode)GetValue(ImageStabilizationModeProperty);
            set => SetValue(ImageStabilizationModeProperty, value);
        }

        public int ImageStabilizationLevel
        {
            get => (int)GetValue(ImageStabilizationLevelProperty);
            set => SetValue(ImageStabilizationLevelProperty, value);
        }

        public bool IsImageStabilizationLevelSupported
        {
            get => (bool)GetValue(IsImageStabilizationLevelSupportedProperty);
            set => SetValue(IsImageStabilizationLevelSupportedProperty, value);
        }

        public bool IsImageStabilizationSupported
        {
            get => (bool)GetValue(IsImageStabilizationSupportedProperty);
            set => SetValue(IsImageStabilizationSupportedProperty, value);
        }

        public bool SpecifyRotationAndDirectionOffsets
        {
            get => (bool)GetValue(SpecifyRotationAndDirectionOffsetsProperty);
            set => SetValue(SpecifyRotationAndDirectionOffsetsProperty, value);
        }

        /// <summary>
        /// Asks the base page to watch only update flags on invalidations.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags => ValidFlags.Update;

        /// <summary>
        /// Raised after a load completes without error, so the view can refresh controls that are
        /// not bound.
        /// </summary>
        public event EventHandler DataRefreshed;

        /// <summary>
        /// Unsubscribes before disposing so that neither the unit-specific configuration nor the
        /// calibration presenter can call back into this page afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (VideoSpecificConfiguration != null)
            {
                VideoSpecificConfiguration.Modified -= OnVideoSpecificConfigurationModified;
            }

            if (m_videoViewer != null)
            {
                m_videoViewer.Dispose();
                m_videoViewer = null;
            }

            if (CalibrationPresenter != null)
            {
                CalibrationPresenter.CalibrationParametersChanged -= OnCalibrationPresenterCalibrationParametersChanged;
                CalibrationPresenter.Dispose();
                CalibrationPresenter = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The static callbacks below forward to instance handlers; the null-conditional cast skips
        /// any object that is not this presenter.
        /// </summary>
        private static void OnIsPtzPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnIsPtzChanged();
        }

        private static void OnMicrophonePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnMicrophoneChanged();
        }

        private static void OnProtocolPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnProtocolChanged();
        }

        private static void OnPtzAddressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnPtzAddressPropertyChanged();
        }

        private static void OnPtzIdleCommandNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnPtzIdleCommandNumberChanged();
        }

        private static void OnPtzIdleCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnPtzIdleCommandChanged();
        }

        private static void OnPtzIdleDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnPtzIdleDelayChanged();
        }

        private static void OnPtzLockDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnPtzLockDelayChanged();
        }

        private static void OnPtzSerialPortPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnPtzSerialPortChanged();
        }

        private static void OnSelectedLensTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnSelectedLensTypeChanged(e);
        }

        private static void OnSpeakerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnSpeakerChanged();
        }

        /// <summary>
        /// Receives changes to mode, level and both support flags, so a change to any of them
        /// copies mode and level to the device.
        /// </summary>
        private static void OnImageStabilizationChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            (d as HardwarePagePresenter)?.OnImageStabilizationChanged();
        }

        /// <summary>
        /// Detaches the unit-specific configuration so its edits stop reaching this page while it
        /// is inactive; the next load reattaches and reinitializes it.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            if (VideoSpecificConfiguration != null)
            {
                VideoSpecificConfiguration.Modified -= OnVideoSpecificConfigurationModified;
                VideoSpecificConfiguration = null;
            }
        }

        /// <summary>
        /// Tab visibility is recomputed only while logged on; otherwise the previous IsTabVisible
        /// value is kept.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            if (Proxy.IsLoggedOn)
            {
                var isTabVisible = false;

                // Ghost, federated and wearable cameras never show this tab; any other camera
                // shows it only when both its master role and its unit resolve in the entity
                // manager.
                if (Entity is IBOCamera camera && !camera.IsGhostCamera && !camera.IsFederated && !camera.IsWearableCamera)
                {
                    // hide the Hardware tab if the role doesn't exist in the directory or in the cach
                    var role = Proxy.EntityManager.GetEntity<IBOEntity>(camera.Owners.MasterRole);

                    // hide the Hardware tab if the unit doesn't exist in the directory or in the cach
                    var unit = Proxy.EntityManager.GetEntity<IBOEntity>(camera.Unit);

                    // Either lookup returning null hides the tab.
                    isTabVisible = role != null && unit != null;
                }

                IsTabVisible = isTabVisible;
            }

            base.OnEntityGuidChanged();
        }

        /// <summary>
        /// Updates the config changed property when the <see cref="AbsolutePtzCalibrationPresenter.CalibrationParametersChanged"/> event is called
        /// </summary>
        private void OnCalibrationPresenterCalibrationParametersChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            // Calibration edits have no property of their own here, so they only mark the page as
            // changed; the presenter persists them itself in SaveState.
            FireConfigurationChanged();
        }

        /// <summary>
        /// Copies the delegate check inline; with no subscribers nothing is raised.
        /// </summary>
        private void OnDataRefreshed()
        {
            if(DataRefreshed != null)
                DataRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Compares the new IsPtz with the camera's current subtype, so only a real switch changes
        /// the camera; during a load IsPtz is copied from the camera and normally matches.
        /// </summary>
        private void OnIsPtzChanged()
        {
            // Switching to PTZ requires a selected protocol with a nonzero legacy id; otherwise
            // the camera is left as it is and only the changed notification fires.
            if (Camera.CameraSubType == CameraType.Standard && IsPtz)
            {
                //changing from a standard camera to a ptz. Set the protocol capabilities
                if (PtzProtocol != null && PtzProtocol.LegacyProtocolId != 0)
                {
                    // Clearing IsPtzDisabledByUser is the counterpart of setting it at the
                    // PTZ-to-standard switch below.
                    Camera.CameraSubType = CameraType.Ptz;
                    Camera.IsPtzDisabledByUser = false;
                    if (Camera.PTZCapabilities != null && Camera.PTZCapabilities.DeletionSupported)
                    {
                        // Protocol and capabilities are rewritten only when the existing
                        // capabilities allow deletion; otherwise the camera keeps its current
                        // capabilities.
                        ChangePtzProtocolAndCapabilities();
                    }
                    //show serial port warning if nothing selected
                    SerialPortWarningEnabled = PtzSerialPort == Guid.Empty && ProtocolChangeSupported;
                    
                    //update calibration presenter
                    if (CalibrationPresenter != null)
                    {
                        // Lets calibration reload its settings for the protocol now in use.
                        CalibrationPresenter.OnProtocolChanged(PtzProtocol.LegacyProtocolId);
                    }
                }
            }
            else if (Camera.CameraSubType == CameraType.Ptz && !IsPtz)
            {
                //changing from a ptz to a standard camera. make it a camera
                Camera.CameraSubType = CameraType.Standard;
                // Marks the change as user-made; the serial port warning no longer applies to a
                // standard camera.
                Camera.IsPtzDisabledByUser = true;
                SerialPortWarningEnabled = false;
            }

            // Fires on every call, including the cases that changed nothing on the camera.
            FireConfigurationChanged();
        }

        private void OnMicrophoneChanged()
        {
            // Changes made while inactive, including the value assigned by a load, are not copied
            // to the camera.
            if (!IsActive)
                return;

            Camera.AudioStreamIn = Microphone;
            FireConfigurationChanged();
        }

        /// <summary>
        /// Applies a protocol only when its legacy id differs from the camera's. During a load the
        /// matching protocol is chosen, so nothing changes; but if the camera's id is missing from
        /// the list, the first entry is selected and applied. For example, a camera on id 7 with a
        /// list starting at id 3 would be switched to protocol 3 with freshly built capabilities.
        /// </summary>
        private void OnProtocolChanged()
        {
            if (PtzProtocol != null && Camera.PtzProtocol != PtzProtocol.LegacyProtocolId)
            {
                ChangePtzProtocolAndCapabilities();

                //update calibration presenter
                if (CalibrationPresenter != null)
                {
                    CalibrationPresenter.OnProtocolChanged(PtzProtocol.LegacyProtocolId);
                }
            }
            FireConfigurationChanged();
        }

        /// <summary>
        /// Requires non-null PtzProtocol and ProtocolBuilder; it sets the camera's protocol id and
        /// replaces its capabilities with those the builder reports for that id.
        /// </summary>
        private void ChangePtzProtocolAndCapabilities()
        {
            Camera.PtzProtocol = PtzProtocol.LegacyProtocolId;
            // The builder returns capabilities as XML, which is deserialized into a fresh object
            // rather than edited on the camera's existing one.
            var capabilities = PTZCapabilitiesXml.Deserialize(ProtocolBuilder.GetPtzCapabilities(PtzProtocol.LegacyProtocolId));

            //force all capabilities flags to true
            capabilities.ProtocolChangeSupported = true;
            capabilities.CameraLinkChangeSupported = true;
            capabilities.PtzNumberChangeSupported = true;
            capabilities.DeletionSupported = true;
            capabilities.IdleDelayChangeSupported = true;
            capabilities.LockDelayChangeSupported = true;

            // LoadCameraFromWorkspace later copies these flags into ProtocolChangeSupported and
            // the other support properties.
            Camera.PTZCapabilities = capabilities;
        }

        /// <summary>
        /// This and the next four handlers copy one PTZ value into the camera and mark the page
        /// changed; unlike the audio and serial port handlers they do not check IsActive.
        /// </summary>
        private void OnPtzAddressPropertyChanged()
        {
            Camera.PtzAddress = PtzAddress;
            FireConfigurationChanged();
        }

        private void OnPtzIdleCommandChanged()
        {
            Camera.PtzIdleAction = PtzIdleCommand;
            FireConfigurationChanged();
        }

        private void OnPtzIdleCommandNumberChanged()
        {
            Camera.PtzIdleActionNumber = PtzIdleCommandNumber;
            FireConfigurationChanged();
        }

        private void OnPtzIdleDelayChanged()
        {
            Camera.PtzIdleDelay = PtzIdleDelay;
            FireConfigurationChanged();
        }

        private void OnPtzLockDelayChanged()
        {
            Camera.PtzLockDelay = PtzLockDelay;
            FireConfigurationChanged();
        }

        /// <summary>
        /// Like the audio handlers, ignored while the page is inactive; the warning is recomputed
        /// only for PTZ cameras.
        /// </summary>
        private void OnPtzSerialPortChanged()
        {
            if (IsActive)
            {
                Camera.PtzSerialPortId = PtzSerialPort;

                if (IsPtz)
                {
                    SerialPortWarningEnabled = PtzSerialPort == Guid.Empty && ProtocolChangeSupported;
                }

                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Rebuilds the lens editor and the camera's lens for a newly selected type. It returns
        /// immediately during a load, because UpdateLensConfigurationFromBo builds the control
        /// itself from the camera's existing lens.
        /// </summary>
        private void OnSelectedLensTypeChanged(DependencyPropertyChangedEventArgs e)
        {
            if (m_isInitializing)
                return;

            // A null value means the selection was cleared.
            var newLensType = e.NewValue as LensType;

            // Dispose lens configuration when changing lens type
            if (CameraLensConfiguration != null)
            {
                ((IDisposable)CameraLensConfiguration).Dispose();
                // The old control is disposed before a new one is built, so at most one lens
                // configuration is alive.
                CameraLensConfiguration = null;
            }

            // physically change lens type and configuration
            // NVSentinel-10270, changing the type don't change the Datastore parameter, but the one in the BO
            // The content of the Datastore parameter are cleared after changing lens type
            // If we send the lens, the type that the BO lens don't have the right type and it generates exception
            // For that we don't send immediately the lens. This will be done only when it is modified through
            // the UI in UpdateBoCameraLens.

            if (newLensType != null)
            {
                // Remembered so the later copy methods use the extension of the current type.
                m_cameraLensExtension = m_unitExtensionService.GetLensExtension(newLensType.Id);

                if (m_cameraLensExtension != null)
                {
                    if (Camera != null)
                    {
                        var videoUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(Camera.Unit);
                        if (videoUnit != null)
                        {
                            // Built for the camera's video unit; when the unit is not found, the
                            // camera gets a lens carrying only its type instead.
                            CameraLensConfiguration = m_cameraLensExtension.BuildConfigurationControl(videoUnit);
                            
                            //setting the worksace on the camera lens configuration will load the actual config and broadcast the lens property
                            CameraLensConfiguration.Initialize(Workspace, Camera.EntityGuid, m_videoViewer);

                            //copy the lens config into the camera. Cannot copy directly the reference as it would use the same configuration in the camera that would get overwritten in the configuration panel
                            Camera.Lens = m_cameraLensExtension.CopyLens(CameraLensConfiguration.Lens);
                        }

                        else
                        {
                            CameraLensConfiguration = null;
                            // Without a unit the camera still records the chosen type, with no
                            // configuration.
                            Camera.Lens = new Lens
                            {
                                Configuration = null,
                                LensType = newLensType
                            };
                        }
                    }
                    else
                        // Don't create a control if we are going to delete it in a few seconds.
                    {
                        // With no camera there is nothing to configure, so no control is built.
                        CameraLensConfiguration = null;
                    }
                }
                else
                {
                    // Types with no lens extension keep only the type on the camera and have no
                    // editor.
                    CameraLensConfiguration = null;
                    Camera.Lens = new Lens
                    {
                        Configuration = null,
                        LensType = newLensType
                    };
                }
            }
            else
            {
                // Reached only when the selection is null; the shared s_NormalLensType entry is a
                // non-null LensType and goes through the branch above.
                CameraLensConfiguration = null;
                Camera.Lens = null;
            }

            // Fires for every handled selection, including the paths that build no control.
            FireConfigurationChanged();
        }

        private void OnSpeakerChanged()
        {
            if (!IsActive)
                return;

            Camera.AudioStreamOut = Speaker;
            FireConfigurationChanged();
        }

        /// <summary>
        /// Called when the Modified event is raised by a <see cref="IVideoSpecificConfiguration"/>.
        /// </summary>
        private void OnVideoSpecificConfigurationModified(object sender, EventArgs e)
        {
            // During a refresh the XML is being fed from the device, so it is not written back;
            // the changed notification still fires either way.
            if (!m_refreshing)
            {
                VideoEncoderDevice.XmlConfig = VideoSpecificConfiguration.SpecificXml;
            }

            FireConfigurationChanged();
        }

        private void OnImageStabilizationChanged()
        {
            // Skips both the write-back and the notification while m_refreshing is set; outside
            // that window, loading these values also writes them back unchanged.
            if (!m_refreshing)
            {
                VideoEncoderDevice.ImageStabilizationMode = ImageStabilizationMode;
                VideoEncoderDevice.ImageStabilizationLevel = ImageStabilizationLevel;
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Each call returns a new view; LoadCameraFromWorkspace later casts SpecificPage to this
        /// type.
        /// </summary>
        public override IConfigurationSubPageView CreateView()
        {
            return new HardwarePage();
        }

        /// <summary>
        /// The list always starts with s_NormalLensType. When the camera or its video unit is
        /// missing, that entry is the only one; for a manufacturer with two supported types, it has
        /// three entries.
        /// </summary>
        public IEnumerable<LensType> GetSupportedLensTypes()
        {
            var lensTypes = new List<LensType>();

            //add the (none) lens type:
            if (Camera != null)
            {
                var videoUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(Camera.Unit);
                if (videoUnit != null)
                {
                    // List lens types.
                    lensTypes = new List<LensType>(LensTypes.ListSupportedLensTypes(videoUnit.Manufacturer));
                }
            }

            // Inserted after the list is built so it is first even when the manufacturer list is
            // used.
            lensTypes.Insert(0, s_NormalLensType);

            return lensTypes;
        }

        /// <summary>
        /// Base initialization comes first because the steps below read Workspace; PTZ protocols
        /// and the unit extension service must exist before the first load reads them.
        /// </summary>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            //gather ptz protocols to use
            InitializePtzProtocolBuilders();

            m_unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();

            // The viewer is created with the presenter, so it is null only after Dispose.
            if (m_videoViewer != null)
            {
                m_videoViewer.Initialize(Workspace);
            }
        }

        /// <summary>
        /// Every refresh is a full reload that discards local edits held in the dependency
        /// properties.
        /// </summary>
        public override void RefreshData()
        {
            LoadCameraFromWorkspace();
        }

        /// <summary>
        /// Reloads when a remote update or deletion touches this camera or its encoder device. For
        /// example, an update on the encoder device's guid reloads, while an update on an unrelated
        /// entity does not; local saves are ignored here because SaveState reloads itself.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Do nothing if the update is done by this object
            if (e.IsLocalUpdate)
                return;

            // Refresh when the entity or the encoder device has been updated
            if (e.Updates.Any(u => (u.IsFlagSet(ValidFlags.Update) || u.IsFlagSet(ValidFlags.Deletion))
                                   && (u.EntityGuid == EntityGuid || u.EntityGuid == VideoEncoderDevice?.EntityGuid)))
            {
                RefreshData();
            }

            base.OnProxyEntityInvalidated(sender, e);
        }

        /// <summary>
        /// The base reset comes first so the reload reads the restored entity.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            var result = base.ResetState(removeFromCache);
            LoadCameraFromWorkspace();
            return result;
        }

        /// <summary>
        /// Validation and unit-specific saving run first; a failure in either returns false before
        /// the base save, so nothing is committed.
        /// </summary>
        protected override bool SaveState(bool beforeUnloading)
        {
            // Validate: the serial port must be set on PTZ
            if (IsPtz && DeletionSupported && PtzSerialPort == Guid.Empty)
            {
                EmoMessageBox.Show(TLanguage.GetString(8543),
                    string.Empty,
                    TLanguage.GetString(25),
                    EmoMessageBoxImage.Warning);
                return false;
            }

            // Save the video specific configuration if any.
            var configuration = VideoSpecificConfiguration;
            // A null configuration passes; only an explicit false from SaveSpecificConfiguration
            // aborts the save.
            if (configuration?.SaveSpecificConfiguration() == false)
            {
                return false;
            }

            // Calibration is saved before the base save and before the reload, which disposes this
            // presenter and creates a new one.
            CalibrationPresenter?.SaveConfig();
            // Reloading after the base save rebuilds every property from the saved entity.
            var result = base.SaveState(beforeUnloading);
            LoadCameraFromWorkspace();
            return result;
        }

        /// <summary>
        /// Turns the camera into a PTZ with the selected protocol's capabilities and all change
        /// flags forced on. Unlike ChangePtzProtocolAndCapabilities it does not set
        /// Camera.PtzProtocol, and it finishes with a full reload so the form reflects the new
        /// capabilities.
        /// </summary>
        internal void EnableProtocolChange()
        {
            if (Camera != null && PtzProtocol != null)
            {
                Camera.CameraSubType = CameraType.Ptz;
                // Requires ProtocolBuilder to be set by Initialize.
                var capabilities = PTZCapabilitiesXml.Deserialize(ProtocolBuilder.GetPtzCapabilities(PtzProtocol.LegacyProtocolId));

                //force all capabilities flags to true
                capabilities.ProtocolChangeSupported = true;
                capabilities.CameraLinkChangeSupported = true;
                capabilities.PtzNumberChangeSupported = true;
                capabilities.DeletionSupported = true;
                capabilities.IdleDelayChangeSupported = true;
                capabilities.LockDelayChangeSupported = true;

                Camera.PTZCapabilities = capabilities;

                //show serial port warning if nothing selected
                SerialPortWarningEnabled = PtzSerialPort == Guid.Empty && ProtocolChangeSupported;

                //update calibration presenter
                if (CalibrationPresenter != null)
                {
                    // The reload just below disposes this calibration presenter and creates
                    // another, which is again told the protocol when capabilities exist.
                    CalibrationPresenter.OnProtocolChanged(PtzProtocol.LegacyProtocolId);
                }

                //reset state to load values from the Camera
                LoadCameraFromWorkspace();

                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Pushes the editor's lens into the camera as a copy, so later edits in the editor do not
        /// change the camera until this runs again. Requires a lens extension and a configuration
        /// control to exist.
        /// </summary>
        internal void UpdateBoCameraLens()
        {
            //camera lens configuration IS the bo instance
            Camera.Lens = m_cameraLensExtension.CopyLens(CameraLensConfiguration.Lens);

            FireConfigurationChanged();
        }

        /// <summary>
        /// Requires a completed load, since CalibrationPresenter is null before it and after
        /// disposal.
        /// </summary>
        internal void UpdateCalibrationPresenter(AbsolutePtzCalibrationPresenter absolutePtzCalibrationPresenter)
        {
            CalibrationPresenter.Update(absolutePtzCalibrationPresenter);
        }

        /// <summary>
        /// Reverse of UpdateBoCameraLens: the editor receives a copy of the camera's lens.
        /// </summary>
        internal void UpdateControlLens()
        {
            CameraLensConfiguration.Lens = m_cameraLensExtension.CopyLens(Camera.Lens);
        }

        /// <summary>
        /// Finds implementations of IPtzProtocolBuilder from plugins
        /// </summary>
        private void InitializePtzProtocolBuilders()
        {
            var ptzProtocolService = Workspace.Services.Get<IPtzProtocolService>();

            if (ptzProtocolService != null)
            {
                IList<IPtzProtocolBuilder> protocolBuilders = ptzProtocolService.GetBuilders();

                if (protocolBuilders != null && protocolBuilders.Count > 0)
                {
                    try
                    {
                        ProtocolBuilder = protocolBuilders[0]; //not traditionally used, but in this case we prepare configuration for all builders

                        if (ProtocolBuilder != null)
                        {
                            PtzProtocols = ProtocolBuilder.GetSupportedPtzProtocols();
                            PtzProtocols.Sort();

                            IsPtzProtocolValid = PtzProtocols.Count > 0;
                        }
                    }

                    //protect host from a faulty plugin
                    catch
                    {
                        PtzProtocols = new List<SupportedProtocol>();
                        var failedToLoad = new SupportedProtocol();
                        failedToLoad.ProtocolName = "Failed To load PtzProtocol plugin";
                        PtzProtocols.Add(failedToLoad);
                    }
                }
            }
        }

        /// <summary>
        /// (Re)Loads the camera from the workspace.  Before reloading clears local encapsulated objects after
        /// after committing current values to the Camera entity.
        /// </summary>
        private void LoadCameraFromWorkspace()
        {
            // Blocks lens rebuilds in OnSelectedLensTypeChanged until the reload finishes.
            m_isInitializing = true;

            // The state becomes Done only on a complete load and LoadingError on an exception; if
            // the camera is not found it stays NeedsLoading.
            State = ModelState.NeedsLoading;

            // Dispose current presenter
            if (CalibrationPresenter != null)
            {
                // A new calibration presenter is created for each load, so the old one is detached
                // and disposed first.
                CalibrationPresenter.CalibrationParametersChanged -= OnCalibrationPresenterCalibrationParametersChanged;
                CalibrationPresenter.Dispose();
                CalibrationPresenter = null;
            }

            //get the updated camera
            Camera = Proxy.EntityManager.GetEntity<IBOCamera>(EntityGuid);

            if (Camera == null)
                return;

            // May be null; the image stabilization and unit-specific steps below are then skipped.
            VideoEncoderDevice = Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(Camera.VideoEncoderDevice);

            // load the state for the selectors on the form, and fire any events that may had been missed during event processing of IsActive
            try
            {
                // Assigning the loaded values below runs their change callbacks, which copy the
                // same values back into the camera and mark the page changed.
                IsPtz = Camera.IsPtz;
                IsFederatedCamera = Camera.IsFederated;
                var protocolFound = false;

                //Create pan tilt presenter
                CalibrationPresenter = new AbsolutePtzCalibrationPresenter();
                CalibrationPresenter.Initialize(Workspace, Camera.EntityGuid, null, m_videoViewer);
                CalibrationPresenter.CalibrationParametersChanged += OnCalibrationPresenterCalibrationParametersChanged;
                // Reflects whether pan and tilt calibration already differ from the defaults.
                SpecifyRotationAndDirectionOffsets = CalibrationPresenter.IsPanTiltModified;

                //Transform Camera.PtzProtocol into a SupportedProtocol. By default the protocol is the first index
                foreach (var supportedProtocol in PtzProtocols ?? new List<SupportedProtocol>())
                {
                    if (supportedProtocol.LegacyProtocolId == Camera.PtzProtocol)
                    {
                        PtzProtocol = supportedProtocol;
                        protocolFound = true;
                        break;
                    }
                }

                // The fallback to the first protocol can trigger OnProtocolChanged to apply that
                // protocol to the camera.
                if (!protocolFound && PtzProtocols?.Count > 0)
                {
                    PtzProtocol = PtzProtocols[0];
                }

                // Capabilities are read after the protocol selection, so any capabilities just
                // rebuilt by the fallback are the ones copied here.
                if (Camera.PTZCapabilities != null)
                {
                    ProtocolChangeSupported = Camera.PTZCapabilities.ProtocolChangeSupported;
                    CameraLinkChangeSupported = Camera.PTZCapabilities.CameraLinkChangeSupported;
                    PtzNumberChangeSupported = Camera.PTZCapabilities.PtzNumberChangeSupported;
                    DeletionSupported = Camera.PTZCapabilities.DeletionSupported;
                    IdleDelayChangeSupported = Camera.PTZCapabilities.IdleDelayChangeSupported;
                    LockDelayChangeSupported = Camera.PTZCapabilities.LockDelayChangeSupported;
                    // Absolute and image-relative positioning are enabled only when the protocol
                    // lists those commands.
                    SupportAbsoluteCoordinates = Camera.PTZCapabilities.IsSupportedCommand(PtzCommandType.AbsoluteCoordinates);
                    SupportImageRelativePositionning = Camera.PTZCapabilities.IsSupportedCommand(PtzCommandType.ImageRelativePositioning);

                    //Update Calibration settings
                    if (CalibrationPresenter != null && PtzProtocol != null)
                    {
                        CalibrationPresenter.OnProtocolChanged(PtzProtocol.LegacyProtocolId);
                    }
                }
                else
                {
                    ProtocolChangeSupported = true; //technically a bug but otherwise we wouldn't be able to set any protocol for cameras that do not have default capabilities created. (ex: AXIS)
                    CameraLinkChangeSupported = true;
                    PtzNumberChangeSupported = true;
                    DeletionSupported = true;
                    IdleDelayChangeSupported = true;
                    LockDelayChangeSupported = true;
                    // Without capabilities there is no command list, so both positioning modes are
                    // reported unsupported.
                    SupportAbsoluteCoordinates = false;
                    SupportImageRelativePositionning = false;
                }

                // The idle and lock delays are cast to int for the bound properties. Speaker,
                // microphone and serial port are copied back only if the page is active.
                PtzAddress = Camera.PtzAddress;
                PtzSerialPort = Camera.PtzSerialPortId;
                PtzIdleDelay = (int)Camera.PtzIdleDelay;
                PtzIdleCommand = Camera.PtzIdleAction;
                PtzIdleCommandNumber = Camera.PtzIdleActionNumber;
                PtzLockDelay = (int)Camera.PtzLockDelay;
                Speaker = Camera.AudioStreamOut;
                Microphone = Camera.AudioStreamIn;

                // Same rule as in OnIsPtzChanged: warn only when no port is set and the protocol
                // may be changed.
                if (IsPtz)
                {
                    SerialPortWarningEnabled = PtzSerialPort == Guid.Empty && ProtocolChangeSupported;
                }

                // The unit is needed for the unit-specific configuration below.
                var unitInstance = Proxy.EntityManager.GetEntity<IBOVideoUnit>(Camera.Unit);

                if (VideoEncoderDevice != null)
                {
                    // The supported modes are a flag set, expanded into a list for the selector;
                    // each support flag comes from the device's imaging capabilities.
                    ImageStabilizationModes = ConvertSettingModeToList(VideoEncoderDevice.SupportedImageStabilizationModes);
                    ImageStabilizationMode = VideoEncoderDevice.ImageStabilizationMode;
                    ImageStabilizationLevel = VideoEncoderDevice.ImageStabilizationLevel;
                    IsImageStabilizationSupported = VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.ImageStabilizationMode);
                    IsImageStabilizationLevelSupported = VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.ImageStabilizationLevel);
                }

                // The unit-specific configuration needs the unit, the extension service and the
                // encoder device all present.
                if (unitInstance != null && m_unitExtensionService != null && VideoEncoderDevice != null)
                {
                    //Reload and re-initialize the video unit configuration
                    m_videoUnitExtension =
                        m_unitExtensionService.GetExtension(unitInstance.ExtensionId) as IVideoUnitExtension;

                    if (m_videoUnitExtension != null)
                    {
                        // The configuration object comes from the extension, so each load
                        // reinitializes it rather than creating a new one.
                        VideoSpecificConfiguration = m_videoUnitExtension.VideoSpecificConfiguration;

                        if (VideoSpecificConfiguration != null)
                        {
                            //we did not set the xml yet
                            m_refreshing = true;
                            
                            VideoSpecificConfiguration.CameraGuid = EntityGuid;
                            VideoSpecificConfiguration.Initialize(Workspace);
                            VideoSpecificConfiguration.SpecificCapabilitiesXml = VideoEncoderDevice.XmlCapabilities;
                            VideoSpecificConfiguration.UnitXmlConfig = unitInstance.XmlConfig;
                            VideoSpecificConfiguration.SpecificXml = VideoEncoderDevice.XmlConfig;
                            // Removing before adding keeps exactly one subscription when the same
                            // configuration is reused across reloads.
                            VideoSpecificConfiguration.Modified -= OnVideoSpecificConfigurationModified;
                            VideoSpecificConfiguration.Modified += OnVideoSpecificConfigurationModified;
                            
                            m_refreshing = false;
                        }

                        // Shown only when a configuration exists and the device reports non-blank
                        // capability XML.
                        HasVideoSpecificConfiguration = VideoSpecificConfiguration != null &&
                                                        !string.IsNullOrWhiteSpace(VideoEncoderDevice.XmlCapabilities);
                    }
                }

                // Builds the lens list and lens editor; lens selection callbacks are ignored here
                // because m_isInitializing is still true.
                UpdateLensConfigurationFromBo();

                //init ports
                ((HardwarePage)SpecificPage).FillSerialPortComboEntityBrowser(Camera.PtzSerialPortId, Camera.Owners.MasterRole);
                ((HardwarePage)SpecificPage).FillSpeakerComboEntityBrowser(Camera.AudioStreamOut, Guid.Empty);
                ((HardwarePage)SpecificPage).FillMicrophoneComboEntityBrowser(Camera.AudioStreamIn, Guid.Empty);

                //Notify view of data load completion.
                OnDataRefreshed();

                // Reached only when every step above succeeded, after DataRefreshed was raised.
                State = ModelState.Done;
            }

            catch
            {
                // Any exception marks the load as failed, and DataRefreshed is not raised.
                State = ModelState.LoadingError;
            }
            // Cleared after both the completed and the failed path, but not when the camera was
            // not found.
            m_isInitializing = false;
        }

        /// <summary>
        /// Called only during a load. Types flagged as available only when specified are kept in
        /// the list just when they are the camera's current type. For example, if the camera's lens
        /// uses such a type, it stays listed and CanChangeLens becomes false.
        /// </summary>
        private void UpdateLensConfigurationFromBo()
        {
            CameraLensTypes =
                new ObservableCollection<LensType>(GetSupportedLensTypes().Where(lensType => !lensType.OnlyAvailableWhenSpecified ||
                              (Camera.Lens != null && Camera.Lens.Type?.Id == lensType.Id)));

            // Changing the lens is allowed unless the current type is one of the restricted
            // entries.
            CanChangeLens = true;
            if (CameraLensConfiguration != null)
            {
                //dispose of any existing lens configuration
                ((IDisposable)CameraLensConfiguration).Dispose();
                CameraLensConfiguration = null;
            }

            // These assignments reach OnSelectedLensTypeChanged, which returns early because
            // m_isInitializing is set.
            SelectedLensType = null;
            if (Camera.Lens != null)
            {
                // Select the right lens type.
                var selectedLensType = Camera.Lens.Type as LensType;
                SelectedLensType = selectedLensType;

                // The type can be null here. The menu handles this issue by the fact the the type is not found in
                // the list of lens types.
                if (selectedLensType != null)
                {
                    // A type that the manufacturer list does not know also leaves CanChangeLens
                    // true.
                    var matchingLensType = GetSupportedLensTypes().ToList().Find(x => x.Id == selectedLensType.Id);
                    CanChangeLens = matchingLensType == null || !matchingLensType.OnlyAvailableWhenSpecified;
                }


                //get an instance of the appropriate lens configuration presenter
                if (m_unitExtensionService != null && Camera.Lens.Type != null)
                {
                    // The editor below is built directly, since OnSelectedLensTypeChanged is
                    // suppressed during the load.
                    m_cameraLensExtension = m_unitExtensionService.GetLensExtension(Camera.Lens.Type.Id);

                    if (m_cameraLensExtension != null)
                    {
                        if (Camera != null)
                        {
                            var videoUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(Camera.Unit);
                            if (videoUnit != null)
                            {
                                CameraLensConfiguration = m_cameraLensExtension.BuildConfigurationControl(videoUnit);
                                CameraLensConfiguration.Initialize(Workspace, Camera.EntityGuid, m_videoViewer);
                                // The editor receives a copy of the camera's lens, so editing it
                                // does not change the camera until UpdateBoCameraLens runs.
                                CameraLensConfiguration.Lens = m_cameraLensExtension.CopyLens(Camera.Lens);
                            }
                            else
                            {
                                CameraLensConfiguration = null;
                            }
                        }
                        else
                        {
                            CameraLensConfiguration = null;
                        }
                    }
                    else
                    {
                        CameraLensConfiguration = null;
                    }
                }
                else
                {
                    CameraLensConfiguration = null;
                }
            }
            else
            {
                // If there is no lens in the BO, select the "(none)" lens type.
                SelectedLensType = s_NormalLensType;
                CameraLensConfiguration = null;
            }
        }

        /// <summary>
        /// Expands a flag combination into the list of declared members whose bits are all present
        /// in mode, in the order Enum.GetValues returns them, always leaving out Disable.
        /// </summary>
        private static List<SettingMode> ConvertSettingModeToList(SettingMode mode)
        {
            var result = new List<SettingMode>();
            foreach (var item in Enum.GetValues(typeof(SettingMode)))
            {
                var settingMode = (SettingMode)item;
                if (mode.HasFlag(settingMode) && settingMode != SettingMode.Disable)
                {
                    result.Add(settingMode);
                }
            }
            return result;
        }
    }
}
