// Written from its callers in 054 (the camera colour page's editor of one schedule's picture settings; it has no
// XAML in the checkout: its plainest form holds what the page sets and reads, and raises Modified on an edit).
using System;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Video;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public partial class CameraColorCtl : System.Windows.Controls.UserControl
    {
        private VideoAttributes m_videoAttributes = new VideoAttributes();

        /// <summary>Raised when the user edits the settings shown.</summary>
        public event EventHandler Modified;

        /// <summary>The settings shown; the page reads them back after an edit.</summary>
        public VideoAttributes VideoAttributes
        {
            get { return m_videoAttributes; }
            set { m_videoAttributes = value ?? new VideoAttributes(); }
        }

        public int DefaultBrightness { get; set; }
        public int DefaultContrast { get; set; }
        public int DefaultHue { get; set; }
        public int DefaultSaturation { get; set; }

        public bool IsBrightnessSupported { get; set; }
        public bool IsContrastSupported { get; set; }
        public bool IsHueSupported { get; set; }
        public bool IsSaturationSupported { get; set; }
        public bool IsSharpnessSupported { get; set; }
        public bool IsBacklightCompensationLevelSupported { get; set; }
        public bool IsBacklightCompensationSupported { get; set; }
        public bool IsIrCutFilterSupported { get; set; }
        public bool IsWhiteBalanceSupported { get; set; }
        public bool IsWhiteBalanceBlueGainSupported { get; set; }
        public bool IsWhiteBalanceRedGainSupported { get; set; }
        public bool IsWDRSupported { get; set; }
        public bool IsWDRLevelSupported { get; set; }

        public SettingMode WDRMode { get; set; }
        public ObservableCollection<SettingMode> WDRModes { get; } = new ObservableCollection<SettingMode>();
        public SettingMode BacklightCompensationMode { get; set; }
        public ObservableCollection<SettingMode> BacklightCompensationModes { get; } = new ObservableCollection<SettingMode>();
        public SettingMode IrCutFilterMode { get; set; }
        public ObservableCollection<SettingMode> IrCutFilterModes { get; } = new ObservableCollection<SettingMode>();
        public SettingMode WhiteBalanceMode { get; set; }
        public ObservableCollection<SettingMode> WhiteBalanceModes { get; } = new ObservableCollection<SettingMode>();

        /// <summary>Shows the encoder's default settings (a new schedule starts from them).</summary>
        public void LoadDefault()
        {
            VideoAttributes = new VideoAttributes
            {
                Brightness = DefaultBrightness,
                Contrast = DefaultContrast,
                Hue = DefaultHue,
                Saturation = DefaultSaturation
            };
        }
    }
}
