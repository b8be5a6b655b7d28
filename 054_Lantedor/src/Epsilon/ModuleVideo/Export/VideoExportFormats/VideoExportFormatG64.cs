// Written from its callers in 054 (the vault options page lists the formats VideoExportFormatHelper finds in this
// assembly, creates each, shows its options control and stores the chosen format by name; the G64 options name it
// as their format type).
using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64;
using Lantedor.VideoSurveillance.Interfaces.Export;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    /// <summary>The G64 export format, edited by the G64 options control.</summary>
    public class VideoExportFormatG64 : IVideoExportFormat
    {
        /// <summary>The name the options store for this format.</summary>
        public const string G64Name = "G64";

        public VideoExportFormatG64()
            : this(false)
        {
        }

        /// <summary>A G64 format whose options control edits the G64x options when <paramref name="g64xOptions"/>.</summary>
        protected VideoExportFormatG64(bool g64xOptions)
        {
            OptionsControl = new VideoExportFormatG64OptionsCtl(g64xOptions);
        }

        public virtual string Name => G64Name;

        public bool IsFormatSupported => true;

        public string UnsupportedFormatMessage => string.Empty;

        public IVideoExportFormatOptionsCtl OptionsControl { get; }

        public virtual int DisplayPriority => 1;
    }
}
