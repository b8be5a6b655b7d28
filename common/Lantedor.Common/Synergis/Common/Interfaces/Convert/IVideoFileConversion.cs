// Written from its callers in 054 (the conversion dialog, tray and settings; VideoFileConversion implements it).
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Synergis.Common.Interfaces.Convert
{
    /// <summary>One file's conversion: the file, where it goes, how, and how far it is.</summary>
    public interface IVideoFileConversion
    {
        string FilePath { get; }
        string Destination { get; set; }
        IVideoConversionOptions ConversionOptions { get; set; }
        VideoConversionState State { get; }
    }
}
