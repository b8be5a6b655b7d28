// Written from its callers in 054 (the vault options page's format list, the MP4 options' format type).
using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.Mp4;
using Lantedor.VideoSurveillance.Interfaces.Export;

namespace Lantedor.VideoSurveillance.Module.Export.VideoExportFormats.Mp4
{
    /// <summary>The MP4 export format, edited by the MP4 options control.</summary>
    public class VideoExportFormatMp4 : IVideoExportFormat
    {
        /// <summary>The name the options store for this format.</summary>
        public const string Mp4Name = "MP4";

        public string Name => Mp4Name;

        public bool IsFormatSupported => true;

        public string UnsupportedFormatMessage => string.Empty;

        public IVideoExportFormatOptionsCtl OptionsControl { get; } = new VideoExportFormatMp4OptionsCtl();

        public int DisplayPriority => 2;
    }
}
