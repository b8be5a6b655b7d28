// Written from its callers in 054 (the vault options page's format list, the ASF options' format type).
using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.ASF;
using Lantedor.VideoSurveillance.Interfaces.Export;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    /// <summary>The ASF export format, edited by the ASF options control (its profiles).</summary>
    public class VideoExportFormatAsf : IVideoExportFormat
    {
        /// <summary>The name the options store for this format.</summary>
        public const string AsfName = "ASF";

        public string Name => AsfName;

        public bool IsFormatSupported => true;

        public string UnsupportedFormatMessage => string.Empty;

        public IVideoExportFormatOptionsCtl OptionsControl { get; } = new VideoExportFormatAsfOptionsCtl();

        public int DisplayPriority => 3;
    }
}
