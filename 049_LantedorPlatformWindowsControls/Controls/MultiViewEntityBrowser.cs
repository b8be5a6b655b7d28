// Written from its callers in 054 (the video permission dialog): an entity browser whose view the user switches.
namespace Lantedor.Platform.Windows.Controls
{
    public class MultiViewEntityBrowser : EntityBrowser
    {
    }
}
