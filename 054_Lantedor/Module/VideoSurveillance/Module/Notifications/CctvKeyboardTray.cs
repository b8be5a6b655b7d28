// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Notifications
{
    public class CctvKeyboardTray
    {
    }
}
