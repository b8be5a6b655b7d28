// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum SettingMode
    {
        Disable,
        None,
    }
}
