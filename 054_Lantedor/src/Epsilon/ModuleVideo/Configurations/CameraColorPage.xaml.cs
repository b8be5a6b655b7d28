/*
 * Edits a camera encoder device's per-schedule colour and imaging attributes, with one tab for
 * each schedule that holds a stored attribute set. When the presenter raises DataRefreshed,
 * LoadAttributes rebuilds the tabs from the device's VideoAttributesSchedules keys and sets up a
 * single shared CameraColorCtl with the device's capability flags and mode lists. Selecting a tab
 * loads that schedule's values into the shared control and moves the control into the tab. Edits
 * in the control, and added or removed tabs, are written straight to the device and reported
 * through Modified and Presenter.OnModified. The m_refreshing flag makes the handlers ignore
 * events caused by the page's own changes, so they are not stored as user edits.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Configurations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Windows.Controls;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.VideoSurveillance.Common.Enumerations;
    using System;
    using System.Collections.Generic;
    using System.Windows.Markup;

    public partial class CameraColorPage : ConfigurationSubPageView<CameraColorPagePresenter>, IComponentConnector
    {
        /// <summary>
        /// Raised by OnModified after each write to the device, before the presenter is told of the
        /// change.
        /// </summary>
        public EventHandler Modified;

        /// <summary>
        /// One editor control shared by every schedule tab. It is created once in LoadAttributes
        /// and moved into whichever tab is selected.
        /// </summary>
        private CameraColorCtl m_cameraColorCtl;
        /// <summary>
        /// While true, the control and tab handlers skip writing to the device, so changes the page
        /// makes itself are not recorded as edits.
        /// </summary>
        private bool m_refreshing;

        public IBOCamera Camera
        {
            get
            {
                return base.Presenter.Camera;
            }
        }

        public IBOVideoEncoderDevice VideoEncoderDevice
        {
            get
            {
                return base.Presenter.VideoEncoderDevice;
            }
        }

        public CameraColorPage()
        {
            this.InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The flag is raised before the tabs are cleared, so any removal or Modified
                // events fired during teardown do not reach the device.
                this.m_refreshing = true;
                try
                {
                    if (null != this.m_scheduleTabControl)
                    {
                        this.m_scheduleTabControl.Clear();
                        this.m_scheduleTabControl.Dispose();
                        this.m_scheduleTabControl = null;
                    }
                    this.UnsubscribeAttributesControl();
                    this.m_cameraColorCtl = null;
                }
                finally
                {
                    // In finally, so the flag is reset even if disposing the tab control throws.
                    this.m_refreshing = false;
                }
            }
            base.Dispose(disposing);
        }
        private void OnAttributesControlModified(object sender, EventArgs e)
        {
            // Attributes are stored under the selected schedule's Guid, so nothing is written
            // while no tab is selected (Guid.Empty).
            if (!this.m_refreshing && null != this.VideoEncoderDevice && m_scheduleTabControl.SelectedEntity != Guid.Empty)
            {
                VideoEncoderDevice.UpdateVideoAttributesSchedule(m_scheduleTabControl.SelectedEntity, m_cameraColorCtl.VideoAttributes);
                this.OnModified();
            }
        }
        private void OnDataRefreshed(object sender, EventArgs e)
        {
            this.LoadAttributes();
        }
        private void OnModified()
        {
            if (this.Modified != null)
            {
                this.Modified(this, EventArgs.Empty);
            }
            base.Presenter.OnModified();
        }
        private void OnScheduleAdded(object sender, EntityTabAddedEventArgs e)
        {
            IBOSchedule schedule = base.Workspace.Proxy.EntityManager.GetEntity<IBOSchedule>(e.EntityGuid);
            // A schedule that is not archiver-friendly is rejected. Its tab is removed under the
            // refreshing flag, so OnScheduleRemoved does not remove a device entry for it, and
            // then a warning is shown. This check runs whatever the flag's value.
            if (schedule != null && !schedule.IsArchiverFriendly)
            {
                // The previous value is saved and restored rather than set to false, because this
                // handler can run inside LoadAttributes, where the flag must stay true.
                bool refreshing = this.m_refreshing;
                this.m_refreshing = true;
                m_scheduleTabControl.RemoveSchedule(e.EntityGuid);
                this.m_refreshing = refreshing;
                EmoMessageBox.Show(TLanguage.GetString(6934), TLanguage.GetString(6935) + "\r\n" +
                                                            "- " + TLanguage.GetString(6936) + "\r\n" +
                                                            "- " + TLanguage.GetString(6937) + "\r\n" +
                                                            "- " + TLanguage.GetString(6938),
                                TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                return;
            }

            // A user-added schedule starts from defaults: the control is reset and its values are
            // stored under the new Guid. While LoadAttributes adds the existing schedules, the
            // flag is true, so their stored values are not overwritten.
            if (!this.m_refreshing && null != this.VideoEncoderDevice)
            {
                m_cameraColorCtl.LoadDefault();
                VideoEncoderDevice.UpdateVideoAttributesSchedule(e.EntityGuid, m_cameraColorCtl.VideoAttributes);
                this.OnModified();
            }
        }
        private void OnScheduleRemoved(object sender, EntityTabRemovedEventArgs e)
        {
            // Removals during a refresh, such as Clear in LoadAttributes, must not delete the
            // stored schedules.
            if (!this.m_refreshing && null != this.VideoEncoderDevice)
            {
                VideoEncoderDevice.RemoveVideoAttributesSchedule(e.EntityGuid);
                this.OnModified();
            }
        }
        private void OnScheduleSelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            if (this.m_scheduleTabControl.SelectedEntity != Guid.Empty && null != this.VideoEncoderDevice)
            {
                // Assigning VideoAttributes and the defaults may raise the control's Modified
                // event. The flag makes OnAttributesControlModified ignore that, and it is
                // restored to its earlier value afterwards.
                bool refreshing = this.m_refreshing;
                this.m_refreshing = true;
                this.m_cameraColorCtl.VideoAttributes = VideoEncoderDevice.VideoAttributesSchedules[this.m_scheduleTabControl.SelectedEntity];
                this.m_cameraColorCtl.DefaultBrightness = VideoEncoderDevice.DefaultBrightness;
                this.m_cameraColorCtl.DefaultContrast = VideoEncoderDevice.DefaultContrast;
                this.m_cameraColorCtl.DefaultHue = VideoEncoderDevice.DefaultHue;
                this.m_cameraColorCtl.DefaultSaturation = VideoEncoderDevice.DefaultSaturation;
                this.m_refreshing = refreshing;
                // The same control instance is placed into the newly selected tab.
                e.Item.SetContent(this.m_cameraColorCtl);
            }
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.m_scheduleTabControl.Initialize(base.Workspace);
        }
        private void LoadAttributes()
        {
            // The flag stays true for the whole rebuild, so the tab events raised by Clear and
            // AddSchedule do not write to the device.
            this.m_refreshing = true;
            this.m_scheduleTabControl.Clear();
            if (null == this.m_cameraColorCtl)
            {
                // The control is created and subscribed only once. Later refreshes reuse it, so
                // the Modified handler is never attached twice.
                this.m_cameraColorCtl = new CameraColorCtl();
                this.SubscribeAttributesControl();
            }
            // With no device, the tabs stay empty and the control keeps its earlier capability
            // settings.
            if (null != this.VideoEncoderDevice)
            {
                // Brightness, contrast, hue and saturation come from Capabilities. The remaining
                // flags come from ImagingCapabilities.
                this.m_cameraColorCtl.IsBrightnessSupported = this.VideoEncoderDevice.Capabilities.HasFlag(VideoEncoderCapabilities.Brightness);
                this.m_cameraColorCtl.IsContrastSupported = this.VideoEncoderDevice.Capabilities.HasFlag(VideoEncoderCapabilities.Contrast);
                this.m_cameraColorCtl.IsHueSupported = this.VideoEncoderDevice.Capabilities.HasFlag(VideoEncoderCapabilities.Hue);
                this.m_cameraColorCtl.IsSaturationSupported = this.VideoEncoderDevice.Capabilities.HasFlag(VideoEncoderCapabilities.Saturation);
                this.m_cameraColorCtl.IsSharpnessSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.Sharpness);
                this.m_cameraColorCtl.IsBacklightCompensationLevelSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.BacklightCompensationLevel);
                this.m_cameraColorCtl.IsBacklightCompensationSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.BacklightCompensationMode);
                this.m_cameraColorCtl.IsIrCutFilterSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.IrCutFilterMode);
                this.m_cameraColorCtl.IsWhiteBalanceSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.WhiteBalance);
                this.m_cameraColorCtl.IsWhiteBalanceBlueGainSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.BlueGain);
                this.m_cameraColorCtl.IsWhiteBalanceRedGainSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.RedGain);
                this.m_cameraColorCtl.IsWDRSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.WideDynamicRangeMode);
                this.m_cameraColorCtl.IsWDRLevelSupported = this.VideoEncoderDevice.ImagingCapabilities.HasFlag(VideoEncoderImagingCapabilities.WideDynamicRangeLevel);
                // Each Update method sets the current mode to None before replacing its list, so
                // the selection never names a mode missing from the new list.
                this.UpdateWdrModes();
                this.UpdateBackLightModes();
                this.UpdateIrCutFilterModes();
                this.UpdateWhiteBalanceModes();
                // One tab for each stored schedule key, in dictionary key order.
                foreach (Guid schedule in this.VideoEncoderDevice.VideoAttributesSchedules.Keys)
                {
                    this.m_scheduleTabControl.AddSchedule(schedule);
                }
            }
            this.m_refreshing = false;
        }

        private void UpdateWdrModes()
        {
            // Uses VideoEncoderDevice without a null check, so this runs only from LoadAttributes'
            // non-null branch.
            this.m_cameraColorCtl.WDRMode = SettingMode.None;
            this.m_cameraColorCtl.WDRModes.Clear();
            ConvertSettingModeToList(VideoEncoderDevice.SupportedWideDynamicRangeModes).ForEach(this.m_cameraColorCtl.WDRModes.Add);
        }

        private void UpdateBackLightModes()
        {
            this.m_cameraColorCtl.BacklightCompensationMode = SettingMode.None;
            this.m_cameraColorCtl.BacklightCompensationModes.Clear();
            ConvertSettingModeToList(VideoEncoderDevice.SupportedBacklightCompensationModes).ForEach(this.m_cameraColorCtl.BacklightCompensationModes.Add);
        }

        private void UpdateIrCutFilterModes()
        {
            this.m_cameraColorCtl.IrCutFilterMode = SettingMode.None;
            this.m_cameraColorCtl.IrCutFilterModes.Clear();
            ConvertSettingModeToList(VideoEncoderDevice.SupportedIrCutFilterModes).ForEach(this.m_cameraColorCtl.IrCutFilterModes.Add);
        }

        private void UpdateWhiteBalanceModes()
        {
            this.m_cameraColorCtl.WhiteBalanceMode = SettingMode.None;
            this.m_cameraColorCtl.WhiteBalanceModes.Clear();
            ConvertSettingModeToList(VideoEncoderDevice.SupportedWhiteBalanceModes).ForEach(this.m_cameraColorCtl.WhiteBalanceModes.Add);
        }

        private void SubscribeAttributesControl()
        {
            if (null != this.m_cameraColorCtl)
            {
                this.m_cameraColorCtl.Modified += this.OnAttributesControlModified;
            }
        }
        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            if (null != base.Presenter)
            {
                // A presenter refresh triggers LoadAttributes, which rebuilds the tabs and control
                // from the new device data.
                base.Presenter.DataRefreshed += this.OnDataRefreshed;
            }
        }
        private void UnsubscribeAttributesControl()
        {
            if (null != this.m_cameraColorCtl)
            {
                this.m_cameraColorCtl.Modified -= this.OnAttributesControlModified;
            }
        }
        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();
            if (null != base.Presenter)
            {
                base.Presenter.DataRefreshed -= this.OnDataRefreshed;
            }
        }

        /// <summary>
        /// Splits a flags value into the individual defined members it contains, skipping None. For
        /// example, a value made of members A and B yields [A, B], in the ascending value order
        /// that Enum.GetValues returns.
        /// </summary>
        private static List<SettingMode> ConvertSettingModeToList(SettingMode mode)
        {
            var modes = new List<SettingMode>();

            foreach (SettingMode item in Enum.GetValues(typeof(SettingMode)))
            {
                // None is excluded explicitly. If None is zero, HasFlag would return true for it
                // on every input.
                if (mode.HasFlag(item) && item != SettingMode.None)
                {
                    modes.Add(item);
                }
            }
            return modes;
        }
    }
}
