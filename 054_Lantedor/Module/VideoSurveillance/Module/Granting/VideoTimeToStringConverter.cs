// Written from its callers in 054 (the granting details dialog's XAML and code-behind name the converter in this
// namespace): the export dialog's video time converter.
namespace Lantedor.VideoSurveillance.Module.Granting
{
    public class VideoTimeToStringConverter : Lantedor.Epsilon.ModuleVideo.Export.VideoTimeToStringConverter
    {
    }
}
