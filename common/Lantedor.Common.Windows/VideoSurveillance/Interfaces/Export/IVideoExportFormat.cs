// Written from its callers in 054 (the vault options page lists the export formats, shows each one's options control
// and refuses a format this machine cannot write; the options store the chosen format by its identifier).
namespace Lantedor.VideoSurveillance.Interfaces.Export
{
    /// <summary>A format video is exported to (G64, G64x, ASF, MP4).</summary>
    public interface IVideoExportFormat
    {
        /// <summary>The format's name, as the options store and show it.</summary>
        string Name { get; }

        /// <summary>False when this machine cannot write the format.</summary>
        bool IsFormatSupported { get; }

        /// <summary>Why the format cannot be written here.</summary>
        string UnsupportedFormatMessage { get; }

        /// <summary>The control that edits the format's options.</summary>
        IVideoExportFormatOptionsCtl OptionsControl { get; }

        /// <summary>Where the format stands in the list of formats (lowest first).</summary>
        int DisplayPriority { get; }
    }
}
