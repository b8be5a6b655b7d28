// Written from its callers in 054 (the video content, camera widget and digital PTZ view): the configuration of a lens
// that is not dewarped, by viewing mode.
using System.Collections.Generic;
using System.Linq;
using Lantedor.Codec.Dewarping.LensProperties;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>
    /// A lens's settings by viewing mode: whether the zoom is fixed, at which factor, and whether the fixed zoomed picture
    /// can still be moved by hand; and the lens's initialization data, for lens types that take some.
    /// </summary>
    public class LensConfiguration : ILensConfiguration
    {
        /// <summary>The settings of one viewing mode.</summary>
        public class ViewingModeSettings
        {
            public ViewingMode ViewingMode { get; set; }

            public bool IsFixedZoom { get; set; }

            public double FixedZoomFactor { get; set; } = 1.0;

            public bool EnableHandGripInFixedZoom { get; set; }
        }

        public List<ViewingModeSettings> ViewingModes { get; set; } = new List<ViewingModeSettings>();

        /// <summary>True for a lens type that needs initialization data (calibration) before it can be viewed.</summary>
        public bool InitDataSupported { get; set; }

        public string InitializationData { get; set; }

        public IEnumerable<ViewingMode> GetSupportedViewingModes()
        {
            return ViewingModes.Select(settings => settings.ViewingMode).ToList();
        }

        public bool IsFixedZoom(ViewingMode viewingMode)
        {
            var settings = Find(viewingMode);
            return settings != null && settings.IsFixedZoom;
        }

        /// <summary>The fixed zoom factor of the mode; 1 (the whole picture) for a mode it does not configure.</summary>
        public double GetFixedZoomFactor(ViewingMode viewingMode)
        {
            var settings = Find(viewingMode);
            return settings != null && settings.FixedZoomFactor > 0 ? settings.FixedZoomFactor : 1.0;
        }

        public bool EnableHandGripInFixedZoom(ViewingMode viewingMode)
        {
            var settings = Find(viewingMode);
            return settings != null && settings.EnableHandGripInFixedZoom;
        }

        public bool IsInitDataSupported()
        {
            return InitDataSupported;
        }

        public string GetInitializationData()
        {
            return InitializationData;
        }

        private ViewingModeSettings Find(ViewingMode viewingMode)
        {
            return ViewingModes.FirstOrDefault(settings => Equals(settings.ViewingMode, viewingMode));
        }
    }
}
