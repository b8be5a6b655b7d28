// Written from its callers in 054 (the camera's recording tab; its XAML is not in the checkout: this plainest form is
// the presenter's view and nothing more).
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public class RecordingPage : ConfigurationSubPageView<RecordingPagePresenter>
    {
    }
}
