/*
 * Presents the colour sub-page for a camera entity. RefreshPresenter looks up the camera and its
 * video encoder device from the proxy and exposes the signal rate and analog-format permissions as
 * dependency properties. It then raises DataRefreshed, and the view rebuilds its schedule tabs.
 * State moves from Refreshing to Refreshed, or to Error. OnModified only reports a configuration
 * change while Refreshed, so values assigned during a load do not mark the page changed. SaveState
 * copies the signal rate back to the device, and the view writes schedule edits to the device
 * directly.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    using Lantedor.Platform.Windows.Controls.Configurations;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Synergis.Windows.Data.Configurations;
    using Lantedor.VideoSurveillance.Common.Enumerations;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// The attribute ties this sub-page to camera entities.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Camera)]
    public sealed class CameraColorPagePresenter : ConfigurationSubPagePresenter
    {
        public static readonly DependencyProperty CanEditAnalogFormatProperty = DependencyProperty.Register("CanEditAnalogFormat", typeof(bool), typeof(CameraColorPagePresenter), new UIPropertyMetadata(false));
        public static readonly DependencyProperty CanViewAnalogFormatProperty = DependencyProperty.Register("CanViewAnalogFormat", typeof(bool), typeof(CameraColorPagePresenter), new UIPropertyMetadata(false));
        /// <summary>
        /// This is the only property here with a change callback. A new value reaches OnModified,
        /// which marks the page changed once it is in the Refreshed state.
        /// </summary>
        public static readonly DependencyProperty VideoSignalRateProperty = DependencyProperty.Register("VideoSignalRate", typeof(VideoSignalRate), typeof(CameraColorPagePresenter), new UIPropertyMetadata(VideoSignalRate.None, OnPropertyVideoSignalRateChanged));
        /// <summary>
        /// The default is null. The constructor gives each instance its own collection holding the
        /// two offered rates.
        /// </summary>
        public static readonly DependencyProperty SupportedVideoSignalRatesProperty = DependencyProperty.Register("SupportedVideoSignalRates", typeof(ObservableCollection<VideoSignalRate>), typeof(CameraColorPagePresenter), new UIPropertyMetadata(null));
        public event EventHandler DataRefreshed;

        public IBOCamera Camera { get; private set; }

        public bool CanEditAnalogFormat
        {
            get
            {
                return (bool)base.GetValue(CameraColorPagePresenter.CanEditAnalogFormatProperty);
            }
            set
            {
                base.SetValue(CameraColorPagePresenter.CanEditAnalogFormatProperty, value);
            }
        }

        public bool CanViewAnalogFormat
        {
            get
            {
                return (bool)base.GetValue(CameraColorPagePresenter.CanViewAnalogFormatProperty);
            }
            set
            {
                base.SetValue(CameraColorPagePresenter.CanViewAnalogFormatProperty, value);
            }
        }

        public override int Priority
        {
            get
            {
                return 400;
            }
        }

        public IBOVideoEncoderDevice VideoEncoderDevice { get; private set; }

        public VideoSignalRate VideoSignalRate
        {
            get
            {
                return (VideoSignalRate)base.GetValue(CameraColorPagePresenter.VideoSignalRateProperty);
            }
            set
            {
                base.SetValue(CameraColorPagePresenter.VideoSignalRateProperty, value);
            }
        }

        public ObservableCollection<VideoSignalRate> SupportedVideoSignalRates
        {
            get
            {
                return (ObservableCollection<VideoSignalRate>)base.GetValue(CameraColorPagePresenter.SupportedVideoSignalRatesProperty);
            }
            set
            {
                base.SetValue(CameraColorPagePresenter.SupportedVideoSignalRatesProperty, value);
            }
        }

        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                return ValidFlags.RunTimeState;
            }
        }


        public CameraColorPagePresenter()
        {
            base.Name = TLanguage.GetString(4305);
            base.Icon = (ImageSource)ImageProvider.GetImageSource(Images.SmallImage.Color);
            this.SupportedVideoSignalRates = new ObservableCollection<VideoSignalRate>();
            this.SupportedVideoSignalRates.Add(VideoSignalRate.NTSC_M);
            this.SupportedVideoSignalRates.Add(VideoSignalRate.PAL_BDGHI);
        }
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Updates flagged as local are ignored. Only updates arriving from elsewhere can
            // trigger a reload.
            if (e.IsLocalUpdate)
            {
                return;
            }
            using (IEnumerator<EventUpdateData> enumerator = e.Updates.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    EventUpdateData current = enumerator.Current;
                    // A reload happens only for an update to the encoder device itself. The break
                    // makes several updates in one batch cause just one reload.
                    if (this.VideoEncoderDevice == null || current.EntityGuid != this.VideoEncoderDevice.EntityGuid)
                    {
                        continue;
                    }
                    this.RefreshData();
                    break;
                }
            }
            // Reached for every non-local invalidation, whether or not a reload happened.
            base.OnProxyEntityInvalidated(sender, e);
        }
        private static void OnPropertyVideoSignalRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraColorPagePresenter cameraColorPagePresenter = d as CameraColorPagePresenter;
            if (null != cameraColorPagePresenter)
            {
                // Assignments during RefreshPresenter also come here, but they are dropped because
                // State is then Refreshing.
                cameraColorPagePresenter.OnModified();
            }
        }
        public void OnModified()
        {
            if (this.State == ConfigurationSubPagePresenter.ModelState.Refreshed)
            {
                this.FireConfigurationChanged();
            }
        }
        protected override void OnEntityGuidChanged()
        {
            // While logged off, IsTabVisible is left unchanged.
            if (base.Proxy.IsLoggedOn)
            {
                bool isVisible = false;
                IBOCamera camera = base.Entity as IBOCamera;
                if (camera != null)
                {
                    bool noSettingSupported = false;
                    IBOVideoEncoderDevice device = base.Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(camera.VideoEncoderDevice);
                    if (device != null)
                    {
                        // True only when the device has none of the thirteen listed flags. If the
                        // device is not found, this stays false and visibility depends only on the
                        // kind of camera.
                        noSettingSupported = !device.Capabilities.HasFlag(VideoEncoderCapabilities.Brightness)
                            && !device.Capabilities.HasFlag(VideoEncoderCapabilities.Contrast)
                            && !device.Capabilities.HasFlag(VideoEncoderCapabilities.Hue)
                            && !device.Capabilities.HasFlag(VideoEncoderCapabilities.Saturation)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.BacklightCompensationMode)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.BacklightCompensationLevel)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.IrCutFilterMode)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.Sharpness)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.WhiteBalance)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.BlueGain)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.RedGain)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.WideDynamicRangeMode)
                            && !device.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.WideDynamicRangeLevel);
                    }
                    // For example, a federated camera stays hidden even if its device supports
                    // brightness. A non-camera entity also leaves isVisible false.
                    isVisible = !(camera.IsFederated || camera.IsGhostCamera || camera.IsWearableCamera || noSettingSupported);
                }
                base.IsTabVisible = isVisible;
            }
            base.OnEntityGuidChanged();
        }
        public override IConfigurationSubPageView CreateView()
        {
            return new CameraColorPage();
        }
        public override void RefreshData()
        {
            this.RefreshPresenter();
        }
        /// <summary>
        /// After the base reset, the presenter reloads its data, so the view rebuilds from the
        /// device's values.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            bool result = base.ResetState(removeFromCache);
            this.RefreshPresenter();
            return result;
        }
        protected override bool SaveState(bool beforeUnloading)
        {
            // Only the signal rate is copied here. The view stores the schedule attributes on the
            // device as they are edited.
            this.VideoEncoderDevice.VideoSignalRate = this.VideoSignalRate;
            return base.SaveState(beforeUnloading);
        }
        private void FireDataRefreshed()
        {
            if (this.DataRefreshed != null)
            {
                this.DataRefreshed(this, EventArgs.Empty);
            }
        }
        private void RefreshPresenter()
        {
            try
            {
                // Refreshing state keeps the VideoSignalRate callback from reporting the values
                // assigned below as changes.
                this.State = ConfigurationSubPagePresenter.ModelState.Refreshing;
                this.Camera = null;
                this.VideoEncoderDevice = null;
                // Values are cleared back to their defaults first, so a missing camera or device
                // leaves None and false rather than the previous entity's values.
                base.ClearValue(CameraColorPagePresenter.VideoSignalRateProperty);
                base.ClearValue(CameraColorPagePresenter.CanViewAnalogFormatProperty);
                base.ClearValue(CameraColorPagePresenter.CanEditAnalogFormatProperty);
                this.Camera = base.Proxy.EntityManager.GetEntity<IBOCamera>(this.EntityGuid);
                if (this.Camera != null)
                {
                    this.VideoEncoderDevice = base.Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(this.Camera.VideoEncoderDevice);
                    if (this.VideoEncoderDevice != null)
                    {
                        this.VideoSignalRate = this.VideoEncoderDevice.VideoSignalRate;
                        this.CanViewAnalogFormat = this.VideoEncoderDevice.Capabilities.HasFlag(VideoEncoderCapabilities.VideoAnalogFormat);
                        this.CanEditAnalogFormat = this.VideoEncoderDevice.Capabilities.HasFlag(VideoEncoderCapabilities.SetVideoAnalogFormat);
                    }
                }
                // DataRefreshed is raised after the state becomes Refreshed, so the view reloads
                // with Camera and VideoEncoderDevice already set.
                this.State = ConfigurationSubPagePresenter.ModelState.Refreshed;
                this.FireDataRefreshed();
            }
            catch (Exception exception)
            {
                // On failure, the warning is logged and State becomes Error. DataRefreshed is not
                // raised, so the view keeps its earlier contents.
                base.Logger.TraceWarning(exception);
                this.State = ConfigurationSubPagePresenter.ModelState.Error;
            }
        }
    }
}
