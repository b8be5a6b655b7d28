// Written from its callers in 054 (the vault options' default format, the G64x options' format type).
namespace Lantedor.Epsilon.ModuleVideo.Export.VideoExportFormats.G64x
{
    /// <summary>The G64x export format: the G64 options control on the G64x options.</summary>
    public class VideoExportFormatG64x : VideoExportFormatG64
    {
        /// <summary>The name the options store for this format (the default export format).</summary>
        public const string G64xName = "G64x";

        public VideoExportFormatG64x()
            : base(true)
        {
        }

        public override string Name => G64xName;

        public override int DisplayPriority => 0;
    }
}
