/*
 * Runs the motion detection configuration tab of a camera, keeping an editable dictionary of
 * motion detection settings keyed by schedule Guid. When the entity changes, it resolves the
 * camera, its encoder device, the device's recording stream and the camera's unit; the tab is
 * shown only when logged on and the camera is not federated, ghost or wearable. RefreshData fills
 * the dictionary from the device, Add, Remove and UpdateMotionDetection edit it, and SaveState
 * checks every zone before writing it back to the device. Activation creates a video motion
 * instance for the page and deactivation disposes it. Remote updates to the device or stream
 * reload them, or force a rollback when unsaved edits exist.
 */
using Lantedor.Epsilon.ModuleVideo;
using Lantedor.Epsilon.ModuleVideo.Configurations;
using Lantedor.Epsilon.ModuleVideo.Properties;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Video;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.VideoSurveillance.Interfaces;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// This class implements PagePresenter
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Camera)]
    public sealed class MotionDetectionPagePresenter : ConfigurationSubPagePresenter
    {
        #region Member variables
        /// <summary>
        /// Created in AcquireVideoPlayer and handed to the page, then disposed and set to null in
        /// ReleaseVideoPlayer; stays null when the workspace has no video service, which makes
        /// ConnectCamera do nothing.
        /// </summary>
        private IVideoMotion m_videoMotion;

        #endregion Member variables

        #region Properties
        public IBOCamera Camera { get; private set; }

        public Guid CurrentSchedule { get; set; }

        public IBOVideoEncoderDevice Device { get; private set; }

        public MotionDetectionCapabilities MotionDetectionCapabilities { get; private set; }

        public MotionDetectionAnalyticsCapabilities CameraApplicationAnalyticsCapabilities { get; private set; }

        /// <summary>
        /// Holds the stream's default inverted against 100, so it is what new schedules and zones
        /// receive as their sensitivity.
        /// </summary>
        public uint MotionDetectionDefaultSensitivity { get; private set; }

        public int MotionDetectionMaximumZoneNumber { get; private set; }

        /// <summary>
        /// Replaced with a new dictionary on each RefreshData; until a device with motion
        /// detections has been loaded it is null, which the edit methods and SaveState do not
        /// check.
        /// </summary>
        public IDictionary<Guid, IMotionDetection> MotionDetections { get; private set; }

        public override int Priority
        {
            get
            {
                return 300;
            }
        }

        public IBOVideoStream Stream { get; private set; }

        public override ImageSource TabImage
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.MotionDetection);
            }
        }

        public IBOVideoUnit Unit { get; private set; }

        /// <summary>
        /// Only this flag bit decides whether a remote device or stream update is reloaded or
        /// triggers a rollback.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags { get { return ValidFlags.IsValid; } }

        public RecordingState Recording
        {
            get
            {
                // Undetermined when the entity did not resolve to a camera.
                return Camera == null ? RecordingState.Undetermined : Camera.RecordingState;
            }
        }

        #endregion Properties

        #region Constructor
        public MotionDetectionPagePresenter()
        {
            Name = TLanguage.GetString(5495);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.MotionDetection);
        }
        #endregion Constructor

        #region Framework overridden methods
        /// <summary>
        /// The player is acquired before ConnectCamera, because ConnectCamera only works once
        /// m_videoMotion exists; GetVideoStream also refreshes the capabilities and read-only
        /// state. A hidden tab skips these steps but the page is still activated.
        /// </summary>
        protected override void OnActivated()
        {
            if (IsTabVisible)
            {
                AcquireVideoPlayer();
                GetVideoStream();
                ConnectCamera();
                UpdateRecording();
            }

            base.OnActivated();

            ((MotionDetectionPage)SpecificPage).Activate();
        }

        /// <summary>
        /// Releasing here stops any calibration on the page and disposes the motion instance, so an
        /// inactive tab holds no video resources.
        /// </summary>
        protected override void OnDeactivated()
        {
            ReleaseVideoPlayer();
            base.OnDeactivated();
        }

        /// <summary>
        /// Camera becomes null when the entity is not a camera; GetDevice also loads the recording
        /// stream. The tab is visible only if the unit lookup ran, even when it returned null.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            bool isUnitQueried = false;

            if (Proxy.IsLoggedOn)
            {
                Camera = Entity as IBOCamera;
                GetDevice();

                if (Camera != null && !Camera.IsFederated && !Camera.IsGhostCamera && !Camera.IsWearableCamera)
                {
                    Unit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(Camera.Unit);
                    isUnitQueried = true;
                }
            }

            IsTabVisible = isUnitQueried;

            base.OnEntityGuidChanged();
        }

        /// <summary>
        /// Only remote, non-rollback updates are handled. A device match is tested first, and
        /// reloading the device also reloads the stream through GetDevice; SetState with false
        /// marks the flag as dealt with.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            base.OnProxyEntityInvalidated(sender, e);

            foreach (var update in e.Updates)
            {
                if (!e.IsLocalUpdate && !e.IsRollbackUpdate)
                {
                    if (Device != null &&
                        Device.EntityGuid == update.EntityGuid &&
                        (update.ValidFlag & MonitoredValidFlags) != 0)
                    {
                        GetDevice();

                        // Consider that the update has been handled
                        SetState(update.ValidFlag, false);
                    }
                    else if (Stream != null &&
                    Stream.EntityGuid == update.EntityGuid &&
                    (update.ValidFlag & MonitoredValidFlags) != 0)
                    {
                        GetVideoStream();
                        // Consider that the update has been handled
                        SetState(update.ValidFlag, false);
                    }
                }
            }
        }

        /// <summary>
        /// Of all the updates to the current camera, only a change of its recording source device
        /// refreshes the page's recording display.
        /// </summary>
        protected override void OnCurrentEntityInvalidated(Synergis.Routables.Events.EventUpdateData update, bool isLocalUpdate)
        {
            base.OnCurrentEntityInvalidated(update, isLocalUpdate);

            if (Camera != null && Camera.EntityGuid == update.EntityGuid)
            {
                if ((update.ValidFlag & ValidFlags.CurrentRecordingSourceDevice) == ValidFlags.CurrentRecordingSourceDevice)
                {
                    UpdateRecording();
                }
            }
        }
        #endregion Framework overridden methods

        #region Public methods

        /// <summary>
        /// A schedule that already has an entry is left untouched. Requires Stream to be loaded,
        /// since IsH264 is read from its compression algorithm.
        /// </summary>
        public void AddMotionDetection(Guid schedule)
        {
            if (!MotionDetections.ContainsKey(schedule))
            {
                var newMotionDetection = new MotionDetectionXml
                {
                    IsH264 = ((IBOVideoStream)Stream).VideoCompressionAlgorithm == VideoCompressionAlgorithm.H264,
                    Sensitivity = MotionDetectionDefaultSensitivity
                };

                // The first zone of the new entry gets the same default sensitivity as the entry
                // itself.
                newMotionDetection.Zones[0].Sensitivity = MotionDetectionDefaultSensitivity;

                MotionDetections.Add(schedule, newMotionDetection);

                FireConfigurationChanged();
            }
        }

        public override IConfigurationSubPageView CreateView()
        {
            return new MotionDetectionPage();
        }

        /// <summary>
        /// Each device entry is passed to a new MotionDetectionXml, and that new object is what the
        /// page edits. When the device or its MotionDetections is null, the previous dictionary and
        /// page display are kept.
        /// </summary>
        public override void RefreshData()
        {
            if (Device != null && Device.MotionDetections != null)
            {
                MotionDetections = new Dictionary<Guid, IMotionDetection>();

                foreach (KeyValuePair<Guid, IMotionDetection> pair in Device.MotionDetections)
                {
                    MotionDetections.Add(pair.Key, new MotionDetectionXml(pair.Value));
                }

                ((MotionDetectionPage)SpecificPage).UpdateMotionDetections();
            }
        }

        /// <summary>
        /// The change event fires only when an entry was actually removed.
        /// </summary>
        public void RemoveMotionDetection(Guid schedule)
        {
            if (MotionDetections.ContainsKey(schedule))
            {
                MotionDetections.Remove(schedule);
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Only existing schedules are replaced, and the given object is stored as is.
        /// </summary>
        public void UpdateMotionDetection(Guid schedule, IMotionDetection motionDetection)
        {
            if (MotionDetections.ContainsKey(schedule))
            {
                MotionDetections[schedule] = motionDetection;
                FireConfigurationChanged();
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// If the base class already asks for a rollback, that answer stands. Otherwise a rollback
        /// is needed only with unsaved local changes and a remote update carrying the monitored
        /// flag for the device or stream; the first match ends the search.
        /// </summary>
        protected override bool IsRollbackNeeded(EntityInvalidatedEventArgs e)
        {
            bool isTabInvalid = base.IsRollbackNeeded(e);

            if (!isTabInvalid && HasConfigurationChanged && !e.IsLocalUpdate)
            {
                foreach (var update in e.Updates)
                {
                    if ((update.ValidFlag & MonitoredValidFlags) != 0)
                    {
                        if ((Device != null && Device.EntityGuid == update.EntityGuid) ||
                            (Stream != null && Stream.EntityGuid == update.EntityGuid))
                        {
                            isTabInvalid = true;
                            break;
                        }
                    }
                }

            }

            return isTabInvalid;
        }

        /// <summary>
        /// After the base reset, the working dictionary is rebuilt from the device, discarding
        /// unsaved edits.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            var result = base.ResetState(removeFromCache);
            RefreshData();

            return result;
        }

        /// <summary>
        /// Validation comes first: every zone of every schedule must have at least one selected map
        /// cell. The first empty zone shows a warning and returns false before anything is written
        /// to the device.
        /// </summary>
        protected override bool SaveState(bool beforeUnloading)
        {
            foreach (var motionDetection in MotionDetections)
            {
                foreach (var zone in motionDetection.Value.Zones)
                {
                    int nbrCellSelected = 0;

                    for (int i = 0; i < zone.Map.Count; i++)
                    {
                        if (zone.Map.Get(i))
                        {
                            nbrCellSelected++;
                        }
                    }

                    if (nbrCellSelected == 0)
                    {
                        // Zone numbers shown to the user are 1-based, so the third zone in the
                        // list is reported as 3.
                        int zoneNumber = motionDetection.Value.Zones.IndexOf(zone) + 1;
                        string zoneError = string.Format(TLanguage.GetString(8443), zoneNumber);

                        // The schedule name is added only when there are several schedules and the
                        // schedule entity could be loaded; otherwise the shorter message is used.
                        if (MotionDetections.Count > 1)
                        {
                            var schedule = Proxy.EntityManager.GetEntity<IBOEntity>(motionDetection.Key);

                            // If the schedule could not be retrieved, this is a server issue and no exception should leak up the stream
                            if (schedule != null)
                            {
                                zoneError = string.Format(TLanguage.GetString(8444), zoneNumber, schedule.Name);
                            }
                        }

                        EmoMessageBox.Show(zoneError, string.Empty, TLanguage.GetString(25),
                                          EmoMessageBoxImage.Warning, null);

                        return false;
                    }
                }
            }

            // Every remaining entry is written to the device, adding or replacing its schedule.
            foreach (var motionDetection in MotionDetections)
            {
                Device.UpdateMotionDetectionSchedule(motionDetection.Key, motionDetection.Value);
            }

            // Schedules the device has but the working dictionary no longer has are gathered
            // first, so the device's collection is not changed while it is being enumerated.
            List<Guid> toDelete = new List<Guid>();

            foreach (var pair in Device.MotionDetections)
            {
                if (!MotionDetections.ContainsKey(pair.Key))
                {
                    toDelete.Add(pair.Key);
                }
            }

            foreach (var pair in toDelete)
            {
                Device.RemoveMotionDetectionSchedule(pair);
            }
            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Without a camera the requested state is passed through unchanged.
        /// </summary>
        protected override void SetReadOnly(bool isReadOnly)
        {
            if (Camera != null)
            {
                // Disables this tab if the Camera is external and that external system's type is DVR.
                base.SetReadOnly(isReadOnly || Camera.OriginalExternalSystemType == ExternalSystemType.DVR);
            }
            else
            {
                base.SetReadOnly(isReadOnly);
            }
        }
        #endregion Protected methods

        #region Private methods
        /// <summary>
        /// Any previous instance is released first, so at most one motion instance exists at a
        /// time.
        /// </summary>
        private void AcquireVideoPlayer()
        {
            ReleaseVideoPlayer();

            IVideoService service = Workspace.Services.Get<IVideoService>();

            if (service != null)
            {
                m_videoMotion = service.CreateVideoMotionInstance();
                m_videoMotion.Initialize(Workspace);
                ((MotionDetectionPage)SpecificPage).SetVideoMotion(m_videoMotion);
            }
        }

        private void ConnectCamera()
        {
            if (m_videoMotion != null)
            {
                m_videoMotion.InitializeVideo(Camera);
            }
        }

        private void GetDevice()
        {
            if (Camera != null)
            {
                Device = Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>
                    (Camera.VideoEncoderDevice);
                GetVideoStream();
            }
        }

        /// <summary>
        /// The tab starts read-only and becomes editable only when the camera has a recording
        /// stream that belongs to its device, that stream supports native or software motion
        /// detection, and the user may modify this camera. When the stream cannot be found, the
        /// previously loaded Stream and capabilities are kept.
        /// </summary>
        private void GetVideoStream()
        {
            bool isDisabled = true;

            if (Camera != null && Camera.StreamUsages.ContainsKey(StreamUsage.Recording))
            {
                Guid streamGuid = Camera.StreamUsages[StreamUsage.Recording];

                if (Device != null && Device.Streams.Contains(streamGuid))
                {
                    Stream = Proxy.EntityManager.GetEntity<IBOVideoStream>(streamGuid);

                    if (Stream != null)
                    {
                        MotionDetectionCapabilities = Stream.MotionDetectionCapabilities;
                        CameraApplicationAnalyticsCapabilities = Stream.CameraApplicationAnalyticsCapabilities;
                        MotionDetectionMaximumZoneNumber = Stream.MotionDetectionMaximumZoneNumber;
                        // For example, a stream default of 30 gives 70 here.
                        MotionDetectionDefaultSensitivity = (uint)(100 - Stream.MotionDetectionDefaultSensitivity);

                        isDisabled = (!Stream.MotionDetectionCapabilities.HasFlag(MotionDetectionCapabilities.Native) &&
                                     !Stream.MotionDetectionCapabilities.HasFlag(MotionDetectionCapabilities.Software)) ||
                                     !Workspace.Privileges.HasPrivilege(Camera.EntityGuid, Privilege.ModifyCameras);
                    }
                }
            }

            SetReadOnly(isDisabled);
        }

        /// <summary>
        /// The page stops calibration and drops its reference before the instance is disposed, so
        /// it never uses a disposed object.
        /// </summary>
        private void ReleaseVideoPlayer()
        {
            ((MotionDetectionPage)SpecificPage).StopSensitivityCalibration();
            ((MotionDetectionPage)SpecificPage).ReleaseVideoMotion();

            if (m_videoMotion != null)
            {
                m_videoMotion.Dispose();
                m_videoMotion = null;
            }
        }
        /// <summary>
        /// Recording display is left entirely to the page, which reads it back through the
        /// Recording property.
        /// </summary>
        private void UpdateRecording()
        {
            ((MotionDetectionPage)SpecificPage).UpdateRecording();
        }
        #endregion Private methods
    }
}
