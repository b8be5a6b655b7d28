// The resource ids of the names 054's tile widgets show in the widget list (TLanguage); the texts are not in the checkout and are not written here.
namespace Lantedor.Sentinel.Resources
{
    public enum EpsilonFeatureResourceId
    {
        CameraWidgetLight,
        SequentialPlaybackWidget,
        SimplePTZWidget,
    }
}
