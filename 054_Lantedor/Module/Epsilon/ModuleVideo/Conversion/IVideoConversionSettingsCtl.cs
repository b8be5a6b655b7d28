// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    public interface IVideoConversionSettingsCtl
    {
    }
}
